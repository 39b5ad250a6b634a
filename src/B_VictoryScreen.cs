/*
 * Plays a victory sequence once StartVictoryScreen is called, then saves and loads the
 * "Overworld2" scene. Update drives PlayVictoryScreen as a chain of steps chosen by eventIndex:
 * freeze time, fade in the backdrop, shrink and regrow the text holder, wait, slide the arrows
 * together, spin the star in and out, wait again, then save and load. MoveToNextEvent resets the
 * shared timer at each step, so every fade and wait is measured from its own start. All timing
 * uses unscaled time, because step 0 freezes the game.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

public class B_VictoryScreen : MonoBehaviour
{
    public GameObject canvasHolder, highArrow, lowArrow;
    public SpriteRenderer starSprite;
    
    public U_DataPersistenceManager dataPersistenceManager;


    public SpriteRenderer victoryScreenBG;

    public float textShrinkingSpeed;
    public float bgFadeInTime;
    public float arrowSpeed;
    public float timeAfterAnimationsAndBeforeLoadingOverworld;
    public float freezeTimeBeforeArrowAnimation;
    public float starFadeInTime;
    public float starFadeOutTime;
    public float starRotationSpeed;

    private float timer;
    private bool playVictoryScreen;

    private int eventIndex;

    /// <summary>
    /// Sets the starting pose: text holder at scale 225, arrows 14 units to either side, and the
    /// backdrop and star fully transparent.
    /// </summary>
    void Start()
    {
        canvasHolder.transform.localScale = new Vector3(225f, 225f, 225f);
        highArrow.transform.localPosition = new Vector3(-14f, 0f, 0f);
        lowArrow.transform.localPosition = new Vector3(14f, 0f, 0f);

        Color colorBG = victoryScreenBG.color;
        colorBG.a = 0;
        victoryScreenBG.color = colorBG;

        Color colorStar = starSprite.color;
        colorStar.a = 0;
        starSprite.color = colorStar;
    }

    void Update()
    {
        if (playVictoryScreen)
        {
            PlayVictoryScreen();
        }
        // The timer is advanced after PlayVictoryScreen, so a step that was just entered starts
        // its next frame with one frame's time on the clock.
        timer += Time.unscaledDeltaTime;
    }


    private void PlayVictoryScreen()
    {
        //pauses the game
        if (eventIndex == 0)
        {
            Time.timeScale = 0f;
            MoveToNextEvent();
            return;
        }
        //background fades in
        if (eventIndex == 1)
        {
            if (victoryScreenBG.color.a < 0.7f)
            {
                Color colorBG = victoryScreenBG.color;
                // Alpha is interpolated from 0 by timer/bgFadeInTime: with bgFadeInTime 1 it
                // reaches 0.7 after one second. Lerp clamps at 0.7, so the next frame takes the
                // else branch.
                colorBG.a = Mathf.Lerp(0, 0.7f, (timer) / bgFadeInTime);
                victoryScreenBG.color = colorBG;
            }
            else
            {
                Color colorBG = victoryScreenBG.color;
                colorBG.a = 0.7f;
                victoryScreenBG.color = colorBG;

                MoveToNextEvent();
                return;
            }
        }
        //canvasholder shrinks
        if (eventIndex == 2)
        {
            if (canvasHolder.transform.localScale.x > 0.7f)
            {
                // Each axis shrinks by sqrt(scale)*textShrinkingSpeed*dt, so it falls fast while
                // large and slows near the end. From 225 at speed 10, the first 1/60 s step
                // removes 15*10/60 = 2.5.
                canvasHolder.transform.localScale -= new Vector3(Mathf.Sqrt(canvasHolder.transform.localScale.x) * textShrinkingSpeed * Time.unscaledDeltaTime, Mathf.Sqrt(canvasHolder.transform.localScale.x) * textShrinkingSpeed * Time.unscaledDeltaTime, Mathf.Sqrt(canvasHolder.transform.localScale.x) * textShrinkingSpeed * Time.unscaledDeltaTime);
            }
            else
            {
                MoveToNextEvent();
                return;
            }
        }
        //canvasholder grows back
        if (eventIndex == 3)
        {
            if (canvasHolder.transform.localScale.x < 1f)
            {
                // Grows back at the same square-root rate until x reaches 1, then snaps to exactly
                // 1.
                canvasHolder.transform.localScale += new Vector3(Mathf.Sqrt(canvasHolder.transform.localScale.x) * textShrinkingSpeed * Time.unscaledDeltaTime, Mathf.Sqrt(canvasHolder.transform.localScale.x) * textShrinkingSpeed * Time.unscaledDeltaTime, Mathf.Sqrt(canvasHolder.transform.localScale.x) * textShrinkingSpeed * Time.unscaledDeltaTime);
            }
            else
            {
                canvasHolder.transform.localScale = new Vector3(1f, 1f, 1f);
                MoveToNextEvent();
                return;
            }
        }
        //freeze, before arrow animation
        if (eventIndex == 4 && !(timer < freezeTimeBeforeArrowAnimation))
        {
            MoveToNextEvent();
            return;
        }

        //move arrows
        if (eventIndex == 5)
        {
            // highArrow moves right and lowArrow moves left by the same amount until highArrow
            // reaches x 0, then both snap to 0. With arrowSpeed 28, the 14-unit offset closes in
            // half a second.
            if (highArrow.transform.localPosition.x < 0f)
            {
                highArrow.transform.localPosition += new Vector3(arrowSpeed * Time.unscaledDeltaTime, 0, 0);
                lowArrow.transform.localPosition -= new Vector3(arrowSpeed * Time.unscaledDeltaTime, 0, 0);
            }
            else
            {
                highArrow.transform.localPosition = new Vector3(0, 0, 0);
                lowArrow.transform.localPosition = new Vector3(0, 0, 0);
                MoveToNextEvent();
                return;
            }
        }
        //rotate and fade in the star
        if (eventIndex == 6)
        {
            // The star spins during both the fade-in and the fade-out steps.
            starSprite.gameObject.transform.eulerAngles += new Vector3(0, 0, starRotationSpeed * Time.unscaledDeltaTime);
            if (starSprite.color.a < 1f)
            {
                Color colorBG = starSprite.color;
                // Alpha reaches 1 when timer equals starFadeInTime. Step 7 mirrors this from 1
                // down to 0 over starFadeOutTime.
                colorBG.a = Mathf.Lerp(0, 1f, (timer) / starFadeInTime);
                starSprite.color = colorBG;
            }
            else
            {
                Color colorBG = starSprite.color;
                colorBG.a = 1f;
                starSprite.color = colorBG;

                MoveToNextEvent();
                return;
            }
        }
        //rotate and fade out the star
        if (eventIndex == 7)
        {
            starSprite.gameObject.transform.eulerAngles += new Vector3(0, 0, starRotationSpeed * Time.unscaledDeltaTime);
            if (starSprite.color.a > 0f)
            {
                Color colorBG = starSprite.color;
                colorBG.a = Mathf.Lerp(1, 0, (timer) / starFadeOutTime);
                starSprite.color = colorBG;
            }
            else
            {
                Color colorBG = starSprite.color;
                colorBG.a = 0f;
                starSprite.color = colorBG;

                MoveToNextEvent();
                return;
            }
        }
        //save the game and loads the overworld
        if (eventIndex == 8 && !(timer < timeAfterAnimationsAndBeforeLoadingOverworld))
        {
            Time.timeScale = 1f;
            dataPersistenceManager.SaveGame();
            SceneManager.LoadScene("Overworld2");
        }
    }

    /// <summary>
    /// Every caller returns right after this, so at most one step moves forward each frame.
    /// </summary>
    private void MoveToNextEvent()
    {
        timer = 0;
        eventIndex += 1;
    }

    /// <summary>
    /// Calls made after the sequence has started have no effect. eventIndex is never reset here.
    /// </summary>
    public void StartVictoryScreen()
    {
        if (!playVictoryScreen)
        {
            playVictoryScreen = true; 
        }
    }
}
