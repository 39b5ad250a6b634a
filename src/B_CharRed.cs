using UnityEngine;

public class B_CharRed : B_PartyMember
{
    //sword attack: deals attackValue to the targeted enemy with a sword slash at it
    public void UseAbility()
    {
        animator.SetBool("isAttacking", true);
        SfxManager.sfxManager.PlayOneShot(dealDamageSound);

        //the enemy's position is taken first, the list of alive enemies shrinks on a kill
        Vector3 enemyPosition = enemyParty.GetEnemyTransform().position;
        DealDamageToEnemies(attackValue);
        // The slash goes to the position read before the damage, which still holds if the hit
        // kills.
        B_EffectHandler.CreateSwordslash(enemyPosition);

        StartCoroutine(BackToIdle(backToIdleAnimationTime));
    }
}
