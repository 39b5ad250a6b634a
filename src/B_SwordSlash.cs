/*
 * Creates a hidden copy of the sword-slash prefab and, once Setup is called, shows it and moves
 * the shader float "_EffectHeight" for half a second before hiding it again. CreateInstance only
 * spawns the object, so Setup must follow it. Setup resets the timer, height and direction so the
 * same instance can be replayed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class B_SwordSlash : MonoBehaviour
{
    private float timer;
    private float effectSpeed = 5f;

    private Renderer rend;
    float effectHeight;
    bool effectIsGoingUp;

    public static GameObject CreateInstance()
    {
        GameObject swordSlash = Instantiate(B_AssetHandler.i.swordSlash).gameObject;
        swordSlash.SetActive(false);

        return swordSlash;
    }
    public void Setup()
    {
        gameObject.SetActive(true);
        rend = GetComponent<Renderer>();

        timer = 0;

        effectHeight = 2;
        effectIsGoingUp = false;
        // The start value is written before the coroutine runs, so the first rendered frame
        // already shows height 2.
        rend.material.SetFloat("_EffectHeight", effectHeight);
    
        StartCoroutine(VisualEffect());
    }
    
    /// <summary>
    /// Uses unscaled delta time, so the effect still plays when Time.timeScale is 0. The height
    /// falls at 5 per second: after 0.5 s it has dropped from 2 to about -0.5.
    /// </summary>
    IEnumerator VisualEffect()
    {
        while (timer < 0.5f)
        {
            timer += Time.unscaledDeltaTime;

            if (effectIsGoingUp)
            {
                effectHeight += effectSpeed * Time.unscaledDeltaTime;
                if (effectHeight >= 1.99f)
                {
                    effectIsGoingUp = false;
                }
            }
            else
            {
                effectHeight -= effectSpeed * Time.unscaledDeltaTime;
                if (effectHeight <= -0.99f)
                {
                    effectIsGoingUp = true;
                }
            }                

            rend.material.SetFloat("_EffectHeight", effectHeight);

            yield return new WaitForEndOfFrame();
        }
        gameObject.SetActive(false);
    }
}
