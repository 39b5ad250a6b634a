/*
 * Asset data for one overworld phase; the overworld manager reads its background phase, cutscene
 * and encounter.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Overworld Phase", menuName = "Overworld Phase")]
public class O_OverworldPhaseData : ScriptableObject
{
    public int bgPhase;
    public int musicChoice;
    public int cutscene;
    public U_EnemyEncounterData enemyEncounterData;
    public string description;
}
