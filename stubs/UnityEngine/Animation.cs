// Stand-in for the Unity engine (UnityEngine): Animator parameters, legacy Animation clips and states,
// particle systems. Not the engine's code.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Keeps a value for any id that is set; Unity's Animator only takes parameters its
        /// controller defines and logs a warning for any other name.
        /// </summary>
        readonly Dictionary<int, object> values = new Dictionary<int, object>();

        // CRC-32 of the name's UTF-8 bytes.
        public static int StringToHash(string name)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                c ^= b;
                for (int k = 0; k < 8; k++) c = (c >> 1) ^ (0xEDB88320 & (uint)-(int)(c & 1));
            }
            return (int)~c;
        }

        public void SetBool(int id, bool value) { values[id] = value; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetFloat(int id, float value) { values[id] = value; }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetInteger(int id, int value) { values[id] = value; }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        // With no state machine to use it up, a trigger stays set.
        public void SetTrigger(int id) { values[id] = true; }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }

        T Get<T>(string name) { return values.TryGetValue(StringToHash(name), out var v) && v is T t ? t : default; }
        public bool GetBool(string name) { return Get<bool>(name); }
        public float GetFloat(string name) { return Get<float>(name); }
        public int GetInteger(string name) { return Get<int>(name); }
    }

    public class AnimationClip : Object
    {
        // Set by the host: the engine works it out from the clip's curves, which are not kept here.
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public class AnimationState
    {
        WrapMode wrap;
        internal bool playing;

        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public float length { get { return clip.length; } }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
        public bool enabled { get { return playing; } set { playing = value; } }
        // Falls back to the clip's wrap mode while none is set on the state.
        public WrapMode wrapMode { get { return wrap != WrapMode.Default ? wrap : clip.wrapMode; } set { wrap = value; } }
    }

    public class Animation : Behaviour
    {
        readonly List<AnimationClip> clips = new List<AnimationClip>();
        readonly List<string> names = new List<string>();
        [NonSerialized] Dictionary<string, AnimationState> states;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;

        public bool isPlaying { get { foreach (var s in States().Values) if (s.playing) return true; return false; } }

        public AnimationState this[string name] { get { return States().TryGetValue(name, out var s) ? s : null; } }

        // States of the added clips, and of the default clip under its own name.
        Dictionary<string, AnimationState> States()
        {
            if (states == null)
            {
                states = new Dictionary<string, AnimationState>();
                for (int i = 0; i < clips.Count; i++) states[names[i]] = new AnimationState { clip = clips[i], name = names[i] };
            }
            if (clip != null && !states.ContainsKey(clip.name)) states[clip.name] = new AnimationState { clip = clip, name = clip.name };
            return states;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            clips.Add(clip);
            names.Add(newName);
            States()[newName] = new AnimationState { clip = clip, name = newName };
        }

        public AnimationClip GetClip(string name) { return this[name]?.clip; }

        public bool IsPlaying(string name) { return this[name]?.playing == true; }

        public bool Play() { return clip != null && Play(clip.name); }

        // Stops the other states; a state already playing goes on without rewinding.
        public bool Play(string animation)
        {
            var st = this[animation];
            if (st == null) return false;
            foreach (var s in States().Values)
                if (s != st) Stop(s);
            st.playing = true;
            return true;
        }

        public void Stop()
        {
            foreach (var s in States().Values) Stop(s);
        }

        static void Stop(AnimationState s)
        {
            s.playing = false;
            s.time = 0;
        }

        // Applies the states' current times; without curves there is nothing to move.
        public void Sample()
        {
        }

        void OnEnable()
        {
            if (playAutomatically) Play();
        }

        void Update()
        {
            foreach (var s in States().Values)
            {
                if (!s.playing) continue;
                s.time += Time.deltaTime * s.speed;
                var w = s.wrapMode;
                if (w != WrapMode.Loop && w != WrapMode.PingPong && w != WrapMode.ClampForever && (s.speed >= 0 ? s.time >= s.length : s.time <= 0))
                    Stop(s);
            }
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play and Stop only set the flag: no particles are emitted or cleared, and child systems
        /// are left alone, while Unity's versions also act on children by default.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
