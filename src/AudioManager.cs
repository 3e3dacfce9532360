using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Music on one looping source, effects on a pool of sources. A sound is the prefab pack/name whose
/// AudioData gives the clip and its volume (0..100); an effect is keyed pack + name.
/// </summary>
public class AudioManager : DDOLSingleton<AudioManager>
{
    class Effect
    {
        public string key;
        public AudioSource source;
        public UnityAction act;
    }

    private AudioSource music;
    private string musicName;
    private readonly List<Effect> effects = new List<Effect>();
    private readonly List<AudioSource> idle = new List<AudioSource>();
    private readonly Dictionary<int, AudioSource> channels = new Dictionary<int, AudioSource>();

    private AudioData Load(string pack, string name)
    {
        var asset = ResMgr.Instance.GetAsset(pack, name, "prefab") as GameObject;
        var data = asset != null ? asset.GetComponent<AudioData>() : null;
        if (data == null)
            Debug.LogError("AudioManager: no sound " + pack + "/" + name);
        return data;
    }

    public void PlayMusic(string pack, string name, float volume = 1)
    {
        var data = Load(pack, name);
        if (data == null)
            return;
        if (music == null)
            music = gameObject.AddComponent<AudioSource>();
        music.Stop();
        music.clip = data.Clip;
        music.loop = true;
        music.volume = data.Volume / 100f * volume;
        music.Play();
        musicName = name;
    }

    /// <summary>
    /// Returns the name of the music that was playing, or null.
    /// </summary>
    public string StopMusic()
    {
        var name = musicName;
        musicName = null;
        if (music != null)
            music.Stop();
        return name;
    }

    /// <summary>
    /// A channel of 0 or more always plays on its own source, cutting what played there; act runs
    /// when a non-looping sound ends by itself.
    /// </summary>
    public void PlaySoundEff2D(string pack, string name, bool loop = false, UnityAction act = null, float volume = 1, int channel = -1)
    {
        var data = Load(pack, name);
        if (data == null)
            return;
        AudioSource source;
        if (channel >= 0)
        {
            if (!channels.TryGetValue(channel, out source))
                channels[channel] = source = gameObject.AddComponent<AudioSource>();
            effects.RemoveAll(e => e.source == source);
        }
        else if (idle.Count > 0)
        {
            source = idle[idle.Count - 1];
            idle.RemoveAt(idle.Count - 1);
        }
        else
        {
            source = gameObject.AddComponent<AudioSource>();
        }
        source.Stop();
        source.clip = data.Clip;
        source.loop = loop;
        source.volume = data.Volume / 100f * volume;
        source.Play();
        effects.Add(new Effect { key = pack + name, source = source, act = act });
    }

    public void StopSoundEff(string key)
    {
        foreach (var e in effects.FindAll(e => e.key == key))
            Release(e);
    }

    public void StopAllSoudEff()
    {
        foreach (var e in effects.ToArray())
            Release(e);
    }

    private void Release(Effect e)
    {
        effects.Remove(e);
        e.source.Stop();
        if (!channels.ContainsValue(e.source))
            idle.Add(e.source);
    }

    void Update()
    {
        foreach (var e in effects.ToArray())
        {
            if (effects.Contains(e) && !e.source.loop && !e.source.isPlaying)
            {
                Release(e);
                e.act?.Invoke();
            }
        }
    }
}
