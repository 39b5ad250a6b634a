/*
 * Keeps one persistent music player that switches tracks by scene. Awake makes the first instance
 * the static musicManager, destroys later copies, and gives each Sound its own AudioSource routed
 * to audioMusicGroup. After every scene load, the active scene name is matched against
 * MusicForScenes. The matched track starts and fades in if it is not already playing, while every
 * other track fades out and is stopped at zero volume. Fades are coroutines that step the volume
 * by a fixed amount every 0.02 seconds of scaled time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

/// <summary>
/// Pairs a scene name with the name of an entry in sounds; both are matched as exact strings.
/// </summary>
[System.Serializable]
public class ScenesAndMusic
{
    public string SceneName;
    public string MusicTrack;
}

public class MusicManager : MonoBehaviour
{
    public ScenesAndMusic[] MusicForScenes;
    public Sound[] sounds;
    public AudioMixerGroup audioMusicGroup;
    public static MusicManager musicManager;

    void Awake()
    {
        if (musicManager == null)
        {
            musicManager = this;
        }
        else
        {
            Destroy(gameObject);
            // Returning skips DontDestroyOnLoad and the AudioSource setup for the duplicate, which
            // is destroyed at the end of the frame.
            return;
        }

        DontDestroyOnLoad(gameObject);

        foreach (Sound s in sounds)
        {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;
            s.source.volume = s.volume;
            s.source.pitch = s.pitch;
            s.source.loop = s.loop;
            s.source.outputAudioMixerGroup = audioMusicGroup;
        }
    }

    private void OnEnable()
    {
        // Destroy is deferred, so a duplicate still reaches OnEnable; this check keeps it from
        // subscribing to scene loads.
        if (musicManager == this)
            SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        PlayMusicForScene();
    }

    private void PlayMusicForScene()
    {
        bool sceneHasMusic = false;
        foreach (ScenesAndMusic scene in MusicForScenes)
        {
            // If several entries name the same scene, each is processed in order, and a later one
            // fades out the track an earlier one started.
            if (scene.SceneName == SceneManager.GetActiveScene().name)
            {
                FadeOthersAndPlay(scene.MusicTrack);
                // The lookup runs after the fade, so an unknown track name still fades out all
                // current music before the warning.
                if(Array.Find(sounds, sound => sound.name == scene.MusicTrack) == null)
                {
                    Debug.LogWarning("Music track missing: " + scene.MusicTrack + " not found!");
                    return;
                }
                sceneHasMusic = true;
            }
        }
        if(sceneHasMusic == false)
        {
            Debug.LogWarning("Music for scene " + SceneManager.GetActiveScene().name + " not found. Check Musicmanager if necessary.");
        }
    }

    private void FadeOthersAndPlay(string musicException)
    {
        foreach (Sound s in sounds)
        {
            
            // A track that is already playing is left alone, so reloading a scene with the same
            // music does not restart it.
            if (s.name == musicException && !s.source.isPlaying)
            {
                Play(s.name);
                FadeInCaller(s.name, 0.04f);
            }
                
            // Tracks that are already silent also get a fade-out, which ends by calling Stop on
            // them.
            if (s.name != musicException)
                FadeOutCaller(s.name, 0.04f);
        }
    }

    private void Play(string name)
    {
        Sound soundToPlay = Array.Find(sounds, sound => sound.name == name);
        if (soundToPlay == null)
        {
            Debug.LogWarning("Sound Clip Missing, sound: " + name + " not found!");
            return;
        }

        soundToPlay.source.Play();
    }

    public void Stop(string name)
    {
        Sound sound = Array.Find(sounds, sound => sound.name == name);
        if (sound == null)
        {
            Debug.LogWarning("Sound Clip Missing, sound: " + name + " not found!");
            return;
        }

        sound.source.Stop();
    }

    void FadeOutCaller(string name, float speed)
    {
        Sound sound = Array.Find(sounds, sound => sound.name == name);
        if (sound == null)
        {
            Debug.LogWarning("Sound Clip Missing, sound: " + name + " not found!");
            return;
        }

        // Coroutines run on the persistent static instance, so fades continue across scene loads.
        musicManager.StartCoroutine(FadeOut(sound, speed));
    }

    void FadeInCaller(string name, float speed)
    {
        Sound sound = Array.Find(sounds, sound => sound.name == name);
        if (sound == null)
        {
            Debug.LogWarning("Sound Clip Missing, sound: " + name + " not found!");
            return;
        }

        musicManager.StartCoroutine(FadeIn(sound, speed));
    }

    #region IEnumerators

    /// <summary>
    /// Starts from the configured volume, not the source's current one; for example, volume 0.4
    /// with speed 0.04 reaches zero in 10 steps, about 0.2 seconds, and then stops the track.
    /// </summary>
    static IEnumerator FadeOut(Sound s, float speed)
    {
        float audioVolume = s.volume;

        while (audioVolume > 0) 
        { 
            audioVolume -= speed;
            if (audioVolume <= 0)
            {
                audioVolume = 0;
                musicManager.Stop(s.name);
            }

            s.source.volume = audioVolume;
            yield return new WaitForSeconds(0.02f);
        }

        yield return null;
    }

    static IEnumerator FadeIn(Sound s, float speed)
    {
        // Ramps from zero to the Sound's configured volume, clamping the last step so it lands
        // exactly on the target.
        float audioVolume = 0;
        float targetVolume = s.volume;

        while (audioVolume < targetVolume) 
        { 
            audioVolume += speed;
            if(audioVolume >= targetVolume)
            {
                audioVolume = targetVolume;
            }

            s.source.volume = audioVolume;
            yield return new WaitForSeconds(0.02f);
        }

        yield return null;
    }

    #endregion
}
