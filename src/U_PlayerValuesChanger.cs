/*
 * At Start, when the flag is set, copies the selected U_PlayerValues asset onto the B_Player
 * component, replacing its own values. When the flag is off, nothing changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class U_PlayerValuesChanger : MonoBehaviour
{
    public B_Player playerMovementScript;

    public bool useTheseConfigurationsInsteadOfDefaults;
    public List<U_PlayerValues> playerValueConfigurationsList;
    /// <summary>
    /// Must be a valid index into playerValueConfigurationsList. An out-of-range value throws when
    /// the list is read in Start.
    /// </summary>
    public int indexOfUsedConfiguration;

    void Start()
    {
        if (useTheseConfigurationsInsteadOfDefaults)
        {
            playerMovementScript.gravityScaleJump = playerValueConfigurationsList[indexOfUsedConfiguration].gravityScaleJump;
            playerMovementScript.gravityScaleStopJump = playerValueConfigurationsList[indexOfUsedConfiguration].gravityScaleStopJump;
            playerMovementScript.gravityScaleDefault = playerValueConfigurationsList[indexOfUsedConfiguration].gravityScaleDefault;
            playerMovementScript.onAirMultiplier = playerValueConfigurationsList[indexOfUsedConfiguration].onAirMultiplier;
            playerMovementScript.jumpForce = playerValueConfigurationsList[indexOfUsedConfiguration].jumpForce;
            // The asset's moveForce is written to startMoveForce.
            playerMovementScript.startMoveForce = playerValueConfigurationsList[indexOfUsedConfiguration].moveForce;
        }
    }
}
