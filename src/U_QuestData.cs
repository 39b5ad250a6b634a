/*
 * Asset describing one quest: its name, length, reward prefab and completion state.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Quest Data", menuName = "Quest Data")]
public class U_QuestData : ScriptableObject
{
    [HideInInspector]
    public bool hasBeenAddedToList;

    public string questName;
    public int questLength;
    public GameObject questRewardPrefab;
    public bool questHasBeenCompleted;
}
