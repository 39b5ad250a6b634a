/*
 * Checks that a dialogue box types a conversation line by line and then closes. A UIDocument, a
 * Tester and a DialogueManager share one GameObject, and Convo fills a Conversation by reflection.
 * The test starts the conversation through the Tester, then steps time and calls ReadNext while
 * reading the UI labels.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UIElements;
using UnityStandIn;
using Xunit;

public class DialogueTests
{
    public DialogueTests() => Host.Reset();

    // A conversation asset as the editor fills it: each line's speaker (name and portrait) and text.
    internal static Conversation Convo(params (string speaker, string text)[] lines)
    {
        // The conversation and speaker fields are non-public instance fields, so reflection needs
        // these flags to reach them.
        const BindingFlags field = BindingFlags.Instance | BindingFlags.NonPublic;
        var convo = ScriptableObject.CreateInstance<Conversation>();
        typeof(Conversation).GetField("allLines", field).SetValue(convo, lines.Select(l =>
        {
            var speaker = ScriptableObject.CreateInstance<Speaker>();
            typeof(Speaker).GetField("speakerName", field).SetValue(speaker, l.speaker);
            // Each portrait is named after its speaker, so the test can recognise Red's portrait
            // by the name "RedPortrait".
            typeof(Speaker).GetField("speakerSprite", field).SetValue(speaker, new Sprite { name = l.speaker + "Portrait" });
            return new DialogueLine { speaker = speaker, dialogue = l.text };
        }).ToArray());
        return convo;
    }

    // The text the player can read: the typewriter hides the rest in a transparent colour tag.
    static string Shown(Label label) => label.text.Split("<color=")[0];

    static DialogueManager DialogueBox()
    {
        var ui = new GameObject("UIDocument");
        ui.AddComponent<UIDocument>().visualTreeAsset = Host.Uxml("UI/DialogueBox.uxml");
        ui.AddComponent<Tester>();
        return ui.AddComponent<DialogueManager>();
    }

    [Fact]
    public void Conversation_TypesLineByLine_ReadingOnCompletesThenMovesOn_AndTheEndHidesTheBox()
    {
        DialogueManager manager = null;
        O_Cutscenes cutscene = null;
        Host.Build(() =>
        {
            manager = DialogueBox();
            cutscene = new GameObject("Cutscenes").AddComponent<O_Cutscenes>();
            (cutscene.blackScreen, cutscene.boss) = (new GameObject("BlackScreen"), new GameObject("Boss"));
            manager.cutscenesScript = cutscene;
        });
        var root = manager.GetComponent<UIDocument>().rootVisualElement;
        Label name = root.Q<Label>("T_Name"), text = root.Q<Label>("T_Dialogue");
        var box = root.Q("V_DialogueBox");
        Host.Frame();
        Assert.False(box.visible);

        var tester = manager.GetComponent<Tester>();
        tester.convo = Convo(("Red", "Hello there"), ("Blue", "Hi"), ("Red", "Bye"));
        (cutscene.playingDialogue, Time.timeScale) = (true, 0);
        tester.StartConvo();
        Assert.True(box.visible);
        Assert.Equal("Red", name.text);
        Assert.Equal("RedPortrait", root.Q("V_CharacterPortrait").style.backgroundImage.value.sprite.name);
        Assert.Equal("H", Shown(text));
        // Time.timeScale is 0 here, yet typing must still advance: after 0.2 s, two to five
        // letters show.
        Host.Run(0.2f);
        Assert.InRange(Shown(text).Length, 2, 5);

        // Reading on mid-line completes the line instead of moving to the next one, and further
        // time types nothing more.
        manager.ReadNext();
        Assert.Equal("Hello there", Shown(text));
        Host.Run(1);
        Assert.Equal("Hello there", Shown(text));

        manager.ReadNext();
        Assert.Equal(("Blue", "H"), (name.text, Shown(text)));
        manager.ReadNext(); // completes the line and at once moves on
        manager.ReadNext();
        Host.Run(0.5f);
        Assert.Equal(("Red", "Bye"), (name.text, Shown(text)));
        Assert.True(box.visible && cutscene.playingDialogue);

        // Reading past the last line ends the conversation.
        manager.ReadNext();
        Assert.False(box.visible);
        Assert.Equal(1, Time.timeScale);
        Assert.False(cutscene.playingDialogue);
    }
}
