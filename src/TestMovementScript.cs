using UnityEngine;

public class TestMovementScript : MonoBehaviour
{
    public float speedUnitsPerSecond;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Scaling by deltaTime makes the speed per second regardless of frame rate; negative
        // values move left.
        transform.position = new Vector3(transform.position.x + speedUnitsPerSecond * Time.deltaTime, transform.position.y, transform.position.z);

    }
}
