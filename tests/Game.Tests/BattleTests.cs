/*
 * Builds the battle scene in code with Host.Build, then drives it with touches, key sends and
 * timed runs, checking health, bars, effects, time scale and the input action map after each step.
 * The constructor resets Host and points its data path at a new temporary folder, so one test's
 * save file is never seen by another. Battle has to run before any other step, because every field
 * (player, party, members, orbs, enemies, screens) stays null until it does. The helpers below
 * find parts of that scene by name and child index, so Battle and Member must keep the layout they
 * read.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using UnityStandIn;
using Xunit;
using static PlatformingTests;
using static Scenes;

public class BattleTests
{
    /// <summary>
    /// A Guid in the folder name gives each test instance its own save location. The victory test
    /// writes save.json here before the battle and reads it back afterwards.
    /// </summary>
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "BattleTests-" + Guid.NewGuid());
    B_Player player;
    PlayerInput input;
    B_PlayerParty party;
    B_PartyMember red, green, blue;
    B_OrbHandler orbHandler;
    B_Orb[] orbs;
    B_SingleEnemy[] enemies;
    GameObject atBar, mpBar, black, enrage;
    B_VictoryScreen victory;
    U_PauseMenu pause;

    public BattleTests()
    {
        Host.Reset();
        Host.DataPath = dataPath;
    }

    // The battle scene (StrategyMenuSoltemex): party, bars, orbs, tactical menu, enemies, effects, pause and victory screens.
    void Battle(int mp, bool fullATB, params float[] enemyHealth)
    {
        // mp sets the MP bar's maximum. fullATB starts the orb count at the target, and each
        // enemyHealth value builds one enemy with that much health.
        Host.Build(() =>
        {
            player = Player(Vector3.zero);
            player.GetComponent<Rigidbody2D>().gravityScale = player.gravityScaleDefault = 0; // it floats where it is put
            input = player.GetComponent<PlayerInput>();
            party = new GameObject("PlayerParty").AddComponent<B_PlayerParty>();
            red = Member<B_CharRed>("Red", 10);
            green = Member<B_CharGreen>("Green", 20);
            blue = Member<B_CharBlue>("Blue", 5);
            ((B_CharGreen)green).effectTime = 0.3f;
            new GameObject("PartyIcons").AddComponent<B_PlayerIconHandler>();
            atBar = new GameObject("ATBar");
            atBar.AddComponent<Animator>();
            atBar.AddComponent<B_ATBBarAnimation>();
            mpBar = new GameObject("MpBar");
            mpBar.AddComponent<B_MpBar>().maxMp = mp;
            // The ATB target is 2, the number of orbs built below. With fullATB the count already
            // stands at 2, and B_OrbHandler.Update answers that by opening the tactical menu on
            // the first frame in which time runs.
            orbHandler = new GameObject("OrbHandler").AddComponent<B_OrbHandler>();
            (orbHandler.numberOfOrbsToFillATBMeter, orbHandler.totalCollectedOrbs) = (2, fullATB ? 2 : 0);
            // Two trigger orbs sit at x 3 and 5. Their respawnTime of 0.5 is short enough that the
            // first test sees orb 0 back after its 0.6 s run.
            orbs = new[] { 3f, 5f }.Select(x =>
            {
                var orb = Obj("Orb", null, x, 0, "Orb");
                orb.AddComponent<SpriteRenderer>();
                orb.AddComponent<BoxCollider2D>().isTrigger = true;
                var o = orb.AddComponent<B_Orb>();
                o.respawnTime = 0.5f;
                return o;
            }).ToArray();
            new GameObject("TacticalMenu").AddComponent<B_TacticalMenu>();
            black = new GameObject("BlackOutSquare");
            black.AddComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
            black.AddComponent<B_UIcontroller>();

            // Four spawn points at x = 6 + 2i, which gives 8, 10, 12 and 14.
            for (int i = 1; i <= 4; i++) Obj("E_Spawn" + i, null, 6 + 2 * i);
            // Enemy i stands at x = 8 + 2i, so Enemy0 is at 8 and Enemy1 is at 10. Each one starts
            // at full health.
            enemies = enemyHealth.Select((hp, i) =>
            {
                var e = Obj("Enemy" + i, null, 8 + 2 * i, 0, "TopEnemy").AddComponent<B_SingleEnemy>();
                e.maxHealth = e.currentHealth = hp;
                Set(e, ("takeDamageSound", "Hurt"));
                return e;
            }).ToArray();
            new GameObject("EnemyParty").AddComponent<B_EnemyParty>();
            enrage = new GameObject("EnrageSlots");
            enrage.AddComponent<B_ActivateEnrage>();
            // B_ActivateEnrage.Activate shows slot i only while i < enrage. An enrage of 1
            // therefore shows only Slot0, which is what the first test expects after its kill.
            for (int i = 0; i < 3; i++) Obj("Slot" + i, enrage.transform);

            Effects("Hit", "Hurt");

            var menu = new GameObject("PauseMenu");
            menu.AddComponent<UIDocument>().visualTreeAsset = Host.Uxml("UI/PauseMenu.uxml");
            (pause = menu.AddComponent<U_PauseMenu>()).audioMixer = new AudioMixer();
            var screen = new GameObject("VictoryScreen");
            victory = screen.AddComponent<B_VictoryScreen>();
            (victory.canvasHolder, victory.highArrow, victory.lowArrow) = (Obj("Canvas", screen.transform), Obj("HighArrow", screen.transform), Obj("LowArrow", screen.transform));
            (victory.starSprite, victory.victoryScreenBG) = (Obj("Star", screen.transform).AddComponent<SpriteRenderer>(), screen.AddComponent<SpriteRenderer>());
            (victory.textShrinkingSpeed, victory.bgFadeInTime, victory.arrowSpeed, victory.freezeTimeBeforeArrowAnimation) = (30, 0.2f, 50, 0.1f);
            (victory.starFadeInTime, victory.starFadeOutTime, victory.starRotationSpeed, victory.timeAfterAnimationsAndBeforeLoadingOverworld) = (0.2f, 0.2f, 90, 0.1f);
            // U_DataPersistenceManager joins fileName to Application.persistentDataPath. The
            // victory test reads the file from dataPath, so it relies on Host.DataPath serving as
            // that folder.
            victory.dataPersistenceManager = new GameObject("DataPersistence").AddComponent<U_DataPersistenceManager>();
            victory.dataPersistenceManager.fileName = "save.json";
        });
    }

    // A member under PlayerParty: its name label, its attack button, its rig (child 2, the Animator) and its revive ball.
    T Member<T>(string color, float attack) where T : B_PartyMember
    {
        // Child order is read by other helpers. Label is child 0, the attack button is child 1
        // (used by Button), and the Rig is child 2, whose colour the tests compare.
        var go = Obj(color + "Member", party.transform);
        var label = Obj("Label", go.transform);
        label.AddComponent<TextMeshPro>().color = Color.white;
        label.AddComponent<ParticleSystem>();
        var button = Obj(color + "Button", go.transform, tag: "AttackButton");
        button.AddComponent<Animator>();
        button.AddComponent<B_AttackbuttonEffects>();
        var rig = Obj("Rig", go.transform);
        rig.AddComponent<Animator>();
        rig.AddComponent<SpriteRenderer>().color = Skin;
        // The revive ball starts inactive at x = -3 times the length of the colour name (Red -9,
        // Green -15, Blue -12) and y 4.
        var ball = Obj(color + "ReviveBall", go.transform, -3 * color.Length, 4, active: false);
        ball.AddComponent<BoxCollider2D>().isTrigger = true;
        ball.AddComponent<B_Reviveball>();
        // The health bar is a root object, not a child of the member. Bar finds it by replacing
        // Member with HealthBar in the member's name.
        new GameObject(color + "HealthBar").AddComponent<SpriteRenderer>();

        // Every member starts at 100 of 100 health. Attack is the amount UseAbility deals or
        // heals: Red 10, Green 20, Blue 5.
        var member = go.AddComponent<T>();
        (member.maxHealth, member.currentHealth, member.attackValue, member.b_color, member.reviveBall) = (100, 100, attack, color.ToLower(), ball);
        Set(member, ("dealDamageSound", "Hit"));
        return member;
    }

    /// <summary>
    /// Puts the player on the object and runs 0.05 s. The tests use this to collect orbs and revive
    /// balls.
    /// </summary>
    void Touch(GameObject thing) { player.transform.position = thing.transform.position; Host.Run(0.05f); }
    static GameObject Bar(B_PartyMember m) => GameObject.Find(m.name.Replace("Member", "HealthBar"));
    static GameObject Button(B_PartyMember m) => m.transform.GetChild(1).gameObject;
    static string[] Popups() => UnityEngine.Object.FindObjectsOfType<B_DamagePopup>().Select(p => p.GetComponent<TextMeshPro>().text).ToArray();
    static T Effect<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();
    /// <summary>
    /// Skin is the rig's own colour. Dark and Color.gray are what an unusable member's label and
    /// rig show, and Orange and Red are the health bar colours at 40 or 50 health and at 0 health.
    /// </summary>
    static readonly Color Skin = new Color(0.2f, 0.4f, 0.9f), Dark = new Color(0.25f, 0.25f, 0.25f, 1f), Orange = new Color(1, 158 / 255f, 34 / 255f), Red = new Color(229 / 255f, 26 / 255f, 26 / 255f);

    [Fact]
    public void Orbs_FillTheATB_TacticalMenuOpens_SpellAndSlashKillAnEnemy_PlatformingResumes()
    {
        Battle(mp: 1, fullATB: false, 10, 30);
        Host.Frame();
        Touch(orbs[0].gameObject);
        // After one orb of two: the count is 1, the ATB bar is at half scale and time still runs.
        // The second orb stops time and switches input to the TacticalMenu map.
        Assert.Equal((false, 1, 0.5f, 1f), (orbs[0].GetComponent<SpriteRenderer>().enabled, orbHandler.totalCollectedOrbs, atBar.transform.localScale.x, Time.timeScale));
        Touch(orbs[1].gameObject);
        Assert.Equal((0f, "TacticalMenu", true), (Time.timeScale, input.currentActionMap.name, atBar.GetComponent<Animator>().GetBool("isFull")));
        foreach (var m in new[] { red, green, blue })
            Assert.Equal((true, true), (Button(m).activeSelf, Button(m).GetComponent<Animator>().GetBool("bling")));
        Host.Run(0.5f);
        Assert.True(black.GetComponent<SpriteRenderer>().color.a >= 0.35f);

        // S casts Blue's spell for 5 damage, leaving Enemy0 at 5 of 10. It spends the one MP and
        // the ATB and returns to platforming, with the player invulnerable and see-through.
        Host.Send(input, "S");
        var spell = Effect<B_SpellEffect>();
        Assert.Equal((5f, 0f, 0f), (enemies[0].currentHealth, mpBar.transform.localScale.x, atBar.transform.localScale.x));
        Assert.True(spell.gameObject.activeSelf);
        Assert.Contains("5", Popups());
        Assert.Equal((1f, "PlayerPlatform", false, false), (Time.timeScale, input.currentActionMap.name, Button(red).activeSelf, atBar.GetComponent<Animator>().GetBool("isFull")));
        Assert.Equal((true, 0.2f), (player.invulnerable, player.transform.GetChild(1).GetChild(0).GetComponent<SpriteRenderer>().color.a));
        // B_SpellEffect's effectTime is 0.5 s, so by 0.6 s the spell has reached the enemy and
        // hidden itself.
        Host.Run(0.6f);
        Assert.Equal((enemies[0].transform.position, false), (spell.transform.position, spell.gameObject.activeSelf));

        Assert.True(orbs[0].GetComponent<SpriteRenderer>().enabled); // respawned
        // With no MP left, filling the ATB again greys out Green and Blue, whose abilities spent
        // MP above, while Red stays usable.
        Touch(orbs[0].gameObject);
        Touch(orbs[1].gameObject);
        foreach (var m in new[] { green, blue })
            Assert.Equal((false, Dark, Color.gray), (Button(m).activeSelf, m.GetComponentInChildren<TextMeshPro>().color, m.transform.GetChild(2).GetComponent<SpriteRenderer>().color));
        Assert.Equal((true, Color.white, Skin), (Button(red).activeSelf, red.GetComponentInChildren<TextMeshPro>().color, red.transform.GetChild(2).GetComponent<SpriteRenderer>().color));

        // D swings Red's sword for 10, which kills Enemy0 with its 5 remaining health. The orb
        // count drops to 0 and the MP bar is expected full again.
        Host.Send(input, "D");
        Assert.Equal((0f, true, 1f, 0), (enemies[0].currentHealth, enemies[0].isDead, mpBar.transform.localScale.x, orbHandler.totalCollectedOrbs));
        Assert.Equal(enemies[0].transform.position, Effect<B_SwordSlash>().transform.position);
        Assert.Contains("10", Popups());
        Assert.Equal(new[] { true, false, false }, enrage.transform.Cast<Transform>().Select(t => t.gameObject.activeSelf));
        ((B_CharRed)red).UseAbility();
        ((B_CharRed)red).UseAbility(); // a third slash while the pool's two still play
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<B_SwordSlash>().Length);
        Host.Run(0.5f);
        // TurnOver adds Lerp(0, 180, t / deathRotationTime) in unscaled time with a 1 s default.
        // Half a second in, that gives about 90 degrees, and by 1.1 s the enemy is inactive.
        Assert.InRange(enemies[0].transform.eulerAngles.z, 60f, 120f);
        Host.Run(0.6f);
        Assert.False(enemies[0].gameObject.activeSelf);
        Assert.True(enemies[1].gameObject.activeSelf);
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception") || l.StartsWith("Warning") || l.StartsWith("Error"));
    }

    [Fact]
    public void HazardDamage_KillsAMember_ItsReviveBallBringsItBack_WholePartyDeadShowsDefeat()
    {
        Battle(mp: 1, fullATB: false, 10);
        Host.Frame();
        var members = new[] { red, green, blue };
        // The second call comes straight after the first and is expected to do nothing while the
        // player blinks, so exactly one member ends at 40.
        party.AssignDamageToPartyMember(60);
        party.AssignDamageToPartyMember(60); // the player blinks: invulnerable
        var hurt = members.Single(m => m.currentHealth < 100);
        // A bar's width is health over maximum, so 40 / 100 gives 0.4.
        Assert.Equal((40f, Orange, 0.4f), (hurt.currentHealth, Bar(hurt).GetComponent<SpriteRenderer>().color, Bar(hurt).transform.localScale.x));

        // Waiting 0.6 s lets the blinking end, so the 100 damage lands and kills one member.
        Host.Run(0.6f);
        party.AssignDamageToPartyMember(100);
        var dead = members.Single(m => m.isDead);
        var ball = dead.reviveBall;
        Assert.Equal((0f, Red, true), (dead.currentHealth, Bar(dead).GetComponent<SpriteRenderer>().color, dead.animator.GetBool("isDead")));
        // nmbr is the dead member's place in red, green, blue, counted from 1. While the ball is
        // out, every orb is hidden, so the touch below collects nothing.
        Assert.Equal((true, (Transform)null, Array.IndexOf(members, dead) + 1), (ball.activeSelf, ball.transform.parent, ball.GetComponent<B_Reviveball>().nmbr));
        Assert.Equal((false, dead.gameObject), (party.orbWillBeAlive, orbHandler.recentDeath));
        Assert.All(orbs, o => Assert.False(o.GetComponent<SpriteRenderer>().enabled));
        Touch(orbs[0].gameObject);
        Assert.Equal(0, orbHandler.totalCollectedOrbs);

        // Touching the ball revives the member at 50 of 100 health, hides the ball and brings the
        // orbs back.
        Touch(ball);
        Assert.Equal((false, 50f, false, false), (dead.isDead, dead.currentHealth, dead.animator.GetBool("isDead"), ball.activeSelf));
        Assert.Equal((Orange, true), (Bar(dead).GetComponent<SpriteRenderer>().color, party.orbWillBeAlive));
        Assert.All(orbs, o => Assert.True(o.GetComponent<SpriteRenderer>().enabled));

        player.transform.position = Vector3.zero; // off the ball, which comes back where it was
        // Each hit comes after the blinking ends. Once all three members are dead, the pause menu
        // shows DefeatScreen, time stops and input moves to the UI map.
        for (int i = 0; i < 3; i++) { Host.Run(0.6f); party.AssignDamageToPartyMember(100); }
        Assert.All(members, m => Assert.True(m.isDead));
        var defeat = pause.GetComponent<UIDocument>().rootVisualElement.Q("DefeatScreen");
        Assert.Equal((true, 0f, "UI"), (defeat.style.display == DisplayStyle.Flex, Time.timeScale, input.currentActionMap.name));
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void LastEnemyKilled_VictoryScreenPlays_SavesTheWonBattle_AndLoadsOverworld()
    {
        // The saved quest1 of 1 is expected to become 2 after the win, and the overworld location
        // is expected to come back unchanged.
        Directory.CreateDirectory(dataPath);
        File.WriteAllText(Path.Combine(dataPath, "save.json"), JsonUtility.ToJson(new U_GameData { quest1 = 1, overworldLocation = new Vector3(4, 2, 0) }));
        Host.Scene("Overworld2", () => new GameObject("Overworld"));
        Battle(mp: 1, fullATB: true, 10);
        Host.Build(() => EnemyTests.Deer(3).transform.position = new Vector3(0, 9)); // a deer on its run, that the scene's unloading stops
        Host.Frame(); // a full ATB opens the menu
        // D's 10 damage kills the only enemy, which has 10 health, and that starts the victory
        // screen. After 0.4 s its background has faded in to 0.7 alpha while time stays stopped.
        Host.Send(input, "D");
        Host.Run(0.4f);
        Assert.Equal((0.7f, 0f), (victory.victoryScreenBG.color.a, Time.timeScale));
        Assert.InRange(victory.canvasHolder.transform.localScale.x, 1f, 200f);

        // Within 3 s the screen finishes, saves and loads Overworld2 with time running again.
        Host.Run(3f);
        Assert.Equal(("Overworld2", 1f), (SceneManager.GetActiveScene().name, Time.timeScale));
        var saved = JsonUtility.FromJson<U_GameData>(File.ReadAllText(Path.Combine(dataPath, "save.json")));
        Assert.Equal((2, new Vector3(4, 2, 0)), (saved.quest1, saved.overworldLocation));
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
    }

    [Theory]
    [InlineData("D", true)]  // red is dead
    [InlineData("A", false)] // green without MP
    public void AbilityKey_DoesNothing_ForADeadMemberOrWithoutMp(string key, bool redDead)
    {
        // Each case makes one ability unusable. Its key must then change nothing: time stays
        // stopped, the menu stays open, both orbs stay counted, the enemy keeps 10 health and no
        // popup appears.
        Battle(mp: 1, fullATB: true, 10);
        if (redDead) (red.isDead, red.currentHealth) = (true, 0);
        else B_MpBar.UseMp();
        Host.Frame();
        Host.Send(input, key);
        Assert.Equal((0f, "TacticalMenu", 2, 10f), (Time.timeScale, input.currentActionMap.name, orbHandler.totalCollectedOrbs, enemies[0].currentHealth));
        // The unusable member's button is hidden. With Red dead the one MP remains; after UseMp it
        // is 0.
        Assert.Equal((false, redDead ? 1f : 0f), (Button(redDead ? red : green).activeSelf, mpBar.transform.localScale.x));
        Assert.Empty(Popups());
    }

    [Fact]
    public void GreenHeal_HealsTheLivingMembersUpToTheirMax_AndSpendsMp()
    {
        Battle(mp: 1, fullATB: true, 10);
        (red.currentHealth, green.currentHealth, blue.currentHealth, blue.isDead) = (40, 95, 0, true);
        // Red goes 40 + 20 = 60, Green's 95 is capped at 100, and dead Blue stays at 0. That makes
        // one popup per living member.
        Host.Frame();
        Host.Send(input, "A");
        Assert.Equal((60f, 100f, 0f), (red.currentHealth, green.currentHealth, blue.currentHealth));
        // 60 / 100 gives a bar width of 0.6, drawn in the green shown at that health.
        Assert.Equal((0.6f, new Color(97 / 255f, 200 / 255f, 72 / 255f)), (Bar(red).transform.localScale.x, Bar(red).GetComponent<SpriteRenderer>().color));
        Assert.Equal((0f, green.transform.position, 10f), (mpBar.transform.localScale.x, Effect<B_HealingEffect>().transform.position, enemies[0].currentHealth));
        Assert.Equal(new[] { "20", "20" }, Popups());
        Assert.All(UnityEngine.Object.FindObjectsOfType<B_DamagePopup>(), p => Assert.Equal(new Color(0.3f, 0.9f, 0.3f), p.GetComponent<TextMeshPro>().color));
        // 0.4 s is past Green's effectTime of 0.3, so the healing effect is gone.
        Host.Run(0.4f);
        Assert.Null(Effect<B_HealingEffect>());
    }
}
