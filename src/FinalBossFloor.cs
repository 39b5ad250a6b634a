/*
 * Shakes the camera three seconds after the floor starts, then hides the floor seven seconds
 * later.
 */
using Cinemachine;
using UnityEngine;

public class FinalBossFloor : MonoBehaviour
{
    CinemachineImpulseSource impulseSource;

    private void Start()
    {
        impulseSource = GetComponent<CinemachineImpulseSource>();
        // Invoke delays use scaled time and pause while Time.timeScale is 0.
        Invoke("Shaking", 3);
    }

    private void Shaking()
    {
        CameraShakeManager.instance.CameraShake(impulseSource);
        Invoke("Dissapear", 7);
    }

    void Dissapear()
    {
        gameObject.SetActive(false);
    }
}
