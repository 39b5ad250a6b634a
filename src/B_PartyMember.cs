/*
 * Party member for battles, built on B_TopEntity. Start finds both parties, the orb handler and
 * the Animator on the third child, and records startPosition. Attacks route damage to the enemy
 * party and play a short lunge that returns to startPosition. Hits set animator flags that
 * BackToIdle clears after 0.1 s of unscaled time.
 */
using System.Collections;
using UnityEngine;

public class B_PartyMember : B_TopEntity
{

    public GameObject reviveBall;

    public string b_color;
    public float attackValue;
    public float attackMovementSpeed;


    protected B_PlayerParty playerParty;
    protected B_EnemyParty enemyParty;
    protected B_OrbHandler orbHandler;

    [SerializeField] protected float attackAnimationDistance;
    [SerializeField] protected float backToIdleAnimationTime = 1;

    public Animator animator;


    public virtual void Start()
    {
        playerParty = GameObject.Find("PlayerParty").GetComponent<B_PlayerParty>();
        enemyParty = GameObject.Find("EnemyParty").GetComponent<B_EnemyParty>();
        startPosition = gameObject.transform.position;
        orbHandler = GameObject.Find("OrbHandler").GetComponent<B_OrbHandler>();
        animator = transform.GetChild(2).GetComponent<Animator>();
    }

    /// <summary>
    /// Looks up EnemyParty by name on every call, then starts the lunge coroutine.
    /// </summary>
    public void DealDamageToEnemies(float amount)
    {
        GameObject.Find("EnemyParty").GetComponent<B_EnemyParty>().AssignDamage(amount);
        Debug.Log(name + " Dealt " + amount + " of damage.");
        StartCoroutine(attackMovement());

    }

    /// <summary>
    /// base.TakeDamage runs first so isDead already reflects this hit. BackToIdle later clears
    /// isTakingDamage but leaves isDead set.
    /// </summary>
    public override void TakeDamage(float amount)
    {
        base.TakeDamage(amount);
        animator.SetBool("isTakingDamage", true);
        if (isDead)
        {
            animator.SetBool("isDead", true);
        }
        StartCoroutine(BackToIdle(0.1f));

    }

    /// <summary>
    /// Moves 0.1 × attackMovementSpeed units per second of unscaled time, so it still runs while
    /// timeScale is 0. It moves in the facingLeft direction until it is attackAnimationDistance
    /// from startPosition, then snaps back. Example: speed 20 gives 2 units/s, so a distance of 1
    /// takes about 0.5 s; a distance of 0 or less only snaps back.
    /// </summary>
    public IEnumerator attackMovement()
    {

        float moveLength = 0;
        Vector3 currentPosition = this.gameObject.transform.position;
        while (moveLength < attackAnimationDistance)
        {
            if (facingLeft == true)
            {
                this.gameObject.transform.position += new Vector3(-0.1f, 0, 0) * Time.unscaledDeltaTime * attackMovementSpeed;
                currentPosition = this.gameObject.transform.position;
            }
            if (facingLeft != true)
            {
                gameObject.transform.position += new Vector3(0.1f, 0, 0) * Time.unscaledDeltaTime * attackMovementSpeed;
                currentPosition = gameObject.transform.position;
            }

            moveLength = Vector3.Distance(currentPosition, startPosition);
            yield return null;
        }
        gameObject.transform.position = startPosition;
    }

    /// <summary>
    /// Counts unscaled frame time until the delay passes, then clears both the attacking and the
    /// damage animator flags.
    /// </summary>
    protected IEnumerator BackToIdle(float TimeToGetBackToIdleAnimation)
    {
        float timer = 0;
        while (timer < TimeToGetBackToIdleAnimation)
        {
            timer += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }
        animator.SetBool("isAttacking", false);
        animator.SetBool("isTakingDamage", false);

    }





}
