/*
 * Keeps a static pool of audio players, each a GameObject carrying an AudioSource and a VSound,
 * with clips loaded from Resources under the sound folder. Play reuses a pooled entry with the
 * same clip name, or creates one through AddSound, which assigns the lowest free ID. Each VSound
 * instance listens to the sound and music preferences and mutes the pooled entry whose id matches
 * its ID. Stop, Pause, VolumeFade and the lookups work by clip name. DestroyAllSounds drops the
 * entries created with destroy set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class VSound : MonoBehaviour
{
    public static string RESOURCES_SOUND_PATH = "sound";
    public static string TAP_CLIP_NAME = "click";
    private static List<VAudioSource> clips = new List<VAudioSource>();
    public int ID;

    public class VAudioSource
    {
        public int id;
        public string clipName;
        public AudioClip clip;
        public AudioSource source;
        public bool destroy;
        public bool isMusic;

        public VAudioSource(string clipName, AudioClip clip, AudioSource source, bool destroy, int id, bool isMusic)
        {
            this.clipName = clipName;
            this.clip = clip;
            this.source = source;
            this.destroy = destroy;
            this.id = id;
            this.isMusic = isMusic;
        }
    }

    public static void Click()
    {
        Play(TAP_CLIP_NAME);
    }

    private static VAudioSource AddSound(string clipName, bool destroy)
    {
        // Clips load from path "folder/name", for example sound/pop, and the new GameObject takes
        // the loaded clip's name.
        var aClip = Resources.Load<AudioClip>(RESOURCES_SOUND_PATH + "/" + clipName);
        var newGameObject = new GameObject();
        var newSource = newGameObject.AddComponent<AudioSource>();
        var newSound = newGameObject.AddComponent<VSound>();
        newSource.clip = aClip;
        newSource.playOnAwake = false;

        newGameObject.name = aClip.name;

        // Looks for the lowest ID from 1 that is not already pooled: with IDs 1 and 3 taken (Count
        // 2), it picks 2.
        for (int i = 1; i <= clips.Count; i++)
        {
            if (clips.Any(x => x.id == i))
            {
                continue;
            }
            newSound.ID = i;
            break;
        }

        var source = new VAudioSource(clipName, aClip, newSource, destroy, newSound.ID, false);

        clips.Add(source);

        return source;
    }

    private void Start()
    {
        VPreferences.soundEnabled
            .Subscribe(b =>
        {
            // The sound preference mutes only non-music entries with this instance's ID, and the
            // music preference below mutes only music ones.
            var sound = clips.FirstOrDefault(x => x.id == ID && !x.isMusic);
            if (sound != null)
            {
                sound.source.mute = !b;
            }
        }).AddTo(this);
        VPreferences.musicEnabled
            .Subscribe(b =>
        {
            var sound = clips.FirstOrDefault(x => x.id == ID && x.isMusic);
            if (sound != null)
            {
                sound.source.mute = !b;
            }
        }).AddTo(this);

        // Kept across scene loads, so pooled players and their mute subscriptions persist.
        DontDestroyOnLoad(gameObject);
    }

    public static VAudioSource Play(string clipName, bool isLoop = false, bool isUnique = true, bool destroy = true, bool pitch = false)
    {
        // Reuses the first entry with this name. With isUnique true, even a playing entry is
        // restarted; with false, only an idle one is reused, otherwise a new player is added so
        // the sounds overlap.
        var clip = clips.FirstOrDefault(x => x.clipName == clipName && (!x.source.isPlaying || isUnique));
        if (clip != null)
        {
            if (pitch) clip.source.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
            clip.source.Play();
            return clip;
        }

        var newSource = AddSound(clipName, destroy);
        // Loop applies only to newly created players; a reused entry keeps its current loop
        // setting.
        newSource.source.loop |= isLoop;
        if (pitch) newSource.source.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
        newSource.source.Play();

        return newSource;
    }

    public static bool IsPlaying(string clipName)
    {
        return clips.Any(x => x.clipName == clipName && x.source.isPlaying);
    }

    public static void Stop(string clipName, bool isAll = true)
    {
        // isAll affects every entry with the name; otherwise only the first one found.
        if (isAll)
        {
            var sources = clips.FindAll(x => x.clipName == clipName);
            foreach (var source in sources)
            {
                source.source.Stop();
            }
        }
        else
        {
            var source = clips.FirstOrDefault(x => x.clipName == clipName);
            if (source != null)
            {
                source.source.Stop();
            }
        }
    }

    public static void VolumeFade(string clipName, float time, float start, float end)
    {
        var clip = clips.FirstOrDefault(x => x.clipName == clipName);
        if (clip != null)
        {
            // Tweens only the first matching entry's volume, linearly from start to end over time
            // seconds.
            DOVirtual.Float(start, end, time, x =>
            {
                clip.source.volume = x;
            }).SetEase(Ease.Linear);
        }
    }

    public static void Pause(string clipName, bool isAll = true)
    {
        if (isAll)
        {
            var sources = clips.FindAll(x => x.clipName == clipName);
            foreach (var source in sources)
            {
                source.source.Pause();
            }
        }
        else
        {
            var source = clips.FirstOrDefault(x => x.clipName == clipName);
            if (source != null)
            {
                source.source.Pause();
            }
        }
    }

    public static void StopAllSounds()
    {
        foreach (var aClip in clips)
        {
            // The tap clip is left playing.
            if (aClip.clipName != TAP_CLIP_NAME)
            {
                if (aClip != null && aClip.source != null)
                {
                    aClip.source.Stop();
                }
            }
        }
    }

    public static void DestroyAllSounds()
    {
        var destroyClips = clips.FindAll(x => x.destroy == true);
        for (int i = 0; i < destroyClips.Count; i++)
        {
            // Entries leave the pool before their GameObjects are destroyed, so later Play calls
            // build new players for these names.
            clips.Remove(destroyClips[i]);
            if (destroyClips[i] != null && destroyClips[i].source != null)
            {
                Destroy(destroyClips[i].source.gameObject);
            }
        }
    }

    public static VAudioSource FindVAudioSource(string clipName)
    {
        return clips.FirstOrDefault(x => x.clipName == clipName);
    }
}
