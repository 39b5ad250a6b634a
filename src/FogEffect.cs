/*
 * Drifts a set of fog sprites leftward in a loop and shifts the whole fog object against a
 * camera's horizontal position for a parallax look. A public method fades every fog in toward a
 * target alpha, using one coroutine per sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FogEffect : MonoBehaviour
{
    public SpriteRenderer[] fogs;
    public GameObject followPartyCam;
    public float fadeTime;
    public float fogTransparency;
    public float fogSpeed;
    public float fogFinalXPos;
    public float fogStartingXPos;
    public float parallaxEffectSpeed;

    float followPartyCamXPos;

    void Start()
    {
        
    }

    void Update()
    {
        ParallaxEffect();

        foreach (SpriteRenderer sr in fogs)
        {
            Transform f = sr.transform;
            
            Vector3 fogPos = f.gameObject.transform.position;
            // Uses scaled time, so the fog stops drifting while paused. A fog that passes
            // fogFinalXPos jumps back to fogStartingXPos.
            fogPos = new Vector3(fogPos.x - fogSpeed * Time.deltaTime, fogPos.y, fogPos.z);
            f.gameObject.transform.position = fogPos;

            if (fogPos.x < fogFinalXPos)
            {
                fogPos = new Vector3(fogStartingXPos, fogPos.y, fogPos.z);
                f.gameObject.transform.position = fogPos;
            }
        }
    }

    void FadeInFog(SpriteRenderer sr)
    {
        StartCoroutine(FadeFromTransparent(sr));
    }

    public void StartFadingInAllFog()
    {
        foreach (SpriteRenderer sr in fogs)
        {
            FadeInFog(sr);
        }
    }

    IEnumerator FadeFromTransparent(SpriteRenderer sr)
    {
        float alphaVal = sr.color.a;
        Color tmp = sr.color;

        while (sr.color.a < fogTransparency)
        {
            // Adds 0.05/fadeTime every 0.05 s, so alpha rises by 1 every fadeTime seconds;
            // fadeTime 2 gives 0.025 per step. The loop stops once alpha reaches fogTransparency
            // and can overshoot it by one step.
            alphaVal += 0.05f / fadeTime;
            tmp.a = alphaVal;
            sr.color = tmp;
            yield return new WaitForSeconds(0.05f);
        }
    }

    void ParallaxEffect()
    {
        followPartyCamXPos = followPartyCam.transform.position.x;
        transform.position = new Vector3(-followPartyCamXPos * parallaxEffectSpeed, transform.position.y, transform.position.z);
    }
}
