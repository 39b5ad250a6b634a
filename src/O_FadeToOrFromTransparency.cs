/*
 * Fades one SpriteRenderer's alpha down to zero or up to one over roughly fadeTime seconds.
 * Callers only raise a request flag through the two public methods. The next Update consumes that
 * flag and starts a coroutine. isInTransition is cleared when the coroutine ends, and until then
 * it makes Update reject further requests.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class O_FadeToOrFromTransparency : MonoBehaviour
{
    public SpriteRenderer sr;
    public float fadeTime; //The smaller the faster the fading
    private bool startFadeToTransparent = false;
    private bool startFadeFromTransparent = false;
    private Color ogColor;
    private bool hasDoneUpdateOnce = false;
    private bool isInTransition = false;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (!hasDoneUpdateOnce)
        {
            ogColor = sr.color;  //possibly wrong aproach, because the object can be in transparency UI and then onthe very first frame, ogColor would become transparent (makes a bug)
            hasDoneUpdateOnce = true;
        }

        // A request made while a fade runs is logged and dropped, not queued, so callers must wait
        // for the current fade to end before asking again.
        if (isInTransition && (startFadeToTransparent || startFadeFromTransparent))
        {
            Debug.LogError("Transparency fade Coroutine is already active. It can only be called again once the coroutine finishes.");
            startFadeToTransparent = false;
            startFadeFromTransparent = false;
            return;
        }

        if (startFadeToTransparent)
        {
            isInTransition = true;
            StartCoroutine(FadeToTransparent());
            startFadeToTransparent = false;
        }

        if (startFadeFromTransparent)
        {
            isInTransition = true;
            StartCoroutine(FadeFromTransparent());
            startFadeFromTransparent = false;
        }

        

    }

    public void StartFadeToTransparent()
    {
        startFadeToTransparent = true;
    }
    public void StartFadeFromTransparent()
    {
        startFadeFromTransparent = true;
    }

    IEnumerator FadeToTransparent()
    {
        float alphaVal = sr.color.a;
        Color tmp = sr.color;
        while (sr.color.a > 0)
        {
            // Each 0.05 s step changes alpha by 0.05/fadeTime, so the whole 0..1 range takes about
            // fadeTime seconds: with fadeTime 2 the step is 0.025, and 40 steps take 2 s.
            alphaVal -= 0.05f / fadeTime;
            tmp.a = alphaVal;
            sr.color = tmp;
            yield return new WaitForSeconds(0.05f);
        }

        isInTransition = false;
    }

    IEnumerator FadeFromTransparent()
    {
        // Starts from zero rather than the current alpha, so a partly visible sprite first drops
        // to nearly clear before rising.
        float alphaVal = 0;
        Color tmp = sr.color;
        while (sr.color.a < 1)
        {
            alphaVal += 0.05f / fadeTime;
            tmp.a = alphaVal;
            sr.color = tmp;
            yield return new WaitForSeconds(0.05f);
        }
        isInTransition = false;

    }


}
