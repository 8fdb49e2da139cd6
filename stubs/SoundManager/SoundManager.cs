// Stands in for the SoundManager audio plugin (global static API); no sound is made.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PlayerLoop;

public static class SoundManager
{
    public class Playing
    {
        public AudioClip clip;
        public float volume;
        public bool loop;
        public bool music;

        /// <summary>What the device would play at: its own volume times the global one.</summary>
        public float EffectiveVolume => volume * (music ? globalMusicVolume : globalSoundsVolume);
    }

    public static float globalSoundsVolume = 1f;
    public static float globalMusicVolume = 1f;

    private static int nextId;
    private static int musicId = -1;

    /// <summary>What is playing now, by id: looping sounds until stopped, and the music.</summary>
    public static readonly Dictionary<int, Playing> Sounds = new Dictionary<int, Playing>();

    static SoundManager()
    {
        Host.OnReset += () =>
        {
            globalSoundsVolume = 1f;
            globalMusicVolume = 1f;
            nextId = 0;
            musicId = -1;
            Sounds.Clear();
        };
    }

    public static Playing Music => musicId >= 0 && Sounds.TryGetValue(musicId, out var m) ? m : null;

    public static int PlaySound(AudioClip clip, float volume = 1f, bool loop = false, Transform sourceTransform = null)
    {
        if (clip == null)
        {
            return -1;
        }
        int id = nextId++;
        // A one-shot sound is over at once: only looping sounds are kept.
        if (loop)
        {
            Sounds[id] = new Playing { clip = clip, volume = volume, loop = true };
        }
        return id;
    }

    public static int PlayMusic(AudioClip clip, float volume = 1f, bool loop = true, bool persist = false,
        float fadeInSeconds = 1f, float fadeOutSeconds = 1f)
    {
        if (musicId >= 0)
        {
            Sounds.Remove(musicId);
            musicId = -1;
        }
        if (clip == null)
        {
            return -1;
        }
        musicId = nextId++;
        Sounds[musicId] = new Playing { clip = clip, volume = volume, loop = loop, music = true };
        return musicId;
    }

    public static void StopSound(int id)
    {
        Sounds.Remove(id);
    }
}
