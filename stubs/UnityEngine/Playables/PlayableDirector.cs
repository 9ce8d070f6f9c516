// Stand-in for UnityEngine.Playables.PlayableDirector (Unity engine): plays its asset for the asset's duration in game time; nothing is evaluated.
using System;

namespace UnityEngine.Playables
{
    public enum DirectorWrapMode { Hold = 0, Loop = 1, None = 2 }

    /// <summary>
    /// Playing from Play until Stop/Pause; with extrapolationMode None it stops by itself once the asset's duration has
    /// passed in game time; Hold and Loop keep playing, as in the engine.
    /// </summary>
    public class PlayableDirector : Behaviour
    {
        public PlayableAsset playableAsset { get; set; }
        public DirectorWrapMode extrapolationMode { get; set; } = DirectorWrapMode.Hold;
        public bool playOnAwake { get; set; } = true;

        [NonSerialized] PlayState m_state = PlayState.Paused;
        [NonSerialized] bool m_active;            // Play was called and Stop wasn't
        [NonSerialized] double m_timeAnchor, m_clockAnchor;

        public double duration => playableAsset != null ? playableAsset.duration : 0d;

        public double time
        {
            get
            {
                double t = m_active && m_state == PlayState.Playing ? m_timeAnchor + (Time.s_time - m_clockAnchor) : m_timeAnchor;
                double d = duration;
                if (d <= 0d) return t;
                if (extrapolationMode == DirectorWrapMode.Loop) return t % d;
                return Math.Min(t, d);
            }
            set
            {
                m_timeAnchor = value;
                m_clockAnchor = Time.s_time;
            }
        }

        public PlayState state
        {
            get
            {
                if (m_active && m_state == PlayState.Playing && extrapolationMode == DirectorWrapMode.None
                    && m_timeAnchor + (Time.s_time - m_clockAnchor) >= duration)
                    Stop();
                return m_state;
            }
        }

        /// <summary>Starts from the beginning, or goes on after a Pause.</summary>
        public void Play()
        {
            if (state == PlayState.Playing) return;
            if (!m_active) m_timeAnchor = 0d;
            m_active = true;
            m_state = PlayState.Playing;
            m_clockAnchor = Time.s_time;
        }

        public void Pause()
        {
            if (state != PlayState.Playing) return;
            m_timeAnchor = time;
            m_state = PlayState.Paused;
        }

        /// <summary>Stops and rewinds to the start.</summary>
        public void Stop()
        {
            m_active = false;
            m_state = PlayState.Paused;
            m_timeAnchor = 0d;
        }

        void OnEnable()
        {
            if (playOnAwake && playableAsset != null && !m_active) Play();
        }

        void OnDisable() => Stop();
    }
}
