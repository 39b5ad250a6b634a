/*
 * Holds an array of enemy encounter data assets set in the inspector, with no behaviour of its
 * own.
 */
using UnityEngine;

using UnityEngine.InputSystem;

using UnityEngine.SceneManagement;

public class AttackZone : MonoBehaviour
{
    public U_EnemyEncounterData[] possibleEnemyEncounters;
}
