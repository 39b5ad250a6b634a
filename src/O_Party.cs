/*
 * Moves and animates a four-member party along x. Other code steers it through three flags.
 * isWalking moves the whole group, while walkOffScreen and walkOntoScreen move the members
 * individually and leave the root in place. DistanceTraveled reports how far the root has moved
 * since Start, which the overworld manager uses to decide when the walk stops.
 */
using UnityEngine;

public class O_Party : MonoBehaviour
{
    public Animator playerAnimator;
    public Animator warriorAnimator;
    public Animator mageAnimator;
    public Animator healerAnimator;

    public GameObject warrior;
    public GameObject mage;
    public GameObject healer;

    public float walkingSpeed;

    [HideInInspector]
    public bool isWalking;
    [HideInInspector]
    public bool walkOffScreen;
    [HideInInspector]
    public bool walkOntoScreen;

    /// <summary>
    /// Captured in Start: the root's x serves DistanceTraveled, and the leader's x marks the point
    /// where walkOntoScreen stops.
    /// </summary>
    private float startingXPos;
    private float partyLeaderStartingXPos;

    private bool movedTheIndividualPartyMembersForWalkOntoScreen = false;
    // Start is called before the first frame update
    void Start()
    {
        startingXPos = transform.position.x;
        partyLeaderStartingXPos = playerAnimator.transform.position.x;
    }

    // Update is called once per frame
    void Update()
    {
        if(isWalking)
        {
            Walk();
        }
		else
		{
            // Runs every frame the party is not walking, resetting animations to idle; the
            // walk-off and walk-on calls below come after it, so their running values win in those
            // frames.
            StopWalking();
		}

        if(walkOffScreen)
        {
            WalkOffTheScreen();
        }
        if(walkOntoScreen)
        {
            WalkOntoScreen();
        }
    }

    void Walk()
	{
        playerAnimator.SetFloat("horizontalMovement",1);
        warriorAnimator.SetBool("isRunning", true);
        mageAnimator.SetBool("isRunning", true);
        healerAnimator.SetBool("isRunning", true);
        // Speed is in units per second through Time.deltaTime: a walkingSpeed of 3 at 60 frames
        // per second adds 0.05 a frame.
        transform.position = new Vector3(transform.position.x + walkingSpeed * Time.deltaTime, transform.position.y, transform.position.z);
    }

	void StopWalking()
	{
        playerAnimator.SetFloat("horizontalMovement", 0);
        warriorAnimator.SetBool("isRunning", false);
        mageAnimator.SetBool("isRunning", false);
        healerAnimator.SetBool("isRunning", false);
    }

    void WalkOffTheScreen()
    {
        playerAnimator.SetFloat("horizontalMovement", 1);
        warriorAnimator.SetBool("isRunning", true);
        mageAnimator.SetBool("isRunning", true);
        healerAnimator.SetBool("isRunning", true);
        // Moves each member's own transform, so the root and DistanceTraveled stay unchanged.
        playerAnimator.gameObject.transform.position = new Vector3(playerAnimator.gameObject.transform.position.x + walkingSpeed * Time.deltaTime, playerAnimator.gameObject.transform.position.y, playerAnimator.gameObject.transform.position.z);
        warrior.transform.position = new Vector3(warrior.transform.position.x + walkingSpeed * Time.deltaTime, warrior.transform.position.y, warrior.transform.position.z);
        mage.transform.position = new Vector3(mage.transform.position.x + walkingSpeed * Time.deltaTime, mage.transform.position.y, mage.transform.position.z);
        healer.transform.position = new Vector3(healer.transform.position.x + walkingSpeed * Time.deltaTime, healer.transform.position.y, healer.gameObject.transform.position.z);
    }

    void WalkOntoScreen()
    {
		// Shifts every member 10 units left once; the flag is never cleared here, so a later
		// walk-on starts from wherever the members stand.
		if (!movedTheIndividualPartyMembersForWalkOntoScreen)
		{
            playerAnimator.gameObject.transform.position += new Vector3(-10, 0, 0);
            warrior.transform.position += new Vector3(-10, 0, 0);
            mage.transform.position += new Vector3(-10, 0, 0);
            healer.transform.position += new Vector3(-10, 0, 0);

            movedTheIndividualPartyMembersForWalkOntoScreen = true;
		}
        playerAnimator.SetFloat("horizontalMovement", 1);
        warriorAnimator.SetBool("isRunning", true);
        mageAnimator.SetBool("isRunning", true);
        healerAnimator.SetBool("isRunning", true);
        playerAnimator.gameObject.transform.position = new Vector3(playerAnimator.gameObject.transform.position.x + walkingSpeed * Time.deltaTime, playerAnimator.gameObject.transform.position.y, playerAnimator.gameObject.transform.position.z);
        warrior.transform.position = new Vector3(warrior.transform.position.x + walkingSpeed * Time.deltaTime, warrior.transform.position.y, warrior.transform.position.z);
        mage.transform.position = new Vector3(mage.transform.position.x + walkingSpeed * Time.deltaTime, mage.transform.position.y, mage.transform.position.z);
        healer.transform.position = new Vector3(healer.transform.position.x + walkingSpeed * Time.deltaTime, healer.transform.position.y, healer.transform.position.z);
        // Stops when the leader regains its Start x; with a walkingSpeed of 5, the 10-unit return
        // takes about 2 seconds.
        if(playerAnimator.gameObject.transform.position.x >= partyLeaderStartingXPos)
		{
            walkOntoScreen = false;
		}
    }

    public float DistanceTraveled()
	{
        // Positive when the root has moved right of its Start position: moving from 2 to 7 gives
        // 5.
        return transform.position.x - startingXPos;
	}

}
