/*
 * Tints this object's SpriteRenderer, and optionally those on its active children, toward a fixed
 * red (0.62, 0.2, 0.24) over about fadeTime seconds, leaving alpha untouched. StartFadeToRed only
 * raises a flag, which Update turns into isInTransition. Then, each frame, Update calls FadeToRed
 * for every collected renderer with the shared fadeTimer before advancing that timer. The renderer
 * list is built once, on the first Update, so renderers added or activated later are not included.
 */
using System.Collections.Generic;
using UnityEngine;

public class O_FadeToRed : MonoBehaviour
{
    public float fadeTime; //The smaller the faster the fading
    public bool fadeActiveChildrenToo;
    private bool startFadeToRed = false;
    
    private bool hasDoneUpdateOnce = false;
    private bool isInTransition = false;
    private float fadeTimer;
    private List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>();

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (!hasDoneUpdateOnce)
        {
            if (gameObject.GetComponent<SpriteRenderer>() != null)
			{
                spriteRenderers.Add(gameObject.GetComponent<SpriteRenderer>());
            }
            if (fadeActiveChildrenToo)
            {
                SpriteRenderer[] children = transform.GetComponentsInChildren<SpriteRenderer>(false);
                foreach(SpriteRenderer c in children)
				{
                    spriteRenderers.Add(c);
                }
            }
            hasDoneUpdateOnce = true;
        }

        if (isInTransition && startFadeToRed)
        {
            Debug.LogError("Transparency fade Coroutine is already active. It can only be called again once the coroutine finishes.");
            startFadeToRed = false;
        }
        else if (startFadeToRed)
        {
            isInTransition = true;
            startFadeToRed = false;
        }

        if (isInTransition)
        {
            foreach(SpriteRenderer sr in spriteRenderers)
            {
                FadeToRed(sr);
            }
            fadeTimer += Time.deltaTime;
        }


    }

    public void StartFadeToRed()
    {
        startFadeToRed = true;
        
    }

    void FadeToRed(SpriteRenderer sr)
    {
        Debug.Log("fadetime:" + fadeTimer);
        if (fadeTime <= 0)
        {
            TurnRedInstantly(sr);
            fadeTimer = 0;
            isInTransition = false;
            return;
        }
        else if (isInTransition && fadeTimer < fadeTime)
        {
            Color tmp = sr.color;
            // The start point is the renderer's current colour, re-read every frame, so each frame
            // closes a growing fraction of the remaining gap; with fadeTime 1 and fadeTimer 0.5,
            // the channel moves halfway from where it now is to the target.
            tmp.r = Mathf.Lerp(sr.color.r, 0.62f, fadeTimer / fadeTime);
            tmp.g = Mathf.Lerp(sr.color.g, 0.2f, fadeTimer / fadeTime);
            tmp.b = Mathf.Lerp(sr.color.b, 0.24f, fadeTimer / fadeTime);
            sr.color = tmp;
            return;
        }

        TurnRedInstantly(sr);
        fadeTimer = 0;
        isInTransition = false;
    }

    public void TurnRedInstantly(SpriteRenderer sr)
    {
        Color tmp = sr.color;
        tmp.r = 0.62f;
        tmp.g = 0.2f;
        tmp.b = 0.24f;
        sr.color = tmp;
    }
}
