/*
 * Darkens a sprite object and its child sprites together by lerping their red, green and blue
 * channels from white to a chosen grey level, or back, over a set time, leaving alpha untouched.
 * The public start methods, or the P and U keys, only raise request flags. From the second Update
 * onward, a request becomes a fresh renderer list and a running fade, driven by one shared timer
 * in unscaled time. When the timer passes the duration, a follow-up flag makes the next frame snap
 * every renderer to the exact end colour.
 */
using System.Collections.Generic;
using UnityEngine;

public class B_SpriteDarknessController : MonoBehaviour
{
    List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>();
    public float fadeToDarkTime;
    public float fadeFromDarkTime;
    public bool fadeInactiveChildrenToo;
    /// <summary>
    /// Target value for each of red, green and blue at full darkness; 0 means black and 1 leaves
    /// the sprite white.
    /// </summary>
    [Range(0, 1)] public float desiredSpriteDarkness = 0f;

    bool startFadeToDark;
    bool startFadeFromDark;
    bool hasDoneUpdateOnce;
    bool isFadingToDark;
    bool isFadingFromDark;
    /// <summary>
    /// Shared by both directions, reset to 0 at each start and advanced by unscaled delta time, so
    /// fades keep running while Time.timeScale is 0.
    /// </summary>
    float fadeTimer;
    /// <summary>
    /// Set on the frame a fade reaches its duration; the next frame writes the exact end colour,
    /// since the last lerped step stops short of it.
    /// </summary>
    bool turnAllDark;
    bool turnAllBright;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            StartFadeToDark();
        }

        if (Input.GetKeyDown(KeyCode.U))
        {
            StartFadeFromDark();
        }

        // Requests made before or during the first Update stay on their flags and are acted on
        // from the second call.
        if (!hasDoneUpdateOnce)
        {
            hasDoneUpdateOnce = true;
        }
        else
        {
            // A request made while either fade is running is discarded, not queued. If both
            // requests arrive together while idle, the to-dark fade starts and the other request
            // is cleared here on the next frame.
            if ((isFadingToDark == true || isFadingFromDark == true) && (startFadeToDark == true || startFadeFromDark == true))
            {
                startFadeToDark = false;
                startFadeFromDark = false;
            }

            if (startFadeToDark)
            {
                fadeTimer = 0f;
                // The list is rebuilt at every start, so sprites added since the last fade are
                // picked up; disabled children are skipped unless fadeInactiveChildrenToo is set.
                spriteRenderers = new List<SpriteRenderer>();
                if (gameObject.GetComponent<SpriteRenderer>() != null)
                {
                    spriteRenderers.Add(gameObject.GetComponent<SpriteRenderer>());
                }
                foreach (SpriteRenderer sr in transform.GetComponentsInChildren<SpriteRenderer>(fadeInactiveChildrenToo))
                {
                    spriteRenderers.Add(sr);
                }

                isFadingToDark = true;
                startFadeToDark = false;
            }
            else if (startFadeFromDark)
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

                isFadingFromDark = true;    
                startFadeFromDark = false;
            }

            if (isFadingToDark && !turnAllDark)
            {
                foreach (SpriteRenderer sr in spriteRenderers)
                {
                    FadeToDark(sr);
                }
                // FadeToDark clears isFadingToDark once fadeTimer reaches fadeToDarkTime, which is
                // the signal to schedule the final snap.
                if (isFadingToDark == false)
                {
                    turnAllDark = true;
                }
                // The timer advances after the colours are written, so the first frame of a fade
                // applies t = 0 and leaves sprites white.
                fadeTimer += Time.unscaledDeltaTime;
            }
            else if (turnAllDark)
            {
                foreach (SpriteRenderer sr in spriteRenderers)
                {
                    TurnDarkInstantly(sr); 
                }
                turnAllDark = false;
            }

            if (isFadingFromDark && !turnAllBright)
            {
                foreach (SpriteRenderer sr in spriteRenderers)
                {
                    FadeFromDark(sr);
                }
                if (isFadingFromDark == false)
                {
                    turnAllBright = true;
                }
                fadeTimer += Time.unscaledDeltaTime;
            }
            else if (turnAllBright)
            {
                foreach (SpriteRenderer sr in spriteRenderers)
                {
                    TurnBrightInstantly(sr);
                }
                turnAllBright = false;
            }
        }
    }
    public void StartFadeToDark()
    {
        startFadeToDark = true;
    }
    public void StartFadeFromDark()
    {
        startFadeFromDark = true;
    }

    void FadeToDark(SpriteRenderer sr)
    {
        // A zero or negative duration snaps straight to dark, which also avoids dividing by zero
        // below.
        if (fadeToDarkTime <= 0f)
        {
            TurnDarkInstantly(sr);
            isFadingToDark = false;
            return;
        }
        else if (fadeTimer < fadeToDarkTime)
        {
            Color tmp = sr.color;
            // Example: with fadeToDarkTime 2, desiredSpriteDarkness 0.3 and fadeTimer 1, t = 0.5
            // and each channel becomes 1 + (0.3 − 1) × 0.5 = 0.65. Any existing tint is replaced,
            // because the lerp starts from 1 rather than from the renderer's colour.
            tmp.r = Mathf.Lerp(1f, desiredSpriteDarkness, fadeTimer / fadeToDarkTime);
            tmp.g = Mathf.Lerp(1f, desiredSpriteDarkness, fadeTimer / fadeToDarkTime);
            tmp.b = Mathf.Lerp(1f, desiredSpriteDarkness, fadeTimer / fadeToDarkTime);
            sr.color = tmp;
            return;
        }
        else
        {
            isFadingToDark = false;
            return;
        }
    }

    void FadeFromDark(SpriteRenderer sr)
    {
        if (fadeFromDarkTime <= 0f)
        {
            TurnBrightInstantly(sr);
            isFadingFromDark = false;
            return;
        }
        else if (fadeTimer < fadeFromDarkTime)
        {
            Color tmp = sr.color;
            // Mirror of the to-dark lerp. With fadeFromDarkTime 2, fadeTimer 0.5 and darkness 0.3,
            // t = 0.25 and each channel becomes 0.3 + 0.7 × 0.25 = 0.475.
            tmp.r = Mathf.Lerp(desiredSpriteDarkness, 1f, fadeTimer / fadeFromDarkTime);
            tmp.g = Mathf.Lerp(desiredSpriteDarkness, 1f, fadeTimer / fadeFromDarkTime);
            tmp.b = Mathf.Lerp(desiredSpriteDarkness, 1f, fadeTimer / fadeFromDarkTime);
            sr.color = tmp;
            return;
        }
        else
        {
            isFadingFromDark = false;
            return;
        }
    }

    /// <summary>
    /// Sets one renderer's end state directly. The colour is copied first so its alpha survives.
    /// </summary>
    public void TurnDarkInstantly(SpriteRenderer sr)
    {
        Color tmp = sr.color;
        tmp.r = desiredSpriteDarkness;
        tmp.g = desiredSpriteDarkness;
        tmp.b = desiredSpriteDarkness;
        sr.color = tmp;
    }
    public void TurnBrightInstantly(SpriteRenderer sr)
    {
        Color tmp = sr.color;
        tmp.r = 1f;
        tmp.g = 1f;
        tmp.b = 1f;
        sr.color = tmp;
    }
}
