/*
 * Holds a conversation asset reference set in the inspector, with no behaviour here.
 */
using UnityEngine;

public class StartDialogue : MonoBehaviour
{
    public Conversation convo;
}
