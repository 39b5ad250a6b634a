/*
 * Damages the player on trigger contact. Shards flagged isButtFeather are also pushed along their
 * right axis when enabled and switch themselves off after four seconds.
 */
using UnityEngine;

public class B_E_DeerShard : MonoBehaviour
{
    public float amountOfDamage;
    public bool isButtFeather;
    private float speed = 250f;
    private float timer;

    private void OnEnable()
    {
        if (isButtFeather == true)
        {
            // The timer is reset on each enable, so every activation gets the full four seconds.
            timer = 0f;

            GetComponent<Rigidbody2D>().AddForce(transform.right * speed);

        }
    }

    private void Update()
    {
        if (isButtFeather == true)
        {
            timer += Time.deltaTime;
            if (timer > 4f)
            {
                gameObject.SetActive(false);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            GameObject.FindObjectOfType<B_PlayerParty>().AssignDamageToPartyMember(amountOfDamage);
        }
    }
}
