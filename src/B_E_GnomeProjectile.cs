/*
 * Spike projectile that remembers where it started, can be launched with an impulse and damages
 * the player on trigger contact. The methods marked for animation toggle its collider and send it
 * back.
 */
using UnityEngine;

public class B_E_GnomeProjectile : MonoBehaviour
{
    public Vector2 startPosition;
    private Rigidbody2D RB;
    public float shootForce;
    public float amountOfDamage;

    private PolygonCollider2D polyCollider;

    // Start is called before the first frame update
    void Start()
    {
        startPosition = transform.position;
        RB = GetComponent<Rigidbody2D>();
        polyCollider = GetComponent<PolygonCollider2D>();
    }

    public void ShootSpikeProjectile()
    {
        // Only the right vector is scaled: with a shootForce of 5 the impulse is up + 5 × right.
        RB.AddForce(transform.up + transform.right * shootForce, ForceMode2D.Impulse);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            GameObject.FindObjectOfType<B_PlayerParty>().AssignDamageToPartyMember(amountOfDamage);
        }
    }

    //animation
    public void DisableProjectileCollision()
    {
        polyCollider.enabled = false;
    }

    //animation
    public void EnableProjectileCollision()
    {
        polyCollider.enabled = true;
    }

    //animation
    public void ReturnSpikes()
    {
        // Returns to the position captured in Start and drops any leftover velocity.
        transform.position = startPosition;
        RB.velocity = Vector2.zero;
    }
}
