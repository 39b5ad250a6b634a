/*
 * Tests of the Overworld2 scene, which Host.Scene builds from the Example factories. Each test
 * writes a save file, opens the scene, and runs frames until a condition holds. It then checks the
 * shown background phase, enemy placement, the VS screen and its doors, cutscene dialogue, saving,
 * and the load of the next scene. The constructor gives each test its own temporary DataPath, so
 * one test's save.json never reaches another.
 */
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
using Xunit;
using static Scenes;
using Object = UnityEngine.Object;

public class OverworldTests
{
    public OverworldTests()
    {
        Host.Reset();
        Host.DataPath = Directory.CreateTempSubdirectory().FullName;
    }

    /// <summary>
    /// Save and Saved write and read save.json in the current DataPath as JsonUtility JSON.
    /// </summary>
    internal static void Save(U_GameData data) => File.WriteAllText(Path.Combine(Host.DataPath, "save.json"), JsonUtility.ToJson(data));
    internal static U_GameData Saved() => JsonUtility.FromJson<U_GameData>(File.ReadAllText(Path.Combine(Host.DataPath, "save.json")));

    /// <summary>
    /// Steps one frame at a time and counts 1/60 s per frame. It fails once that count reaches the
    /// limit; the default 30 s is 1800 frames.
    /// </summary>
    internal static void RunUntil(Func<bool> done, float seconds = 30)
    {
        for (float t = 0; !done(); t += 1 / 60f)
        {
            Assert.True(t < seconds, "timed out");
            Host.Frame();
        }
    }

    internal static PlayerInput Input(GameObject go, string map) => Example.Input(go, map);
    internal static U_EnemyEncounterData Encounter(params string[] enemies) => Example.Phase(0, 0, enemies).enemyEncounterData;

    // The plain battle scenes the VS screen loads.
    internal static void RegisterBattleScenes()
    {
        // The scene names the VS screen may load, registered as factories that
        // SceneManager.LoadScene resolves.
        Host.Scene("StrategyMenuSoltemex", Example.StrategyMenuSoltemex);
        Host.Scene("FinalBattleSoltemexScreen1", () => Obj("Main Camera"));
    }

    // Overworld2 as the game's scene holds it (see example/); loads it and runs its first frame.
    internal static void OpenOverworld(O_OverworldPhaseData[] phases, List<Conversation> conversations = null)
    {
        RegisterBattleScenes();
        Host.Scene("Overworld2", () => Example.Overworld2(phases, conversations ?? new List<Conversation>()));
        SceneManager.LoadScene("Overworld2");
        Host.Frame();
        Host.Frame();
    }

    static O_OverworldPhaseData Phase(int bg, int cutscene, params string[] enemies) => Example.Phase(bg, cutscene, enemies);

    static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void Journey_ShowsTheSavedPhase_WalksToTheEnemy_AndTheVSScreenLoadsItsBattle()
    {
        // quest1 = 1 picks phase index 1: the second background, Gnome on the road at (10, -1.5),
        // and Gnome and Bee on the VS screen.
        Save(new U_GameData { quest1 = 1 });
        OpenOverworld(new[] { Phase(0, 0, "Hog"), Phase(1, 0, "Gnome", "Bee") });

        var bg = GameObject.Find("BG").transform;
        Assert.Equal(new[] { false, true }, new[] { bg.GetChild(0).gameObject.activeSelf, bg.GetChild(1).gameObject.activeSelf });
        Assert.True(GameObject.Find("Gnome(Clone)").transform.position == new Vector3(10, -1.5f, 0));
        var vs = GameObject.Find("VSScreen").GetComponent<O_VSScreen>();
        Assert.Equal(new[] { "Gnome(Clone)", "Bee(Clone)" }, vs.overworldManager.vsScreenEnemyLocations.Select(l => l.transform.GetChild(0).name));
        Assert.Equal("UIObjects", vs.overworldManager.vsScreenEnemyLocations[1].GetComponentInChildren<SpriteRenderer>().sortingLayerName);

        var party = Object.FindObjectOfType<O_Party>();
        // The party starts and then stops walking after about 5 units. The background's first
        // child moves left by half that distance.
        RunUntil(() => party.isWalking);
        RunUntil(() => !party.isWalking);
        Assert.InRange(party.DistanceTraveled(), 5f, 5.2f);
        Assert.Equal(-party.DistanceTraveled() * 0.5f, bg.GetChild(1).GetChild(0).position.x, 3);
        Assert.False(vs.vsText.activeSelf);

        // The VS text comes with one camera impulse while the right door is shut at x 0, and then
        // the battle loads with two enemies, the Bee fighter at E_Spawn2.
        RunUntil(() => vs.vsText.activeSelf);
        Assert.Equal(1, vs.GetComponent<CinemachineImpulseSource>().impulseCount);
        Assert.True(vs.rightSlidingDoor.transform.localPosition.x == 0);
        RunUntil(() => Scene == "StrategyMenuSoltemex");
        Host.Frame();
        Assert.Equal(2, GameObject.Find("EnemyParty").GetComponent<B_EnemyParty>().startingAmountOfEnemies);
        Assert.True(GameObject.Find("BeeFighter(Clone)").transform.position == GameObject.Find("E_Spawn2").transform.position);

        var (left, right) = (vs.leftSlidingDoor.transform, vs.rightSlidingDoor.transform);
        // The VS screen goes away only after the doors have slid open to x ≥ 12 and x ≤ -11.
        RunUntil(() => GameObject.Find("VSScreen") == null);
        Assert.True(right.localPosition.x >= 12 && left.localPosition.x <= -11, $"{left.localPosition} {right.localPosition}");
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void AtProgress8_TheFinalBossStandsOnTheVSScreen_AndItsSceneLoads()
    {
        // At progress 8 of nine phases the FinalBoss stands on the first VS location, the second
        // stays empty, and the final battle scene loads.
        Save(new U_GameData { quest1 = 8 });
        OpenOverworld(Enumerable.Repeat(Phase(1, 0, "Gnome"), 9).ToArray());

        var boss = GameObject.Find("FinalBoss").transform;
        Assert.Equal("VSEnemyLocation1", boss.parent.name);
        Assert.True(boss.position == boss.parent.position);
        Assert.Equal(0, GameObject.Find("VSScreen/VSEnemyLocation2").transform.childCount);
        RunUntil(() => Scene == "FinalBattleSoltemexScreen1");
    }

    [Fact]
    public void PastTheLastPhase_TheNoMoreContentMessageShows_AndTheJourneyStays()
    {
        // quest1 = 2 with only phases 0 and 1 is past the last phase.
        Save(new U_GameData { quest1 = 2 });
        OpenOverworld(new[] { Phase(0, 0, "Hog"), Phase(1, 0, "Gnome") });
        Host.Run(5);

        Assert.NotNull(GameObject.Find("NoMoreContent"));
        Assert.Null(GameObject.Find("BG"));
        Assert.Equal(0, Object.FindObjectOfType<O_Party>().DistanceTraveled());
        Assert.Equal("Overworld2", Scene);
    }

    [Fact]
    public void AfterFirstBattleCutscene_JumpReadsTheConversation_ThenThePartyWalksOn()
    {
        Save(new U_GameData { quest1 = 1 });
        var talk = DialogueTests.Convo(("Red", "We won."), ("Blue", "Onward!"));
        // The list index matches the cutscene number, so cutscene 2 plays the conversation at
        // index 2.
        OpenOverworld(new[] { Phase(0, 0, "Hog"), Phase(1, 2, "Gnome") }, new List<Conversation> { null, null, talk });
        var input = GameObject.Find("Cutscenes").GetComponent<PlayerInput>();
        var root = GameObject.Find("UIDocument").GetComponent<UIDocument>().rootVisualElement;
        var party = Object.FindObjectOfType<O_Party>();

        RunUntil(() => root.Q("V_DialogueBox").visible);
        Assert.Equal("Red", root.Q<Label>("T_Name").text);
        // Jump is sent after a second of time, once the line has had time to show; the party only
        // walks on after the box closes, within one second.
        Host.Run(1);
        Host.Send(input, "Jump");
        Host.Run(1);
        Assert.Equal("Blue", root.Q<Label>("T_Name").text);
        Assert.False(party.isWalking);
        Host.Send(input, "Jump");
        Host.Frame();
        Assert.False(root.Q("V_DialogueBox").visible);
        RunUntil(() => party.isWalking, 1);
    }

    [Fact]
    public void WalkOffCutscene_SavesTheNextPhase_AndReloadsOverworld2()
    {
        // Phase 0 carries cutscene 6, the walk-off, during which the road enemy stays hidden.
        OpenOverworld(new[] { Phase(0, 6, "Hog"), Phase(1, 0, "Gnome") });
        var manager = Object.FindObjectOfType<O_OverworldManager>();
        var leader = manager.partyScript.playerAnimator.transform;
        Host.Frame();
        Assert.False(manager.instatiatedEnemyOnTheRoad.activeSelf);

        RunUntil(() => manager.partyScript.walkOffScreen);
        float stopped = leader.position.x;
        // A new manager instance marks the reload; by then the leader has walked more than 5 units
        // past where it stopped, and quest1 = 1 is saved.
        RunUntil(() => Object.FindObjectOfType<O_OverworldManager>() != manager);
        Assert.True(leader.position.x > stopped + 5);
        Assert.Equal(1, Saved().quest1);
        Host.Frame();
        Assert.Equal(1, Object.FindObjectOfType<O_OverworldManager>().gameProgress);
        Assert.True(GameObject.Find("BG").transform.GetChild(1).gameObject.activeSelf);
        RunUntil(() => Scene == "StrategyMenuSoltemex");
        Assert.NotNull(GameObject.Find("GnomeFighter(Clone)"));
    }
}
