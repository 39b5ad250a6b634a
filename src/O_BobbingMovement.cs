/*
 * Makes an object bob between its starting height and that height plus bobbingLength while bob is
 * set, and sinks it back to the starting height once bob is cleared.
 */
using UnityEngine;

public class O_BobbingMovement : MonoBehaviour
{
    float ogYPosition;
    public float bobbingLength;
    public float bobbingSpeed;
    /// <summary>
    /// Kept when bob is cleared, so bobbing resumes in the last direction.
    /// </summary>
    bool goingDown;
    public bool bob;
    // Start is called before the first frame update
    void Start()
    {
        ogYPosition = transform.position.y;
    }

    // Update is called once per frame
    void Update()
    {
        if (bob)
        {
            BobUpAndDown();
        }
        else if (transform.position.y > ogYPosition)
        {
            // Sinks at 1.5 times bobbingSpeed; once at or below the base, the object is snapped
            // exactly onto it.
            transform.position = new Vector3(transform.position.x, transform.position.y - bobbingSpeed * 1.5f * Time.deltaTime, transform.position.z);
        }
        else transform.position = new Vector3(transform.position.x, ogYPosition, transform.position.z);
    }

    void BobUpAndDown()
    {
        if (!goingDown)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y + bobbingSpeed * Time.deltaTime, transform.position.z);
        }
        else transform.position = new Vector3(transform.position.x, transform.position.y - bobbingSpeed * Time.deltaTime, transform.position.z);

        // Overshoot is clamped before the direction reverses. Example: bobbingSpeed 2 with
        // bobbingLength 0.5 takes a quarter second each way.
        if (!goingDown && transform.position.y > ogYPosition + bobbingLength)
        {
            transform.position = new Vector3(transform.position.x, ogYPosition + bobbingLength, transform.position.z);
            goingDown = true;
        }
        else if (goingDown && transform.position.y < ogYPosition)
        {
            transform.position = new Vector3(transform.position.x, ogYPosition, transform.position.z);
            goingDown = false;
        }
    }
}
