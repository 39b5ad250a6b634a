using UnityEngine;

public class B_CharGreen : B_PartyMember
{
    //how long the healing effect is shown
    public float effectTime;

    //heal: every living member of the party is healed by attackValue
    public void UseAbility()
    {
        animator.SetBool("isAttacking", true);

        B_EffectHandler.CreateHealingEffect(transform.position);
        foreach (B_PartyMember member in playerParty.gameObject.GetComponentsInChildren<B_PartyMember>())
        {
            // Dead members are skipped, so a heal never brings one back.
            if (!member.isDead)
            {
                member.Heal(attackValue);
            }
        }
        // All bars are redrawn once, after every heal is applied.
        FindObjectOfType<B_PlayerIconHandler>().RefreshAllBars();

        StartCoroutine(BackToIdle(backToIdleAnimationTime));
    }
}
