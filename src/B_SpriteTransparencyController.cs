/*
 * Fades a sprite object and its child sprites in or out together by driving only their alpha
 * between 1 and 0 over a set time, keeping red, green and blue as they are. Callers use the two
 * public start methods, which only set flags. From its second call on, Update gathers the
 * renderers, advances one shared timer in unscaled time and, once the duration has passed, snaps
 * every renderer to the exact end alpha on the next frame. A request made during a running fade is
 * dropped.
 */
using System.Collections.Generic;
using UnityEngine;

public class B_SpriteTransparencyController : MonoBehaviour
{
    List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>();
    public float fadeToTransparentTime;
    public float fadeFromTransparentTime;
    public bool fadeInactiveChildrenToo;

    bool startFadeToTransparent;
    bool startFadeFromTransparent;
    bool hasDoneUpdateOnce;
    bool isFadingToTransparent;
    bool isFadingFromTransparent; 
    /// <summary>
    /// Elapsed time of the current fade in either direction; zeroed at each start and fed by
    /// Time.unscaledDeltaTime, so pausing through timeScale does not stop it.
    /// </summary>
    float fadeTimer;
    bool turnAllTransparent;
    bool turnAllVisible;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (!hasDoneUpdateOnce)
        {
            hasDoneUpdateOnce = true;
        }
        else
        {
            // Requests are ignored while a fade runs in either direction; the flags are cleared so
            // they cannot fire once the fade ends.
            if ((isFadingToTransparent == true || isFadingFromTransparent == true) && (startFadeToTransparent == true || startFadeFromTransparent == true))
            {
                startFadeToTransparent = false;
                startFadeFromTransparent = false;
            }

            if (startFadeToTransparent)
            {
                fadeTimer = 0f;
                // Collects the object's own renderer plus its children's; disabled children are
                // included only when fadeInactiveChildrenToo is set.
                spriteRenderers = new List<SpriteRenderer>();
                if (gameObject.GetComponent<SpriteRenderer>() != null)
                {
                    spriteRenderers.Add(gameObject.GetComponent<SpriteRenderer>());
                }
                foreach (SpriteRenderer sr in transform.GetComponentsInChildren<SpriteRenderer>(fadeInactiveChildrenToo))
                {
                    spriteRenderers.Add(sr);
                }

                isFadingToTransparent = true;
                startFadeToTransparent = false;
            }
            else if (startFadeFromTransparent)
            {
                fadeTimer = 0f;
                spriteRenderers = new List<SpriteRenderer>();
                if (gameObject.GetComponent<SpriteRenderer>() != null)
                {
                    spriteRenderers.Add(gameObject.GetComponent<SpriteRenderer>());
                }
                foreach (SpriteRenderer sr in transform.GetComponentsInChildren<SpriteRenderer>(fadeInactiveChildrenToo))
                {
                    spriteRenderers.Add(sr);
                }

                isFadingFromTransparent = true;    
                startFadeFromTransparent = false;
            }

            // Runs each frame until FadeToTransparent reports the duration reached by clearing
            // isFadingToTransparent. turnAllTransparent then routes the next frame to the snap
            // branch, which resets it.
            if (isFadingToTransparent && !turnAllTransparent)
            {
                foreach (SpriteRenderer sr in spriteRenderers)
                {
                    FadeToTransparent(sr);
                }
                if (isFadingToTransparent == false)
                {
                    turnAllTransparent = true;
                }
                // Incremented after the writes, so the first frame of a fade uses alpha 1 going to
                // transparent and alpha 0 going back to visible.
                fadeTimer += Time.unscaledDeltaTime;
            }
            else if (turnAllTransparent)
            {
                foreach (SpriteRenderer sr in spriteRenderers)
                {
                    TurnTransparentInstantly(sr); 
                }
                turnAllTransparent = false;
            }

            if (isFadingFromTransparent && !turnAllVisible)
            {
                foreach (SpriteRenderer sr in spriteRenderers)
                {
                    FadeFromTransparent(sr);
                }
                if (isFadingFromTransparent == false)
                {
                    turnAllVisible = true;
                }
                fadeTimer += Time.unscaledDeltaTime;
            }
            else if (turnAllVisible)
            {
                foreach (SpriteRenderer sr in spriteRenderers)
                {
                    TurnVisibleInstantly(sr);
                }
                turnAllVisible = false;
            }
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

    void FadeToTransparent(SpriteRenderer sr)
    {
        // A zero or negative time makes the change instant and avoids dividing by zero below.
        if (fadeToTransparentTime <= 0f)
        {
            TurnTransparentInstantly(sr);
            isFadingToTransparent = false;
            return;
        }
        else if (fadeTimer < fadeToTransparentTime)
        {
            Color tmp = sr.color;
            // Example: with fadeToTransparentTime 0.5 and fadeTimer 0.2, t = 0.4 and alpha becomes
            // 1 − 0.4 = 0.6. The fade always starts from fully opaque, whatever alpha the renderer
            // had.
            tmp.a = Mathf.Lerp(1f, 0f, fadeTimer / fadeToTransparentTime);
            sr.color = tmp;
            return;
        }
        else
        {
            isFadingToTransparent = false;
            return;
        }
    }

    void FadeFromTransparent(SpriteRenderer sr)
    {
        if (fadeFromTransparentTime <= 0f)
        {
            TurnVisibleInstantly(sr);
            isFadingFromTransparent = false;
            return;
        }
        else if (fadeTimer < fadeFromTransparentTime)
        {
            Color tmp = sr.color;
            // The reverse fade starts from alpha 0 regardless of the current value; halfway
            // through the time, alpha is 0.5.
            tmp.a = Mathf.Lerp(0f, 1f, fadeTimer / fadeFromTransparentTime);
            sr.color = tmp;
            return;
        }
        else
        {
            isFadingFromTransparent = false;
            return;
        }
    }

    /// <summary>
    /// Sets one renderer's alpha outright and keeps its colour channels.
    /// </summary>
    public void TurnTransparentInstantly(SpriteRenderer sr)
    {
        Color tmp = sr.color;
        tmp.a = 0f;
        sr.color = tmp;
    }
    public void TurnVisibleInstantly(SpriteRenderer sr)
    {
        Color tmp = sr.color;
        tmp.a = 1f;
        sr.color = tmp;
    }
}
