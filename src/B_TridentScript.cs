/*
 * Turns a Rigidbody2D each physics step toward the object tagged Player, limited to rotationSpeed
 * degrees per second.
 */
using UnityEngine;

public class B_TridentScript : MonoBehaviour
{
    [SerializeField] private float rotationSpeed;

    private Rigidbody2D rb;
    private Vector2 targetDirection;
    private Transform playerTransform;

    private void Start()
    {
        playerTransform = GameObject.FindGameObjectWithTag("Player").transform;
        rb = GetComponent<Rigidbody2D>();
    }

    private void FixedUpdate()
    {
        RotateTowardsTarget();
    }

    private void RotateTowardsTarget()
    {
        targetDirection = (playerTransform.position - transform.position).normalized;
        // Keeping forward fixed and passing the player direction as up points the local up axis at
        // the player, so the turn stays about Z.
        Quaternion targetRotation = Quaternion.LookRotation(transform.forward, targetDirection);

        // Caps the turn per step; for example, a rotationSpeed of 90 with 0.02 s steps allows 1.8
        // degrees per call.
        Quaternion rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);
        rb.SetRotation(rotation);
    }
}
