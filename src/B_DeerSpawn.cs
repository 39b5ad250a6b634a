/*
 * Drives one deer that runs sideways across the arena and changes behaviour with the enemy party's
 * enrageMeter, which it reads every physics step. At 0 it runs 24 units and switches itself off.
 * At 1 it also probes 2 units up and down for the player; once it finds the player it brakes,
 * flips and runs back. At 2 or more it is tinted red, runs at double speed and bursts into its
 * child shards. OnEnable records the pose that OnDisable restores, and both the explosion cleanup
 * and the plain runs end in SetActive(false), so every reuse starts fresh.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class B_DeerSpawn : MonoBehaviour
{
    /// <summary>
    /// Name handed to SfxManager for the crash when the deer explodes.
    /// </summary>
    [SerializeField] private string crashSound;
    [Range(0.1f, 50f)]
    public float moveSpeed = 3f;
    /// <summary>
    /// Subtracted from the speed once per physics step after the turn-back. With moveSpeed 3 and a
    /// value of 0.1, going from +3 to -3 takes 60 steps.
    /// </summary>
    [Range(0.01f, 1f)]
    public float turnBackAcceleration = 0.1f;
    private float startingSpeed;
    /// <summary>
    /// Signed speed applied along local x. It is positive on the way out and is driven negative
    /// after the turn-back.
    /// </summary>
    private float alternatingSpeed;
    /// <summary>
    /// Counted only while enrageMeter is 2 or more. It grows on the way out and shrinks once the
    /// speed goes negative.
    /// </summary>
    private float travelledDistance;
    private Vector3 startPosition;
    private Vector3 turnBackPosition;
    public float amountOfDamage;
    public B_EnemyParty enemyParty;
    public LayerMask playerMask;
    private bool hasTurnedBack;
    /// <summary>
    /// Keeps the impulses and crash sound to the first ExplodeAtWall call, even if that method runs
    /// again on later steps. It is cleared only in OnEnable.
    /// </summary>
    private bool hasExploded;
    private bool hasPlayedTireSquealSound;
    private Vector3 startingScale;
    /// <summary>
    /// Sized to the child count here but filled only when the deer explodes. Index 0 stays empty.
    /// </summary>
    private GameObject[] shards;
    [Range(0.01f, 2)]
    [SerializeField] private float explosionForce;
    [SerializeField] private float minShardForce = 1f;
    [SerializeField] private float maxShardForce = 20f;

    private void OnEnable()
    {
        travelledDistance = 0;
        startPosition = transform.position;
        enemyParty = GameObject.Find("EnemyParty").GetComponent<B_EnemyParty>();
        playerMask = LayerMask.GetMask("Player");
        startingSpeed = moveSpeed;
        alternatingSpeed = moveSpeed;
        startingScale = transform.localScale;
        hasExploded = false;
        shards = new GameObject[transform.childCount];
        // The engine audio is switched back on here because both the explosion and OnDisable turn
        // it off.
        GetComponent<AudioSource>().enabled = true;
        hasPlayedTireSquealSound = false;
    }

    private void FixedUpdate()
    {
        // Pans by horizontal position: an x of 5 gives 0.5, and ±10 reaches full left or right.
        GetComponent<AudioSource>().panStereo = transform.position.x / 10f;
        // Only 0, 1, and values of 2 or more are handled, so a negative meter leaves the deer
        // standing still.
        if (enemyParty.enrageMeter == 0)
        {
            // Inside FixedUpdate, Time.deltaTime is the fixed step. At speed 3 with a 0.02 step
            // the deer moves 0.06 units per call and covers 24 units in 400 calls.
            if (Vector3.Distance(startPosition, transform.position) < 24)
            {
                transform.Translate(alternatingSpeed * Time.deltaTime, 0, 0);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        else if (enemyParty.enrageMeter == 1)
        {
            if (!hasTurnedBack)
            {
                // Both rays are 2 units long and hit only colliders on the Player layer, so the
                // deer turns only when the player is directly above or below it.
                RaycastHit2D hitFloor = Physics2D.Raycast(transform.position, Vector2.down, 2, playerMask);
                RaycastHit2D hitRoof = Physics2D.Raycast(transform.position, Vector2.up, 2, playerMask);
                Debug.DrawRay(transform.position, Vector2.down * 2, Color.green, 0.4f);
                Debug.DrawRay(transform.position, Vector2.up * 2, Color.green, 0.4f);

                if (Vector3.Distance(startPosition, transform.position) < 24)
                {
                    transform.Translate(alternatingSpeed * Time.deltaTime, 0, 0);
                }
                else
                {
                    gameObject.SetActive(false);
                }

                // Detection is checked after this step's move, so the braking starts on the next
                // call.
                if (hitFloor.collider || hitRoof.collider)
                {
                    turnBackPosition = transform.position;
                    hasTurnedBack = true;
                }
            }
            else
            {
                // Braking stops once the speed is at or below -startingSpeed, so the return speed
                // mirrors the outbound one.
                if (alternatingSpeed > -startingSpeed)
                {
                    alternatingSpeed -= turnBackAcceleration;
                }
                if (alternatingSpeed < 0)
                {
                    transform.localScale = new Vector3(-startingScale.x, startingScale.y, startingScale.z);
                }
                // Measured from turnBackPosition, so the return run is a full 24 units wherever
                // the turn happened.
                if (Vector3.Distance(turnBackPosition, transform.position) < 24)
                {
                    transform.Translate(alternatingSpeed * Time.deltaTime, 0, 0);
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }

        else if (enemyParty.enrageMeter >= 2)
        {
            GetComponent<SpriteRenderer>().color = new Color(1f, 0.3f, 0.3f);
            if (!hasTurnedBack)
            {
                RaycastHit2D hitFloor = Physics2D.Raycast(transform.position, Vector2.down, 2, playerMask);
                RaycastHit2D hitRoof = Physics2D.Raycast(transform.position, Vector2.up, 2, playerMask);
                Debug.DrawRay(transform.position, Vector2.down * 2, Color.green, 0.4f);
                Debug.DrawRay(transform.position, Vector2.up * 2, Color.green, 0.4f);
                // The enraged run is shorter, at 20 units, moves twice as fast, and ends in an
                // explosion instead of a quiet deactivation.
                if (Vector3.Distance(startPosition, transform.position) < 20)
                {
                    transform.Translate(alternatingSpeed * Time.deltaTime * 2, 0, 0);
                }
                else
                {
                    ExplodeAtWall();
                }

                if (hitFloor.collider || hitRoof.collider)
                {
                    turnBackPosition = transform.position;
                    hasTurnedBack = true;
                    // Limits the handbrake sound to one play per activation.
                    if (!hasPlayedTireSquealSound)
                    {
                        SfxManager.sfxManager.PlayOneShot("Handbrake");
                        hasPlayedTireSquealSound = true;
                    }
                }
            }
            else
            {
                if (alternatingSpeed > -startingSpeed)
                {
                    alternatingSpeed -= turnBackAcceleration;
                }
                if (alternatingSpeed < 0)
                {
                    transform.localScale = new Vector3(-startingScale.x, startingScale.y, startingScale.z);
                }
                // With the speed negative, travelledDistance falls back toward zero. For example,
                // a deer that turns after 10 units explodes once the tally drops below 2, about 8
                // units back. If the player was found within the first 2 units, it explodes on the
                // first turned-back step.
                if (travelledDistance < 2)
                {
                    ExplodeAtWall();
                }
                else
                {
                    transform.Translate(2 * alternatingSpeed * Time.deltaTime, 0, 0);
                }
            }
            travelledDistance += 2 * alternatingSpeed * Time.fixedDeltaTime;
        }
    }

    /// <summary>
    /// Hides the deer sprite and switches its child shards on with physics, then schedules the
    /// cleanup.
    /// </summary>
    private void ExplodeAtWall()
    {
        GetComponent<SpriteRenderer>().enabled = false;

        // Starts at 1, so child 0 is never used as a shard.
        for (int i = 1; i < shards.Length; i++)
        {
            shards[i] = transform.GetChild(i).gameObject;
            shards[i].SetActive(true);
            shards[i].GetComponent<Rigidbody2D>().simulated = true;

            if (!hasExploded)
            {
                // Runs only on the first shard: the engine audio is silenced and the crash is
                // played at the deer's x position.
                if(crashSound != null && i == 1)
                {
                    GetComponent<AudioSource>().enabled = false;
                    SfxManager.sfxManager.PlayOneShot(crashSound, 1, transform.position.x);
                }
                
                // Shards fly against the current travel direction: toward negative x on the way
                // out and positive x after the turn-back. The choice is mirrored when the object
                // is rotated past 180 degrees about y, because its local x then points the other
                // way.
                if (transform.eulerAngles.y < 180f)
                {
                    if (!hasTurnedBack)
                    {
                        // The horizontal impulse lies between -maxShardForce and -minShardForce
                        // and the vertical one between 0 and maxShardForce, all scaled by
                        // explosionForce. With the defaults and an explosionForce of 0.5, each
                        // axis gets up to 10.
                        shards[i].GetComponent<Rigidbody2D>().AddForce(explosionForce * new Vector2(Random.Range(-minShardForce, -maxShardForce), Random.Range(0, maxShardForce)), ForceMode2D.Impulse);
                    }
                    else
                    {
                        shards[i].GetComponent<Rigidbody2D>().AddForce(explosionForce * new Vector2(Random.Range(minShardForce, maxShardForce), Random.Range(0, maxShardForce)), ForceMode2D.Impulse);
                    }
                    
                }
                else
                {
                    if (!hasTurnedBack)
                    {
                        shards[i].GetComponent<Rigidbody2D>().AddForce(explosionForce * new Vector2(Random.Range(minShardForce, maxShardForce), Random.Range(0, maxShardForce)), ForceMode2D.Impulse);
                    }
                    else
                    {
                        shards[i].GetComponent<Rigidbody2D>().AddForce(explosionForce * new Vector2(Random.Range(-minShardForce, -maxShardForce), Random.Range(0, maxShardForce)), ForceMode2D.Impulse);
                    }
                    
                }
            }
        }
        hasExploded = true;
        StartCoroutine(DisableShards());
    }

    /// <summary>
    /// After three seconds and one physics step, shards 1 and 2 are parked at fixed local offsets
    /// with physics off but stay active. The remaining shards are hidden and moved onto the deer,
    /// and the deer is switched off, which runs OnDisable. This expects at least three children.
    /// </summary>
    private System.Collections.IEnumerator DisableShards()
    {
        yield return new WaitForSeconds(3f);
        yield return new WaitForFixedUpdate();
        shards[1].GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        shards[1].transform.localPosition = new Vector3(0.508f, -0.88f, 0f);
        shards[1].GetComponent<Rigidbody2D>().simulated = false;

        shards[2].GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        shards[2].transform.localPosition = new Vector3(-0.888f, -0.879f, 0f);
        shards[2].GetComponent<Rigidbody2D>().simulated = false;

        for (int i = 3; i < shards.Length; i++)
        {
            shards[i].SetActive(false);
            shards[i].GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            shards[i].transform.position = transform.position;
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Any trigger contact with a Player-tagged object deals amountOfDamage through the player
    /// party, whatever the enrage state.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            GameObject.FindObjectOfType<B_PlayerParty>().AssignDamageToPartyMember(amountOfDamage);
        }
    }

    /// <summary>
    /// hasTurnedBack is cleared here, while hasExploded is cleared in OnEnable.
    /// </summary>
    private void OnDisable()
    {
        hasTurnedBack = false;
        transform.position = startPosition;
        transform.localScale = startingScale;
        GetComponent<SpriteRenderer>().enabled = true;
        GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f);
        GetComponent<AudioSource>().enabled = false;
    }
}
