using UnityEngine;

/// <summary>
/// Moves its first three children to this position in turn, one every secondsBeforeSpawns.
/// </summary>
public class TestSquareSender : MonoBehaviour
{
    public float secondsBeforeSpawns;
    int childIndex;
    float timer;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (timer < secondsBeforeSpawns)
        {
            timer += Time.deltaTime;
            return;
        }
        // Needs at least three children, because childIndex cycles 0, 1, 2.
        transform.GetChild(childIndex).transform.position = transform.position;
        childIndex += 1;
        if (childIndex > 2)
        {
            childIndex = 0;
        }
        // Leftover time is dropped, so each interval is slightly longer than secondsBeforeSpawns.
        timer = 0;
    }
}
