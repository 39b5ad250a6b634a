/*
 * Tests of B_Player's platforming and of the trampoline. Player builds the player hierarchy and
 * its default movement values, and Scene wraps it in Host.Build with disabled TacticalMenu and
 * PlayerParty objects and a callback for extra objects. The first test drives moving, jumping,
 * dropping, dashing and the damage blink through input actions. It uses a configuration applied by
 * U_PlayerValuesChanger. The theory checks bounce speeds and the trampoline's sound.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityStandIn;
using Xunit;
using static Scenes;

public class PlatformingTests
{
    public PlatformingTests() => Host.Reset();

    // The battle's player: its dust particles as child 0, a rig of sprites, the clouds of its dash, its PlayerInput.
    internal static B_Player Player(Vector3 at)
    {
        // Layer 10 is the player's usual layer; a drop on the ground later moves it to 18 for a
        // while.
        var go = new GameObject("Player") { tag = "Player", layer = 10 };
        Obj("Dust", go.transform).AddComponent<ParticleSystem>();
        Obj("Body", Obj("Rig", go.transform).transform).AddComponent<SpriteRenderer>();
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<Animator>();
        var input = go.AddComponent<PlayerInput>();
        input.actions = InputActionAsset.FromJson(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Input/Controls.inputactions")));
        input.defaultActionMap = "PlayerPlatform";
        var player = go.AddComponent<B_Player>();
        // The children are Dust 0, Rig 1 (holding Body) and Clouds 2; rigTransform is child 1.
        Set(player, ("rigTransform", go.transform.GetChild(1)), ("clouds", Obj("Clouds", go.transform).AddComponent<ParticleSystem>()), ("blinkSpeed", 0.1f));
        (player.moveForce, player.dashSpeed, player.dashTime, player.invulnerabilityTime) = (20, 12, 0.2f, 0.5f);
        (player.gravityScaleJump, player.gravityScaleStopJump, player.gravityScaleDefault, player.jumpForce, player.onAirMultiplier) = (1, 6, 2, 500, 0.5f);
        go.transform.position = at; // its children with it
        return player;
    }

    // A platforming scene: the player, and the battle objects its Start looks up (not running here).
    static B_Player Scene(Vector3 at, Action<B_Player> more)
    {
        B_Player player = null;
        Host.Build(() =>
        {
            player = Player(at);
            new GameObject("TacticalMenu").AddComponent<B_TacticalMenu>().enabled = false;
            new GameObject("PlayerParty").AddComponent<B_PlayerParty>().enabled = false;
            more(player);
        });
        return player;
    }

    [Fact]
    public void Player_MovesJumpsDropsDashesAndBlinks_WithTheChosenValues()
    {
        var config = ScriptableObject.CreateInstance<U_PlayerValues>();
        (config.gravityScaleJump, config.gravityScaleStopJump, config.gravityScaleDefault, config.onAirMultiplier, config.jumpForce, config.moveForce) = (1, 5, 2, 0.5f, 450, 30);
        var player = Scene(Vector3.zero, p =>
        {
            var ground = new GameObject("Ground") { layer = 8 };
            ground.transform.position = new Vector3(0, -500, 0);
            // A 20 by 1000 box centred at y = -500 has its top at y = 0, where Stand holds the
            // player.
            ground.AddComponent<BoxCollider2D>().size = new Vector2(20, 1000);
            var changer = new GameObject("Values").AddComponent<U_PlayerValuesChanger>();
            (changer.playerMovementScript, changer.useTheseConfigurationsInsteadOfDefaults) = (p, true);
            // Index 1 picks the configuration; index 0 is blank.
            changer.playerValueConfigurationsList = new List<U_PlayerValues> { ScriptableObject.CreateInstance<U_PlayerValues>(), config };
            changer.indexOfUsedConfiguration = 1;
        });
        var input = player.GetComponent<PlayerInput>();
        var rb = player.GetComponent<Rigidbody2D>();
        var body = player.transform.GetChild(1).GetChild(0).GetComponent<SpriteRenderer>();
        // The stand-in has no collision response: the test holds the player on the ground's top.
        void Stand() { player.transform.position = Vector3.zero; rb.velocity = Vector2.zero; }
        void Land() { Stand(); Host.Run(0.05f); Stand(); }
        // Steps frames until the vertical velocity is no longer positive and returns the highest y
        // reached.
        float Peak() { float top = 0; do { Host.Frame(); top = Math.Max(top, player.transform.position.y); } while (rb.velocity.y > 0); return top; }
        Host.Frame();
        Assert.Equal((5f, 450f), (player.gravityScaleStopJump, player.jumpForce));
        Land();
        Host.Send(input, "Collect"); // a dash before any damage leaves the body whole
        // The dash halves the body's alpha, and by 0.3 s (dashTime 0.2) it is back at 1.
        Assert.Equal(0.5f, body.color.a);
        Host.Run(0.3f);
        Assert.Equal(1f, body.color.a);
        Land();

        Host.Send(input, "PlatformMove", new Vector2(1, 0));
        Host.Run(1f);
        Assert.Equal((true, 1f), (player.facingRight, player.transform.localScale.x));
        Assert.InRange(rb.velocity.x, 2.9f, 3.05f); // drag holds it at sqrt(moveForce / 3 - 1), the configuration's moveForce
        Host.Send(input, "PlatformMove", new Vector2(-1, 0));
        Host.Run(0.5f);
        Assert.Equal((false, -1f), (player.facingRight, player.transform.localScale.x));
        Assert.True(rb.velocity.x < 0);
        Host.Send(input, "PlatformMove", Vector2.zero);

        Land();
        // A held jump peaks between 3.5 and 5; a jump released after 0.05 s reaches at most half
        // of that.
        Host.Send(input, "Jump", 1f);
        float held = Peak();
        Host.Send(input, "Jump", 1f);   // in the air: no second jump, no drop
        Host.Send(input, "Drop");
        Host.Frame();
        // A drop in the air leaves the layer at 10 while the player falls.
        Assert.Equal((true, 10), (rb.velocity.y < 0, player.gameObject.layer));
        Land();
        Host.Send(input, "Jump", 1f);
        Host.Run(0.05f);
        Host.Send(input, "Jump", 0f);
        float tapped = Peak();
        Assert.InRange(held, 3.5f, 5f);
        Assert.InRange(tapped, 0.2f, held / 2);

        Land();
        // On the ground, a drop switches to layer 18 and is back on 10 after 0.3 s.
        Host.Send(input, "Drop");
        Assert.Equal(18, player.gameObject.layer);
        Host.Run(0.3f);
        Assert.Equal(10, player.gameObject.layer);

        // Damage sets the alpha to 0.2 and then blinks (blinkSpeed 0.1, so 1 again at 0.12 s);
        // after invulnerabilityTime 0.5 the player is vulnerable again.
        player.TakeDamage();
        Assert.Equal(0.2f, body.color.a);
        Host.Run(0.12f);
        Assert.Equal(1f, body.color.a);
        Host.Run(0.5f);
        Assert.Equal((false, 1f), (player.invulnerable, body.color.a));

        Land();
        // The last move faced left, so the dash runs at -dashSpeed = -12 with gravity 0, and
        // gravityScaleDefault 2 returns after it.
        Host.Send(input, "Collect");
        Host.Run(0.05f);
        // clouds is non-public, so it is read by reflection.
        var clouds = (ParticleSystem)typeof(B_Player).GetField("clouds", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(player);
        Assert.Equal((true, 0.5f, -12f, 0f, 0f), (clouds.isPlaying, body.color.a, rb.velocity.x, rb.velocity.y, rb.gravityScale));
        Host.Run(0.25f);
        Assert.Equal((false, false, 1f, 2f), (player.isDashing, clouds.isPlaying, body.color.a, rb.gravityScale));
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
    }

    [Theory]
    [InlineData(false, false, 10f)]
    [InlineData(true, false, 10f)]
    [InlineData(true, true, 20f)]
    public void Trampoline_BouncesABodyFallingOnIt_HigherWhenThePlayerHoldsJump(bool isPlayer, bool holdJump, float bounce)
    {
        var boing = new AudioClip { name = "boing" };
        var start = new Vector3(0, 1.3f, 0);
        Rigidbody2D rb = null;
        // The player starts at x = 20 so that it is away from the trampoline whenever the crate is
        // the body tested.
        var player = Scene(new Vector3(20, 0, 0), _ =>
        {
            var sfx = new GameObject("SfxManager").AddComponent<SfxManager>();
            sfx.sounds = new[] { new Sound { name = "Boing", clip = boing, volume = 1, pitch = 1 } };
            new GameObject("Trampoline").AddComponent<BoxCollider2D>().gameObject.AddComponent<B_TrampolineScript>().pitch = 1.4f;
            if (isPlayer) return;
            var crate = new GameObject("Crate");
            crate.transform.position = start;
            crate.AddComponent<BoxCollider2D>();
            rb = crate.AddComponent<Rigidbody2D>();
        });
        // Only in the player rows is the player itself placed above the trampoline as the falling
        // body.
        if (isPlayer) { player.transform.position = start; rb = player.GetComponent<Rigidbody2D>(); }
        Host.Frame();
        if (holdJump) Host.Send(player.GetComponent<PlayerInput>(), "Jump", 1f);

        float top = 0;
        // The highest upward speed in 30 frames: 10 for a crate or a player without Jump, 20 with
        // Jump held.
        for (int i = 0; i < 30; i++) { Host.Frame(); top = Math.Max(top, rb.velocity.y); }
        Assert.Equal(bounce, top);
        var source = SfxManager.sfxManager.GetComponent<AudioSource>();
        // The Boing clip plays once as a one-shot, at the trampoline's pitch of 1.4.
        Assert.Equal(new[] { boing }, source.oneShots);
        Assert.Equal(1.4f, source.pitch);
    }
}
