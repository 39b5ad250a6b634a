using System.Collections.Generic;
using UnityEngine;

//Our program works by having a bool that gets switched to true when we want 
//someone to act, for example switch startFadeTotransparent to true would 
//make it fade to transparency. When the fading is in the trasition state 
//isInTransition is switched to true, so the program knows that it should 
//not call another fade.
public class O_FadeToTransparentAllChildren : MonoBehaviour
{
    public float fadeTime; //The smaller the faster the fading
    public bool fadeActiveChildrenToo;
    private bool startFadeTotransparent = false;
    
    private bool hasDoneUpdateOnce = false;
    private bool isInTransition = false;
    private float fadeTimer;
    private List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>();
    /// <summary>
    /// Set when the fade finishes. On the following frame every renderer is snapped to alpha 0 and
    /// deactivated.
    /// </summary>
    private bool turnAllTransparent;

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
                foreach (SpriteRenderer c in children)
                {
                    spriteRenderers.Add(c);
                }
            }
            hasDoneUpdateOnce = true;
        }

        if (isInTransition && startFadeTotransparent)
        {
            Debug.LogError("Transparency fade is already active. It can only be called again once the fade finishes.");
            startFadeTotransparent = false;
        }
        else if (startFadeTotransparent)
        {
            isInTransition = true;
            startFadeTotransparent = false;
            
        }
        

        if (isInTransition && !turnAllTransparent)
        {
            foreach (SpriteRenderer sr in spriteRenderers)
            {
                FadeToTransparent(sr);
            }
            // FadeToTransparent clears isInTransition when time runs out, and this hands the final
            // snap to the next frame.
            if(isInTransition == false)
                turnAllTransparent = true;
            fadeTimer += Time.deltaTime;
        }
        else if (turnAllTransparent)
        {
            foreach (SpriteRenderer s in spriteRenderers)
            {
                TurnTransparentInstantly(s);
            }
            turnAllTransparent = false;
        }

    }

    public void StartFadeToTransparent()
    {
        startFadeTotransparent = true;

    }


    void FadeToTransparent(SpriteRenderer sr)
    {
        // A fadeTime of 0 or below hides each renderer at once and never divides by it.
        if (fadeTime <= 0)
        {
            TurnTransparentInstantly(sr);
            fadeTimer = 0;
            isInTransition = false;
            return;
        }
        else if (fadeTimer < fadeTime)
        {
            Color tmp = sr.color;
            // Alpha always lerps from 1, not from the current value. With fadeTime 2 and fadeTimer
            // 0.5, alpha is 0.75.
            tmp.a = Mathf.Lerp(1, 0, fadeTimer / fadeTime);
            sr.color = tmp;
            return;
        }

        isInTransition = false;
    }

    /// <summary>
    /// Besides zeroing alpha, this disables the renderer and deactivates its GameObject. That also
    /// stops this component if the renderer is on the same object.
    /// </summary>
    public void TurnTransparentInstantly(SpriteRenderer sr)
    {
        Color tmp = sr.color;
        tmp.a = 0;
        sr.color = tmp;
        sr.enabled = false;
        sr.gameObject.SetActive(false);
    }
}
