/*
 * Runs a one-shot transition overlay: while vsScreenActive is set, Update steps through a chain of
 * phase flags each frame. It slides two doors shut, shows the VS text, loads build-index scene 4
 * once, waits, then slides the doors back to where they started and destroys itself. The shared
 * timer is reset at each phase change and times the pauses between phases.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class TestVSScreen : MonoBehaviour
{
    public GameObject rightSlidingDoor;
    public GameObject leftSlidingDoor;

    public GameObject vsText;

    public float slidingDoorSpeed;

    public bool vsScreenActive;

    private bool closeDoors = true;
    private bool flashVSText;
    private bool hasLoadedStrategyScreen;
    private bool loadStrategyScreen;
    private bool openDoors;

    private float timer;
    /// <summary>
    /// Captured in Start as each door's starting local x; OpenDoors moves each door until it is
    /// back past this value.
    /// </summary>
    private float leftDoorOpenX, rightDoorOpenX;
    private void Awake()
    {
        // Keeps the doors alive across the LoadScene(4) call so they can reopen over the newly
        // loaded scene.
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        vsText.SetActive(false);
        leftDoorOpenX = leftSlidingDoor.transform.localPosition.x;
        rightDoorOpenX = rightSlidingDoor.transform.localPosition.x;
    }
    private void Update()
    {
        if (!vsScreenActive)
        {
            return;
        }

        if (closeDoors)
        {
            CloseDoors();
        }
        else if (flashVSText)
        {
            FlashVSText();
        }
        else if (loadStrategyScreen)
        {
            LoadStrategyScreen();
        }
        else if (openDoors)
        {
            OpenDoors();
        }
        else
        {
            SceneManager.LoadScene(4);
        }

        // The timer is added after the phase step, so a phase that resets it this frame starts
        // counting from the next frame.
        timer += Time.deltaTime;
    }

    private void CloseDoors()
    {
        // The door moves in world space but stops on its local x, once that reaches -10.86.
        if (leftSlidingDoor.transform.localPosition.x < -10.86f)
        {
            leftSlidingDoor.transform.position = new Vector3(leftSlidingDoor.transform.position.x + (slidingDoorSpeed * Time.deltaTime),
                                                        leftSlidingDoor.transform.position.y,
                                                        leftSlidingDoor.transform.position.z);
        }

        // Only the right door reaching its limit ends the phase, whatever the left door's
        // position.
        if (rightSlidingDoor.transform.localPosition.x > -10.69f)
        {
            rightSlidingDoor.transform.position = new Vector3(rightSlidingDoor.transform.position.x - (slidingDoorSpeed * Time.deltaTime),
                                                        rightSlidingDoor.transform.position.y,
                                                        rightSlidingDoor.transform.position.z);
        }
        else
        {
            timer = 0;
            closeDoors = false;
            flashVSText = true;
        }
    }

    private void FlashVSText()
    {
        vsText.SetActive(true);

        // The text stays visible after this, since no phase hides it again.
        if (timer > 0.1f)
        {
            timer = 0;
            loadStrategyScreen = true;
            flashVSText = false;
        }
    }

    private void LoadStrategyScreen()
    {
        // This method runs every frame for about two seconds, so the flag makes the scene load
        // happen only once.
        if(!hasLoadedStrategyScreen)
        {
            SceneManager.LoadScene(4);
            hasLoadedStrategyScreen = true;
        }

        if (timer > 2)
        {
            loadStrategyScreen = false;
            openDoors = true;
            timer = 0;
        }
    }

    private void OpenDoors()
    {
        if (leftSlidingDoor.transform.localPosition.x > leftDoorOpenX)
        {
            leftSlidingDoor.transform.position = new Vector3(leftSlidingDoor.transform.position.x - (slidingDoorSpeed * Time.deltaTime),
                                                        leftSlidingDoor.transform.position.y,
                                                        leftSlidingDoor.transform.position.z);
        }

        // As when closing, only the right door arriving back at its start ends the sequence.
        if (rightSlidingDoor.transform.localPosition.x < rightDoorOpenX)
        {
            rightSlidingDoor.transform.position = new Vector3(rightSlidingDoor.transform.position.x + (slidingDoorSpeed * Time.deltaTime),
                                                        rightSlidingDoor.transform.position.y,
                                                        rightSlidingDoor.transform.position.z);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
