// Stand-in for UnityEngine.AudioSource (Unity engine): keeps its settings and a playing state timed by the clip's length in real time; no sound.
namespace UnityEngine
{
    /// <summary>
    /// Plays nothing, but keeps the state code reads: isPlaying is true from Play until Stop/Pause, or until the clip's
    /// length has passed in unscaled time unless it loops. A clip of length 0 (a placeholder) ends at once.
    /// </summary>
    public class AudioSource : Behaviour
    {
        float m_volume = 1f;
        [System.NonSerialized] double m_startClock;  // unscaled time at which position 0 would have been
        [System.NonSerialized] float m_pausedAt;
        [System.NonSerialized] bool m_playing, m_paused;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

        public float volume
        {
            get => m_volume;
            set => m_volume = Mathf.Clamp01(value);
        }

        float Length => clip != null ? clip.length : 0f;
        float Position => m_paused ? m_pausedAt : (float)(Time.s_unscaledTime - m_startClock);

        public bool isPlaying
        {
            get
            {
                if (!m_playing || m_paused) return false;
                if (!loop && Position >= Length) m_playing = false;
                return m_playing;
            }
        }

        public void Play()
        {
            if (clip == null) return;
            m_playing = true;
            m_paused = false;
            m_startClock = Time.s_unscaledTime;
        }

        public void Stop()
        {
            m_playing = false;
            m_paused = false;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            m_pausedAt = Position;
            m_paused = true;
        }

        public void UnPause()
        {
            if (!m_paused) return;
            m_paused = false;
            m_startClock = Time.s_unscaledTime - m_pausedAt;
        }

        /// <summary>Fire and forget: does not change clip or isPlaying.</summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        void OnEnable()
        {
            if (playOnAwake) Play();
        }

        void OnDisable() => Stop();
    }
}
