/*
 * Pauses platforming to open a tactical menu and restores play afterwards. Start caches the
 * player, input, fade controller, attack buttons and the three party members, and records each
 * member's label colour and the colours of its child sprites so they can be restored later.
 * StartTacticalMenu fades the screen, freezes time, shows the buttons and greys out or relights
 * each member through PartyAttackButtonCheck. PlatformingUnpause reverses this and starts the
 * player's blinking and cooldown coroutines. Start must have run before either entry point, since
 * both use the cached references.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.ParticleSystemJobs;
using UnityEngine.UIElements;
using Color = UnityEngine.Color;
using System.Collections.Generic;

public class B_TacticalMenu : MonoBehaviour
{

    private B_Player player;
    private PlayerInput playerInput;
    private B_UIcontroller UI;

    private GameObject[] attackButtons;

    private B_CharGreen greenMember;
    private B_CharRed redMember;
    private B_CharBlue blueMember;

    private Color RedMemberOGColor;
    private Color BlueMemberOGColor;
    private Color GreenMemberOgColor;

    private B_AttackbuttonEffects redMemberBlingEffect;
    private B_AttackbuttonEffects blueMemberBlingEffect;
    private B_AttackbuttonEffects greenMemberBlingEffect;

    private SpriteRenderer[] redMemberChildSpriteRend;
    private SpriteRenderer[] blueMemberChildSpriteRend;
    private SpriteRenderer[] greenMemberChildSpriteRend;

    /// <summary>
    /// Each colour list runs parallel to the SpriteRenderer list of the same member: index i holds
    /// the colour captured in Start for renderer i, so both lists are filled together.
    /// </summary>
    private List<Color> redMemberOriginalColor = new List<Color>();
    private List<Color> blueMemberOriginalColor = new List<Color>();
    private List<Color> greenMemberOriginalColor = new List<Color>();

    private List<SpriteRenderer> redMemberSpriteRenderers = new List<SpriteRenderer>();
    private List<SpriteRenderer> blueMemberSpriteRenderers = new List<SpriteRenderer>();
    private List<SpriteRenderer> greenMemberSpriteRenderers = new List<SpriteRenderer>();

    private Color darkText;

    void Start()
    {
        playerInput = FindObjectOfType<PlayerInput>();
        player = FindObjectOfType<B_Player>();
        UI = FindObjectOfType<B_UIcontroller>();
        // FindGameObjectsWithTag returns only active objects, so the buttons must be active when
        // Start runs. They are hidden right after, until the menu opens.
        attackButtons = GameObject.FindGameObjectsWithTag("AttackButton");
        greenMember = FindObjectOfType<B_CharGreen>();
        redMember = FindObjectOfType<B_CharRed>();
        blueMember = FindObjectOfType<B_CharBlue>();
        RedMemberOGColor = redMember.gameObject.GetComponentInChildren<TextMeshPro>().color;
        BlueMemberOGColor = blueMember.gameObject.GetComponentInChildren<TextMeshPro>().color;
        GreenMemberOgColor = greenMember.gameObject.GetComponentInChildren<TextMeshPro>().color;
        redMemberBlingEffect = redMember.gameObject.GetComponentInChildren<B_AttackbuttonEffects>();
        greenMemberBlingEffect = greenMember.gameObject.GetComponentInChildren<B_AttackbuttonEffects>();
        blueMemberBlingEffect = blueMember.gameObject.GetComponentInChildren<B_AttackbuttonEffects>();
        redMemberChildSpriteRend = redMember.gameObject.GetComponentsInChildren<SpriteRenderer>();
        blueMemberChildSpriteRend = blueMember.gameObject.GetComponentsInChildren<SpriteRenderer>();
        greenMemberChildSpriteRend = greenMember.gameObject.GetComponentsInChildren<SpriteRenderer>();
        // Opaque dark grey used for the label of a member who can't act.
        darkText = new Color(0.25f, 0.25f, 0.25f, 1f);

        foreach (GameObject button in attackButtons)
        {
            button.SetActive(false);
        }

        foreach (var spriteRend in redMemberChildSpriteRend)
        {
            // The renderer named after the member itself is skipped, so only child sprites are
            // greyed and restored. The name must match the scene object exactly.
            if (!spriteRend.name.Equals("RedMember"))
            {
                redMemberOriginalColor.Add(spriteRend.color);
                redMemberSpriteRenderers.Add(spriteRend);
            }
        }
        foreach (var spriteRend in blueMemberChildSpriteRend)
        {
            if (!spriteRend.name.Equals("BlueMember"))
            {
                blueMemberOriginalColor.Add(spriteRend.color);
                blueMemberSpriteRenderers.Add(spriteRend);
            }
        }
        foreach (var spriteRend in greenMemberChildSpriteRend)
        {
            if (!spriteRend.name.Equals("GreenMember"))
            {
                greenMemberOriginalColor.Add(spriteRend.color);
                greenMemberSpriteRenderers.Add(spriteRend);
            }
        }
    }

    public void StartTacticalMenu()
    {
        // FadeToBlack advances on unscaled time, so it keeps animating after PlatformingPause sets
        // Time.timeScale to 0.
        StartCoroutine(UI.FadeToBlack());
        PlatformingPause();
        playerInput.SwitchCurrentActionMap("TacticalMenu");
    }

    private void PlatformingPause()
    {
        // With time scale at 0, physics and scaled-time movement stop while the menu is open.
        Time.timeScale = 0f;
        B_ATBBarAnimation.PlayATBBarAnimation();

        player.invulnerable = true;
        foreach (var button in attackButtons)
        {
            button.SetActive(true);
        }

        // The members are checked after every button has been switched on, so a member who can't
        // act has its bling effect object turned back off.
        PartyAttackButtonCheck("Red");
        PartyAttackButtonCheck("Blue");
        PartyAttackButtonCheck("Green");
    }
    
    /// <summary>
    /// Restores time, input and button state, fades out at speed 0.75, and leaves the player
    /// invulnerable while the Blinking and InvulnerableCooldown coroutines run.
    /// </summary>
    public void PlatformingUnpause()
    {
        B_ATBBarAnimation.ATBBarAnimationDone();
        Time.timeScale = 1f;
        player.invulnerable = false;
        foreach (var button in attackButtons)
        {
            button.SetActive(false);
        }
        playerInput.SwitchCurrentActionMap("PlayerPlatform");
        StartCoroutine(UI.FadeOutOfBlack(0.75f));
        player.invulnerable = true;
        StartCoroutine(player.Blinking());
        StartCoroutine(player.InvulnerableCooldown());
    }

    /// <summary>
    /// Takes exactly "Red", "Blue" or "Green"; any other string changes nothing. Red greys out only
    /// when dead, while Blue and Green also grey out when B_MpBar.CanUseMp() returns false. Greying
    /// hides the bling object, darkens the label, pauses the child particle system and paints the
    /// child sprites gray. The other branch restores the colours saved in Start, plays the
    /// particles and starts the bling animation.
    /// </summary>
    private void PartyAttackButtonCheck(string characterColor)
    {
        if (characterColor == "Red")
        {
            if (redMember.isDead)
            {
                redMemberBlingEffect.gameObject.SetActive(false);
                redMember.gameObject.GetComponentInChildren<TextMeshPro>().color = darkText;
                redMember.gameObject.GetComponentInChildren<ParticleSystem>().Pause();

                foreach (var spriteRend in redMemberSpriteRenderers)
                {
                    spriteRend.color = Color.gray;
                }
            }
            else
            {
                redMember.gameObject.GetComponentInChildren<TextMeshPro>().color = RedMemberOGColor;
                redMember.gameObject.GetComponentInChildren<ParticleSystem>().Play();
                redMemberBlingEffect.PlayBlingAnimation();

                for (int i = 0; i < redMemberSpriteRenderers.Count; i++)
                {
                    // This restore by matching index depends on the two lists having been filled
                    // in the same loop in Start.
                    redMemberSpriteRenderers[i].color = redMemberOriginalColor[i];
                }
            }
        }
        if (characterColor == "Blue")
        {
            if (blueMember.isDead || !B_MpBar.CanUseMp())
            {
                blueMemberBlingEffect.gameObject.SetActive(false);
                blueMember.gameObject.GetComponentInChildren<TextMeshPro>().color = darkText;
                blueMember.gameObject.GetComponentInChildren<ParticleSystem>().Pause();
                foreach (var spriteRend in blueMemberSpriteRenderers)
                {
                    spriteRend.color = Color.gray;
                }
            }
            else
            {
                blueMember.gameObject.GetComponentInChildren<TextMeshPro>().color = BlueMemberOGColor;
                blueMember.gameObject.GetComponentInChildren<ParticleSystem>().Play();
                blueMemberBlingEffect.PlayBlingAnimation();
                for (int i = 0; i < blueMemberSpriteRenderers.Count; i++)
                {
                    blueMemberSpriteRenderers[i].color = blueMemberOriginalColor[i];
                }

            }
        }
        if (characterColor == "Green")
        {
            if (greenMember.isDead || !B_MpBar.CanUseMp())
            {
                greenMemberBlingEffect.gameObject.SetActive(false);
                greenMember.gameObject.GetComponentInChildren<TextMeshPro>().color = darkText;
                greenMember.gameObject.GetComponentInChildren<ParticleSystem>().Pause();

                foreach (var spriteRend in greenMemberSpriteRenderers)
                {
                    spriteRend.color = Color.gray;
                }
            }
            else
            {
                greenMember.gameObject.GetComponentInChildren<TextMeshPro>().color = GreenMemberOgColor;
                greenMember.gameObject.GetComponentInChildren<ParticleSystem>().Play();
                greenMemberBlingEffect.PlayBlingAnimation();
                for (int i = 0; i < greenMemberSpriteRenderers.Count; i++)
                {
                    greenMemberSpriteRenderers[i].color = greenMemberOriginalColor[i];
                }
            }
        }
    }

    /// <summary>
    /// Input message handlers named after actions in the action maps. Both forward to the same
    /// U_PauseMenu call.
    /// </summary>
    private void OnPause()
    {
        U_PauseMenu.instance.OnPauseButtonPressed();
    }

    private void OnUnPause()
    {
        U_PauseMenu.instance.OnPauseButtonPressed();
    }
}
