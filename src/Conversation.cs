/*
 * Asset holding an ordered array of dialogue lines. GetLength returns the last valid index (Length
 * - 1), not the count of lines.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewConversation", menuName = "Dialogue/NewConversation")]
public class Conversation : ScriptableObject
{
    [SerializeField] private DialogueLine[] allLines;

    public DialogueLine GetLineByIndex(int index)
    {
        return allLines[index];
    }

    public int GetLength()
    {
        return allLines.Length - 1;
    }
}
