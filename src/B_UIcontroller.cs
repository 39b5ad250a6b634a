/*
 * Fades the SpriteRenderer on this object in and out to darken the screen. Each coroutine first
 * waits until no other fade is running, then holds the isFading flag, so a fade-in and a fade-out
 * started together run one after the other. Both use unscaled time, so they still run when
 * Time.timeScale is 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class B_UIcontroller : MonoBehaviour
{
    public GameObject blackOutSquare;

    private bool fadeToBlackDone;
    private bool isFading;

    private void Awake()
    {
        // The fade target is always this object, replacing any value set in the inspector.
        blackOutSquare = this.gameObject;
    }

    public IEnumerator FadeToBlack(float fadeSpeed = 1f)
    {
        yield return new WaitUntil(() => !isFading);

        isFading = true;
        print("Started fadetoblack coroutine");
        Color objectColor = blackOutSquare.GetComponent<SpriteRenderer>().color;
        // Fades only up to an alpha of at least 0.35, not to full black. At fadeSpeed 1 and 60 fps
        // that takes about 21 frames, and the last step can go slightly past 0.35.
        while (blackOutSquare.GetComponent<SpriteRenderer>().color.a < 0.35f)
        {
            print("In while loop of fadetoblack coroutine");
            float fadeAmount = objectColor.a + (fadeSpeed * Time.unscaledDeltaTime);

            objectColor = new Color(objectColor.r, objectColor.g, objectColor.b, fadeAmount);
            blackOutSquare.GetComponent<SpriteRenderer>().color = objectColor;
            yield return null;
        }

        print("Ended fadetoblack coroutine");
        isFading = false;
    }

    public IEnumerator FadeOutOfBlack(float fadeSpeed = 0.75f)
    {
        yield return new WaitUntil(() => !isFading);

        isFading = true;
        print("Started fade out coroutine");

        Color objectColor = blackOutSquare.GetComponent<SpriteRenderer>().color;
        // Runs until alpha reaches 0 or just below. At 0.75 per second, a fade from 0.35 takes
        // about half a second.
        while (blackOutSquare.GetComponent<SpriteRenderer>().color.a > 0f)
        {
            print("In while loop of fade out coroutine");
            float fadeAmount = objectColor.a - (fadeSpeed * Time.unscaledDeltaTime);

            objectColor = new Color(objectColor.r, objectColor.g, objectColor.b, fadeAmount);
            blackOutSquare.GetComponent<SpriteRenderer>().color = objectColor;
            yield return null;
        }

        print("Ended fade out coroutine");
        isFading = false;
    }
}
