/*
 * Tests of U_PauseMenu against its UXML document and the Controls input actions. Boot builds the
 * menu and an overworld player whose PlayerInput answers Pause. The tests then send actions, click
 * buttons or navigate, and check which panels display, the focus, Time.timeScale, the current
 * action map, mixer volumes and scene loads. Each instance has its own data path, so the settings
 * test can reboot onto the same saved values after Host.Reset.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using UnityStandIn;
using Xunit;
using Dir = UnityEngine.UIElements.NavigationMoveEvent.Direction;

public class PauseMenuTests
{
    /// <summary>
    /// A Guid makes the folder unique per test instance; it is kept in a field so the settings test
    /// can point Host back at it after resetting.
    /// </summary>
    private readonly string dataPath = Path.Combine(Path.GetTempPath(), "PauseMenuTests-" + Guid.NewGuid());
    private VisualElement root;
    private PlayerInput input;
    private AudioMixer mixer;

    public PauseMenuTests()
    {
        Host.Reset();
        Host.DataPath = dataPath;
    }

    // The pause menu's document, and the overworld player (PlayerInput + O_Cutscenes) that answers Pause.
    private void Boot(string map = "Overworld")
    {
        // A fresh mixer on each Boot; Mixer reads its exposed float by name.
        mixer = new AudioMixer();
        Host.Build(() =>
        {
            var menu = new GameObject("PauseMenu");
            menu.AddComponent<UIDocument>().visualTreeAsset = Host.Uxml("UI/PauseMenu.uxml");
            menu.AddComponent<U_PauseMenu>().audioMixer = mixer;

            var player = new GameObject("Player");
            input = player.AddComponent<PlayerInput>();
            input.actions = InputActionAsset.FromJson(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Input/Controls.inputactions")));
            input.defaultActionMap = map;
            var cutscenes = player.AddComponent<O_Cutscenes>();
            cutscenes.blackScreen = new GameObject("BlackScreen");
            cutscenes.boss = new GameObject("Boss");
            root = menu.GetComponent<UIDocument>().rootVisualElement;
        });
        Host.Frame();
    }

    /// <summary>
    /// A panel counts as shown only when its display style is Flex.
    /// </summary>
    private bool Shown(string name) => root.Q(name).style.display == DisplayStyle.Flex;
    private VisualElement Focused => root.panel.focusController.focusedElement;
    private void Click(string button) => Host.Click(root.Q<Button>(button));
    private float Mixer(string name) { mixer.GetFloat(name, out float v); return v; }

    [Fact]
    public void Pause_StopsTimeAndShowsMenu_ContinueBringsBackTimeScaleAndMapLater()
    {
        Boot();
        // A scale of 0.5 before pausing shows that Continue restores the earlier value, not just
        // 1.
        Time.timeScale = 0.5f;

        Host.Send(input, "Pause");

        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shown("PauseMenu"));
        Assert.Equal("UI", input.currentActionMap.name);
        Assert.Same(root.Q("PauseContinue"), Focused);
        Host.Run(1f);
        Assert.Equal(0f, Time.timeScale);

        Click("PauseContinue");

        Assert.Equal(0.5f, Time.timeScale);
        Assert.False(Shown("PauseMenu"));
        // The map returns later than time does: still UI at 0.15 s, Overworld by 0.25 s.
        Host.Run(0.15f);
        Assert.Equal("UI", input.currentActionMap.name);
        Host.Run(0.1f);
        Assert.Equal("Overworld", input.currentActionMap.name);
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception:"));
    }

    [Theory]
    [InlineData(null, null)]
    [InlineData("PauseHowToPlay", "PauseHowToContainer")]
    [InlineData("PauseOptions", "OptionsContainer")]
    public void UnPause_FromAPageGoesBackToTheMenuFirst(string pageButton, string page)
    {
        Boot();
        Host.Send(input, "Pause");
        // The null row unpauses straight from the menu; the other rows first open a page, where
        // UnPause goes back to the menu instead.
        if (pageButton != null)
        {
            Click(pageButton);
            Assert.True(Shown(page) && !Shown("PauseMenu"));

            Host.Send(input, "UnPause");

            Assert.True(Shown("PauseMenu") && !Shown(page));
            Assert.Equal(0f, Time.timeScale);
            Assert.Same(root.Q("PauseContinue"), Focused);
        }

        Host.Send(input, "UnPause");

        Assert.False(Shown("PauseMenu"));
        Assert.Equal(1f, Time.timeScale);
        Host.Run(0.1f);
        Host.Send(input, "UnPause"); // a second one, while the UI map is still on, pauses nothing
        Assert.False(Shown("PauseMenu"));
        // By 0.25 s after unpausing, the Overworld map is back.
        Host.Run(0.15f);
        Assert.Equal("Overworld", input.currentActionMap.name);
    }

    [Fact]
    public void HowToPlay_PagesThroughFiveScreensStoppingAtBothEnds()
    {
        string[] screens = { "Movement", "Platforming", "BattleInfo", "HealthAndMorale", "StrategyScreen" };
        Boot();
        Host.Send(input, "Pause");
        Click("PauseHowToPlay");

        // Back on the first screen stays on Movement, and six Next clicks through five screens
        // stop on StrategyScreen.
        Click("ButtonBack");
        Assert.Equal(new[] { "Movement" }, screens.Where(Shown));
        for (int i = 0; i < 6; i++) Click("ButtonNext");
        Assert.Equal(new[] { "StrategyScreen" }, screens.Where(Shown));
        Click("ButtonBack");
        Assert.Equal(new[] { "HealthAndMorale" }, screens.Where(Shown));

        // Up from the paging buttons reaches the return button, and Down goes back to Next.
        Host.Navigate(root, Dir.Up);
        Assert.Same(root.Q("ButtonReturnToPauseMenu"), Focused);
        Host.Navigate(root, Dir.Down);
        Assert.Same(root.Q("ButtonNext"), Focused);
        Click("ButtonReturnToPauseMenu");
        Assert.True(Shown("PauseMenu") && !Shown("PauseHowToContainer"));
    }

    [Fact]
    public void Options_SlidersSetMixerVolumesAndKeepThemForTheNextStart()
    {
        Boot();
        var music = root.Q<Slider>("MusicSlider");
        Assert.Equal(0.75f, music.value);
        // The slider value maps to decibels as 20·log10(v): the default 0.75 gives about -2.5 dB,
        // and 0.1 gives -20 dB.
        Assert.Equal(20 * Math.Log10(0.75), Mixer("Music"), 3);
        Assert.Equal(20 * Math.Log10(0.75), Mixer("SFX"), 3);

        Host.Send(input, "Pause");
        Click("PauseOptions");
        music.value = 0.5f;
        root.Q<Slider>("SfxSlider").value = 0.1f;
        Assert.Equal(20 * Math.Log10(0.5), Mixer("Music"), 3);
        Assert.Equal(-20f, Mixer("SFX"), 3);

        // After a reset onto the same data path, the saved slider values and their mixer levels
        // come back.
        Host.Reset();
        Host.DataPath = dataPath;
        Boot();
        Assert.Equal(0.5f, root.Q<Slider>("MusicSlider").value);
        Assert.Equal(0.1f, root.Q<Slider>("SfxSlider").value);
        Assert.Equal(20 * Math.Log10(0.5), Mixer("Music"), 3);
        Assert.Equal(-20f, Mixer("SFX"), 3);
    }

    [Fact]
    public void Options_NavigationMovesBetweenReturnAndSliders_LeftRightChangeTheFocusedSlider()
    {
        Boot();
        Host.Send(input, "Pause");
        Click("PauseOptions");
        // The mouse entering the return button focuses it, so the navigation starts there: Down
        // twice goes return, Music, SFX.
        root.Q("ButtonReturnFromOptions").SendEvent(new MouseEnterEvent());

        Host.Navigate(root, Dir.Down);
        Host.Navigate(root, Dir.Down);
        Assert.Same(root.Q("SfxSlider"), Focused);
        // Right raises SFX from 0.75 to 0.77, Up moves to Music, and Left lowers it to 0.73, which
        // is also saved as the Music preference.
        Host.Navigate(root, Dir.Right);
        Host.Navigate(root, Dir.Up);
        Host.Navigate(root, Dir.Left);
        Assert.Equal(0.77f, root.Q<Slider>("SfxSlider").value, 4);
        Assert.Equal(0.73f, root.Q<Slider>("MusicSlider").value, 4);
        Host.Navigate(root, Dir.Up);
        Assert.Same(root.Q("ButtonReturnFromOptions"), Focused);
        Assert.Equal(0.73f, PlayerPrefs.GetFloat("Music"), 4);
    }

    [Fact]
    public void ExitLoadsMainMenuWithTimeRunning_QuitEndsTheApplication()
    {
        Boot();
        Host.Send(input, "Pause");

        // Quit sets Host.Quitted; Exit then loads MainMenu on the next frame with the time scale
        // back at 1.
        Click("PauseQuitApplication");
        Assert.True(Host.Quitted);

        Click("PauseExitToMainMenu");
        Host.Frame();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
    }

    [Theory]
    [InlineData("ButtonDefeatContinue", "Overworld2")]
    [InlineData("ButtonDefeatMainMenu", "MainMenu")]
    public void DefeatScreen_StopsTimeFocusesContinue_ButtonsLoadTheirScene(string button, string scene)
    {
        // The battle's PlayerPlatform map is used here; DefeatScreen is called through the static
        // instance, not by an input.
        Boot("PlayerPlatform");

        U_PauseMenu.instance.DefeatScreen();

        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shown("DefeatScreen"));
        Assert.Equal("UI", input.currentActionMap.name);
        Assert.Same(root.Q("ButtonDefeatContinue"), Focused);

        Click(button);
        Host.Frame();
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
    }
}
