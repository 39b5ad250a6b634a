/*
 * Runs a single UI Toolkit pause menu with how-to pages, audio options and a defeat screen. Awake
 * keeps the first instance as the static instance and calls Setup, which looks up elements by
 * name, wires click, hover and navigation callbacks, and hides every panel. Start then finds the
 * PlayerInput and applies the saved volumes. Pause and DefeatScreen stop game time and switch
 * input to the "UI" action map. UnPause and the defeat buttons switch back to the saved map after
 * a short real-time delay. The activeMenu string records the open panel and decides how pause,
 * cancel and navigation input are handled.
 */
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using System.Collections;

public class U_PauseMenu : MonoBehaviour
{
    private VisualElement root;
    private VisualElement pauseMenu;
    private VisualElement pauseHowToContainer;
    private VisualElement optionsContainer;
    private VisualElement defeatScreen;
    private VisualElement controlsInfo;
    private VisualElement battleInfo1;
    private VisualElement battleInfo2;
    private VisualElement battleInfo3;
    private VisualElement battleInfo4;
    /// <summary>
    /// Holds the how-to pages in Back/Next order; currentInfoScreen indexes it.
    /// </summary>
    private VisualElement[] infoScreens;

    private Button continueButton, howtoButton, optionsButton, exitToMainMenuButton, returnToPauseMenuButton, quitButton, returnFromOptionsButton;
    private Button defeatedReturnToMainMenuButton, defeatedContinue;
    private Button infoButtonNext, infoButtonBack;
    private Button[] buttons, pausemenuButtons, infoScreenButtons;
    private Button lastFocused;

    public static U_PauseMenu instance;
    private PlayerInput playerInput;
    private int currentInfoScreen = 0;
    /// <summary>
    /// Indexes pausemenuButtons for the button that gets focus whenever the pause menu is shown; it
    /// starts at 0, which is continueButton.
    /// </summary>
    private int currentPauseButtonFocused = 0;

    /// <summary>
    /// Written by Pause and DefeatScreen before input switches to "UI", and read back by
    /// ChangeActionMap.
    /// </summary>
    private string lastActionMap;
    /// <summary>
    /// Saved by Pause so UnPause restores the previous speed, e.g. 0.5, rather than always 1.
    /// </summary>
    private float lastTimeScale;

    /// <summary>
    /// Holds "pausemenu", "infomenu", "options" or null (nothing open); the handlers below compare
    /// against these exact strings.
    /// </summary>
    private string activeMenu;
    private bool isPaused = false;

    public AudioMixer audioMixer;
    private Slider sfxSlider;
    private Slider musicSlider;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // A duplicate returns before Setup, so its buttons never get callbacks.
            Destroy(gameObject);
            return;
        }

        // Needs a UIDocument on the same GameObject.
        root = GetComponent<UIDocument>().rootVisualElement;

        Setup();
    }

    private void Start()
    {

        // PlayerInput is looked up here rather than in Awake, so Pause and DefeatScreen need Start
        // to have run first.
        playerInput = FindObjectOfType<PlayerInput>();
        musicSlider.value = PlayerPrefs.GetFloat("Music", 0.75f);
        sfxSlider.value = PlayerPrefs.GetFloat("SFX", 0.75f);

        // Converts the 0–1 slider value to decibels: 1 gives 0 dB, 0.75 about -2.5 dB, 0.5 about
        // -6 dB.
        audioMixer.SetFloat("Music", Mathf.Log10(musicSlider.value) * 20);
        audioMixer.SetFloat("SFX", Mathf.Log10(sfxSlider.value) * 20);
    }

    /// <summary>
    /// Every name queried here must exist in the UXML. Q returns null for a missing name, and the
    /// following += or call then throws.
    /// </summary>
    private void Setup()
    {
        isPaused = false;

        pauseMenu = root.Q<VisualElement>("PauseMenu");
        pauseHowToContainer = root.Q<VisualElement>("PauseHowToContainer");
        optionsContainer = root.Q<VisualElement>("OptionsContainer");
        defeatScreen = root.Q<VisualElement>("DefeatScreen");

        continueButton = root.Q<Button>("PauseContinue");
        continueButton.clicked += ContinueOnClicked;

        howtoButton = root.Q<Button>("PauseHowToPlay");
        howtoButton.clicked += HowToOnClicked;

        optionsButton = root.Q<Button>("PauseOptions");
        optionsButton.clicked += OptionsOnClicked;

        exitToMainMenuButton = root.Q<Button>("PauseExitToMainMenu");
        exitToMainMenuButton.clicked += ExitOnClicked;

        quitButton = root.Q<Button>("PauseQuitApplication");
        quitButton.clicked += QuitOnClicked;

        returnToPauseMenuButton = root.Q<Button>("ButtonReturnToPauseMenu");
        returnToPauseMenuButton.clicked += ReturnToPauseMenuOnClicked;

        returnFromOptionsButton = root.Q<Button>("ButtonReturnFromOptions");
        returnFromOptionsButton.clicked += ReturnFromOptionsOnClicked;

        defeatedReturnToMainMenuButton = root.Q<Button>("ButtonDefeatMainMenu");
        defeatedReturnToMainMenuButton.clicked += DefeatMainMenuOnClicked;

        defeatedContinue = root.Q<Button>("ButtonDefeatContinue");
        defeatedContinue.clicked += DefeatContinueOnClicked;

        controlsInfo = root.Q("Movement");
        battleInfo1 = root.Q("Platforming");
        battleInfo2 = root.Q("BattleInfo");
        battleInfo3 = root.Q("HealthAndMorale");
        battleInfo4 = root.Q("StrategyScreen");
        infoScreens = new VisualElement[] {controlsInfo, battleInfo1, battleInfo2, battleInfo3, battleInfo4 };

        infoButtonBack = root.Q<Button>("ButtonBack");
        infoButtonBack.clicked += InfoButtonBackOnClicked;

        infoButtonNext = root.Q<Button>("ButtonNext");
        infoButtonNext.clicked += InfoButtonNextOnClicked;

        musicSlider = root.Q<Slider>("MusicSlider");
        musicSlider.RegisterValueChangedCallback(OnMusicVolumeChange);

        sfxSlider = root.Q<Slider>("SfxSlider");
        sfxSlider.RegisterValueChangedCallback(OnSFXVolumeChange);

        // Every button here focuses on mouse hover and blurs on leave.
        buttons = new Button[] {continueButton, howtoButton, optionsButton, exitToMainMenuButton, quitButton, returnToPauseMenuButton, infoButtonBack, infoButtonNext, returnToPauseMenuButton, returnFromOptionsButton, 
            defeatedContinue, defeatedReturnToMainMenuButton};

        pausemenuButtons = new Button[] { continueButton, howtoButton, optionsButton, exitToMainMenuButton, quitButton};
        infoScreenButtons = new Button[] { infoButtonBack, infoButtonNext, returnToPauseMenuButton};

        foreach (Button b in buttons)
        {
            b.RegisterCallback<MouseEnterEvent>(OnMouseEnter);
            b.RegisterCallback<MouseLeaveEvent>(OnMouseExit);
        }

        // Registered on the root, so navigation moves from any focused child bubble up to
        // OnNavMoveEvent.
        root.RegisterCallback<NavigationMoveEvent>(OnNavMoveEvent);

        // Shows only the first page, so the how-to panel opens at page 0.
        DisplayInfo(infoScreens[currentInfoScreen]);

        pauseMenu.style.display = DisplayStyle.None;
        pauseHowToContainer.style.display = DisplayStyle.None;
        optionsContainer.style.display = DisplayStyle.None;
        defeatScreen.style.display = DisplayStyle.None;
    }

    /// <summary>
    /// Freezes time and hands input to the UI. isPaused stays false, so OnCancelButtonPressed does
    /// nothing while this screen is up.
    /// </summary>
    public void DefeatScreen()
    {
        Time.timeScale = 0f;
        defeatScreen.style.display = DisplayStyle.Flex;
        lastActionMap = playerInput.currentActionMap.name;
        playerInput.SwitchCurrentActionMap("UI");

        defeatedContinue.Focus();
    }


    /// <summary>
    /// When the game is not paused this pauses it. Otherwise it closes an open sub-panel back to
    /// the pause menu, or unpauses from the pause menu itself.
    /// </summary>
    public void OnPauseButtonPressed()
    {
        if(!isPaused)
        {
            Pause();
            return;
        }
        else
        {
            if(activeMenu == "pausemenu")
            {
                UnPause();
                return;
            }

            if (activeMenu == "infomenu")
            {
                // Show Pausemenu
                pauseMenu.style.display = DisplayStyle.Flex;
                pauseHowToContainer.style.display = DisplayStyle.None;
                activeMenu = "pausemenu";

                pausemenuButtons[currentPauseButtonFocused].Focus();

                return;
            }

            if (activeMenu == "options")
            {
                // Show Pausemenu
                pauseMenu.style.display = DisplayStyle.Flex;
                optionsContainer.style.display = DisplayStyle.None;
                activeMenu = "pausemenu";

                pausemenuButtons[currentPauseButtonFocused].Focus();
            }
        }
        
    }

    /// <summary>
    /// Takes the same steps as a paused OnPauseButtonPressed, but cannot open the menu.
    /// </summary>
    public void OnCancelButtonPressed()
    {
        if (!isPaused)
        {
            return;
        }

        if (activeMenu == "pausemenu")
        {
            UnPause();
            return;
        }

        if (activeMenu == "infomenu")
        {
            // Show Pausemenu
            pauseMenu.style.display = DisplayStyle.Flex;
            pauseHowToContainer.style.display = DisplayStyle.None;
            activeMenu = "pausemenu";

            pausemenuButtons[currentPauseButtonFocused].Focus();

            return;
        }

        if (activeMenu == "options")
        {
            // Show Pausemenu
            pauseMenu.style.display = DisplayStyle.Flex;
            optionsContainer.style.display = DisplayStyle.None;
            activeMenu = "pausemenu";

            pausemenuButtons[currentPauseButtonFocused].Focus();
            return;
        }
    }

    private void Pause()
    {
        isPaused = true;
        pauseMenu.style.display = DisplayStyle.Flex;

        // The current map name must be saved before the switch, or "UI" would be saved and
        // restored later.
        lastActionMap = playerInput.currentActionMap.name;
        playerInput.SwitchCurrentActionMap("UI");

        // The old scale must be saved before it is set to 0 here.
        lastTimeScale = Time.timeScale;
        Time.timeScale = 0;

        pausemenuButtons[currentPauseButtonFocused].Focus();
        activeMenu = "pausemenu";
    }

    private void UnPause()
    {
        isPaused = false;
        // Time resumes at once, but gameplay input returns only after ChangeActionMap's delay.
        Time.timeScale = lastTimeScale;
        pauseMenu.style.display = DisplayStyle.None;
        activeMenu = null;

        StartCoroutine(ChangeActionMap());
    }

    IEnumerator ChangeActionMap()
    {
        // WaitForSecondsRealtime counts unscaled time, so it still finishes when timeScale is 0.
        yield return new WaitForSecondsRealtime(0.2f);
        playerInput.SwitchCurrentActionMap(lastActionMap);
    }

    private void OnMouseEnter(MouseEnterEvent evt)
    {
        print("On mouse Enter");
        // The cast holds because only Buttons register this handler, so mouse hover and navigation
        // share one focused button.
        Button controller = (Button)evt.target;
        controller.Focus();
    }

    private void OnMouseExit(MouseLeaveEvent evt)
    {
        print("On mouse Exit");
        Button controller = (Button)evt.target;
        controller.Blur();
    }


    /// <summary>
    /// In options, Left/Right change the focused slider by 0.02 and Up/Down use a fixed order:
    /// return button, music, sfx. From sfx, two Ups reach the return button. PreventDefault stops
    /// the panel's own focus move.
    /// </summary>
    private void OnNavMoveEvent(NavigationMoveEvent evt)
    {
        if (activeMenu == "options")
        {

            // SLIDER NAVIGATION
            if (root.panel.focusController.focusedElement == musicSlider)
            {
                if (evt.direction == NavigationMoveEvent.Direction.Right)
                {
                    evt.PreventDefault();
                    musicSlider.value += 0.02f;
                }

                if (evt.direction == NavigationMoveEvent.Direction.Left)
                {
                    evt.PreventDefault();
                    musicSlider.value -= 0.02f;
                }
            }

            if (root.panel.focusController.focusedElement == sfxSlider)
            {
                if (evt.direction == NavigationMoveEvent.Direction.Right)
                {
                    evt.PreventDefault();
                    sfxSlider.value += 0.02f;
                }

                if (evt.direction == NavigationMoveEvent.Direction.Left)
                {
                    evt.PreventDefault();
                    sfxSlider.value -= 0.02f;
                }
            }

            //"Up" for the sliders moves toward the return button
            if (evt.direction == NavigationMoveEvent.Direction.Up)
            {
                evt.PreventDefault();
                if (root.panel.focusController.focusedElement == musicSlider)
                {
                    returnFromOptionsButton.Focus();
                }
                else if (root.panel.focusController.focusedElement == sfxSlider)
                {
                    musicSlider.Focus();
                }
            }

            //"Down" from the return button moves back to the sliders
            if (evt.direction == NavigationMoveEvent.Direction.Down)
            {
                evt.PreventDefault();
                if (root.panel.focusController.focusedElement == returnFromOptionsButton)
                {
                    musicSlider.Focus();
                }
                else if (root.panel.focusController.focusedElement == musicSlider)
                {
                    sfxSlider.Focus();
                }
            }
        }

        // In the info menu, Up always goes to the return button and Down always goes to Next,
        // whatever has focus.
        if (activeMenu == "infomenu")
        {
            if (evt.direction == NavigationMoveEvent.Direction.Up)
            {
                evt.PreventDefault();
                returnToPauseMenuButton.Focus();
            }

            if (evt.direction == NavigationMoveEvent.Direction.Down)
            {
                evt.PreventDefault();
                infoButtonNext.Focus();
            }

            return;
        }
    }

    /// <summary>
    /// Time.timeScale is global and stays set across scene loads, so it is reset to 1 here after
    /// DefeatScreen set it to 0.
    /// </summary>
    private void DefeatMainMenuOnClicked()
    {
        Time.timeScale = 1f;
        SceneManager.LoadScene("MainMenu");
        defeatScreen.style.display = DisplayStyle.None;
        // Restores the map that DefeatScreen saved.
        StartCoroutine(ChangeActionMap());
    }

    private void DefeatContinueOnClicked()
    {
        Time.timeScale = 1f;
        SceneManager.LoadScene("Overworld2");
        defeatScreen.style.display = DisplayStyle.None;
        StartCoroutine(ChangeActionMap());
    }

    /// <summary>
    /// Unlike the pause and cancel paths, this leaves focus where it is.
    /// </summary>
    private void ReturnToPauseMenuOnClicked()
    {
        pauseMenu.style.display = DisplayStyle.Flex;
        pauseHowToContainer.style.display = DisplayStyle.None;
        activeMenu = "pausemenu";
    }

    private void ReturnFromOptionsOnClicked()
    {
        pauseMenu.style.display = DisplayStyle.Flex;
        optionsContainer.style.display = DisplayStyle.None;
        activeMenu = "pausemenu";
    }

    private void ContinueOnClicked()
    {
        UnPause();
    }

    private void HowToOnClicked()
    {
        pauseMenu.style.display = DisplayStyle.None;
        pauseHowToContainer.style.display = DisplayStyle.Flex;
        activeMenu = "infomenu";
    }

    private void OptionsOnClicked()
    {
        pauseMenu.style.display = DisplayStyle.None;
        optionsContainer.style.display = DisplayStyle.Flex;
        activeMenu = "options";
    }

    private void ExitOnClicked()
    {
        Time.timeScale = 1f;
        SceneManager.LoadScene("MainMenu");
    }

    private void QuitOnClicked()
    {
        Application.Quit();
    }

    /// <summary>
    /// Shows the given page and hides every other page in infoScreens. A null page changes nothing.
    /// </summary>
    private void DisplayInfo(VisualElement element)
    {
        if (element == null)
        {
            return;
        }

        foreach (VisualElement e in infoScreens)
        {
            // Hides the e
            if (e != element) e.style.display = DisplayStyle.None;
        }

        element.style.display = DisplayStyle.Flex;
    }

    private void InfoButtonBackOnClicked()
    {
        // Stops at page 0. Pressing Back there leaves the page unchanged.
        if (currentInfoScreen > 0)
        {
            currentInfoScreen--;
            DisplayInfo(infoScreens[currentInfoScreen]);
            return;
        }
        else
        {
            return;
        }
    }

    private void InfoButtonNextOnClicked()
    {
        // Stops at the last index, 4 for five pages.
        if (currentInfoScreen < infoScreens.Length - 1)
        {
            currentInfoScreen++;
            DisplayInfo(infoScreens[currentInfoScreen]);
            return;
        }
        else
        {
            return;
        }
    }

    private void OnSFXVolumeChange(ChangeEvent<float> evt)
    {
        SetSFXVolume(evt.newValue);
    }

    /// <summary>
    /// The mixer gets decibels while PlayerPrefs keeps the raw slider value, which Start reads
    /// back. "SFX" must be an exposed parameter of the mixer.
    /// </summary>
    public void SetSFXVolume(float volume)
    {
        audioMixer.SetFloat("SFX", Mathf.Log10(volume) * 20);
        PlayerPrefs.SetFloat("SFX", volume);
    }

    private void OnMusicVolumeChange(ChangeEvent<float> evt)
    {
        SetMusicVolume(evt.newValue);
    }

    /// <summary>
    /// Same conversion and storage as SetSFXVolume, using the "Music" parameter and key.
    /// </summary>
    public void SetMusicVolume(float volume)
    {
        audioMixer.SetFloat("Music", Mathf.Log10(volume) * 20);
        PlayerPrefs.SetFloat("Music", volume);
    }
}
