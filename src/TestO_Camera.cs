using UnityEngine;

public class TestO_Camera : MonoBehaviour
{
    public TestVSScreen vsScreenScript;
    public TestBobbingMovemenyt bobbing;
    public float speed;
    public float firstBattleLocation;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Past the threshold the camera stops and sets both flags again every frame while it stays
        // there.
        if (transform.position.x > firstBattleLocation)
        {
            bobbing.bob = false;
            vsScreenScript.vsScreenActive = true;
            return;
        }
        transform.position = new Vector3(transform.position.x + speed * Time.deltaTime, transform.position.y, transform.position.z);

    }
}
