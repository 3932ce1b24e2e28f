// Stand-in for Unity's engine: audio sources, clips and the listener, kept as state (nothing is heard).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        float startedAt = -1f;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        // the play position, advancing in real time while playing
        public float time
        {
            get { return startedAt >= 0 && live && clip != null ? (Time.unscaledTime - startedAt) * pitch % clip.length : 0f; }
            set { if (startedAt >= 0) startedAt = Time.unscaledTime - value / Mathf.Max(pitch, 0.01f); }
        }
        public void Play() { startedAt = Time.unscaledTime; }
        public void Stop() { startedAt = -1f; }
        internal override void OnLive(bool on)
        {
            if (on && playOnAwake && clip != null) Play();
            if (!on) Stop();
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
