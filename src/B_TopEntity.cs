using UnityEngine;
using Cinemachine;

//a script that basically all other enemy and character scripts inherit from
public class B_TopEntity : MonoBehaviour
{
    //health of entity
    public float maxHealth, currentHealth;
    [SerializeField] protected string takeDamageSound;
    [SerializeField] protected string dealDamageSound;
    public bool isDead;
    [SerializeField] protected bool facingLeft;
    protected Vector3 startPosition;

    //called when taking damage
    public virtual void TakeDamage(float amount)
    {
        //damage is taken from current health
        currentHealth -= amount;

        //damage popup effect appears at entity position
        B_EffectHandler.CreateDmgPopup(transform.position, amount, new Color(0.9f, 0.3f, 0.3f), new Color(1.0f, 0.55f, 0.00f));

        //if current health is below or equal to 0, entity dies
        if (currentHealth <= 0)
        {
            //current health can maximally decrease to 0
            currentHealth = 0;
            // A dead entity hit again drops below zero, is clamped and runs Die again. The popup
            // above shows the full amount, not the clamped loss.
            Die();
        }
    }

    //called when healed
    public void Heal(float amount)
    {
        //healing popup effect appears at entity position
        B_EffectHandler.CreateDmgPopup(transform.position, amount, new Color(0.3f, 0.9f, 0.3f), new Color(0.02f, 0.3f, 0.02f));

        //heal amount is added to current health
        currentHealth += amount;

        //current health can maximally be equal to max health
        if (currentHealth > maxHealth)
        {
            // The popup shows the requested amount even when clamping heals less. isDead is not
            // checked, so a dead entity's health can rise.
            currentHealth = maxHealth;
        }
    }

    //called when hp is at 0
    private void Die()
    {
        isDead = true;

        // Only members under an object named PlayerParty that have a revive ball spawn one; any
        // other entity just gets isDead set.
        if(gameObject.transform.parent != null && gameObject.transform.parent.name == "PlayerParty" && gameObject.GetComponent<B_PartyMember>().reviveBall != null)
        {
            // Every orb tagged Orb in the scene is removed when a party member dies.
            foreach (GameObject orb in GameObject.FindGameObjectsWithTag("Orb"))
            {
                orb.GetComponent<B_Orb>().KillIt();
            }

            // Unparented so the revive ball no longer follows the dead member's transform.
            if (gameObject.GetComponent<B_PartyMember>().reviveBall.transform.parent != null)
            {
                gameObject.GetComponent<B_PartyMember>().reviveBall.transform.parent = null;
            }

            gameObject.GetComponent<B_PartyMember>().reviveBall.SetActive(true);
            gameObject.GetComponent<B_PartyMember>().reviveBall.transform.localScale = new Vector3(1, 1, 10);
            // Red maps to 1, green to 2 and blue to 3; any other colour leaves nmbr unchanged.
            if(gameObject.GetComponent<B_PartyMember>().b_color == "red")
            {
                gameObject.GetComponent<B_PartyMember>().reviveBall.GetComponent<B_Reviveball>().nmbr = 1;
            }
            if (gameObject.GetComponent<B_PartyMember>().b_color == "green")
            {
                gameObject.GetComponent<B_PartyMember>().reviveBall.GetComponent<B_Reviveball>().nmbr = 2;
            }
            if (gameObject.GetComponent<B_PartyMember>().b_color == "blue")
            {
                gameObject.GetComponent<B_PartyMember>().reviveBall.GetComponent<B_Reviveball>().nmbr = 3;
            }
            // Looked up by name on each death, so an object named OrbHandler must be in the scene.
            GameObject.Find("OrbHandler").GetComponent<B_OrbHandler>().recentDeath = gameObject;
        }
    }
}
