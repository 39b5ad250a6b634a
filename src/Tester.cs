/*
 * Starts its assigned conversation through the static DialogueManager entry point when StartConvo
 * is called.
 */
using UnityEngine;

public class Tester : MonoBehaviour
{
    public Conversation convo;

    public void StartConvo()
    {
        DialogueManager.StartConversation(convo);
    }
}
