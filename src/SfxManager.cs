/*
 * Holds one persistent set of sound effects addressed by name. Awake keeps only the first instance
 * as the static sfxManager, destroys later copies, and creates an AudioSource for each Sound
 * routed to audioSFXGroup. Each public method looks up a Sound by exact name. If no Sound matches,
 * the method logs a warning and does nothing; otherwise it plays, stops or queries that Sound's
 * source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class SfxManager : MonoBehaviour
{
    public Sound[] sounds;
    private float sfxVolume;
    public AudioMixerGroup audioSFXGroup;
    public static SfxManager sfxManager;

    void Awake()
    {
        if (sfxManager == null)
        {
            sfxManager = this;
        }
        else
        {
            Destroy(gameObject);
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
            s.source.outputAudioMixerGroup = audioSFXGroup;
        }
    }

    public void Play(string name)
    {
        // Array.Find returns the first match, so with duplicate names only the earliest entry is
        // ever used.
        Sound soundToPlay = Array.Find(sounds, sound => sound.name == name);
        if (soundToPlay == null)
        {
            Debug.LogWarning("Sound Clip Missing, sound: " + name + " not found!");
            return;
        }

       // Play restarts the source's clip and cuts off an earlier Play on the same Sound, while the
       // PlayOneShot variants below overlap instead.
       soundToPlay.source.Play();
    }

    public void PlayOneShot(string name)
    {
        Sound soundToPlay = Array.Find(sounds, sound => sound.name == name);
        if (soundToPlay == null)
        {
            Debug.LogWarning("Sound Clip Missing, sound: " + name + " not found!");
            return;
        }

        soundToPlay.source.PlayOneShot(soundToPlay.clip);
    }

    public void PlayOneShot(string name, float pitch)
    {
        Sound soundToPlay = Array.Find(sounds, sound => sound.name == name);
        if (soundToPlay == null)
        {
            Debug.LogWarning("Sound Clip Missing, sound: " + name + " not found!");
            return;
        }

        // The new pitch stays on the source, so later plays of this Sound keep it until another
        // pitch is set.
        soundToPlay.source.pitch = pitch;
        soundToPlay.source.PlayOneShot(soundToPlay.clip);
    }

    public void PlayOneShot(string name, float pitch, float stereo)
    {
        Sound soundToPlay = Array.Find(sounds, sound => sound.name == name);
        if (soundToPlay == null)
        {
            Debug.LogWarning("Sound Clip Missing, sound: " + name + " not found!");
            return;
        }

        soundToPlay.source.pitch = pitch;
        // panStereo runs from -1 for full left to 1 for full right, and it also persists on the
        // source.
        soundToPlay.source.panStereo = stereo;
        soundToPlay.source.PlayOneShot(soundToPlay.clip);
    }

    public void PlayMultipleTimes(string name, int times, float timeInterval)
    {
        StartCoroutine(PlayMultipleTimesRoutine(name, times, timeInterval));
    }

    IEnumerator PlayMultipleTimesRoutine(string name, int times, float timeInterval)
    {
        int counter = 0;

        Sound soundToPlay = Array.Find(sounds, soundToPlay => soundToPlay.name == name);
        if (soundToPlay == null)
        {
            Debug.LogWarning("Sound Clip Missing, sound: " + name + " not found!");
            yield break;
        }

        // A times value of zero or less plays nothing.
        while (counter < times)
        {
            soundToPlay.source.PlayOneShot(soundToPlay.clip);
            counter++;
            // A realtime wait keeps repeats spaced even while Time.timeScale is 0; for example,
            // times 3 with interval 0.1 plays at 0, 0.1 and 0.2 seconds.
            yield return new WaitForSecondsRealtime(timeInterval);
        }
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

    public bool CheckIfPlaying(string name)
    {
        Sound sound = Array.Find(sounds, sound => sound.name == name);

        if (sound == null)
        {
            Debug.LogWarning("Sound Clip Missing, sound: " + name + " not found!");
            // A missing name reads as not playing, the same result as a silent Sound.
            return false;
        }

        return sound.source.isPlaying;
    }
}
