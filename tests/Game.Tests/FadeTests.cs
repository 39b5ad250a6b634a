/*
 * Tests five sprite fade scripts on the same small tree. Build<T> makes a sprite with an active
 * child and an inactive one and puts the script on the sprite. Each test sets times, starts a fade
 * by call, coroutine or key press, and steps time. Checks cover colours at midpoints and ends,
 * enabled and active flags, and which children are touched. They also cover fades that must run
 * with Time.timeScale at 0, and what a second start during a fade does.
 */
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class FadeTests
{
    public FadeTests() => Host.Reset();

    static SpriteRenderer Sprite(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // SetParent(null) leaves the object at the root, which is how the parent sprite is made.
        go.transform.SetParent(parent);
        go.SetActive(active);
        return go.AddComponent<SpriteRenderer>();
    }

    // A sprite with a visible and a hidden child, and the fade script T on the sprite.
    static (T fade, SpriteRenderer parent, SpriteRenderer child, SpriteRenderer hidden) Build<T>() where T : MonoBehaviour
    {
        (T, SpriteRenderer, SpriteRenderer, SpriteRenderer) made = default;
        Host.Build(() =>
        {
            var parent = Sprite("Sprite");
            // The inactive child shows whether a fade reaches children that are not active.
            made = (parent.gameObject.AddComponent<T>(), parent, Sprite("Child", parent.transform), Sprite("Hidden", parent.transform, false));
        });
        return made;
    }

    static void AssertColour(float r, float g, float b, float a, params SpriteRenderer[] renderers)
    {
        // Passes when the four channels differ from the target by less than 0.001 in total, and
        // prints the actual colour on failure.
        foreach (var c in renderers.Select(sr => sr.color))
            Assert.True(Mathf.Abs(c.r - r) + Mathf.Abs(c.g - g) + Mathf.Abs(c.b - b) + Mathf.Abs(c.a - a) < 1e-3f, $"{c.r} {c.g} {c.b} {c.a}");
    }

    [Fact]
    public void FadeToOrFromTransparency_FadesOutOverItsTime_ThenBackIn()
    {
        var (fade, sr, _, _) = Build<O_FadeToOrFromTransparency>();
        fade.sr = sr;
        fade.fadeTime = 0.5f;
        Host.Frame();

        fade.StartFadeToTransparent();
        // A quarter second into the 0.5 s fade the alpha is partway down; by 0.85 s it has reached
        // 0.
        Host.Run(0.25f);
        Assert.InRange(sr.color.a, 0.3f, 0.8f);
        Host.Run(0.6f);
        Assert.True(sr.color.a <= 0);

        fade.StartFadeFromTransparent();
        Host.Run(0.85f);
        Assert.True(sr.color.a >= 1);
    }

    [Fact]
    public void FadeToOrFromTransparency_SecondStartWhileFading_IsRefused()
    {
        var (fade, sr, _, _) = Build<O_FadeToOrFromTransparency>();
        fade.sr = sr;
        fade.fadeTime = 0.5f;
        Host.Frame();
        fade.StartFadeToTransparent();
        Host.Frame();
        // Fading back in while the fade out runs is refused with a logged error, and the sprite
        // ends fully transparent.
        fade.StartFadeFromTransparent();
        Host.Run(1f);
        Assert.Contains("Error: Transparency fade Coroutine is already active. It can only be called again once the coroutine finishes.", Host.Logs);
        Assert.True(sr.color.a <= 0);
    }

    [Theory]
    [InlineData(0.5f, 1f)]
    [InlineData(0f, 0.2f)]
    public void FadeToRed_TurnsSpriteAndActiveChildrenRed_OverFadeTime(float fadeTime, float greenAfterOneFrame)
    {
        var (fade, parent, child, hidden) = Build<O_FadeToRed>();
        fade.fadeTime = fadeTime;
        fade.fadeActiveChildrenToo = true;
        Host.Frame();
        // With fadeTime 0, one frame reaches the target green of 0.2; with 0.5, the first frame
        // leaves green at 1.
        fade.StartFadeToRed();
        Host.Frame();
        Assert.Equal(greenAfterOneFrame, parent.color.g, 3);
        Host.Run(0.75f);
        // The sprite and its active child end at the same red, while the inactive child stays
        // white.
        AssertColour(0.62f, 0.2f, 0.24f, 1, parent, child);
        AssertColour(1, 1, 1, 1, hidden);
    }

    [Fact]
    public void FadeToRed_SecondStartWhileFading_IsRefused()
    {
        var (fade, parent, _, _) = Build<O_FadeToRed>();
        fade.fadeTime = 0.5f;
        Host.Frame();
        fade.StartFadeToRed();
        Host.Frame();
        fade.StartFadeToRed();
        Host.Run(1f);
        // The logged text is the same message the transparency script logs.
        Assert.Contains("Error: Transparency fade Coroutine is already active. It can only be called again once the coroutine finishes.", Host.Logs);
        AssertColour(0.62f, 0.2f, 0.24f, 1, parent);
    }

    [Theory]
    [InlineData(0.5f, true)]
    [InlineData(0f, false)]
    public void FadeToTransparentAllChildren_FadesThenHidesSpriteAndActiveChildren(float fadeTime, bool visibleAfterOneFrame)
    {
        var (fade, parent, child, hidden) = Build<O_FadeToTransparentAllChildren>();
        fade.fadeTime = fadeTime;
        fade.fadeActiveChildrenToo = true;
        Host.Frame();
        fade.StartFadeToTransparent();
        Host.Frame();
        // A zero fadeTime switches the sprite off on the very next frame.
        Assert.Equal(visibleAfterOneFrame, parent.gameObject.activeSelf);
        Host.Run(0.25f);
        if (visibleAfterOneFrame) Assert.InRange(child.color.a, 0.3f, 0.8f);
        Host.Run(0.5f);
        foreach (var sr in new[] { parent, child })
            Assert.Equal((0f, false, false), (sr.color.a, sr.enabled, sr.gameObject.activeSelf));
        Assert.Equal((1f, true), (hidden.color.a, hidden.enabled));
    }

    [Fact]
    public void FadeToTransparentAllChildren_SecondStartWhileFading_IsRefused()
    {
        var (fade, parent, _, _) = Build<O_FadeToTransparentAllChildren>();
        fade.fadeTime = 0.5f;
        Host.Frame();
        fade.StartFadeToTransparent();
        Host.Frame();
        fade.StartFadeToTransparent();
        Host.Frame();
        // This script's error text differs from the other scripts', naming the fade rather than a
        // coroutine.
        Assert.Contains("Error: Transparency fade is already active. It can only be called again once the fade finishes.", Host.Logs);
        Host.Run(1f);
        Assert.False(parent.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(1f, false, 1f)]
    [InlineData(0f, true, 0f)]
    public void SpriteTransparencyController_FadesOutAndIn_InUnscaledTime(float timeScale, bool fadeInactive, float hiddenAlpha)
    {
        var (ctrl, parent, child, hidden) = Build<B_SpriteTransparencyController>();
        ctrl.fadeToTransparentTime = ctrl.fadeFromTransparentTime = 0.5f;
        ctrl.fadeInactiveChildrenToo = fadeInactive;
        Host.Frame();
        // Set after the first frame. At 0 the fade must still finish, so it runs in unscaled time.
        Time.timeScale = timeScale;

        ctrl.StartFadeToTransparent();
        Host.Run(0.25f);
        Assert.InRange(parent.color.a, 0.3f, 0.8f);
        Host.Run(0.5f);
        AssertColour(1, 1, 1, 0, parent, child);
        // The inactive child fades too only when fadeInactiveChildrenToo is set, paired here with
        // time scale 0.
        AssertColour(1, 1, 1, hiddenAlpha, hidden);

        ctrl.StartFadeFromTransparent();
        Host.Run(0.75f);
        AssertColour(1, 1, 1, 1, parent, child);
    }

    [Fact]
    public void SpriteTransparencyController_SecondStartWhileFading_IsDropped()
    {
        var (ctrl, parent, _, _) = Build<B_SpriteTransparencyController>();
        ctrl.fadeToTransparentTime = ctrl.fadeFromTransparentTime = 0.5f;
        Host.Frame();
        ctrl.StartFadeToTransparent();
        Host.Frame();
        // No log is asserted: the fade in is dropped and the sprite stays transparent.
        ctrl.StartFadeFromTransparent();
        Host.Run(1.5f);
        AssertColour(1, 1, 1, 0, parent);
    }

    [Theory]
    [InlineData(1f)]
    [InlineData(0f)]
    public void SpriteDarknessController_PDarkensAndUBrightens_InUnscaledTime(float timeScale)
    {
        var (ctrl, parent, child, hidden) = Build<B_SpriteDarknessController>();
        ctrl.fadeToDarkTime = ctrl.fadeFromDarkTime = 0.5f;
        ctrl.desiredSpriteDarkness = 0.3f;
        Host.Frame();
        Time.timeScale = timeScale;

        // P darkens every colour channel toward desiredSpriteDarkness 0.3, and U brightens back to
        // white. The inactive child is untouched.
        Host.Press(KeyCode.P);
        Host.Run(0.25f);
        Assert.InRange(child.color.r, 0.5f, 0.9f);
        Host.Run(0.5f);
        AssertColour(0.3f, 0.3f, 0.3f, 1, parent, child);
        AssertColour(1, 1, 1, 1, hidden);

        Host.Press(KeyCode.U);
        Host.Run(0.75f);
        AssertColour(1, 1, 1, 1, parent, child);
    }

    [Fact]
    public void SpriteDarknessController_SecondStartWhileFading_IsDropped()
    {
        var (ctrl, parent, _, _) = Build<B_SpriteDarknessController>();
        ctrl.fadeToDarkTime = ctrl.fadeFromDarkTime = 0.5f;
        Host.Frame();
        Host.Press(KeyCode.P);
        Host.Frame();
        Host.Press(KeyCode.U);
        Host.Run(1.5f);
        // desiredSpriteDarkness is left unset here. The dark fade ends at black, and the U press
        // during it has no effect.
        AssertColour(0, 0, 0, 1, parent);
    }

    static B_UIcontroller BlackOutSquare()
    {
        B_UIcontroller ui = null;
        Host.Build(() =>
        {
            var sr = Sprite("BlackOutSquare");
            // The square starts black and fully transparent.
            sr.color = new Color(0, 0, 0, 0);
            ui = sr.gameObject.AddComponent<B_UIcontroller>();
        });
        return ui;
    }

    [Theory]
    [InlineData(1f)]
    [InlineData(0f)]
    public void UIcontroller_FadesToBlackAndOut_InUnscaledTime(float timeScale)
    {
        var ui = BlackOutSquare();
        var sr = ui.GetComponent<SpriteRenderer>();
        Time.timeScale = timeScale;

        ui.StartCoroutine(ui.FadeToBlack());
        Host.Run(0.2f);
        Assert.InRange(sr.color.a, 0.15f, 0.25f);
        Host.Run(0.5f);
        // FadeToBlack stops rising between 0.35 and 0.37 rather than reaching full black.
        Assert.InRange(sr.color.a, 0.35f, 0.37f);

        ui.StartCoroutine(ui.FadeOutOfBlack(0.75f));
        Host.Run(0.25f);
        // FadeOutOfBlack takes its duration as an argument, 0.75 s here, and ends at 0 or below.
        Assert.InRange(sr.color.a, 0.15f, 0.2f);
        Host.Run(0.5f);
        Assert.True(sr.color.a <= 0);
    }

    [Fact]
    public void UIcontroller_FadeStartedWhileFading_WaitsForTheFirst()
    {
        var ui = BlackOutSquare();
        var sr = ui.GetComponent<SpriteRenderer>();
        ui.StartCoroutine(ui.FadeToBlack());
        ui.StartCoroutine(ui.FadeOutOfBlack());
        Host.Run(0.3f);
        // Both start together, but at 0.3 s alpha is still rising, so the fade out has not begun.
        // The log order confirms it waited.
        Assert.InRange(sr.color.a, 0.25f, 0.35f);
        Host.Run(1f);
        Assert.True(sr.color.a <= 0);
        Assert.True(Host.Logs.IndexOf("Ended fadetoblack coroutine") < Host.Logs.IndexOf("Started fade out coroutine"));
    }
}
