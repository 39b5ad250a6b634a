/*
 * Stages the first phase of the final boss as a small state machine on the victory field. Start
 * hides the boss and schedules an opening speech, and FixedUpdate later reveals it. Touching it as
 * the player ends the phase: the listed enemies die, the green member's health rises and the
 * health bar grows, and then the fingers and elevator appear. Dialogue steps pause the game with
 * Time.timeScale = 0, so the parts that must keep moving use real time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Rendering.Universal;

public class B_FinalBossPhase1 : MonoBehaviour
{
    [SerializeField]
    float increaseAmount;
    [SerializeField]
    float hpIncrease;
    public float bounceYPosition;

    public SpriteRenderer memberYouSave;
    public Conversation part1Speech;
    Light2D light2D;
    B_EnemyParty enemyParty;
    public Conversation speech;
    public GameObject elevator;
    public Animator transitionAnimation;
    int spawnIndex;
    public List<GameObject> enemies;
    public List<GameObject> C_Spawns;
    public List<GameObject> fingers;
    /// <summary>
    /// Meaning of victory: 1 deals zero damage once on the first fixed step, 2 reveals the boss, 4
    /// activates the ending, 3 keeps the fingers bouncing and 0 idles.
    /// </summary>
    int victory = 1;
    float ogSize;

    [SerializeField] ParticleSystem particles;
    [SerializeField] Light2D particleLight;

    public GameObject healthBar;

    public B_PartyMember greenMember;

    private void Start()
    {
        ogSize = healthBar.transform.localScale.x;

        Debug.Log(ogSize);

        if (part1Speech != null)
        {
            // Invoke counts scaled time, so the speech starts after 7 seconds of unpaused play.
            Invoke("StartSpeech", 7f);
            gameObject.GetComponent<BoxCollider2D>().enabled = false;
            gameObject.GetComponent<SpriteRenderer>().enabled = false;
            gameObject.GetComponent<Light2D>().enabled = false;
        }
        enemyParty = GameObject.Find("EnemyParty").GetComponent<B_EnemyParty>();
        light2D = GetComponent<Light2D>();

        transitionAnimation.SetTrigger("Entered");

        C_Spawns.Add(GameObject.Find("C_Spawn1"));
        C_Spawns.Add(GameObject.Find("C_Spawn2"));
        C_Spawns.Add(GameObject.Find("C_Spawn3"));

        spawnIndex = 0;
        this.gameObject.transform.position = C_Spawns[spawnIndex].transform.position;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            spawnIndex++;
            // Starting from 0, the first touch makes spawnIndex 1, so this test fails and the else
            // branch runs at once.
            if (spawnIndex < 1)
            {
                this.gameObject.transform.position = C_Spawns[spawnIndex].transform.position;
            }
            else
            {
                foreach (GameObject enemy in enemies)
                {
                    enemy.GetComponent<B_SingleEnemy>().currentHealth = -1;
                }

                DialogueManager.StartConversation(speech);
                Time.timeScale= 0;
                gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1);
                // NewHP's first wait uses scaled time, so with timeScale at 0 it continues only
                // after something raises timeScale again.
                StartCoroutine(NewHP());
            }
        }
    }

    IEnumerator NewHP()
    {
        yield return new WaitForSeconds(0.1f);
        enemyParty.Killem();
        Time.timeScale = 0;
        gameObject.GetComponent<SpriteRenderer>().enabled = false;
        memberYouSave.enabled= true;
        greenMember.maxHealth += hpIncrease;
        greenMember.currentHealth = greenMember.maxHealth;
        light2D.enabled= false;
        FindObjectOfType<B_PlayerIconHandler>().RefreshAllBars();

        particles.Play();
        particleLight.enabled = true;

        // Grows the bar's x scale by 0.01 every 0.07 real seconds until it passes ogSize +
        // increaseAmount. An increase of 0.3 takes about 31 steps, or roughly 2.2 seconds, and it
        // keeps going while the game is paused.
        while (healthBar.transform.localScale.x <= ogSize + increaseAmount)
        {
            healthBar.transform.localScale = new Vector3(healthBar.transform.localScale.x + 0.01f, healthBar.transform.localScale.y, healthBar.transform.localScale.z);
            yield return new WaitForSecondsRealtime(0.07f);
        }

        particleLight.enabled = false;
        particles.Stop();
        victory = 4;
        Time.timeScale = 1;
    }

    private void StartSpeech()
    {
        DialogueManager.StartConversation(part1Speech);
        Time.timeScale = 0;
        victory = 2;
    }

    /// <summary>
    /// Fixed steps follow scaled time, so none of these states advance while a speech holds
    /// timeScale at 0.
    /// </summary>
    private void FixedUpdate()
    {
        if(victory == 1)
        {
            FindObjectOfType<B_PlayerParty>().AssignDamageToWholeParty(0);
            victory = 0;
        }
        if (victory == 2)
        {
            this.gameObject.GetComponent<BoxCollider2D>().enabled = true;
            this.gameObject.GetComponent<SpriteRenderer>().enabled = true;
            this.gameObject.GetComponent<Light2D>().enabled = true;
            victory = 0;
        }


        // Each fixed step lowers every finger's vertical speed by 0.1 and clears its horizontal
        // speed. Below bounceYPosition the finger is kicked up at 2, which gives a repeating
        // bounce. On the step where victory is 4, this block runs before the fingers are
        // activated.
        if (victory >= 3)
        {
            foreach(GameObject g in fingers)
            {
                g.GetComponent<Rigidbody2D>().velocity = new Vector2(0,g.GetComponent<Rigidbody2D>().velocity.y-0.1f);

                if(g.transform.position.y < bounceYPosition)
                {
                    g.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 2);
                }
            }
        }

        if(victory >= 4)
        {
            foreach (GameObject g in fingers)
            {
                g.SetActive(true);
            }
            elevator.SetActive(true);
            gameObject.GetComponent<BoxCollider2D>().enabled = false;
            // Dropping to 3 makes the activation run only once, while the bounce above keeps
            // running every step.
            victory = 3;
            greenMember.currentHealth = greenMember.maxHealth;
        }
    }
}
