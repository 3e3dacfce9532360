// Stand-in for the Unity engine (UnityEngine): audio clips by length, sources that play them out. Not the engine's code.

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0; } }

        // The host makes a clip of a given length this way, e.g. Create("beep", 44100 * 2, 1, 44100, false).
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    // Plays in unscaled time; a clip that does not loop stops at its end.
    public class AudioSource : Behaviour
    {
        bool playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public float time { get; set; }
        public bool isPlaying { get { return playing && clip != null; } }

        public void Play()
        {
            time = 0;
            playing = clip != null;
        }

        public void Stop()
        {
            playing = false;
            time = 0;
        }

        void Update()
        {
            if (!isPlaying) return;
            time += Time.unscaledDeltaTime;
            if (time < clip.length) return;
            if (loop && clip.length > 0) time %= clip.length;
            else Stop();
        }

        void OnDisable()
        {
            Stop();
        }
    }
}
