/*
 * Drives scripted scenes in an overworld scene as frame-by-frame state machines run from
 * LateUpdate. An outside caller picks a sequence through cutsceneIndex and starts it by setting
 * startedPlayingOpeningCutscenes or startedPlayingLateCutscenes. LateUpdate then calls the
 * matching method every frame. Each sequence method branches on cutsceneEventCounter, and a step
 * advances by calling MoveToNextCutsceneEvent, which also zeroes the shared timer so each step
 * measures its own elapsed seconds. Steps fade inspector-assigned objects, run conversations that
 * advance on the jump input, move the party or load another scene, and sequences that reach their
 * final branch report back through flags on overworldManager.
 */
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;

/// <summary>
/// The references below are assigned in the inspector and read without null checks, so a missing
/// one fails only when the step that uses it runs.
/// </summary>
public class O_Cutscenes : MonoBehaviour
{
    public O_OverworldManager overworldManager;

    /// <summary>
    /// Shared by the opening and ending sequences. blackScreen covers the view. blackScreenHider is
    /// faded out and back in around the black-screen text, and textBoxHider the same way around
    /// each caption. blackTextBox and cutsceneGradient fade out together when the opening captions
    /// end.
    /// </summary>
    public GameObject blackScreen;
    public GameObject blackScreenHider;
    public GameObject blackTextBox;
    public GameObject textBoxHider;
    public GameObject cutsceneGradient;

    /// <summary>
    /// Pictures activated together at the start of the opening sequence and then faded to
    /// transparent one at a time; the second one also scrolls while scrollOpPic2 is set.
    /// </summary>
    public GameObject openingCutscenes1WallofText1;
    public GameObject openingCutscenes1WallofText2;
    public GameObject openingCutscenes1WallofText3;

    /// <summary>
    /// Ending pictures: the first is faded out in step 5 of EndingCutscenes, and the second to
    /// fifth by the timed chain in LateUpdate.
    /// </summary>
    public GameObject endingCutscenes1WallofText1;
    public GameObject endingCutscenes1WallofText2;
    public GameObject endingCutscenes1WallofText3;
    public GameObject endingCutscenes1WallofText4;
    public GameObject endingCutscenes1WallofText5;
    public GameObject endingCutscenes1WallofText6;


    public GameObject partyObject;
    public GameObject playerPM;
    public GameObject warriorPM;
    public GameObject magePM;
    public GameObject healerPM;


    public GameObject bgImages;
    public GameObject boss;

    /// <summary>
    /// Parents whose children are shown one at a time by child index, so their order in the
    /// hierarchy is the order they appear. Child 0 of each black-screen parent is the intro text.
    /// Opening captions use children 0 to 7 and ending captions 0 to 4, picked through
    /// currentTextIndex.
    /// </summary>
    public GameObject OpBlackScreenTextsAsChildren;
    public GameObject OpCaptionTextsAsChildren;
    public GameObject EndBlackScreenTextsAsChildren;
    public GameObject EndCaptionTextsAsChildren;

    /// <summary>
    /// Used at the end of LateCutscenes4: three portraits are hidden, the platformer one is shrunk
    /// and shifted, and the darkness diamond is grown before vsScreen is activated.
    /// </summary>
    public GameObject vsScreenMelee;
    public GameObject vsScreenMage;
    public GameObject vsScreenHealer;
    public GameObject vsScreenPlatformer;
    public GameObject bossDarknessDiamond;
    public O_VSScreen vsScreen;


    /// <summary>
    /// Faded out together at the end of OpeningCutscenes2, after its conversation.
    /// </summary>
    public O_FadeToTransparentAllChildren skyToFade;
    public O_FadeToTransparentAllChildren mountainsToFade;

    public O_Party partyScript;

    /// <summary>
    /// Indexed by position: 0 opening, 1 LateCutscenes1, 2 to 4 after the first, second and fifth
    /// battles, 5 OpeningCutscenes2, 6 and 7 LateCutscenes4. The list therefore needs eight entries
    /// for every sequence to run.
    /// </summary>
    public List<Conversation> conversations;
    public DialogueManager dialogueManager;
    public FogEffect fogEffect;

    /// <summary>
    /// All three start fading to dark together, but only the warrior's fadeToDarkTime decides when
    /// LateCutscenes4 moves on, so longer fades on the others are still running when the
    /// transparency fades begin.
    /// </summary>
    public B_SpriteDarknessController warriorDarknessController;
    public B_SpriteDarknessController mageDarknessController;
    public B_SpriteDarknessController HealerDarknessController;

    public B_SpriteTransparencyController warriorTransparencyController;
    public B_SpriteTransparencyController mageTransparencyController;
    public B_SpriteTransparencyController healerTransparencyController;

    public float durationForOpeningCutscenes1WallofText1;
    public float durationForOpeningCutscenes1WallofText2;
    public float durationForOpeningCutscenes1WallofText3;

    /// <summary>
    /// Units per second that the second opening picture moves along +x while scrollOpPic2 is set;
    /// at 0.5 and 60 frames per second each frame moves it about 0.0083 units.
    /// </summary>
    public float opPic2ScrollSpeed;

    /// <summary>
    /// When set, cutsceneIndex 1 runs OpeningCutscenes0 instead, which removes the black screen and
    /// finishes at once; the late sequence for index 1 still runs.
    /// </summary>
    public bool skipOpeningCutscene;

    /// <summary>
    /// Scales the diamond's growth in step 9 of LateCutscenes4; see the worked example there.
    /// </summary>
    public float bossDarknessDiamondGrowSpeed;


    // Start is called before the first frame update
    void Start()
    {
        // Both start hidden, and the sequences that need them switch them on themselves.
        blackScreen.SetActive(false);
        boss.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Chooses which pair of opening and late sequences LateUpdate runs; values 0 to 8 are handled,
    /// and any other value runs nothing.
    /// </summary>
    [HideInInspector]
    public int cutsceneIndex;
    /// <summary>
    /// Set from outside to begin the opening sequence, and cleared by RunThisAfterOpeningCutscenes.
    /// </summary>
    [HideInInspector]
    public bool startedPlayingOpeningCutscenes;
    /// <summary>
    /// Set from outside to begin the late sequence; nothing in this class clears it.
    /// </summary>
    [HideInInspector]
    public bool startedPlayingLateCutscenes;
    /// <summary>
    /// Set true by each dialogue step when its conversation starts. Nothing in this class sets it
    /// false, so those steps wait until it is cleared from outside this class.
    /// </summary>
    [HideInInspector]
    public bool playingDialogue;
    /// <summary>
    /// Step number within the running sequence, shared by the opening and late methods. It is
    /// zeroed only when an opening sequence finishes. If both start flags are set at once, both
    /// methods read and advance this one counter in the same frame.
    /// </summary>
    int cutsceneEventCounter;
    /// <summary>
    /// Seconds since the current step began. MoveToNextCutsceneEvent and the caption loops zero it,
    /// and LateUpdate adds Time.deltaTime after running the step, so a check on the frame after a
    /// reset sees one frame's delta.
    /// </summary>
    float timer;

    /// <summary>
    /// Latched by OnJump and cleared by the dialogue step that consumes it, so each press read
    /// there calls ReadNext once.
    /// </summary>
    bool jumpPressed;

    /// <summary>
    /// Index of the caption child being shown. This class never sets it back to 0, so each caption
    /// segment continues from where the previous one stopped.
    /// </summary>
    int currentTextIndex;
    /// <summary>
    /// Sub-step of the caption loop: 0 shows the caption, 1 holds it, 2 hides it.
    /// </summary>
    int textEventIndex;

    bool scrollOpPic2;

    /// <summary>
    /// Runs the selected sequence first, then the scrolling and the ending picture chain, and adds
    /// the frame time to timer last. The picture chain keeps its own timer because it runs
    /// alongside caption steps that reset timer.
    /// </summary>
    private void LateUpdate()
    {
        if (cutsceneIndex == 0)
        {
            if (startedPlayingOpeningCutscenes) { OpeningCutscenes0(); }
            if (startedPlayingLateCutscenes) { LateCutscenes0(); }
        }
        else if (cutsceneIndex == 1)
        {
            if (startedPlayingOpeningCutscenes) 
            { 
                if (skipOpeningCutscene)
                {
                    OpeningCutscenes0();
                }
                else 
                {
                    OpeningCutscenes1(); 
                }
            }
            if (startedPlayingLateCutscenes) { LateCutscenes1(); }
        }
        else if (cutsceneIndex == 2)
        {
            if (startedPlayingOpeningCutscenes) { AfterFirstBattle(); }
            if (startedPlayingLateCutscenes) { LateCutscenes0(); }
        }
        else if (cutsceneIndex == 3)
        {
            if (startedPlayingOpeningCutscenes) { AfterSecondBattle(); }
            if (startedPlayingLateCutscenes) { LateCutscenes0(); }
        }
        else if (cutsceneIndex == 4)
        {
            if (startedPlayingOpeningCutscenes) { AfterFifthBattle(); }
            if (startedPlayingLateCutscenes) { LateCutscenes0(); }
        }
        else if (cutsceneIndex == 5)
        {
            if (startedPlayingOpeningCutscenes) { OpeningCutscenes2(); }
            if (startedPlayingLateCutscenes) { LateCutscenes2(); }
        }
        else if (cutsceneIndex == 6)
        {
            if (startedPlayingOpeningCutscenes) { OpeningCutscenes3(); }
            if (startedPlayingLateCutscenes) { LateCutscenes3(); }
        }
        else if (cutsceneIndex == 7)
        {
            if (startedPlayingOpeningCutscenes) { OpeningCutscenes4(); }
            if (startedPlayingLateCutscenes) { LateCutscenes4(); }
        }
        else if (cutsceneIndex == 8)
        {
            if (startedPlayingOpeningCutscenes) { EndingCutscenes(); }
            if (startedPlayingLateCutscenes) { LateCutscenes0(); }
        }

        // Subtracting a negative x moves the picture toward +x by opPic2ScrollSpeed times the
        // frame time.
        if (scrollOpPic2)
        {
            openingCutscenes1WallofText2.transform.position -= new Vector3(-opPic2ScrollSpeed*Time.deltaTime, 0, 0);
        }

        // Fades ending pictures two to five out one after another. The second starts fading 4
        // seconds after the chain begins, and each later one waits for the previous fade plus 3
        // seconds. With every fadeTime at 2, the fifth starts fading 4 + 5 × 3 = 19 seconds in,
        // and the chain stops 5 seconds after that.
        if (playingFinalImages)
        {
            if (finalImagesIndex == 0)
            {
                if (finalImagesTimer >= 4)
                {
                    finalImagesTimer = 0;
                    endingCutscenes1WallofText2.GetComponent<O_FadeToOrFromTransparency>().StartFadeToTransparent();
                    finalImagesIndex++;
                }
            }
            else if (finalImagesIndex == 1)
            {
                if (finalImagesTimer >= endingCutscenes1WallofText2.GetComponent<O_FadeToOrFromTransparency>().fadeTime + 3)
                {
                    finalImagesTimer = 0;
                    endingCutscenes1WallofText3.GetComponent<O_FadeToOrFromTransparency>().StartFadeToTransparent();
                    finalImagesIndex++;
                }
            }
            else if (finalImagesIndex == 2)
            {
                if (finalImagesTimer >= endingCutscenes1WallofText3.GetComponent<O_FadeToOrFromTransparency>().fadeTime + 3)
                {
                    finalImagesTimer = 0;
                    endingCutscenes1WallofText4.GetComponent<O_FadeToOrFromTransparency>().StartFadeToTransparent();
                    finalImagesIndex++;
                }
            }
            else if (finalImagesIndex == 3)
            {
                if (finalImagesTimer >= endingCutscenes1WallofText4.GetComponent<O_FadeToOrFromTransparency>().fadeTime + 3)
                {
                    finalImagesTimer = 0;
                    endingCutscenes1WallofText5.GetComponent<O_FadeToOrFromTransparency>().StartFadeToTransparent();
                    finalImagesIndex++;
                }
            }
            else if (finalImagesIndex == 4)
            {
                if (finalImagesTimer >= endingCutscenes1WallofText5.GetComponent<O_FadeToOrFromTransparency>().fadeTime + 3)
                {
                    finalImagesTimer = 0;
                    playingFinalImages = false;
                    finalImagesIndex++;
                }
            }
            // Advanced only while the chain runs and zeroed at each hand-off, so each wait is
            // measured from the previous fade start.
            finalImagesTimer += Time.deltaTime;
        }

        timer += Time.deltaTime;
    }

    /// <summary>
    /// Finishes on its first frame; used where an index has no opening scene and when
    /// skipOpeningCutscene is set.
    /// </summary>
    void OpeningCutscenes0()
    {
        blackScreen.SetActive(false);
        RunThisAfterOpeningCutscenes();
    }

    /// <summary>
    /// Used for indices with no late scene; reports the late sequence finished on every frame it is
    /// called.
    /// </summary>
    void LateCutscenes0()
    {
        RunThisAfterLateCutscenes();
    }

    /// <summary>
    /// Intro: a black screen with one line of text, then eight captions over three pictures, then
    /// the first conversation. Every caption runs the same three-part loop, and the segment
    /// thresholds 1, 4 and 7 split the captions into groups of 2, 3 and 3.
    /// </summary>
    void OpeningCutscenes1()
    {
        if (cutsceneEventCounter == 0)
        {
            blackScreen.SetActive(true);
            
            // Waits one second on plain black before switching on everything the intro uses.
            if (timer >= 1)
            {
                blackScreenHider.SetActive(true);
                blackTextBox.SetActive(true);
                textBoxHider.SetActive(true);
                cutsceneGradient.SetActive(true);
                openingCutscenes1WallofText1.SetActive(true);
                openingCutscenes1WallofText2.SetActive(true);
                openingCutscenes1WallofText3.SetActive(true);
                // The hider fades to transparent while child 0 of the black-screen texts is shown
                // in the next step, and fades back before that text is switched off.
                blackScreenHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().StartFadeToTransparent();
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 1)
        {
            OpBlackScreenTextsAsChildren.transform.GetChild(0).gameObject.SetActive(true);
            // Holds the black-screen text for the hider's fade time plus 3 seconds; with a
            // 1-second fade, that is 4 seconds after the fade started.
            if (timer >= blackScreenHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().fadeTime + 3)
            {
                blackScreenHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().StartFadeFromTransparent();
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 2)
        {
            if (timer >= blackScreenHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().fadeTime + 1)
            {
                blackScreenHider.SetActive(false);
                OpBlackScreenTextsAsChildren.transform.GetChild(0).gameObject.SetActive(false);
                // The hider and text are switched off, then the black screen itself is faded out;
                // step 3 waits that fade's length.
                blackScreen.gameObject.GetComponent<O_FadeToOrFromTransparency>().StartFadeToTransparent();
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 3)
        {
            if (timer >= blackScreen.gameObject.GetComponent<O_FadeToOrFromTransparency>().fadeTime )
            {
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 4)
        {
            // Caption loop: show caption currentTextIndex and fade its hider out, hold for
            // fadeTime plus 5 seconds, fade the hider back in, and wait fadeTime plus 1 before
            // hiding the caption. The loop zeroes timer itself because it stays in one step. With
            // a 1-second fade each caption takes 6 + 2 = 8 seconds.
            if (textEventIndex == 0)
            {
                OpCaptionTextsAsChildren.transform.GetChild(currentTextIndex).gameObject.SetActive(true);
                textBoxHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().StartFadeToTransparent();
                timer = 0;
                textEventIndex++;
            }
            else if (textEventIndex == 1)
            {
                if (timer >= textBoxHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().fadeTime + 5)
                {
                    textBoxHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().StartFadeFromTransparent();
                    timer = 0;
                    textEventIndex++;
                }
            }
            else if (textEventIndex == 2)
            {
                if (timer >= textBoxHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().fadeTime + 1)
                {
                    timer = 0;
                    OpCaptionTextsAsChildren.transform.GetChild(currentTextIndex).gameObject.SetActive(false);
                    textEventIndex = 0;
                    currentTextIndex++;
                }
            }

            // Checked after the loop on the same frame, so the segment ends on the frame caption 1
            // is hidden. textEventIndex is zeroed for the next segment, while currentTextIndex
            // carries on at 2.
            if (currentTextIndex > 1)
            {
                textEventIndex = 0;
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 5)
        {
            // Starts scrolling the second picture as the first fades out, so it is already moving
            // once the first is gone.
            if (timer >= 1)
            {
                scrollOpPic2 = true;
                openingCutscenes1WallofText1.GetComponent<O_FadeToOrFromTransparency>().StartFadeToTransparent();
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 6)
        {
            if (timer >= openingCutscenes1WallofText1.GetComponent<O_FadeToOrFromTransparency>().fadeTime)
            {
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 7)
        {
            if (textEventIndex == 0)
            {
                OpCaptionTextsAsChildren.transform.GetChild(currentTextIndex).gameObject.SetActive(true);
                textBoxHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().StartFadeToTransparent();
                timer = 0;
                textEventIndex++;
            }
            else if (textEventIndex == 1)
            {
                // Same caption loop for captions 2 to 4, held for fadeTime plus 7 seconds.
                if (timer >= textBoxHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().fadeTime + 7)
                {
                    textBoxHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().StartFadeFromTransparent();
                    timer = 0;
                    textEventIndex++;
                }
            }
            else if (textEventIndex == 2)
            {
                if (timer >= textBoxHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().fadeTime + 1)
                {
                    timer = 0;
                    OpCaptionTextsAsChildren.transform.GetChild(currentTextIndex).gameObject.SetActive(false);
                    textEventIndex = 0;
                    currentTextIndex++;
                }
            }

            if (currentTextIndex > 4)
            {
                textEventIndex = 0;
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 8)
        {
            if (timer >= 1)
            {
                // The second picture keeps scrolling until its fade length has passed in step 9.
                openingCutscenes1WallofText2.GetComponent<O_FadeToOrFromTransparency>().StartFadeToTransparent();
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 9)
        {
            if (timer >= openingCutscenes1WallofText2.GetComponent<O_FadeToOrFromTransparency>().fadeTime)
            {
                scrollOpPic2 = false;
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 10)
        {
            if (textEventIndex == 0)
            {
                OpCaptionTextsAsChildren.transform.GetChild(currentTextIndex).gameObject.SetActive(true);
                textBoxHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().StartFadeToTransparent();
                timer = 0;
                textEventIndex++;
            }
            else if (textEventIndex == 1)
            {
                // Captions 5 to 7, held for fadeTime plus 8 seconds.
                if (timer >= textBoxHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().fadeTime + 8)
                {
                    textBoxHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().StartFadeFromTransparent();
                    timer = 0;
                    textEventIndex++;
                }
            }
            else if (textEventIndex == 2)
            {
                if (timer >= textBoxHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().fadeTime + 1)
                {
                    timer = 0;
                    OpCaptionTextsAsChildren.transform.GetChild(currentTextIndex).gameObject.SetActive(false);
                    textEventIndex = 0;
                    currentTextIndex++;
                }
            }

            if (currentTextIndex > 7)
            {
                textEventIndex = 0;
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 11)
        {
            if (timer >= 1)
            {
                // Ends the caption layer: textBoxHider is switched off, and the text box, gradient
                // and last picture fade together. Step 12 waits only on the picture's fade time
                // plus 2 seconds.
                textBoxHider.SetActive(false);
                blackTextBox.GetComponent<O_FadeToOrFromTransparency>().StartFadeToTransparent();
                cutsceneGradient.GetComponent<O_FadeToOrFromTransparency>().StartFadeToTransparent();
                openingCutscenes1WallofText3.GetComponent<O_FadeToOrFromTransparency>().StartFadeToTransparent();
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 12)
        {
            if (timer >= openingCutscenes1WallofText3.GetComponent<O_FadeToOrFromTransparency>().fadeTime + 2)
            {
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 13)
        {
            // Starts the conversation and moves on in the same frame, so StartConversation is
            // called once.
            playingDialogue = true;
            DialogueManager.StartConversation(conversations[0]);
            MoveToNextCutsceneEvent();
        }
        else if (cutsceneEventCounter == 14)
        {
            // A latched jump press advances the dialogue one line; the step ends once
            // playingDialogue has been cleared.
            if (jumpPressed == true)
            {
                jumpPressed = false;
                dialogueManager.ReadNext();
            }
            if (playingDialogue == false)
            {
                MoveToNextCutsceneEvent();
            }
               
        }
        else
        {
            // Past the last step, the sequence reports itself finished, which also resets the
            // counter for a late sequence.
            RunThisAfterOpeningCutscenes();
        }
    }

    /// <summary>
    /// A pass-through step, then conversation 1, then the late sequence reports finished.
    /// </summary>
    void LateCutscenes1()
    {
        if (cutsceneEventCounter == 0)
        {
            MoveToNextCutsceneEvent();
        } 
        else if (cutsceneEventCounter == 1)
        {
            playingDialogue = true;
            DialogueManager.StartConversation(conversations[1]);
            MoveToNextCutsceneEvent();
        }
        else if (cutsceneEventCounter == 2)
        {
            if (jumpPressed == true)
            {
                jumpPressed = false;
                dialogueManager.ReadNext();
            }
            if (playingDialogue == false)
            {
                MoveToNextCutsceneEvent();
            }
        }
        else
        {
           RunThisAfterLateCutscenes();
        }
    }

    /// <summary>
    /// AfterFirstBattle, AfterSecondBattle and AfterFifthBattle share one pattern and differ only
    /// in the conversation index (2, 3 and 4). Each removes the black screen, waits over one
    /// second, passes an empty step, runs the conversation and then finishes.
    /// </summary>
    void AfterFirstBattle()
    {
        if (cutsceneEventCounter == 0)
        {
            // Repeated every frame of the wait; only the timer check advances the step.
            blackScreen.SetActive(false);

            if (timer > 1)
            {
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 1)
        {
            MoveToNextCutsceneEvent();
        }
        else if (cutsceneEventCounter == 2)
        {
            playingDialogue = true;
            DialogueManager.StartConversation(conversations[2]);
            MoveToNextCutsceneEvent();
        }
        else if (cutsceneEventCounter == 3)
        {
            if (jumpPressed == true)
            {
                jumpPressed = false;
                dialogueManager.ReadNext();
            }
            if (playingDialogue == false)
            {
                MoveToNextCutsceneEvent();
            }
        }
        else
        {
            RunThisAfterOpeningCutscenes();
        }
    }

    /// <summary>
    /// Same pattern as AfterFirstBattle with conversation 3.
    /// </summary>
    void AfterSecondBattle()
    {
        if (cutsceneEventCounter == 0)
        {
            blackScreen.SetActive(false);

            if (timer > 1)
            {
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 1)
        {
            MoveToNextCutsceneEvent();
        }
        else if (cutsceneEventCounter == 2)
        {
            playingDialogue = true;
            DialogueManager.StartConversation(conversations[3]);
            MoveToNextCutsceneEvent();
        }
        else if (cutsceneEventCounter == 3)
        {
            if (jumpPressed == true)
            {
                jumpPressed = false;
                dialogueManager.ReadNext();
            }
            if (playingDialogue == false)
            {
                MoveToNextCutsceneEvent();
            }
        }
        else
        {
            RunThisAfterOpeningCutscenes();
        }
    }

    /// <summary>
    /// Same pattern as AfterFirstBattle with conversation 4.
    /// </summary>
    void AfterFifthBattle()
    {
        if (cutsceneEventCounter == 0)
        {
            blackScreen.SetActive(false);

            if (timer > 1)
            {
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 1)
        {
            MoveToNextCutsceneEvent();
        }
        else if (cutsceneEventCounter == 2)
        {
            playingDialogue = true;
            DialogueManager.StartConversation(conversations[4]);
            MoveToNextCutsceneEvent();
        }
        else if (cutsceneEventCounter == 3)
        {
            if (jumpPressed == true)
            {
                jumpPressed = false;
                dialogueManager.ReadNext();
            }
            if (playingDialogue == false)
            {
                MoveToNextCutsceneEvent();
            }
        }
        else
        {
            RunThisAfterOpeningCutscenes();
        }
    }

    /// <summary>
    /// Like the after-battle scenes with conversation 5, but fog starts in step 0. After the
    /// conversation, the sky and mountains fade out before the sequence finishes.
    /// </summary>
    void OpeningCutscenes2()
    {
        if (cutsceneEventCounter == 0)
        {
            blackScreen.SetActive(false);
            // Called on every frame of the first second, not once.
            fogEffect.StartFadingInAllFog();
            if (timer > 1)
            {
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 1)
        {
            MoveToNextCutsceneEvent();
        }
        else if (cutsceneEventCounter == 2)
        {
            playingDialogue = true;
            DialogueManager.StartConversation(conversations[5]);
            MoveToNextCutsceneEvent();
        }
        else if (cutsceneEventCounter == 3)
        {
            if (jumpPressed == true)
            {
                jumpPressed = false;
                dialogueManager.ReadNext();
            }
            if (playingDialogue == false)
            {
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 4)
        {
            skyToFade.StartFadeToTransparent();
            mountainsToFade.StartFadeToTransparent();
            MoveToNextCutsceneEvent();
        }
        else
        {
            RunThisAfterOpeningCutscenes();
        }
    }

    /// <summary>
    /// Reports finished at once.
    /// </summary>
    void LateCutscenes2()
    {
        RunThisAfterLateCutscenes();
    }

    /// <summary>
    /// Walks the party to where the enemy stood, sends it off screen, fades to black and loads the
    /// next overworld scene. Step 5 has no advance call, so the sequence ends only through the
    /// scene load.
    /// </summary>
    void OpeningCutscenes3()
    {
        if (cutsceneEventCounter == 0)
        {
            blackScreen.SetActive(false);
            fogEffect.StartFadingInAllFog();
            // Sets the walk distance to 10 and hides the road enemy, so step 2 walks the party
            // until DistanceTraveled exceeds 10.
            overworldManager.partyDistanceToEnemy = 10;
            overworldManager.instatiatedEnemyOnTheRoad.SetActive(false);
            MoveToNextCutsceneEvent();
        }
        else if (cutsceneEventCounter == 1)
        {
            if (timer > 1)
            {
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 2)
        {
            partyScript.isWalking = true;
            if (partyScript.DistanceTraveled() > overworldManager.partyDistanceToEnemy)
            {
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 3)
        {
            partyScript.isWalking = false;
            // isWalking is dropped and walkOffScreen set on the same frame, leaving the exit to
            // the party script.
            partyScript.walkOffScreen = true;
            MoveToNextCutsceneEvent();
        }
        else if (cutsceneEventCounter == 4)
        {
            if (timer > 2)
            {
                blackScreen.SetActive(true);
                // Alpha is forced to 0 before fading from transparent, so the black screen fades
                // in from clear instead of appearing at its stored opacity.
                Color bSC = blackScreen.GetComponent<SpriteRenderer>().color;
                bSC.a = 0;
                blackScreen.GetComponent<SpriteRenderer>().color = bSC;
                blackScreen.gameObject.GetComponent<O_FadeToOrFromTransparency>().StartFadeFromTransparent();
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 5)
        {
            // Waits for the fade plus one second. gameProgress is incremented before SaveGame is
            // called, so the increment is in place when the save runs. Then the object named
            // VSScreen is destroyed and Overworld2 loaded.
            if (timer > blackScreen.gameObject.GetComponent<O_FadeToOrFromTransparency>().fadeTime + 1)
            {
                overworldManager.gameProgress++;
                overworldManager.dataPersistenceManager.SaveGame();
                Destroy(GameObject.Find("VSScreen"));
                SceneManager.LoadScene("Overworld2");
            }
        }
        else
        {
            Debug.Log("Should never enter here.");
            RunThisAfterOpeningCutscenes();
        }
    }

    void LateCutscenes3()
    {
        Debug.Log("Should never enter here.");
        RunThisAfterLateCutscenes();
    }

    /// <summary>
    /// Boss approach: shows the boss, fades in from black after two seconds, walks the party onto
    /// the screen, then hands walking back to the overworld with no wait.
    /// </summary>
    void OpeningCutscenes4()
    {
        // The boss, enemy and black-screen settings are reapplied every frame of the two-second
        // wait. Alpha is then forced to 1, so the fade to transparent starts from fully black.
        if (cutsceneEventCounter == 0)
        {
            boss.SetActive(true);
            overworldManager.partyDistanceToEnemy = 10;
            overworldManager.instatiatedEnemyOnTheRoad.SetActive(false);
            blackScreen.SetActive(true);
            if (timer > 2)
            {
                Color bSC = blackScreen.GetComponent<SpriteRenderer>().color;
                bSC.a = 1;
                blackScreen.GetComponent<SpriteRenderer>().color = bSC;
                blackScreen.gameObject.GetComponent<O_FadeToOrFromTransparency>().StartFadeToTransparent();
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 1)
        {
            MoveToNextCutsceneEvent();
        }
        else if (cutsceneEventCounter == 2)
        {
            // walkOntoScreen is set once here. Step 3 waits for the party script to clear it, then
            // starts the normal walk with startWaitingTimeBeforeWalk zeroed.
            partyScript.walkOntoScreen = true;
            MoveToNextCutsceneEvent();
        }
        else if (cutsceneEventCounter == 3)
        {
            if (partyScript.walkOntoScreen == false)
            {
                partyScript.isWalking = true;
                overworldManager.startWaitingTimeBeforeWalk = 0;
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 4)
        {
            MoveToNextCutsceneEvent();
        }
        else
        {
            RunThisAfterOpeningCutscenes();
        }
    }

    /// <summary>
    /// Boss encounter: conversation 6, the three party members fade to dark and then to
    /// transparent, conversation 7, the darkness diamond grows for three seconds, then the versus
    /// screen is set up for the platformer alone and activated.
    /// </summary>
    void LateCutscenes4()
    {
        if (cutsceneEventCounter == 0)
        {
            MoveToNextCutsceneEvent();
        }
        else if (cutsceneEventCounter == 1)
        {
            if (timer > 1)
            {
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 2)
        {
            playingDialogue = true;
            DialogueManager.StartConversation(conversations[6]);
            MoveToNextCutsceneEvent();
        }
        else if (cutsceneEventCounter == 3)
        {
            if (jumpPressed == true)
            {
                jumpPressed = false;
                dialogueManager.ReadNext();
            }
            if (playingDialogue == false)
            {
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 4)
        {
            warriorDarknessController.StartFadeToDark();
            mageDarknessController.StartFadeToDark();
            HealerDarknessController.StartFadeToDark();
            MoveToNextCutsceneEvent();
        }
        else if (cutsceneEventCounter == 5)
        {
            if (timer >= warriorDarknessController.fadeToDarkTime)
            {
                warriorTransparencyController.StartFadeToTransparent();
                mageTransparencyController.StartFadeToTransparent();
                healerTransparencyController.StartFadeToTransparent();
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 6)
        {
            // A 1.5-second pause after the transparency fades start, before conversation 7.
            if (timer >= 1.5f)
            {
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 7)
        {
            playingDialogue = true;
            DialogueManager.StartConversation(conversations[7]);
            MoveToNextCutsceneEvent();
        }
        else if (cutsceneEventCounter == 8)
        {
            if (jumpPressed == true)
            {
                jumpPressed = false;
                dialogueManager.ReadNext();
            }
            if (playingDialogue == false)
            {
                // The diamond is switched on in the frame the conversation ends, so it is visible
                // from the first frame of the growth step.
                bossDarknessDiamond.SetActive(true);
                MoveToNextCutsceneEvent();
            }

        }
        else if (cutsceneEventCounter == 9)
        {
            // Each frame grows the scale by its square root times bossDarknessDiamondGrowSpeed
            // times the frame time, so the root of the scale rises by speed/2 per second. From
            // scale 1 at speed 2, the root goes from 1 to 4 over 3 seconds, giving a scale of
            // about 16. A scale of 0 never grows.
            if (timer < 3)
            {
                float xDelta = Mathf.Sqrt(bossDarknessDiamond.transform.localScale.x) * bossDarknessDiamondGrowSpeed * Time.deltaTime;
                float yDelta = Mathf.Sqrt(bossDarknessDiamond.transform.localScale.y) * bossDarknessDiamondGrowSpeed * Time.deltaTime;
                // z grows by the x amount, so it follows x rather than its own root.
                bossDarknessDiamond.transform.localScale += new Vector3(xDelta, yDelta, xDelta);
            }
            else
            {
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 10)
        {
            // Only the platformer portrait stays. It is scaled to 0.7 and shifted 0.6 units left
            // once, since the step advances at once.
            vsScreenMage.SetActive(false);
            vsScreenMelee.SetActive(false);
            vsScreenHealer.SetActive(false);

            vsScreenPlatformer.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            vsScreenPlatformer.transform.position += new Vector3(-0.6f, 0, 0);

            MoveToNextCutsceneEvent();
        }
        else if (cutsceneEventCounter == 11)
        {
            if (timer > 1)
            {
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 12)
        {
            // Places the versus screen at the party and activates it. The following step is empty
            // and has no advance call, so the sequence stays there without reporting finished from
            // this class.
            vsScreen.vsScreenActive = true;
            vsScreen.gameObject.transform.position = partyObject.transform.position;
            MoveToNextCutsceneEvent();
        }
        else if (cutsceneEventCounter == 13)
        {

        }
        else
        {
            RunThisAfterLateCutscenes();
        }
    }

    /// <summary>
    /// Ending: the same black-screen intro as OpeningCutscenes1 with the ending texts, three
    /// captions over the first picture, then two long captions while LateUpdate fades pictures two
    /// to five, and finally a fade to black and a load of MainMenu.
    /// </summary>
    void EndingCutscenes()
    {
        if (cutsceneEventCounter == 0)
        {
            blackScreen.SetActive(true);

            if (timer >= 1)
            {
                blackScreenHider.SetActive(true);
                blackTextBox.SetActive(true);
                textBoxHider.SetActive(true);
                cutsceneGradient.SetActive(true);
                endingCutscenes1WallofText1.SetActive(true);
                endingCutscenes1WallofText2.SetActive(true);
                endingCutscenes1WallofText3.SetActive(true);
                endingCutscenes1WallofText4.SetActive(true);
                endingCutscenes1WallofText5.SetActive(true);
                endingCutscenes1WallofText6.SetActive(true);
                blackScreenHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().StartFadeToTransparent();
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 1)
        {
            EndBlackScreenTextsAsChildren.transform.GetChild(0).gameObject.SetActive(true);
            if (timer >= blackScreenHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().fadeTime + 3)
            {
                blackScreenHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().StartFadeFromTransparent();
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 2)
        {
            if (timer >= blackScreenHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().fadeTime + 1)
            {
                blackScreenHider.SetActive(false);
                EndBlackScreenTextsAsChildren.transform.GetChild(0).gameObject.SetActive(false);
                blackScreen.gameObject.GetComponent<O_FadeToOrFromTransparency>().StartFadeToTransparent();
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 3)
        {
            if (timer >= blackScreen.gameObject.GetComponent<O_FadeToOrFromTransparency>().fadeTime)
            {
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 4)
        {
            if (textEventIndex == 0)
            {
                EndCaptionTextsAsChildren.transform.GetChild(currentTextIndex).gameObject.SetActive(true);
                textBoxHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().StartFadeToTransparent();
                timer = 0;
                textEventIndex++;
            }
            else if (textEventIndex == 1)
            {
                if (timer >= textBoxHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().fadeTime + 7)
                {
                    textBoxHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().StartFadeFromTransparent();
                    timer = 0;
                    textEventIndex++;
                }
            }
            else if (textEventIndex == 2)
            {
                if (timer >= textBoxHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().fadeTime + 1)
                {
                    timer = 0;
                    EndCaptionTextsAsChildren.transform.GetChild(currentTextIndex).gameObject.SetActive(false);
                    textEventIndex = 0;
                    currentTextIndex++;
                }
            }

            // Ends after captions 0 to 2, each held for fadeTime plus 7 seconds.
            if (currentTextIndex > 2)
            {
                textEventIndex = 0;
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 5)
        {
            if (timer >= 0.1)
            {
                endingCutscenes1WallofText1.GetComponent<O_FadeToOrFromTransparency>().StartFadeToTransparent();
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 6)
        {
            if (timer >= endingCutscenes1WallofText1.GetComponent<O_FadeToOrFromTransparency>().fadeTime)
            {
                // Starts the picture chain in LateUpdate, which then runs on its own timer
                // alongside the captions in step 7.
                playingFinalImages = true;
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 7)
        {
            if (textEventIndex == 0)
            {
                EndCaptionTextsAsChildren.transform.GetChild(currentTextIndex).gameObject.SetActive(true);
                textBoxHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().StartFadeToTransparent();
                timer = 0;
                textEventIndex++;
            }
            else if (textEventIndex == 1)
            {
                // Caption 3 is held 19 seconds past the fade and caption 4 only 8. With a 2-second
                // fade, caption 3 takes 21 + 3 = 24 seconds, while the picture chain with 2-second
                // fades runs 24 seconds.
                int waitTime = 19;
                if (currentTextIndex == 4)
                {
                    waitTime = 8;
                }

                if (timer >= textBoxHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().fadeTime + waitTime)
                {
                    textBoxHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().StartFadeFromTransparent();
                    timer = 0;
                    textEventIndex++;
                }
            }
            else if (textEventIndex == 2)
            {
                if (timer >= textBoxHider.gameObject.GetComponent<O_FadeToOrFromTransparency>().fadeTime + 1)
                {
                    timer = 0;
                    EndCaptionTextsAsChildren.transform.GetChild(currentTextIndex).gameObject.SetActive(false);
                    textEventIndex = 0;
                    currentTextIndex++;
                }
            }

            if (currentTextIndex > 4)
            {
                textEventIndex = 0;
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 8)
        {
            if (timer >= 2)
            {
                // Two seconds after the last caption, the black screen fades back in. Step 9 then
                // waits its fade time plus 2 seconds before loading MainMenu, and has no advance
                // call.
                blackScreen.GetComponent<O_FadeToOrFromTransparency>().StartFadeFromTransparent();
                MoveToNextCutsceneEvent();
            }
        }
        else if (cutsceneEventCounter == 9)
        {
            if (timer >= blackScreen.GetComponent<O_FadeToOrFromTransparency>().fadeTime + 2)
            {
                SceneManager.LoadScene("MainMenu");
            }
        }
    }


    /// <summary>
    /// State for the ending picture chain in LateUpdate. finalImagesIndex is a float but only ever
    /// incremented by whole steps from 0, so the equality checks there match exactly.
    /// </summary>
    bool playingFinalImages;
    float finalImagesIndex;
    float finalImagesTimer;


    /// <summary>
    /// Advances to the next step and restarts its timer; each step's timed waits start from this
    /// reset unless a caption loop resets timer itself.
    /// </summary>
    void MoveToNextCutsceneEvent()
    {
        cutsceneEventCounter++;
        timer = 0;
    }

    /// <summary>
    /// Reports the opening sequence finished, stops it, and zeroes the step counter so a late
    /// sequence starts from step 0. timer and currentTextIndex are left as they are.
    /// </summary>
    void RunThisAfterOpeningCutscenes()
    {
        overworldManager.finishedPlayingOpeningCutscenes = true;
        startedPlayingOpeningCutscenes = false;
        cutsceneEventCounter = 0;
    }

    /// <summary>
    /// Only sets the finished flag. The late start flag and the step counter are left untouched, so
    /// this runs again each frame while startedPlayingLateCutscenes stays set.
    /// </summary>
    void RunThisAfterLateCutscenes()
    {
        overworldManager.finishedPlayingLateCutscenes = true;
    }


    /// <summary>
    /// Input System message handler for the jump action. A value of at least 1 latches a press, and
    /// anything lower clears it, so a release that arrives before a dialogue step reads the flag
    /// drops the press.
    /// </summary>
    void OnJump(InputValue value)
    {
        if (value.Get<float>() >= 1)
        {
            jumpPressed = true;
        }
        else
        {
            jumpPressed = false;
        }
    }

    /// <summary>
    /// Pause and unpause are forwarded to the pause menu's static instance, which must exist when
    /// the input arrives.
    /// </summary>
    void OnPause()
    {
        U_PauseMenu.instance.OnPauseButtonPressed();
    }

    void OnUnPause()
    {
        U_PauseMenu.instance.OnCancelButtonPressed();
    }
}
