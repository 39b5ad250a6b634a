/*
 * Moves the object up and down between its starting height and bobbingLength above it at
 * bobbingSpeed units per second, for as long as bob is true.
 */
using UnityEngine;

public class TestBobbingMovemenyt : MonoBehaviour
{
    private float ogYPosition;
    public float bobbingLength, bobbingSpeed;
    bool goingDown;

    public bool bob;

    // Start is called before the first frame update
    void Start()
    {
        // bob is forced on at startup, so a value set in the inspector is overridden; TestO_Camera
        // later clears it to freeze the object where it is.
        bob = true;

        ogYPosition = transform.position.y;
    }

    // Update is called once per frame
    void Update()
    {
        if (bob == false) return;

        if (!goingDown)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y + bobbingSpeed * Time.deltaTime, transform.position.z);
        }
        else
        {
            transform.position = new Vector3(transform.position.x, transform.position.y - bobbingSpeed * Time.deltaTime, transform.position.z);
        }

       
        // The check runs after the move, so the object can pass a limit by up to one frame's step
        // before it turns, e.g. bobbingSpeed 1 at 50 fps gives 0.02 units.
        if (!goingDown && transform.position.y > ogYPosition + bobbingLength)
        {
            goingDown = true;
            return;
        }
        if (goingDown && transform.position.y < ogYPosition)
        {
            goingDown = false;
            return;
        }

    }
}
