// Stand-in for UnityEngine's AudioSource, AudioClip, AudioListener, AudioReverbZone (engine, not rebuilt): they keep the values set on them and record what was played; no sound.
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        public float length { get; set; }
        public int frequency { get; set; } = 44100;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float time { get; set; }
        public bool isPlaying { get; private set; }
        public int playCount { get; private set; }   // Play calls, for tests
        public int oneShotCount { get; private set; }   // PlayOneShot calls and the last clip given, for tests
        public AudioClip lastOneShot { get; private set; }
        public void Play() { isPlaying = true; playCount++; }
        public void Stop() { isPlaying = false; time = 0f; }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { oneShotCount++; lastOneShot = clip; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class AudioReverbZone : Behaviour { }
}
