/*
 * The party's side of a battle: it deals enemy damage to the red, green and blue members, runs a
 * member's ability from the tactical menu and declares victory or defeat. A death blocks orb
 * revival until something sets orbWillBeAlive again, an ability empties the orb count, and a won
 * battle adds one to quest1 on the next save. Start finds the members and helpers by object name
 * and type, so damage or abilities handled before Start would find them unset.
 */
using System.Collections.Generic;
using UnityEngine;

public class B_PlayerParty : MonoBehaviour, U_IDataPersistence
{
    //orbs can only be revived while this holds, a member's death sets it false
    public bool orbWillBeAlive = true;

    private B_CharRed redMember;
    private B_CharGreen greenMember;
    private B_CharBlue blueMember;
    private B_PartyMember[] members;

    private B_Player player;
    private B_PlayerIconHandler iconHandler;
    private B_OrbHandler orbHandler;
    private B_EnemyParty enemyParty;
    private B_TacticalMenu tacticalMenu;
    private B_VictoryScreen victoryScreen;

    private bool battleWon;

    void Start()
    {
        redMember = GameObject.Find("RedMember").GetComponent<B_CharRed>();
        greenMember = GameObject.Find("GreenMember").GetComponent<B_CharGreen>();
        blueMember = GameObject.Find("BlueMember").GetComponent<B_CharBlue>();
        members = new B_PartyMember[] { redMember, greenMember, blueMember };

        player = FindObjectOfType<B_Player>();
        iconHandler = FindObjectOfType<B_PlayerIconHandler>();
        orbHandler = GameObject.Find("OrbHandler").GetComponent<B_OrbHandler>();
        enemyParty = GameObject.Find("EnemyParty").GetComponent<B_EnemyParty>();
        tacticalMenu = FindObjectOfType<B_TacticalMenu>();
        victoryScreen = FindObjectOfType<B_VictoryScreen>();
    }

    //one random living member takes the damage
    public void AssignDamageToPartyMember(float amount)
    {
        // While the player is invulnerable the hit is dropped entirely, with no member chosen and
        // no bars refreshed.
        if (player.invulnerable)
        {
            return;
        }

        List<B_PartyMember> livingMembers = new List<B_PartyMember>();
        foreach (B_PartyMember member in members)
        {
            if (!member.isDead)
            {
                livingMembers.Add(member);
            }
        }
        if (livingMembers.Count == 0)
        {
            return;
        }

        // Random.Range with ints excludes the upper bound, so with two living members the index is
        // 0 or 1.
        DamageMember(livingMembers[Random.Range(0, livingMembers.Count)], amount);
        player.TakeDamage();
        iconHandler.RefreshAllBars();
        CheckForDefeat();
    }

    //every living member takes the damage
    public void AssignDamageToWholeParty(float amount)
    {
        foreach (B_PartyMember member in members)
        {
            if (!member.isDead)
            {
                DamageMember(member, amount);
            }
        }
        // Unlike the single hit, this ignores the player's invulnerability and does not call
        // player.TakeDamage.
        iconHandler.RefreshAllBars();
        CheckForDefeat();
    }

    private void DamageMember(B_PartyMember member, float amount)
    {
        member.TakeDamage(amount);
        if (member.isDead)
        {
            // Any death clears the flag, even while other members still live.
            orbWillBeAlive = false;
        }
    }

    private void CheckForDefeat()
    {
        foreach (B_PartyMember member in members)
        {
            if (!member.isDead)
            {
                return;
            }
        }
        // Reached only when the loop found no living member.
        U_PauseMenu.instance.DefeatScreen();
    }

    //called from the tactical menu: "Red", "Green" or "Blue"
    public void ActivateCharacterAbility(string color)
    {
        if (color == "Red")
        {
            if (redMember.isDead)
            {
                return;
            }
            redMember.UseAbility();
        }
        else if (color == "Green")
        {
            // Green and Blue need at least one mp and spend one; Red costs none.
            if (greenMember.isDead || !B_MpBar.CanUseMp())
            {
                return;
            }
            B_MpBar.UseMp();
            greenMember.UseAbility();
        }
        else if (color == "Blue")
        {
            if (blueMember.isDead || !B_MpBar.CanUseMp())
            {
                return;
            }
            B_MpBar.UseMp();
            blueMember.UseAbility();
        }
        else
        {
            // An unknown color returns before the orbs are reset.
            return;
        }

        //the ATB empties
        orbHandler.totalCollectedOrbs = 0;
        iconHandler.RefreshATBar();

        // When no enemies remain, the victory screen starts instead of the platforming resuming.
        if (enemyParty.currentAmountOfEnemies == 0)
        {
            Victory();
        }
        else
        {
            tacticalMenu.PlatformingUnpause();
        }
    }

    public void Victory()
    {
        battleWon = true;
        victoryScreen.StartVictoryScreen();
    }

    public void LoadData(U_GameData data)
    {
    }

    //a won battle moves the overworld on to its next phase
    public void SaveData(ref U_GameData data)
    {
        if (battleWon)
        {
            // The flag is cleared once counted, so later saves add nothing more for the same win.
            data.quest1 += 1;
            battleWon = false;
        }
    }
}
