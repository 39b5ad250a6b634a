/*
 * Platformer controller fed by PlayerInput messages. The input handlers only store state such as
 * moveVector, downPressed and dash flags, and FixedUpdate turns that state into Rigidbody2D
 * forces. Those forces include a quadratic drag, air control scaling and a fixed-velocity dash.
 * Three short downward raycasts decide grounding, which refills the dash, the jump window and
 * drop-through. Damage starts a timed invulnerability with blinking, and the letter actions
 * trigger party abilities by colour.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using Cinemachine;
using UnityEngine.Playables;

public class B_Player : MonoBehaviour
{
    [SerializeField] private DialogueManager dialogueManager;
    private Vector2 moveVector = Vector2.zero;
    [SerializeField] private float blinkSpeed;
    [SerializeField] private Transform rigTransform;

    [SerializeField] private ParticleSystem clouds;

    /// <summary>
    /// While held, a jump press advances dialogue instead of jumping.
    /// </summary>
    private bool downPressed;
    private bool canDropThrough;

    public float invulnerabilityTime = 2;


    private float dragMultiplier = 3;
    public float dashTime;
    [HideInInspector] public bool isDashing = false;
    [HideInInspector] public bool invulnerable = false;
    /// <summary>
    /// Refilled by any grounded FixedUpdate, so only one dash is possible per airtime.
    /// </summary>
    private bool canDash;


    [SerializeField] public float gravityScaleJump;
    [SerializeField] public float gravityScaleStopJump;
    [SerializeField] public float gravityScaleDefault;


    [SerializeField] public float dashSpeed;

    public bool spacePressed = false;
    public bool collecting = false;
    SpriteRenderer spriteRenderer;
    /// <summary>
    /// Static, assigned in each Awake, so the last B_Player to wake owns it.
    /// </summary>
    public static PlayerInput PlayerInput;

    Vector2 dragVector;
    Rigidbody2D rb;
    [SerializeField] public float moveForce;
    [SerializeField] public float onAirMultiplier;
    /// <summary>
    /// 1 on ground and onAirMultiplier in the air; it scales moveForce, not the jump.
    /// </summary>
    private float jumpForceMultiplier;
    [HideInInspector] public float startMoveForce;

    public float jumpForce;
    /// <summary>
    /// Set to 0.05 each grounded physics step and counted down in Update; a jump works only while
    /// it is positive, which gives a short grace after leaving a ledge.
    /// </summary>
    float jumpTimer = 0;
    public bool isJumping;
    public bool isMoving;
    public bool facingRight;


    public LayerMask platformMask;
    ParticleSystem ps;
    ParticleSystem.EmissionModule emissionModule;
    private float originalEmissionrate;


    Animator animator;

    private Vector3 originalScale;
    private Vector3 flippedScale;



    public Vector2 navigationVector;

    B_PlayerParty playerParty;
    B_TacticalMenu tacticalMenu;



    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        rb = GetComponent<Rigidbody2D>();
        startMoveForce = moveForce;
        animator = GetComponentInChildren<Animator>();
        PlayerInput = GetComponent<PlayerInput>();

    }


    private void Start()
    {
        platformMask = LayerMask.GetMask("Platforms");
        ps = transform.GetChild(0).gameObject.GetComponent<ParticleSystem>();
        emissionModule = ps.emission;
        // The starting emission rate is saved so the dust can be switched back on after being
        // zeroed.
        originalEmissionrate = emissionModule.rateOverTime.constant;
        originalScale = transform.localScale;
        flippedScale = new Vector3(-originalScale.x, originalScale.y, originalScale.z);

        tacticalMenu = FindObjectOfType<B_TacticalMenu>();
        playerParty = FindObjectOfType<B_PlayerParty>();
    }

    private void Update()
    {
        jumpTimer -= Time.deltaTime;
    }

    void FixedUpdate()
    {
        if (facingRight == true)
        {
            transform.localScale = originalScale;
        }
        else
        {
            transform.localScale = flippedScale;
        }
        // Dashing overrides all forces with a constant horizontal velocity and zero gravity;
        // StopDash restores gravityScaleDefault.
        if (isDashing == true)
        {
            if (facingRight == true)
            {
                rb.velocity = new Vector2(dashSpeed, 0);
            }
            else
            {
                rb.velocity = new Vector2(dashSpeed * -1, 0);
            }

            animator.SetBool("isFalling", true);
            rb.gravityScale = 0;
        }
        else
        {
            // Dust only shows when horizontal speed exceeds 0.1 and vertical speed is under 1,
            // that is, when running on a surface.
            if (Mathf.Abs(rb.velocity.x) > 0.1f)
            {
                if (Mathf.Abs(rb.velocity.y) < 1)
                {
                    emissionModule.rateOverTime = originalEmissionrate;
                }
                else
                {
                    emissionModule.rateOverTime = 0;
                }
            }

            else
            {
                emissionModule.rateOverTime = 0;
            }

            // Drag opposes motion with magnitude (vx² + 1) × 3; the +1 keeps drag at low speed.
            // Example: vx = 2 gives a force of -15.
            if (rb.velocity.x > 0)
                dragVector = new Vector2(-Mathf.Pow(rb.velocity.x, 2) - 1f, 0) * dragMultiplier;
            else if (rb.velocity.x < 0)
                dragVector = new Vector2(Mathf.Pow(rb.velocity.x, 2) + 1f, 0) * dragMultiplier;
            else
                dragVector = Vector2.zero;

            if (rb.velocity.y > 15)
            {
                rb.AddForce(Vector2.down * 100); //this is to make the player stop if they hit the ceiling, so they wont infinitely ascent.
            }

            // Once falling, gravity returns to default, ending both the jump and the short-hop
            // gravity.
            if (rb.velocity.y < 0)
            {
                rb.gravityScale = gravityScaleDefault;
            }

            // Rays of length 0.5 point straight down and about 17° to either side, so the player
            // counts as grounded near a ledge edge.
            RaycastHit2D testRay = Physics2D.Raycast(transform.position, Vector2.down, 0.5f, platformMask);
            RaycastHit2D testRay2 = Physics2D.Raycast(transform.position, Vector2.down - (Vector2.right * 0.3f), 0.5f, platformMask);
            RaycastHit2D testRay3 = Physics2D.Raycast(transform.position, Vector2.down + (Vector2.right * 0.3f), 0.5f, platformMask);
            if (testRay.collider == null && testRay2.collider == null && testRay3.collider == null && rb.velocity.y < 0)
            {
                animator.SetBool("isFalling", true);
            }
            else
            {
                animator.SetBool("isFalling", false);
            }

            if (testRay.collider != null || testRay2.collider != null || testRay3.collider != null)
            {
                canDash = true;
                jumpTimer = 0.05f;
                jumpForceMultiplier = 1;
                canDropThrough = true;
            }
            else
            {
                canDropThrough = false;
                jumpForceMultiplier = onAirMultiplier;

            }
            // Example: startMoveForce 10 with onAirMultiplier 0.5 gives 5 in the air.
            moveForce = startMoveForce * jumpForceMultiplier;


            //controlling the character
            rb.AddForce(moveVector * moveForce + dragVector); //adding the movement, and the drag force.

        }
    }

    private void OnPlatformMove(InputValue value)
    {
        moveVector = value.Get<Vector2>();
        animator.SetFloat("horizontalMovement", moveVector.x);
        // Facing changes only on non-zero x, so pure vertical input keeps the last facing.
        if (moveVector.y != 0 || moveVector.x != 0)
        {
            isMoving = true;
            if (moveVector.x < 0)
            {
                facingRight = false;
            }
            else if (moveVector.x > 0)
            {
                facingRight = true;
            }

        }
        else
        {
            isMoving = false;
        }

    }

    private void OnJump(InputValue value)
    {
        if (!downPressed && Time.timeScale > 0f)
        {
            // A press of 1 or more starts a jump; release sends the else branch.
            if (value.Get<float>() >= 1)
            {
                spacePressed = true;
                if (jumpTimer > 0)
                {
                    rb.gravityScale = gravityScaleJump;
                    isJumping = true;
                    Invoke("SetJumpingBooleanToFalse", 0.1f);
                    rb.AddForce(transform.up * jumpForce); //adding a buffer in the code so we dont keep jumping because the player will colide with the platform
                    // A negative timer blocks a second jump until a grounded step sets it again.
                    jumpTimer = -0.1f;
                    animator.SetBool("isJumping", true);
                }
            }
            else
            {
                spacePressed = false;
                if (rb.velocity.y > 0)
                {
                    // Releasing while still rising switches to stop-jump gravity, which shortens
                    // the jump.
                    rb.gravityScale = gravityScaleStopJump;
                }
            }
        }

        else
        {
            // While down is held or the game is paused, a press advances visible dialogue instead.
            if (value.Get<float>() >= 1 && dialogueManager != null && dialogueManager.dialogueBox.visible)
            {
                dialogueManager.ReadNext();
            }
        }
    }

    private void OnDown(InputValue value)
    {
        if (value.Get<float>() >= 1)
        {
            downPressed = true;
        }
        else
        {
            downPressed = false;
        }
    }

    private void OnDrop()
    {
        // Only possible while grounded; SetOn restores the layer after 0.25 s.
        if (canDropThrough)
        {
            gameObject.layer = 18;//ignore platform layer
            Invoke("SetOn", 0.25f);
        }
    }
    private void SetOn()
    {
        gameObject.layer = 10;//platform layer


    }

    private void OnCollect()
    {
        // The dash takes its colour from the root sprite, puts alpha 0.5 on every rig sprite, and
        // uses up canDash until the player is grounded again.
        if (canDash && Time.timeScale > 0f)
        {
            clouds.Play();
            isDashing = true;

            Color color = spriteRenderer.color;
            color.a = 0.5f;
            foreach (Transform child in rigTransform)
            {
                if (child.GetComponent<SpriteRenderer>() != null)
                {
                    child.GetComponent<SpriteRenderer>().color = color;
                }
            }
            canDash = false;
            Invoke("StopDash", dashTime);
        }

    }

    void StopDash()
    {
        clouds.Stop();
        // Skips restoring opacity while invulnerable, so the blink effect is not overridden.
        if (!invulnerable)
        {
            Color color = spriteRenderer.color;
            color.a = 1;
            foreach (Transform child in rigTransform)
            {
                if (child.GetComponent<SpriteRenderer>() != null)
                {
                    child.GetComponent<SpriteRenderer>().color = color;
                }
            }
        }
        isDashing = false;
        rb.gravityScale = gravityScaleDefault;
    }

    void SetJumpingBooleanToFalse()
    {
        isJumping = false;
        animator.SetBool("isJumping", false);
    }

    public void TakeDamage()
    {
        invulnerable = true;
        StartCoroutine(Blinking());
        StartCoroutine(InvulnerableCooldown());
    }

    /// <summary>
    /// Clearing invulnerable ends the Blinking loop at its next check; this resets only the root
    /// sprite's alpha.
    /// </summary>
    public IEnumerator InvulnerableCooldown()
    {
        yield return new WaitForSeconds(invulnerabilityTime);
        clouds.Stop();
        invulnerable = false;
        var invulnerableColor = spriteRenderer.color;
        invulnerableColor.a = 1;
        spriteRenderer.color = invulnerableColor;
    }


    /// <summary>
    /// Each cycle lasts 2 × blinkSpeed and ends at full alpha. Example: blinkSpeed 0.1 with
    /// invulnerabilityTime 2 gives about 10 cycles.
    /// </summary>
    public IEnumerator Blinking()
    {
        while (invulnerable)
        {
            Color blinkColor = spriteRenderer.color;
            blinkColor.a = 0.2f;
            foreach (Transform child in rigTransform)
            {
                if (child.GetComponent<SpriteRenderer>() != null)
                {
                    child.GetComponent<SpriteRenderer>().color = blinkColor;
                }
            }
            yield return new WaitForSeconds(blinkSpeed);
            blinkColor.a = 1;
            foreach (Transform child in rigTransform)
            {
                if (child.GetComponent<SpriteRenderer>() != null)
                {
                    child.GetComponent<SpriteRenderer>().color = blinkColor;
                }
            }
            yield return new WaitForSeconds(blinkSpeed);
        }
    }

    /// <summary>
    /// A triggers the green ability, S the blue one and D the red one.
    /// </summary>
    private void OnA()
    {
        print("Pressed A for attack");
        playerParty.ActivateCharacterAbility("Green");
    }

    private void OnS()
    {
        print("Pressed S for attack");
        playerParty.ActivateCharacterAbility("Blue");
    }

    private void OnD()
    {
        print("Pressed D for attack");
        playerParty.ActivateCharacterAbility("Red");
    }

    private void OnPause()
    {
        U_PauseMenu.instance.OnPauseButtonPressed();
    }

    private void OnUnPause()
    {
        U_PauseMenu.instance.OnCancelButtonPressed();
    }




}
