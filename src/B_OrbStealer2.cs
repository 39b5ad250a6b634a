/*
 * Drives an enemy that steers toward the nearest free orb, grabs it by trigger contact, and then
 * circles a set of four corners while keeping out of a radius around the player. FixedUpdate runs
 * the whole cycle: with no target it stops and searches, before a capture it turns toward the orb,
 * and after a capture it patrols or turns away from the player. The hit-box component calls DropIt
 * when the player touches a carrying stealer. DropIt releases the orb, makes the body kinematic
 * and widens the avoidance radius, and OrbDropped restores all of this ten seconds later. Motion
 * is always along the local up axis, so all steering is done through rotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class B_OrbStealer2 : MonoBehaviour
{
    /// <summary>
    /// Radius around the player inside which the stealer turns away instead of patrolling; DropIt
    /// multiplies it by 10 and OrbDropped divides it back.
    /// </summary>
    [SerializeField] private float distanceFromPlayer;
    [SerializeField] private float rotationSpeed;
    [SerializeField] private bool clockwise;
    /// <summary>
    /// Latch so ChangeDirection decides the patrol direction only once per stretch outside the
    /// radius; it is reset whenever the stealer comes inside distanceFromPlayer.
    /// </summary>
    private bool hasBeenSetOff = false;
    Transform player;
    /// <summary>
    /// Awake appends four corners here; patrol indices wrap between 0 and 3, so they address the
    /// first four entries of the list.
    /// </summary>
    public List<Transform> setPoints;
    /// <summary>
    /// Stops a second player hit during the ten-second dropped phase from scaling
    /// distanceFromPlayer again or queuing another OrbDropped.
    /// </summary>
    private bool canDropIt = true;
    [SerializeField] private int currentIndex = 0;
    float timer = 0;
    /// <summary>
    /// While true, FixedUpdate neither chases nor patrols and only turns away from the player;
    /// OnDisable clears it.
    /// </summary>
    public bool isAboutToDie = false;
    public bool hasTakenOrb;
    /// <summary>
    /// The orb being chased or carried; while it is null, FixedUpdate zeroes velocity and searches
    /// again every physics step.
    /// </summary>
    public GameObject closestObject;
    Vector2 targetDirection;
    Rigidbody2D rb;
    [SerializeField] float speed;
    [SerializeField] float hasOrbSpeed;
    [SerializeField] float aliveTime = 10;

    void Awake()
    {

        player = GameObject.Find("Player").transform;
        setPoints.Add(GameObject.Find("Corner1").transform);
        setPoints.Add(GameObject.Find("Corner2").transform);
        setPoints.Add(GameObject.Find("Corner3").transform);
        setPoints.Add(GameObject.Find("Corner4").transform);
    }
    /// <summary>
    /// Places the stealer at a random x between -9 and 9 at height 4.5 in the parent's space and
    /// restores dynamic physics, which DropIt may have left kinematic.
    /// </summary>
    private void OnEnable()
    {
        rb = GetComponent<Rigidbody2D>();
        transform.position = transform.parent.TransformPoint(new Vector3(Random.Range(-9f, 9f), 4.5f));
        rb.bodyType = RigidbodyType2D.Dynamic;
        FindClosestObjectWithTag();

        // Aligns local up with targetDirection, the vector stored by the last Rotate call, because
        // movement runs along transform.up.
        Quaternion rot = Quaternion.LookRotation(transform.forward, targetDirection);
        rb.SetRotation(rot);
    }

    /// <summary>
    /// Scans every active object tagged Orb, skipping captured or picked-up ones, and keeps the
    /// nearest; each must carry B_Orb. Example: free orbs 3 and 5 units away give the one at 3.
    /// Ties keep the first found, and closestObject stays null if none qualify.
    /// </summary>
    void FindClosestObjectWithTag()
    {
        GameObject[] objectsWithTag = GameObject.FindGameObjectsWithTag("Orb");

        closestObject = null;
        float closestDistance = Mathf.Infinity;
        Vector3 currentPosition = transform.position;

        foreach (GameObject obj in objectsWithTag)
        {


            if (obj.GetComponent<B_Orb>().hasBeenCaptured == false && obj.GetComponent<B_Orb>().hasBeenPickedUp == false)
            {
                float distance = Vector3.Distance(currentPosition, obj.transform.position);

                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestObject = obj;
                }
            }
        }

    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        // Takes only an unparented, unpicked orb while empty-handed, so an orb already held by
        // another stealer cannot be taken; this may differ from the orb it was chasing.
        if (!hasTakenOrb && collision.tag == "Orb" && collision.transform.parent == null && collision.GetComponent<B_Orb>().hasBeenPickedUp == false)
        {
            collision.transform.SetParent(gameObject.transform.GetChild(0));
            // Marking it captured makes other stealers' searches skip it and makes their
            // FixedUpdate re-target.
            collision.GetComponent<B_Orb>().hasBeenCaptured = true;
            hasTakenOrb = true;
            closestObject = collision.gameObject;
            closestObject.transform.localPosition = new Vector2(-0.522f, -0.600f);
        }
    }
    void OnTriggerExit2D(Collider2D collision)
    {
    }
    /// <summary>
    /// After three seconds, releases the held orb and deactivates the stealer, which runs
    /// OnDisable.
    /// </summary>
    IEnumerator tillDespawn()
    {
        yield return new WaitForSeconds(3f);
        closestObject.transform.parent = null;

        gameObject.SetActive(false);
    }
    /// <summary>
    /// Releases the orb but keeps closestObject and hasTakenOrb, so FixedUpdate stays in the
    /// carrying branch. With the radius ten times larger (3 becomes 30) the stealer keeps turning
    /// away from the player until OrbDropped runs.
    /// </summary>
    public void DropIt()
    {
        if (canDropIt)
        {
            canDropIt = false;
            if (closestObject != null)
            {
                closestObject.transform.SetParent(null);
            }
            rb.bodyType = RigidbodyType2D.Kinematic;
            distanceFromPlayer *= 10;
            Invoke("OrbDropped", 10f);

        }
    }
    /// <summary>
    /// Respawns at a random world x at height 4.5 (OnEnable uses the parent's space instead) and
    /// undoes DropIt. Clearing closestObject makes the next FixedUpdate look for a new orb.
    /// </summary>
    void OrbDropped()
    {

        transform.position = new Vector3(Random.Range(-9f, 9f), 4.5f);
        rb.bodyType = RigidbodyType2D.Dynamic;
        distanceFromPlayer /= 10;
        closestObject = null;
        hasTakenOrb = false;
        canDropIt = true;
    }
    void FixedUpdate()
    {
        if (closestObject == null)
        {
            rb.velocity = Vector2.zero;
            FindClosestObjectWithTag();
            return;
        }
        rb.velocity = transform.up * speed;


        if (hasTakenOrb == false && isAboutToDie == false)
        {
            RotateTowardsOrb();

            // This check runs only while not carrying, so a capture here means another stealer or
            // the player took the orb.
            if (closestObject.GetComponent<B_Orb>().hasBeenCaptured || closestObject.GetComponent<B_Orb>().hasBeenPickedUp || !closestObject.activeSelf)
            {
                FindClosestObjectWithTag();
            }
        }
        else
        {
            // Outside the radius it patrols the corners; inside it, or while isAboutToDie, it
            // turns away from the player.
            if (Vector2.Distance(transform.position, player.position) > distanceFromPlayer && isAboutToDie == false)
            {
                ChangeDirection();

                RotateTowardsTarget();

                // Within 1 unit of the current corner it moves to the next one: clockwise steps
                // 0→1→2→3→0, otherwise 3→2→1→0→3.
                if (Vector2.Distance(transform.position, setPoints[currentIndex].position) < 1f)
                {
                    if (clockwise)
                    {
                        if (currentIndex < 3)
                            currentIndex++;
                        else
                            currentIndex = 0;
                    }
                    else
                    {
                        if (currentIndex > 0)
                            currentIndex--;
                        else
                            currentIndex = 3;
                    }
                }
            }
            else
            {
                hasBeenSetOff = false;
                RotateAwayFromPlayer();

            }

        }
    }

    /// <summary>
    /// Runs once each time the stealer leaves the player's radius and may reverse the patrol. Above
    /// y 0.5, clockwise travel continues only if the stealer is not left of the player; below 0.5,
    /// only if it is not right of the player. On reversal the index steps back in the old
    /// direction, so the corner just passed becomes the target. Example: clockwise toward corner 2,
    /// above 0.5 and left of the player, gives index 1 and counterclockwise travel.
    /// </summary>
    private void ChangeDirection()
    {
        if (!hasBeenSetOff)
        {
            if (clockwise)
            {
                if (transform.position.y > 0.5f)
                {
                    if ((transform.position.x - player.position.x) < 0)
                    {
                        if (currentIndex > 0)
                            currentIndex--;
                        else
                            currentIndex = 3;
                        clockwise = false;
                    }
                }
                else
                {
                    if ((transform.position.x - player.position.x) > 0)
                    {
                        if (currentIndex > 0)
                            currentIndex--;
                        else
                            currentIndex = 3;
                        clockwise = false;
                    }
                }
            }
            else
            {
                if (transform.position.y > 0.5f)
                {
                    if ((transform.position.x - player.position.x) > 0)
                    {
                        if (currentIndex < 3)
                            currentIndex++;
                        else
                            currentIndex = 0;
                        clockwise = true;
                    }
                }
                else
                {
                    if ((transform.position.x - player.position.x) < 0)
                    {
                        if (currentIndex < 3)
                            currentIndex++;
                        else
                            currentIndex = 0;
                        clockwise = true;
                    }
                }
            }
            // The latch is set even when no reversal happened.
            hasBeenSetOff = true;
        }
    }

    /// <summary>
    /// Turns toward the current corner by at most rotationSpeed degrees per second. Called from
    /// FixedUpdate, Time.deltaTime is the fixed step, so a speed of 180 with a step of 0.02 gives
    /// 3.6° per step.
    /// </summary>
    private void RotateTowardsTarget()
    {
        targetDirection = (setPoints[currentIndex].transform.position - transform.position).normalized;



        Quaternion r = Quaternion.LookRotation(transform.forward, targetDirection);
        Quaternion rot = Quaternion.RotateTowards(transform.rotation, r, rotationSpeed * Time.deltaTime);
        rb.SetRotation(rot);
    }
    private void RotateTowardsOrb()
    {
        targetDirection = (closestObject.transform.position - transform.position).normalized;



        Quaternion r = Quaternion.LookRotation(transform.forward, targetDirection);
        Quaternion rot = Quaternion.RotateTowards(transform.rotation, r, rotationSpeed * Time.deltaTime);
        rb.SetRotation(rot);
    }
    private void RotateAwayFromPlayer()
    {
        targetDirection = (player.position - transform.position).normalized;

        // The negated vector makes local up point away from the player.
        Quaternion r = Quaternion.LookRotation(transform.forward, targetDirection * -1);
        Quaternion rot = Quaternion.RotateTowards(transform.rotation, r, rotationSpeed * Time.deltaTime);
        rb.SetRotation(rot);
    }

    private void Die()
    {
        aliveTime = 0;
    }
    private void OnDisable()
    {
        isAboutToDie = false;
        hasTakenOrb = false;
        // Releases the orb only if it still hangs under this stealer's first child, so an orb
        // dropped earlier or held elsewhere is left alone.
        if (closestObject != null && closestObject.transform.parent == transform.GetChild(0))
            closestObject.transform.parent = null;
    }
}
