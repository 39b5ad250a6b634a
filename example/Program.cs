// The host's part for the game's first scene, as the Unity player would do it: the scene "Overworld2" with the objects its
// scripts look up, a plain "StrategyMenuSoltemex", and frames until the strategy screen has loaded with the encounter's enemies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using UnityStandIn;

public static class Example
{
    public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0)
    {
        // The parent is set first and the position after, so x and y are world coordinates, not
        // offsets from the parent.
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    public static PlayerInput Input(GameObject go, string map)
    {
        var input = go.AddComponent<PlayerInput>();
        // The actions are read from Input/Controls.inputactions beside the built program;
        // ReadAllText throws when that copy is missing, which stops the scene build here.
        input.actions = InputActionAsset.FromJson(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Input/Controls.inputactions")));
        input.defaultActionMap = map;
        return input;
    }

    // A phase as its data asset holds it; each enemy with its overworld prefab (child 0 its sprite, child 1 its feet)
    // and its battle prefab.
    public static O_OverworldPhaseData Phase(int bgPhase, int cutscene, params string[] enemies)
    {
        var encounter = ScriptableObject.CreateInstance<U_EnemyEncounterData>();
        foreach (string name in enemies)
        {
            var walker = Host.Prefab(name);
            var sprite = Obj("Sprite", walker.transform);
            sprite.AddComponent<SpriteRenderer>();
            sprite.AddComponent<Animator>();
            Obj("Feet", walker.transform, 0, -0.5f);
            var fighter = Host.Prefab(name + "Fighter");
            // Main lists the enemies on the strategy screen by this tag and reads the name set on
            // the next line.
            fighter.tag = "TopEnemy";
            fighter.AddComponent<B_SingleEnemy>().enemyName = name;
            var data = ScriptableObject.CreateInstance<U_EnemyData>();
            (data.overworldEnemyPrefab, data.battleEnemyPrefab) = (walker, fighter);
            // The list keeps the order of the names given, and U_BattleInfo puts enemy i at spawn
            // point i: with Gnome and Bee, Gnome takes the first point and Bee the second.
            encounter.battleEnemies.Add(data);
        }
        var phase = ScriptableObject.CreateInstance<O_OverworldPhaseData>();
        (phase.bgPhase, phase.cutscene, phase.enemyEncounterData) = (bgPhase, cutscene, encounter);
        return phase;
    }

    // Overworld2: what the manager, the cutscenes, the VS screen, the dialogue and the background look up.
    public static void Overworld2(O_OverworldPhaseData[] phases, List<Conversation> conversations)
    {
        var save = Obj("DataPersistenceManager").AddComponent<U_DataPersistenceManager>();
        // This is the same name that Main deletes before the run, so the manager finds no file and
        // starts from a new, all-zero U_GameData.
        save.fileName = "save.json";
        // U_BattleInfo keeps its object across the scene load and, once StrategyMenuSoltemex has
        // loaded, instantiates the encounter it carries at the enemy party's spawn points before
        // removing itself.
        Obj("BattleInfo").AddComponent<U_BattleInfo>();
        Obj("CameraShakeManager").AddComponent<CameraShakeManager>();
        Obj("Main Camera");

        var partyObject = Obj("Party", null, 0, -2);
        var party = partyObject.AddComponent<O_Party>();
        // Each member is a child of Party at y -2 with its own Animator; the x values 0, -1, -2
        // and -3 line the four up one unit apart going left.
        Animator Member(string name, float x) => Obj(name, partyObject.transform, x, -2).AddComponent<Animator>();
        (party.playerAnimator, party.warriorAnimator, party.mageAnimator, party.healerAnimator) =
            (Member("Player", 0), Member("Warrior", -1), Member("Mage", -2), Member("Healer", -3));
        (party.warrior, party.mage, party.healer) = (party.warriorAnimator.gameObject, party.mageAnimator.gameObject, party.healerAnimator.gameObject);
        party.walkingSpeed = 5;
        var partyCam = Obj("FollowPartyCam", partyObject.transform);

        var bg = Obj("BG");
        // There is one BGPhase set for each phase number from 0 up to the highest bgPhase, each
        // with six layers: Main's single phase with bgPhase 0 gives BGPhase0 holding Layer0 to
        // Layer5. An empty phases array makes Max throw.
        for (int p = 0; p <= phases.Max(phase => phase.bgPhase); p++)
        {
            var set = Obj("BGPhase" + p, bg.transform);
            for (int i = 0; i < 6; i++) Obj("Layer" + i, set.transform);
        }
        var parallax = bg.AddComponent<O_ParallaxEffect>();
        (parallax.followPartyCam, parallax.bg1Speed) = (partyCam, 0.5f);

        var vsObject = Obj("VSScreen");
        vsObject.tag = "VSScreen";
        var locations = new[] { Obj("VSEnemyLocation1", vsObject.transform, 3), Obj("VSEnemyLocation2", vsObject.transform, 5) };
        vsObject.AddComponent<CinemachineImpulseSource>();
        var vs = vsObject.AddComponent<O_VSScreen>();
        (vs.leftSlidingDoor, vs.rightSlidingDoor, vs.vsText) = (Obj("LeftDoor", vsObject.transform, -12), Obj("RightDoor", vsObject.transform, 12), Obj("VSText", vsObject.transform));
        (vs.slidingDoorSpeed, vs.vsTextAnimationTime, vs.slidingDoorTimeClosedAfterVsTextAnimation) = (20, 0.5f, 0.5f);

        var black = Obj("BlackScreen");
        var fade = black.AddComponent<O_FadeToOrFromTransparency>();
        (fade.sr, fade.fadeTime) = (black.AddComponent<SpriteRenderer>(), 0.5f);
        var fog = Obj("Fog").AddComponent<FogEffect>();
        fog.followPartyCam = partyCam;

        var ui = Obj("UIDocument");
        ui.AddComponent<UIDocument>().visualTreeAsset = Host.Uxml("UI/DialogueBox.uxml");
        var dialogue = ui.AddComponent<DialogueManager>();

        var cutsceneObject = Obj("Cutscenes");
        Input(cutsceneObject, "Overworld");
        var cutscenes = cutsceneObject.AddComponent<O_Cutscenes>();
        (cutscenes.blackScreen, cutscenes.boss, cutscenes.fogEffect, cutscenes.partyScript, cutscenes.partyObject) = (black, Obj("Boss"), fog, party, partyObject);
        (cutscenes.dialogueManager, cutscenes.conversations, cutscenes.vsScreen) = (dialogue, conversations, vs);
        // The dialogue manager and the cutscenes hold each other, so this back link can only be
        // set after both exist.
        dialogue.cutscenesScript = cutscenes;

        var noMoreContent = Obj("NoMoreContent");
        noMoreContent.SetActive(false);
        var finalBoss = Obj("FinalBoss");
        finalBoss.AddComponent<SpriteRenderer>();
        finalBoss.AddComponent<Animator>();
        var manager = Obj("OverworldManager").AddComponent<O_OverworldManager>();
        (manager.partyObject, manager.partyScript, manager.dataPersistenceManager, manager.cutsceneScript) = (partyObject, party, save, cutscenes);
        (manager.noMoreContentMessage, manager.bgImages, manager.finalBoss, manager.enemyLocation1) = (noMoreContent, bg, finalBoss, Obj("EnemyLocation1", null, 10, -2));
        (manager.vsScreenEnemyLocations, manager.overworldPhases) = (locations, phases);
        (manager.partyDistanceToEnemy, manager.startWaitingTimeBeforeWalk, manager.waitingTimeAfterWalk) = (5, 0.5f, 0.5f);
        // The manager is made last, so the VS screen and the cutscenes, created earlier, get their
        // link to it only here.
        vs.overworldManager = cutscenes.overworldManager = manager;
    }

    // The strategy screen as the VS screen and the battle info find it: a camera, the enemy party and its spawn points.
    public static void StrategyMenuSoltemex()
    {
        Obj("Main Camera");
        Obj("EnemyParty").AddComponent<B_EnemyParty>();
        // Four spawn points, E_Spawn1 to E_Spawn4, at x 5 to 8 with y alternating by i % 2: (5,
        // 1), (6, 0), (7, 1), (8, 0).
        for (int i = 1; i <= 4; i++) Obj("E_Spawn" + i, null, 4 + i, i % 2);
    }

    static void Main()
    {
        // Reset clears the objects, scenes, timers and handlers left from before, so the steps
        // below start from an empty world.
        Host.Reset();
        Host.DataPath = Path.Combine(Path.GetTempPath(), "ProgramExample");
        // Reading Host.DataPath creates the folder, so Delete finds it; a save.json left there is
        // removed so that the game starts new.
        File.Delete(Path.Combine(Host.DataPath, "save.json"));
        // The build actions are only registered here and run when their scene loads, so the phase
        // assets are made afresh on each load.
        Host.Scene("Overworld2", () => Overworld2(new[] { Phase(0, 0, "Gnome", "Bee") }, new List<Conversation>()));
        Host.Scene("StrategyMenuSoltemex", StrategyMenuSoltemex);

        SceneManager.LoadScene("Overworld2");
        // LoadScene only marks the scene as pending; this first frame builds Overworld2 at its
        // end, so the loop's frames are the first to run Start and Update.
        Host.Frame();
        string seen = null;
        // Time here moves by 1/60 s per Frame, so the 30-second limit is about 1800 frames.
        while (Time.realtimeSinceStartup < 30)
        {
            Host.Frame();
            var party = UnityEngine.Object.FindObjectOfType<O_Party>();
            var vs = UnityEngine.Object.FindObjectOfType<O_VSScreen>();
            var enemyParty = UnityEngine.Object.FindObjectOfType<B_EnemyParty>();
            string now = "scene " + SceneManager.GetActiveScene().name;
            if (party != null) now += party.isWalking ? ", the party walks" : $", the party stands {party.DistanceTraveled():0.0} units on";
            if (vs != null && vs.vsText.activeSelf) now += ", VS screen: doors closed, VS shown";
            if (enemyParty != null) now += ", enemies to fight: " + string.Join(", ", GameObject.FindGameObjectsWithTag("TopEnemy")
                .Select(e => e.GetComponent<B_SingleEnemy>().enemyName + " at " + e.transform.position));
            // The assignment inside the message updates seen, so a line is printed only when the
            // described state changes.
            if (now != seen) Console.WriteLine($"[{Time.realtimeSinceStartup:0.00} s] {seen = now}");
            // The run succeeds once the enemy party exists and reports a starting amount above
            // zero.
            if (enemyParty != null && enemyParty.startingAmountOfEnemies > 0) return;
        }
        Console.WriteLine("The strategy screen did not load.");
        Environment.Exit(1);
    }
}
