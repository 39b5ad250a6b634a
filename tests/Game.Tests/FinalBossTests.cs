/*
 * Xunit tests that drive the final boss stages (phase 1, the floor, phase 2 into phase 3) through
 * the UnityStandIn Host. Each test builds its scene inside Host.Build and advances simulated time
 * with Host.Run. It then checks renderers, colliders, dialogue visibility and Time.timeScale just
 * before and just after each expected timing. Talk and Enemy make the conversation and enemy
 * fixtures, and ReadThrough plays the player finishing a line. The constructor resets the shared
 * Host for every test, and Dispose fails a test whose logs hold an Exception or Error line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityStandIn;
using Xunit;
using static Scenes;
using Object = UnityEngine.Object;

public class FinalBossTests : IDisposable
{
    /// <summary>
    /// Xunit makes a new instance per test, so Host.Reset clears the scene and the logs that
    /// Dispose later checks before each test.
    /// </summary>
    public FinalBossTests() => Host.Reset();

    /// <summary>
    /// Runs after the test body, so a logged exception or error fails the test even when all of its
    /// asserts passed.
    /// </summary>
    public void Dispose() => Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception") || l.StartsWith("Error"));

    static Conversation Talk(string line)
    {
        // A one-line Conversation whose speaker is a blank Speaker instance; Set fills its
        // allLines field with that single line.
        var talk = ScriptableObject.CreateInstance<Conversation>();
        Set(talk, ("allLines", new[] { new DialogueLine { speaker = ScriptableObject.CreateInstance<Speaker>(), dialogue = line } }));
        return talk;
    }

    /// <summary>
    /// Looked up on each use rather than kept, because every test builds its own scene with its own
    /// DialogueManager.
    /// </summary>
    static DialogueManager Dialogue => Object.FindObjectOfType<DialogueManager>();

    // The player reads the line to its end and goes on (B_Player.OnJump while the game is stopped).
    static void ReadThrough()
    {
        // A second of simulated time passes first, so the line has finished showing before
        // ReadNext moves past it.
        Host.Run(1f);
        Dialogue.ReadNext();
    }

    static B_SingleEnemy Enemy(string name)
    {
        // Both the max and current health start at 10, and the enemy is tagged TopEnemy.
        var single = Obj(name, tag: "TopEnemy").AddComponent<B_SingleEnemy>();
        single.maxHealth = single.currentHealth = 10;
        return single;
    }

    [Fact]
    public void Phase1_SpeaksAfter7s_ShowsItsTarget_WhoseTouchKillsTheEnemies_RaisesGreensHealth_AndBringsTheElevatorAndFingers()
    {
        // These locals are assigned inside the Build lambda so that the test body can reach the
        // built objects afterwards.
        B_FinalBossPhase1 boss = null;
        Transform player = null;
        B_SingleEnemy[] enemies = null;
        Host.Build(() =>
        {
            player = Battle(talk: true).transform;
            // C_Spawn1 to C_Spawn3 sit at x = 2, 4 and 6; the boss is later expected at (2, 0),
            // the first spawn's position.
            for (int i = 1; i <= 3; i++) Obj("C_Spawn" + i, null, 2 * i, 0);
            enemies = new[] { Enemy("Hog"), Enemy("Gnome") };
            var go = Obj("FinalBoss");
            go.AddComponent<BoxCollider2D>().isTrigger = true;
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<Light2D>();
            boss = go.AddComponent<B_FinalBossPhase1>();
            (boss.part1Speech, boss.speech, boss.enemies) = (Talk("Kneel."), Talk("Take her."), enemies.Select(e => e.gameObject).ToList());
            (boss.healthBar, boss.elevator, boss.fingers) = (Obj("GreenBarFrame"), Obj("Elevator", active: false), new List<GameObject> { Obj("Finger", null, 0, -2, active: false) });
            boss.fingers[0].AddComponent<Rigidbody2D>();
            (boss.memberYouSave, boss.transitionAnimation) = (Obj("SavedGreen").AddComponent<SpriteRenderer>(), Obj("Transition").AddComponent<Animator>());
            (boss.greenMember, boss.bounceYPosition, boss.memberYouSave.enabled) = (GameObject.Find("GreenMember").GetComponent<B_CharGreen>(), -3, false);
            // hpIncrease 50 is what the later 150/150 check on greenMember rests on, and
            // increaseAmount 0.1 is how far the green health bar's x scale grows (1 to about 1.1).
            Set(boss, ("increaseAmount", 0.1f), ("hpIncrease", 50f), ("particles", go.AddComponent<ParticleSystem>()), ("particleLight", Obj("Glow").AddComponent<Light2D>()));
        });
        var (sprite, box, light) = (boss.GetComponent<SpriteRenderer>(), boss.GetComponent<BoxCollider2D>(), boss.GetComponent<Light2D>());
        // The checks bracket the 7 s delay: at 6.9 s the boss is still hidden and silent, and by
        // 7.1 s its first speech shows with time stopped.
        Host.Run(6.9f);
        Assert.Equal(new Vector3(2, 0), boss.transform.position);
        Assert.False(sprite.enabled || box.enabled || light.enabled || Dialogue.dialogueBox.visible);
        Host.Run(0.2f);
        Assert.True(Dialogue.dialogueBox.visible && Time.timeScale == 0);
        ReadThrough();
        Host.Run(0.1f);
        Assert.True(sprite.enabled && box.enabled && light.enabled && Time.timeScale == 1);

        // Putting the player on the boss's position touches its trigger collider, which opens the
        // second speech before anything else happens.
        player.position = boss.transform.position;
        Host.Run(0.1f);
        Assert.True(Dialogue.dialogueBox.visible && Time.timeScale == 0 && !enemies[0].isDead);
        ReadThrough();
        // 0.3 s after the speech is read, both enemies are dead while time is still stopped, and
        // the saved member and particles have taken the boss sprite's place.
        Host.Run(0.3f);
        Assert.True(enemies.All(e => e.isDead) && Time.timeScale == 0);
        Assert.True(!sprite.enabled && boss.memberYouSave.enabled && boss.GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal((150f, 150f), (boss.greenMember.maxHealth, boss.greenMember.currentHealth));
        Assert.InRange(boss.healthBar.transform.localScale.x, 1.01f, 1.06f);

        // One more second brings the bar to about 1 + increaseAmount, stops the particles,
        // restores time and brings in the elevator and finger while the boss's collider is off.
        Host.Run(1f);
        Assert.InRange(boss.healthBar.transform.localScale.x, 1.1f, 1.12f);
        Assert.True(!boss.GetComponent<ParticleSystem>().isPlaying && Time.timeScale == 1);
        Assert.True(boss.elevator.activeSelf && boss.fingers[0].activeSelf && !box.enabled);
        // The finger starts at y = -2 with a Rigidbody2D; three seconds later it must lie between
        // -3.5 and -1, around bounceYPosition -3.
        Host.Run(3f);
        Assert.InRange(boss.fingers[0].transform.position.y, -3.5f, -1f);
    }

    [Fact]
    public void Floor_ShakesTheCameraAfter3s_AndVanishes7sLater()
    {
        GameObject floor = null;
        Host.Build(() =>
        {
            Obj("CameraShakeManager").AddComponent<CameraShakeManager>();
            floor = Obj("FinalBossFloor");
            floor.AddComponent<CinemachineImpulseSource>();
            floor.AddComponent<FinalBossFloor>();
        });
        var impulse = floor.GetComponent<CinemachineImpulseSource>();
        // 2.9 s gives no impulse and 3.1 s gives exactly one, of force 1.
        Host.Run(2.9f);
        Assert.Equal(0, impulse.impulseCount);
        Host.Run(0.2f);
        Assert.Equal((1, 1f), (impulse.impulseCount, impulse.lastImpulseForce));
        // 9.9 s in total the floor is still there and by 10.1 s it is gone: 3 s to the shake plus
        // 7 s.
        Host.Run(6.8f);
        Assert.True(floor.activeSelf);
        Host.Run(0.2f);
        Assert.False(floor.activeSelf);
    }

    [Fact]
    public void Phase2_KillsTheOrbsAndTalks_ThenItsAnimationStartsTheShooting_RevivesTheOrbs_AttacksIntoPhase3_AndEndsInVictory()
    {
        B_FinalBossPhase2 boss = null;
        B_VictoryScreen victory = null;
        GameObject[] orbs = null, animators = null;
        Host.Build(() =>
        {
            Battle(talk: true);
            var party = Object.FindObjectOfType<B_PlayerParty>();
            // effectTime 0.5 shortens the green character's effect for this test.
            party.GetComponentInChildren<B_CharGreen>().effectTime = 0.5f;
            victory = Obj("VictoryScreen").AddComponent<B_VictoryScreen>();
            (victory.canvasHolder, victory.highArrow, victory.lowArrow, victory.bgFadeInTime) = (Obj("Canvas"), Obj("HighArrow"), Obj("LowArrow"), 1);
            (victory.starSprite, victory.victoryScreenBG) = (Obj("Star").AddComponent<SpriteRenderer>(), Obj("Background").AddComponent<SpriteRenderer>());
            orbs = new[] { Obj("Orb", null, -3, 0), Obj("Orb", null, 3, 0) };
            foreach (var orb in orbs) { orb.tag = "Orb"; orb.AddComponent<SpriteRenderer>(); orb.AddComponent<B_Orb>(); }

            // Three enemies, each spawning from one side (top, bottom, left) and each owning the
            // prefab Attack1 to Attack3, so Shooting(i) can tell the handlers apart by clone name.
            var handlers = Enumerable.Range(1, 3).Select(i =>
            {
                var location = Obj("E_Spawner" + new[] { "Top", "Bottom", "Left" }[i - 1]);
                // Each spawner location is tagged with its own name.
                location.tag = location.name;
                location.AddComponent<B_SpawnerLocation>();
                var h = Enemy("Enemy" + i).gameObject.AddComponent<B_E_AbilityHandler>();
                (h.spawnFromTop, h.spawnFromBottom, h.spawnFromLeft, h.startShooting, h.ProjectileSpawner) = (i == 1, i == 2, i == 3, false, Host.Prefab("Attack" + i));
                return h;
            }).ToArray();

            animators = new[] { Obj("Red"), Obj("Green"), Obj("Blue") };
            foreach (var a in animators) a.AddComponent<Animator>();
            var go = Obj("FinalBoss");
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<Animator>();
            boss = go.AddComponent<B_FinalBossPhase2>();
            boss.darknessController = Obj("Darkness").AddComponent<B_SpriteDarknessController>();
            boss.transparencyController = Obj("Transparency").AddComponent<B_SpriteTransparencyController>();
            Set(boss, ("phase3Graphics", Obj("Phase3", active: false)), ("finalBossConversation", Talk("At last.")), ("playerParty", party),
                ("animator1", animators[0]), ("animator2", animators[1]), ("animator3", animators[2]),
                ("abilityHandler1", handlers[0]), ("abilityHandler2", handlers[1]), ("abilityHandler3", handlers[2]));
        });
        bool Shooting(int i) => GameObject.Find("Attack" + i + "(Clone)") != null;
        bool Attacking() => animators.All(a => a.GetComponent<Animator>().GetBool("isAttacking"));
        // Sets the progress field and calls ActivateBoss directly, standing in for the battle
        // reaching that point.
        void Progress(int progress) { boss.battleProgress = progress; boss.ActivateBoss(); }

        // Within 0.05 s the boss's conversation shows with time stopped, and the orbs are hidden
        // and marked dontCheckIt.
        Host.Run(0.05f);
        Assert.True(Dialogue.dialogueBox.visible && Time.timeScale == 0);
        Assert.All(orbs, o => Assert.True(!o.GetComponent<SpriteRenderer>().enabled && o.GetComponent<B_Orb>().dontCheckIt));
        ReadThrough();
        Assert.Equal(1, Time.timeScale);

        // Progress 1 starts only the first handler's shots within 2.6 s; progress 5 brings the
        // orbs back.
        Progress(1);
        Host.Run(2.6f);
        Assert.Equal((true, false, false), (Shooting(1), Shooting(2), Shooting(3)));
        Progress(5);
        Assert.All(orbs, o => Assert.True(o.GetComponent<SpriteRenderer>().enabled && !o.GetComponent<B_Orb>().dontCheckIt));

        // Progress 6 sets all three animators attacking, spawns a sword slash and a healing
        // effect, and swaps the boss sprite and animator for the Phase3 graphics. 2.6 s later the
        // attack is over and only handler 3 shoots.
        Progress(6);
        Assert.True(Attacking() && Object.FindObjectOfType<B_SwordSlash>() != null && Object.FindObjectOfType<B_HealingEffect>() != null);
        Assert.True(GameObject.Find("Phase3") != null && !boss.GetComponent<SpriteRenderer>().enabled && !boss.GetComponent<Animator>().enabled);
        Host.Run(2.6f);
        Assert.True(!Attacking() && Shooting(3) && !Shooting(2));
        Progress(7);
        Host.Run(2.6f);
        Assert.True(Shooting(2));

        // Progress 8 attacks again; 0.5 s later time is stopped and the victory background is
        // partway through its one-second fade (alpha 0.1 to 0.7).
        Progress(8);
        Assert.True(Attacking());
        Host.Run(0.5f);
        Assert.Equal(0, Time.timeScale);
        Assert.InRange(victory.victoryScreenBG.color.a, 0.1f, 0.7f);
    }
}
