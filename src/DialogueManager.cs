/*
 * Shows conversations in a UI Toolkit dialogue box through a static instance. StartConversation
 * opens the box and reads the first line. Each later ReadNext either starts typing the next line
 * one character at a time or, if typing is still running, shows the current line in full at once.
 * After the last line, the box hides, time scale returns to 1 and any attached cutscene script is
 * told that dialogue has stopped.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UIElements;

public class DialogueManager : MonoBehaviour
{
    public O_Cutscenes cutscenesScript;

    public bool complete = true;

    private Label dialogue;
    private Label characterName;
    private VisualElement characterPortrait;
    public VisualElement dialogueBox;
    private int currentIndex;
    private Conversation currentConvo;
    private static DialogueManager instance;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);

        }

        // The element names must match those in the UIDocument's visual tree. The box starts
        // hidden.
        VisualElement root = GetComponent<UIDocument>().rootVisualElement;

        dialogue = root.Q<Label>("T_Dialogue");
        characterName = root.Q<Label>("T_Name");
        characterPortrait = root.Q<VisualElement>("V_CharacterPortrait");
        dialogueBox = root.Q<VisualElement>("V_DialogueBox");

        dialogue.text = "TESTING";

        dialogueBox.visible = false;
    }

    public static void StartConversation(Conversation convo)
    {
        instance.dialogueBox.visible = true;
        instance.currentIndex = 0;
        instance.currentConvo = convo;
        instance.characterName.text = "";
        instance.dialogue.text = "";
        instance.ReadNext();
    }

    public void ReadNext()
    {
        if(complete == true)
        {
            // currentIndex - 1 < GetLength() holds for indexes up to Length, not only the last
            // line. With 3 lines, GetLength is 2 and indexes 0, 1 and 2 are shown.
            if (currentIndex - 1 < currentConvo.GetLength())
            {
                characterName.text = currentConvo.GetLineByIndex(currentIndex).speaker.GetName();
                StopAllCoroutines();
                // The assignment inside the argument briefly sets the full text, and TypeText then
                // replaces it with the partly hidden version. StopAllCoroutines ends any earlier
                // typing first.
                StartCoroutine(TypeText(dialogue.text = currentConvo.GetLineByIndex(currentIndex).dialogue));
                characterPortrait.style.backgroundImage = new StyleBackground(currentConvo.GetLineByIndex(currentIndex).speaker.GetSprite());
            }

            currentIndex++;
        }
        else
        {
            complete = true;
            // currentIndex was already moved past the line being typed, so it steps back to show
            // that same line in full, then moves forward again.
            currentIndex--;
            dialogue.text = null;
            characterName.text = currentConvo.GetLineByIndex(currentIndex).speaker.GetName();
            dialogue.text = currentConvo.GetLineByIndex(currentIndex).dialogue;
            characterPortrait.style.backgroundImage = new StyleBackground(currentConvo.GetLineByIndex(currentIndex).speaker.GetSprite());

            currentIndex++;
        }

        // The box closes on the first ReadNext after the last line is shown. With 3 lines,
        // currentIndex moves from 3 to 4 and 3 > 2 holds.
        if (currentIndex - 1 > currentConvo.GetLength())
        {
            dialogueBox.visible = false;
            Time.timeScale = 1f;
            if(cutscenesScript != null) 
            {
                cutscenesScript.playingDialogue = false;
            }
        }
    }

    private IEnumerator TypeText(string text)
    {
        // Empty text counts as complete at once. Each step reveals one more character and keeps
        // the rest as fully transparent rich text, so the layout of the visible part doesn't
        // shift. Steps are 0.06 s of real time, so a 50-character line takes about 3 s.
        complete = text.Length == 0;
        int index = 0;
        while (!complete)
        {
            string visibleText = text.Substring(0, ++index);
            visibleText += "<color=#00000000>" + text.Substring(index) + "</color>";
            dialogue.text = visibleText;
            yield return new WaitForSecondsRealtime(0.06f);
            if(index == text.Length)
            {
                complete = true;
            }
        }
    }
}
