/*
 * Plays a transition that begins once vsScreenActive is set. Two doors slide shut, a VS text
 * shows, a scene loads behind the closed doors, and the doors slide apart before the object
 * destroys itself. VSScreenPhase selects the step each frame, and MoveToNextPhase advances it
 * while restarting timer. The object survives the scene load, and phase 2 asks the overworld
 * manager to load either the final boss scene or the strategy scene, depending on gameProgress.
 */
using Cinemachine;
using UnityEngine;

public class O_VSScreen : MonoBehaviour
{
    public O_OverworldManager overworldManager;

    public GameObject rightSlidingDoor;
    public GameObject leftSlidingDoor;
	public GameObject vsText;

    public float slidingDoorSpeed;
    public float slidingDoorAcceleration;
    public float vsTextAnimationTime;
    public float slidingDoorTimeClosedAfterVsTextAnimation;

    [HideInInspector]
    public bool vsScreenActive = false;


    private CinemachineImpulseSource impulseSource;


    int VSScreenPhase = 0; // 0 = closing doors, 1 = vs text, 2=loading strategyscreen, 3 = moving the doors away, 4 = destory
    float timer = 0;
	bool hasLoadedStrategyScreen;

	private void Awake()
	{
		// An instance that wakes while another VSScreen-tagged object exists destroys itself;
		// Destroy takes effect at the end of the frame, so the call below still runs for it.
		if(GameObject.FindGameObjectsWithTag("VSScreen").Length > 1)
		{
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
	}

	void Start()
    {
        impulseSource = GetComponent<CinemachineImpulseSource>();
		vsText.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (!vsScreenActive)
            return;
        if (VSScreenPhase == 0)
        {
            CloseDoors();
        }
         else if(VSScreenPhase == 1)
        {
            FlashVSText();
        }
        else if (VSScreenPhase == 2)
        {
			if(overworldManager.gameProgress == 8)
			{
                LoadFinalBossScene();
            }
			else
			{
                LoadStrategyScreen();
            }
            
        }
		else if(VSScreenPhase == 3)
		{
            OpenDoors();
        }
		else
		{
            Debug.LogWarning("VSScreen should be destroyed before getting here.");
		}
        timer += Time.deltaTime;

    }

    void CloseDoors()
    {
        // Doors count as closed when their local x reaches 0; the left door moves right and the
        // right door moves left.
        if (leftSlidingDoor.transform.localPosition.x < 0)
        {
            leftSlidingDoor.transform.position = new Vector3(leftSlidingDoor.transform.position.x + slidingDoorSpeed * Time.deltaTime, 
                leftSlidingDoor.transform.position.y, leftSlidingDoor.transform.position.z);
        }
        if(rightSlidingDoor.transform.localPosition.x > 0)
        {
            rightSlidingDoor.transform.position = new Vector3(rightSlidingDoor.transform.position.x - slidingDoorSpeed * Time.deltaTime,
           rightSlidingDoor.transform.position.y, rightSlidingDoor.transform.position.z);
        }
        else
        {
            // Completion is judged by the right door alone; both doors are then snapped to their
            // closed local positions to remove any overshoot.
            CameraShakeManager.instance.CameraShake(impulseSource);
            leftSlidingDoor.transform.localPosition = new Vector3(0.05f, leftSlidingDoor.transform.localPosition.y, leftSlidingDoor.transform.localPosition.z);
            rightSlidingDoor.transform.localPosition = new Vector3(0, rightSlidingDoor.transform.localPosition.y, rightSlidingDoor.transform.localPosition.z);
            MoveToNextPhase();
        }
        // Speed grows every frame and is never reset, so the opening doors start at the speed
        // reached while closing.
        slidingDoorSpeed += slidingDoorAcceleration * Time.deltaTime;
    }

    void FlashVSText()
    {
        vsText.SetActive(true);
        if(timer > vsTextAnimationTime)
        {
            MoveToNextPhase();
        }
    }

    void LoadStrategyScreen()
	{
		// hasLoadedStrategyScreen guards both load paths, so the scene is requested only once,
		// even though this phase lasts several frames.
		if (!hasLoadedStrategyScreen)
		{
            overworldManager.LoadStrategyScreen();
            hasLoadedStrategyScreen = true;
        }

        // Follows the camera found by name each frame, so the doors stay over whichever Main
        // Camera exists after the load; the Vector2 cast sets z to 0.
        this.gameObject.transform.position = (Vector2)GameObject.Find("Main Camera").transform.position;
        if (timer > slidingDoorTimeClosedAfterVsTextAnimation)
        {
            MoveToNextPhase();
        }
    }


    void LoadFinalBossScene()
	{
        if (!hasLoadedStrategyScreen)
        {
            overworldManager.LoadFinalBossScene();
            hasLoadedStrategyScreen = true;
        }

        this.gameObject.transform.position = (Vector2)GameObject.Find("Main Camera").transform.position;
        if (timer > slidingDoorTimeClosedAfterVsTextAnimation)
        {
            MoveToNextPhase();
        }
    }

    void OpenDoors()
    {
        vsText.SetActive(false);
        if (leftSlidingDoor.transform.localPosition.x > -12)
        {
            leftSlidingDoor.transform.position = new Vector3(leftSlidingDoor.transform.position.x - slidingDoorSpeed * Time.deltaTime,
                leftSlidingDoor.transform.position.y, leftSlidingDoor.transform.position.z);
        }
        // The right door reaching local x 12 ends the transition and removes the object, whatever
        // the left door's position.
        if (rightSlidingDoor.transform.localPosition.x < 12)
        {
            rightSlidingDoor.transform.position = new Vector3(rightSlidingDoor.transform.position.x + slidingDoorSpeed * Time.deltaTime,
           rightSlidingDoor.transform.position.y, rightSlidingDoor.transform.position.z);
        }
        else
        {
            Destroy(gameObject);
        }
        
    }

    void MoveToNextPhase()
    {
        VSScreenPhase++;
        timer = 0;
    }
}
