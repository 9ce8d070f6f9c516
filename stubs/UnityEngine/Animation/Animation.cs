// Stand-in for UnityEngine.Animation, AnimationState, AnimationClip and WrapMode (Unity engine, legacy animation): clips by name and playing states timed in game time; nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    /// <summary>An animation clip asset: name, length and wrap mode (set by whoever builds the asset).</summary>
    public class AnimationClip : Object
    {
        float m_length;

        /// <summary>Seconds. The engine takes it from the clip's curves; the stand-in's setter is not Unity API (for the host and tests that build the asset).</summary>
        public float length
        {
            get => m_length;
            set => m_length = Mathf.Max(0f, value);
        }

        public WrapMode wrapMode { get; set; }
    }

    /// <summary>One clip's playback in an Animation: plays in game time while enabled, until its end unless it wraps.</summary>
    public class AnimationState
    {
        float m_speed = 1f;
        float m_anchorTime;   // state time at m_anchorClock
        double m_anchorClock; // game time of the anchor
        bool m_playing;

        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
        }

        public string name { get; }
        public AnimationClip clip { get; }
        public float length => clip != null ? clip.length : 0f;

        public float speed
        {
            get => m_speed;
            set { Anchor(RawTime); m_speed = value; }
        }

        public float time
        {
            get { Refresh(); return RawTime; }
            set => Anchor(value);
        }

        public float normalizedTime
        {
            get { float l = length; return l > 0f ? time / l : 0f; }
            set => time = value * length;
        }

        internal bool Playing
        {
            get { Refresh(); return m_playing; }
        }

        float RawTime => m_playing ? m_anchorTime + (float)(Time.s_time - m_anchorClock) * m_speed : m_anchorTime;

        void Anchor(float t)
        {
            m_anchorTime = t;
            m_anchorClock = Time.s_time;
        }

        WrapMode EffectiveWrap
        {
            get
            {
                var w = clip != null ? clip.wrapMode : WrapMode.Default;
                return w == WrapMode.Default ? WrapMode.Once : w;
            }
        }

        /// <summary>A Once/Clamp state that has run past its end stops and rewinds, as the engine does.</summary>
        void Refresh()
        {
            if (!m_playing || EffectiveWrap != WrapMode.Once) return;
            float t = RawTime;
            if (m_speed >= 0f ? t >= length : t <= 0f)
            {
                m_playing = false;
                Anchor(0f);
            }
        }

        internal void Start()
        {
            Refresh();
            if (!m_playing) { Anchor(m_anchorTime); m_playing = true; }
        }

        internal void Stop()
        {
            m_playing = false;
            Anchor(0f);
        }
    }

    /// <summary>The legacy animation component: named states over its clips.</summary>
    public class Animation : Behaviour
    {
        [Serializable]
        sealed class ClipEntry
        {
            public string name;
            public AnimationClip clip;
        }

        AnimationClip m_clip;
        List<ClipEntry> m_clips = new List<ClipEntry>();
        [NonSerialized] Dictionary<string, AnimationState> m_states;

        /// <summary>Plays the default clip when the component is enabled.</summary>
        public bool playAutomatically { get; set; } = true;

        /// <summary>The default clip (played by Play()); setting it also adds it under its name.</summary>
        public AnimationClip clip
        {
            get => m_clip;
            set
            {
                m_clip = value;
                if (value != null && GetState(value.name) == null) AddClip(value, value.name);
            }
        }

        Dictionary<string, AnimationState> States
        {
            get
            {
                if (m_states != null) return m_states;
                m_states = new Dictionary<string, AnimationState>();
                foreach (var e in m_clips)
                    if (e != null && e.name != null) m_states[e.name] = new AnimationState(e.name, e.clip);
                if (m_clip != null && !m_states.ContainsKey(m_clip.name)) m_states[m_clip.name] = new AnimationState(m_clip.name, m_clip);
                return m_states;
            }
        }

        AnimationState GetState(string name) => name != null && States.TryGetValue(name, out var s) ? s : null;

        public AnimationState this[string name] => GetState(name);

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null || newName == null) return;
            m_clips.RemoveAll(e => e.name == newName);
            m_clips.Add(new ClipEntry { name = newName, clip = clip });
            States[newName] = new AnimationState(newName, clip);
        }

        public AnimationClip GetClip(string name) => GetState(name)?.clip;

        public bool isPlaying
        {
            get
            {
                foreach (var s in States.Values) if (s.Playing) return true;
                return false;
            }
        }

        public bool IsPlaying(string name) => GetState(name)?.Playing ?? false;

        public bool Play() => m_clip != null && Play(m_clip.name);

        /// <summary>Starts the state (a playing one goes on from where it is) and stops the others.</summary>
        public bool Play(string animation)
        {
            var state = GetState(animation);
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (var s in States.Values)
                if (s != state) s.Stop();
            state.Start();
            return true;
        }

        /// <summary>No blending here: the same as Play.</summary>
        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);

        /// <summary>Stops every state and rewinds it.</summary>
        public void Stop()
        {
            foreach (var s in States.Values) s.Stop();
        }

        public void Stop(string name) => GetState(name)?.Stop();

        /// <summary>Would pose the object at the states' times; nothing is posed here.</summary>
        public void Sample() { }

        void OnEnable()
        {
            if (playAutomatically && m_clip != null) Play();
        }

        void OnDisable() => Stop();
    }
}
