/*
 * Pairs the prefab an enemy uses in the overworld with its battle prefab.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Enemy Data", menuName = "Enemy Data")]
public class U_EnemyData : ScriptableObject
{
    public GameObject overworldEnemyPrefab;
    public GameObject battleEnemyPrefab;
}
