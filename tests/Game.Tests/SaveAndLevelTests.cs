/*
 * Runs the exploration level from start to finish. Each test loads a freshly built "Level" scene
 * through OpenLevel with its own trigger zones, then drives the player with input actions and
 * simulated time. The tests check the save file, scene switches, random encounters and the
 * dialogue UI. Each test gets an empty temporary data path, so no save file exists at the start.
 * Helpers such as Obj, RunUntil, Saved and Encounter are imported statically.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using UnityStandIn;
using Xunit;
using static OverworldTests;
using static Scenes;

public class SaveAndLevelTests
{
    public SaveAndLevelTests()
    {
        Host.Reset();
        Host.DataPath = Directory.CreateTempSubdirectory().FullName;
    }

    // The exploration level as the game's scene holds it: the save manager, the battle info, the dialogue box, the player,
    // and the zones the test adds. Loads it and runs its first frame.
    static L_Player OpenLevel(Action<U_DataPersistenceManager> zones)
    {
        // The builder runs on every load of "Level", so a reload makes a new player whose position
        // can only come from the save.
        Host.Scene("Level", () =>
        {
            var save = Obj("DataPersistenceManager").AddComponent<U_DataPersistenceManager>();
            save.fileName = "save.json";
            Obj("BattleInfo").AddComponent<U_BattleInfo>();
            var ui = Obj("UIDocument");
            ui.AddComponent<UIDocument>().visualTreeAsset = Host.Uxml("UI/DialogueBox.uxml");
            var dialogue = ui.AddComponent<DialogueManager>();
            ui.AddComponent<Tester>();
            var player = Obj("Player");
            player.tag = "Player";
            player.AddComponent<Rigidbody2D>().gravityScale = 0;
            player.AddComponent<BoxCollider2D>();
            Input(player, "Level");
            var script = player.AddComponent<L_Player>();
            (script.moveSpeed, script.dataPersistenceManager, script.dialogueManager) = (2, save, dialogue);
            // Zones are built last and receive the save manager, so a zone that writes saves can
            // be wired to it.
            zones(save);
        });
        SceneManager.LoadScene("Level");
        Host.Frame();
        Host.Frame();
        return UnityEngine.Object.FindObjectOfType<L_Player>();
    }

    static GameObject Zone(string name, string tag, float x)
    {
        var zone = Obj(name, null, x);
        zone.tag = tag;
        var box = zone.AddComponent<BoxCollider2D>();
        (box.isTrigger, box.size) = (true, new Vector2(1, 4));
        return zone;
    }

    /// <summary>
    /// This sends a horizontal Move action. With moveSpeed 2, the player covers 2 units per second.
    /// </summary>
    static void Move(L_Player player, float x) => Host.Send(player.GetComponent<PlayerInput>(), "Move", new Vector2(x, 0));
    static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void SavePoint_WritesWhereThePlayerIs_AndTheNextLoadPutsThePlayerThere()
    {
        // The save point at x 3 spans x 2.5 to 3.5. A unit-wide player box reaches x 2.5 when the
        // player is near x 2, which is the saved range asserted below.
        var player = OpenLevel(save => Zone("SavePoint", "Untagged", 3).AddComponent<L_SavePoint>().dataPersistenceManager = save);
        Assert.True(player.transform.position == Vector3.zero);
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "save.json")));

        Move(player, 1);
        RunUntil(() => File.Exists(Path.Combine(Application.persistentDataPath, "save.json")), 5);
        var saved = Saved();
        Assert.InRange(saved.overworldLocation.x, 1.9f, 2.1f);
        // Saving the position leaves quest1 at 0.
        Assert.Equal(0, saved.quest1);

        SceneManager.LoadScene("Level");
        Host.Frame();
        Host.Frame();
        Assert.True(UnityEngine.Object.FindObjectOfType<L_Player>().transform.position == saved.overworldLocation);
    }

    [Fact]
    public void MovingInGrass_AfterTheFirst5Seconds_SavesAndStartsARandomEncounterFromItsList()
    {
        RegisterBattleScenes();
        var player = OpenLevel(_ =>
        {
            var grass = Zone("Grass", "Grass", 0);
            // The grass is 200 wide, so the player stays inside it for the whole run.
            grass.GetComponent<BoxCollider2D>().size = new Vector2(200, 4);
            grass.AddComponent<AttackZone>().possibleEnemyEncounters = new[] { Encounter("Hog"), Encounter("Bee", "Bee") };
        });
        Move(player, 1);
        // At 2 units per second the player passes x 5 well within 4.8 seconds, and still no
        // encounter has started.
        Host.Run(4.8f);
        Assert.Equal("Level", Scene);
        Assert.True(player.transform.position.x > 5);

        RunUntil(() => Scene == "StrategyMenuSoltemex", 0.5f);
        // The save written just before the battle holds the last position the player tracked,
        // which is past x 5.
        Assert.True(Saved().overworldLocation == player.lastPosition && player.lastPosition.x > 5);
        Host.Frame();
        int enemies = GameObject.Find("EnemyParty").GetComponent<B_EnemyParty>().startingAmountOfEnemies;
        Assert.NotNull(GameObject.Find(enemies == 1 ? "HogFighter(Clone)" : "BeeFighter(Clone)"));
    }

    [Fact]
    public void InADialogueZone_InteractStartsItsConversation_ThenReadsOn()
    {
        // Two lines are used so that the test can check the start, the advance to the next line,
        // and the close.
        var talk = DialogueTests.Convo(("Villager", "Hi"), ("Villager", "Bye"));
        var player = OpenLevel(_ => Zone("Villager", "Dialogue", 0).AddComponent<StartDialogue>().convo = talk);
        var root = GameObject.Find("UIDocument").GetComponent<UIDocument>().rootVisualElement;
        var input = player.GetComponent<PlayerInput>();
        var (box, text) = (root.Q("V_DialogueBox"), root.Q<Label>("T_Dialogue"));

        Host.Send(input, "Interact");
        Assert.True(box.visible);
        Assert.Equal("Villager", root.Q<Label>("T_Name").text);
        Host.Run(0.5f);
        Host.Send(input, "Interact");
        Host.Run(0.5f);
        // StartsWith still passes if more text follows "Bye".
        Assert.StartsWith("Bye", text.text);
        Host.Send(input, "Interact");
        // Interact after the last line hides the box.
        Assert.False(box.visible);
    }

    [Fact]
    public void EnterLocation_FiresItsTransition_AndLoadsItsSceneASecondLater()
    {
        Host.Scene("Overworld2", () => Obj("Overworld"));
        Animator transition = null;
        OpenLevel(_ =>
        {
            var door = Zone("Door", "Untagged", 0).AddComponent<L_EnterLocation>();
            (door.whichSceneToGo, door.transitionAnimation) = ("Overworld2", transition = Obj("Transition").AddComponent<Animator>());
        });
        // The player starts at x 0 inside the door's trigger, so the transition has already fired
        // after OpenLevel's frames.
        Assert.True(transition.GetBool("Enter"));
        Host.Run(0.9f);
        Assert.Equal("Level", Scene);
        Host.Run(0.2f);
        // The scene switches between 0.9 and 1.1 seconds after entering.
        Assert.Equal("Overworld2", Scene);
    }
}
