/*
 * Lists the enemies of one encounter; U_BattleInfo places them at spawn points by index.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Enemy Encounter", menuName = "Enemy Encounter")]
public class U_EnemyEncounterData : ScriptableObject
{
    public List<U_EnemyData> battleEnemies = new List<U_EnemyData>();
}
