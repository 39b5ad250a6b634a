/*
 * Asset pairing a speaker's display name with a portrait sprite, which the dialogue manager reads
 * for each line.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewSpeaker", menuName = "Dialogue/NewSpeaker")]
public class Speaker : ScriptableObject
{
    [SerializeField] private string speakerName;
    [SerializeField] private Sprite speakerSprite;

    public string GetName()
    {
        return speakerName;
    }

    public Sprite GetSprite()
    {
        return speakerSprite;
    }

}
