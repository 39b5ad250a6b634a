/*
 * Trigger on a stealer's child: if the player enters while the parent carries an orb, it calls
 * DropIt. Each frame it keeps its starting z angle and sets y to 0 or 180 from the sign of the
 * parent rotation's quaternion z component.
 */
using UnityEngine;

public class B_OrbStealerHitBox : MonoBehaviour
{
    private float initialZRotation;
    private B_OrbStealer2 stealer2;

    void Awake()
    {
        initialZRotation = transform.eulerAngles.z;
        stealer2 = GetComponentInParent<B_OrbStealer2>();
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player" && stealer2.hasTakenOrb == true)
        {
            stealer2.DropIt();
        }
    }
    private void Update()
    {
        Vector3 currentEulerAngles = transform.eulerAngles;
        if (transform.parent.rotation.z > 0)
            transform.rotation = Quaternion.Euler(currentEulerAngles.x, 0, initialZRotation);
        else
            transform.rotation = Quaternion.Euler(currentEulerAngles.x, 180, initialZRotation);
    }
}
