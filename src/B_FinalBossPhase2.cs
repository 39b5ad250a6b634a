/*
 * Runs the final boss's second phase as a series of steps keyed on battleProgress. On its first
 * physics step it applies zero damage to the party, kills every object tagged "Orb", opens the
 * boss conversation and freezes time. After that, each call to ActivateBoss acts on the current
 * battleProgress value: it starts ability handlers, revives orbs or ends in victory. Steps 6 to 8
 * also call Attack, which sets three animators attacking and starts BackToIdle. After one unscaled
 * second, BackToIdle fades the sprites and returns the animators to idle.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class B_FinalBossPhase2 : MonoBehaviour
{
    [SerializeField] private GameObject phase3Graphics;
    public B_SpriteDarknessController darknessController;
    public B_SpriteTransparencyController transparencyController;

    [SerializeField] Conversation finalBossConversation;
    [SerializeField] GameObject animator1;
    [SerializeField] GameObject animator2;
    [SerializeField] GameObject animator3;
    [SerializeField] B_PlayerParty playerParty;

    /// <summary>
    /// Set true inside the setup block, so the orb cleanup and conversation run only on the first
    /// FixedUpdate.
    /// </summary>
    bool hasMadeOrbsUncollectable;
    [SerializeField] private B_E_AbilityHandler abilityHandler1;
    [SerializeField] private B_E_AbilityHandler abilityHandler2;
    [SerializeField] private B_E_AbilityHandler abilityHandler3;

    /// <summary>
    /// Selects what ActivateBoss does; only 1, 5, 6, 7 and 8 act, and any other value makes the
    /// call do nothing.
    /// </summary>
    public int battleProgress;

    private void Start()
    {
        battleProgress = 0;
    }

    private void FixedUpdate()
    {
        if (!hasMadeOrbsUncollectable)
        {
            GameObject.FindObjectOfType<B_PlayerParty>().AssignDamageToWholeParty(0);

            hasMadeOrbsUncollectable = true;
            GameObject[] orbsInScene = GameObject.FindGameObjectsWithTag("Orb");

            foreach (GameObject go in orbsInScene)
            {
                go.GetComponent<B_Orb>().KillIt();
            }

            DialogueManager.StartConversation(finalBossConversation);
            // Scaled time stops here while the conversation runs, which is why BackToIdle counts
            // unscaled time.
            Time.timeScale = 0;
        }
    }

    public void ActivateBoss()
    {
        if (battleProgress == 1)
        {
            abilityHandler1.startShooting = true;
            Debug.Log("ACTIVATED");
        }

        if (battleProgress == 5)
        {
            GameObject[] orbsInScene = GameObject.FindGameObjectsWithTag("Orb");

            foreach (GameObject go in orbsInScene)
            {
                go.GetComponent<B_Orb>().dontCheckIt = false;
                // Set inside the loop, so with no orbs in the scene the party flag is left
                // unchanged.
                playerParty.orbWillBeAlive = true;
                go.GetComponent<B_Orb>().ReviveIt();
            }
        }

        if (battleProgress == 6)
        {
            Attack();

            // Hiding this object's own sprite and animator leaves phase3Graphics as the visible
            // boss from here on.
            GetComponent<SpriteRenderer>().enabled = false;
            GetComponent<Animator>().enabled = false;
            abilityHandler3.startShooting = true;
            phase3Graphics.SetActive(true);
        }

        if (battleProgress == 7)
        {
            Attack();
            abilityHandler2.startShooting = true;
        }

        if (battleProgress == 8)
        {
            Attack();
            playerParty.Victory();
        }
    }

    private void Attack()
    {
        animator1.GetComponent<Animator>().SetBool("isAttacking", true);
        animator2.GetComponent<Animator>().SetBool("isAttacking", true);
        animator3.GetComponent<Animator>().SetBool("isAttacking", true);

        // The slash appears one unit left of the boss and the heal one unit above the second
        // animator.
        B_EffectHandler.CreateSwordslash(transform.position - new Vector3(1, 0, 0));
        B_EffectHandler.CreateHealingEffect(animator2.transform.position + new Vector3(0, 1, 0));

        StartCoroutine(BackToIdle(1.0f));
    }

    private IEnumerator BackToIdle(float TimeToGetBackToIdleAnimation)
    {
        float timer = 0;

        while (timer < TimeToGetBackToIdleAnimation)
        {
            // Unscaled time lets the one-second wait finish even while Time.timeScale is 0.
            timer += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }

        darknessController.StartFadeToDark();
        transparencyController.StartFadeFromTransparent();

        animator1.GetComponent<Animator>().SetBool("isAttacking", false);
        animator2.GetComponent<Animator>().SetBool("isAttacking", false);
        animator3.GetComponent<Animator>().SetBool("isAttacking", false);
    }
}
