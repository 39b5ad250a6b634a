/*
 * Asset holding one set of player jump, gravity and movement tuning values.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Player Values Configuration", menuName = "Player Values Configuration")]
public class U_PlayerValues : ScriptableObject
{
    public float gravityScaleJump, gravityScaleStopJump, gravityScaleDefault, moveForce, onAirMultiplier, jumpForce;
}
