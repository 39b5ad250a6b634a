using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Xunit;

public class SoundTests
{
    /// <summary>
    /// Each sound has its own clip instance, because Source matches sources by reference.
    /// </summary>
    readonly AudioClip jump = new AudioClip { name = "jump" }, hit = new AudioClip { name = "hit" };
    readonly AudioClip menuTheme = new AudioClip { name = "menu" }, worldTheme = new AudioClip { name = "world" };
    readonly AudioMixerGroup group = new AudioMixerGroup();

    public SoundTests() => Host.Reset();

    SfxManager BuildSfx()
    {
        SfxManager sfx = null;
        Host.Build(() =>
        {
            sfx = new GameObject("SfxManager").AddComponent<SfxManager>();
            sfx.audioSFXGroup = group;
            sfx.sounds = new[] { new Sound { name = "Jump", clip = jump, volume = 0.5f, pitch = 1, loop = true },
                                 new Sound { name = "Hit", clip = hit, volume = 1, pitch = 1 } };
        });
        return sfx;
    }

    /// <summary>
    /// Single throws unless exactly one source holds the clip, so every lookup also checks there is
    /// one source per sound.
    /// </summary>
    static AudioSource Source(Component manager, AudioClip clip) => manager.GetComponents<AudioSource>().Single(s => s.clip == clip);

    [Fact]
    public void SfxManager_PlaysStopsAndOneShotsNamedSounds()
    {
        var sfx = BuildSfx();
        AudioSource jumpSource = Source(sfx, jump), hitSource = Source(sfx, hit);
        // The source takes its volume, pitch, loop and mixer group from the Sound.
        Assert.Equal((0.5f, 1f, true, group), (jumpSource.volume, jumpSource.pitch, jumpSource.loop, jumpSource.outputAudioMixerGroup));

        sfx.Play("Jump");
        Assert.True(sfx.CheckIfPlaying("Jump"));
        Assert.False(sfx.CheckIfPlaying("Hit"));
        sfx.Stop("Jump");
        Assert.False(sfx.CheckIfPlaying("Jump"));

        sfx.PlayOneShot("Hit");
        sfx.PlayOneShot("Hit", 1.5f);
        Assert.Equal(1.5f, hitSource.pitch);
        sfx.PlayOneShot("Hit", 0.8f, -1f);
        Assert.Equal((0.8f, -1f), (hitSource.pitch, hitSource.panStereo));
        // oneShots records every one-shot call, three here, while the looping sound gets none.
        Assert.Equal(new[] { hit, hit, hit }, hitSource.oneShots);
        Assert.Empty(jumpSource.oneShots);
    }

    [Fact]
    public void SfxManager_PlayMultipleTimes_KeepsItsIntervalInRealTime_EvenPaused()
    {
        var sfx = BuildSfx();
        // With the time scale at 0, scaled time stands still, so the later shots can only come
        // from unscaled timing.
        Time.timeScale = 0;
        sfx.PlayMultipleTimes("Hit", 3, 0.5f);
        var shots = Source(sfx, hit).oneShots;
        Assert.Single(shots);
        Host.Run(0.45f);
        Assert.Single(shots);
        Host.Run(0.1f);
        // The second shot comes between 0.45 and 0.55 seconds, matching the 0.5 interval.
        Assert.Equal(2, shots.Count);
        Host.Run(2f);
        // The count stops at 3 even after two more seconds.
        Assert.Equal(3, shots.Count);
    }

    [Fact]
    public void SfxManager_UnknownName_OnlyWarns()
    {
        var sfx = BuildSfx();
        sfx.Play("Nope");
        sfx.PlayOneShot("Nope");
        sfx.PlayOneShot("Nope", 2f);
        sfx.PlayOneShot("Nope", 2f, 1f);
        sfx.PlayMultipleTimes("Nope", 2, 0.1f);
        sfx.Stop("Nope");
        Assert.False(sfx.CheckIfPlaying("Nope"));

        // There are seven calls with the unknown name, and each one logs exactly one warning.
        Assert.Equal(7, Host.Logs.Count(l => l == "Warning: Sound Clip Missing, sound: Nope not found!"));
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
        Assert.All(sfx.GetComponents<AudioSource>(), s => Assert.True(!s.isPlaying && s.oneShots.Count == 0));
    }

    [Fact]
    public void SfxManager_OutlivesSceneLoads_AndTheNextScenesCopyGoes()
    {
        Host.Scene("MainMenu", () => BuildSfx());
        Host.Scene("Level", () => BuildSfx());
        SceneManager.LoadScene("MainMenu");
        Host.Frame();
        // The static instance set by the MainMenu copy is kept to compare after the load.
        var first = SfxManager.sfxManager;

        SceneManager.LoadScene("Level");
        Host.Frame();
        Host.Frame();

        Assert.True(first != null);
        // The copy built by "Level" is destroyed, so only the first manager remains.
        Assert.Equal(new[] { first }, Object.FindObjectsOfType<SfxManager>());
    }

    void BuildMusic(params ScenesAndMusic[] scenes) => Host.Build(() =>
    {
        var music = new GameObject("MusicManager").AddComponent<MusicManager>();
        music.audioMusicGroup = group;
        music.MusicForScenes = scenes;
        music.sounds = new[] { new Sound { name = "MenuTheme", clip = menuTheme, volume = 0.8f, pitch = 1, loop = true },
                               new Sound { name = "WorldTheme", clip = worldTheme, volume = 0.6f, pitch = 1, loop = true } };
    });

    static ScenesAndMusic Track(string scene, string track) => new ScenesAndMusic { SceneName = scene, MusicTrack = track };

    [Fact]
    public void MusicManager_OnSceneLoad_FadesInThatScenesTrack_AndFadesOutTheOthers()
    {
        Host.Scene("MainMenu", () => BuildMusic(Track("MainMenu", "MenuTheme"), Track("Overworld2", "WorldTheme")));
        Host.Scene("Overworld2", () => { });
        SceneManager.LoadScene("MainMenu");
        Host.Frame();
        var music = MusicManager.musicManager;
        AudioSource menu = Source(music, menuTheme), world = Source(music, worldTheme);
        // On the first frame the menu track has just started near zero volume. It reaches its
        // Sound volume of 0.8 within one second.
        Assert.Equal((true, 0.04f), (menu.isPlaying, menu.volume));
        Host.Run(1f);
        Assert.Equal((true, 0.8f), (menu.isPlaying, menu.volume));
        Assert.Equal((false, 0f), (world.isPlaying, world.volume));

        SceneManager.LoadScene("Overworld2");
        Host.Frame();
        Assert.True(world.isPlaying);
        // The new scene's track starts at once, while the menu track has only just begun to fade
        // down from 0.8.
        Assert.InRange(menu.volume, 0.7f, 0.8f);
        Host.Run(1f);
        Assert.Equal((true, 0.6f), (world.isPlaying, world.volume));
        // Once faded out, the old track is stopped at volume 0.
        Assert.Equal((false, 0f), (menu.isPlaying, menu.volume));
    }

    [Theory]
    [InlineData("Level", "Warning: Music for scene Level not found. Check Musicmanager if necessary.", true)]
    [InlineData("FinalBattleSoltemexScreen1", "Warning: Music track missing: BossTheme not found!", false)]
    public void MusicManager_SceneWithoutPlayableTrack_Warns(string scene, string warning, bool menuThemeGoesOn)
    {
        // "Level" has no entry, and the boss scene's entry names BossTheme, which is not among the
        // sounds.
        Host.Scene("MainMenu", () => BuildMusic(Track("MainMenu", "MenuTheme"), Track("FinalBattleSoltemexScreen1", "BossTheme")));
        Host.Scene(scene, () => { });
        SceneManager.LoadScene("MainMenu");
        // One second lets the menu theme finish fading in before the switch.
        Host.Run(1f);
        var menu = Source(MusicManager.musicManager, menuTheme);

        SceneManager.LoadScene(scene);
        Host.Run(1f);
        Assert.Contains(warning, Host.Logs);
        // With no entry, the menu theme keeps playing. A missing track still stops it.
        Assert.Equal(menuThemeGoesOn, menu.isPlaying);
    }
}
