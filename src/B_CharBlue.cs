using UnityEngine;

public class B_CharBlue : B_PartyMember
{
    //spell: a spell effect travels from this member to the targeted enemy, which takes attackValue
    public void UseAbility()
    {
        animator.SetBool("isAttacking", true);
        SfxManager.sfxManager.PlayOneShot(dealDamageSound);

        //the enemy's position is taken first, the list of alive enemies shrinks on a kill
        Vector3 enemyPosition = enemyParty.GetEnemyTransform().position;
        // The spell flies from this member to the position read before the damage, which still
        // holds after a kill.
        B_EffectHandler.CreateSpell(transform.position, enemyPosition);
        DealDamageToEnemies(attackValue);

        StartCoroutine(BackToIdle(backToIdleAnimationTime));
    }
}
