// Stand-in for UnityEngine.ParticleSystem and its modules (Unity engine): keeps its settings, a play state timed in game time and a list of particles (Emit/SetParticles/Simulate); nothing moves or renders on its own.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Play/Pause/Stop state with its time in game time (a non-looping system stops after its duration); Emit and
    /// SetParticles fill the particle list, Simulate ages it (and pauses the system, as the engine does); frames don't.
    /// </summary>
    public class ParticleSystem : Component
    {
        // settings (serialized, copied by Instantiate)
        float m_duration = 5f;
        bool m_loop = true;
        bool m_playOnAwake = true;
        int m_maxParticles = 1000;
        float m_startLifetime = 5f;
        float m_startSize = 1f;
        float m_startSizeMultiplier = 1f;
        Color m_startColor = Color.white;
        uint m_randomSeed;
        float m_playbackSpeed = 1f;
        bool m_emissionEnabled = true;
        float m_rateOverTime = 10f;
        Burst[] m_bursts = new Burst[0];
        bool m_shapeEnabled = true;
        Vector3 m_shapeScale = Vector3.one;

        // run-time state (fresh in clones)
        enum State { Stopped, Playing, Paused }
        [NonSerialized] State m_state;
        [NonSerialized] float m_elapsedAnchor;  // elapsed time at m_clockAnchor
        [NonSerialized] double m_clockAnchor;
        [NonSerialized] List<Particle> m_particles = new List<Particle>();

        // ---------------------------------------------------------------- state

        float Elapsed => m_state == State.Playing ? m_elapsedAnchor + (float)(Time.s_time - m_clockAnchor) * m_playbackSpeed : m_elapsedAnchor;

        /// <summary>A playing system that doesn't loop stops once its duration has passed.</summary>
        State Current
        {
            get
            {
                if (m_state == State.Playing && !m_loop && Elapsed >= m_duration)
                {
                    m_state = State.Stopped;
                    m_elapsedAnchor = 0f;
                }
                return m_state;
            }
        }

        public bool isPlaying => Current == State.Playing;
        public bool isPaused => Current == State.Paused;
        public bool isStopped => Current == State.Stopped;

        /// <summary>Seconds into the current cycle.</summary>
        public float time
        {
            get
            {
                if (Current == State.Stopped) return 0f;
                float e = Elapsed;
                return m_loop && m_duration > 0f ? e % m_duration : Mathf.Min(e, m_duration);
            }
            set
            {
                m_elapsedAnchor = Mathf.Max(0f, value);
                m_clockAnchor = Time.s_time;
            }
        }

        IEnumerable<ParticleSystem> Targets(bool withChildren)
        {
            if (!withChildren || gameObject == null) return new[] { this };
            return GetComponentsInChildren<ParticleSystem>();
        }

        public void Play() => Play(true);

        /// <summary>Starts (or resumes a paused) system.</summary>
        public void Play(bool withChildren)
        {
            foreach (var ps in Targets(withChildren))
            {
                var s = ps.Current;
                if (s == State.Playing) continue;
                if (s == State.Stopped) ps.m_elapsedAnchor = 0f;
                ps.m_clockAnchor = Time.s_time;
                ps.m_state = State.Playing;
            }
        }

        public void Pause() => Pause(true);

        public void Pause(bool withChildren)
        {
            foreach (var ps in Targets(withChildren))
            {
                if (ps.Current != State.Playing) continue;
                ps.m_elapsedAnchor = ps.Elapsed;
                ps.m_state = State.Paused;
            }
        }

        public void Stop() => Stop(true);

        /// <summary>Stops emitting and rewinds; the particles stay until Clear.</summary>
        public void Stop(bool withChildren)
        {
            foreach (var ps in Targets(withChildren))
            {
                ps.m_state = State.Stopped;
                ps.m_elapsedAnchor = 0f;
            }
        }

        public void Clear() => Clear(true);

        public void Clear(bool withChildren)
        {
            foreach (var ps in Targets(withChildren)) ps.m_particles.Clear();
        }

        /// <summary>Advances the system by t seconds (from the start when restart), ages and moves its particles, and leaves it paused.</summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (var ps in Targets(withChildren))
            {
                float from = restart ? 0f : (ps.Current == State.Stopped ? 0f : ps.Elapsed);
                if (restart) ps.m_particles.Clear();
                ps.m_state = State.Paused;
                ps.m_elapsedAnchor = from + Mathf.Max(0f, t);
                ps.Age(Mathf.Max(0f, t));
            }
        }

        void Age(float dt)
        {
            if (dt <= 0f) return;
            for (int i = m_particles.Count - 1; i >= 0; i--)
            {
                var p = m_particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f) { m_particles.RemoveAt(i); continue; }
                p.position += p.velocity * dt;
                m_particles[i] = p;
            }
        }

        // ---------------------------------------------------------------- particles

        /// <summary>Adds count particles at the emitter (up to maxParticles), with the start lifetime, size and colour.</summary>
        public void Emit(int count)
        {
            for (int i = 0; i < count && m_particles.Count < m_maxParticles; i++)
            {
                m_particles.Add(new Particle
                {
                    position = Vector3.zero, // in the emitter's own space
                    startLifetime = m_startLifetime,
                    remainingLifetime = m_startLifetime,
                    startSize = m_startSize * m_startSizeMultiplier,
                    startColor = m_startColor,
                });
            }
        }

        /// <summary>Copies the live particles into the array (as many as fit) and returns how many were copied.</summary>
        public int GetParticles(Particle[] particles)
        {
            if (particles == null) throw new ArgumentNullException(nameof(particles));
            int n = Math.Min(particles.Length, m_particles.Count);
            m_particles.CopyTo(0, particles, 0, n);
            return n;
        }

        /// <summary>Replaces the particles with the first size of the array (up to maxParticles); dead ones are dropped.</summary>
        public void SetParticles(Particle[] particles, int size)
        {
            m_particles.Clear();
            if (particles == null) return;
            int n = Math.Min(Math.Min(size, particles.Length), m_maxParticles);
            for (int i = 0; i < n; i++)
                if (particles[i].remainingLifetime > 0f) m_particles.Add(particles[i]);
        }

        // ---------------------------------------------------------------- settings (legacy properties)

        public float duration => m_duration;

        public bool loop
        {
            get => m_loop;
            set => m_loop = value;
        }

        public int maxParticles
        {
            get => m_maxParticles;
            set => m_maxParticles = Math.Max(0, value);
        }

        public Color startColor
        {
            get => m_startColor;
            set => m_startColor = value;
        }

        public float startLifetime
        {
            get => m_startLifetime;
            set => m_startLifetime = value;
        }

        public float startSize
        {
            get => m_startSize;
            set => m_startSize = value;
        }

        public float emissionRate
        {
            get => m_rateOverTime;
            set => m_rateOverTime = value;
        }

        /// <summary>How fast the system's time runs (1: game time).</summary>
        public float playbackSpeed
        {
            get => m_playbackSpeed;
            set
            {
                m_elapsedAnchor = Elapsed;
                m_clockAnchor = Time.s_time;
                m_playbackSpeed = value;
            }
        }

        public uint randomSeed
        {
            get => m_randomSeed;
            set => m_randomSeed = value;
        }

        // ---------------------------------------------------------------- modules

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        public struct MainModule
        {
            readonly ParticleSystem m_ps;
            internal MainModule(ParticleSystem ps) { m_ps = ps; }

            public float duration
            {
                get => m_ps.m_duration;
                set => m_ps.m_duration = Mathf.Max(0.05f, value);
            }

            public bool playOnAwake { get => m_ps.m_playOnAwake; set => m_ps.m_playOnAwake = value; }
            public int maxParticles { get => m_ps.m_maxParticles; set => m_ps.m_maxParticles = Math.Max(0, value); }
            public float startSizeMultiplier { get => m_ps.m_startSizeMultiplier; set => m_ps.m_startSizeMultiplier = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_ps;
            internal EmissionModule(ParticleSystem ps) { m_ps = ps; }

            public bool enabled { get => m_ps.m_emissionEnabled; set => m_ps.m_emissionEnabled = value; }
            public int burstCount => m_ps.m_bursts.Length;

            /// <summary>Copies the bursts into the array (as many as fit); returns how many were copied.</summary>
            public int GetBursts(Burst[] bursts)
            {
                int n = Math.Min(bursts.Length, m_ps.m_bursts.Length);
                Array.Copy(m_ps.m_bursts, bursts, n);
                return n;
            }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_ps;
            internal ShapeModule(ParticleSystem ps) { m_ps = ps; }

            public bool enabled { get => m_ps.m_shapeEnabled; set => m_ps.m_shapeEnabled = value; }
            public Vector3 scale { get => m_ps.m_shapeScale; set => m_ps.m_shapeScale = value; }
        }

        /// <summary>A timed emission of a number of particles.</summary>
        public struct Burst
        {
            public float time { get; set; }
            public short minCount { get; set; }
            public short maxCount { get; set; }
        }

        /// <summary>One particle's data, as GetParticles/SetParticles exchange it.</summary>
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float angularVelocity { get; set; }
            public Vector3 angularVelocity3D { get; set; }
            public float rotation { get; set; }
            public Vector3 rotation3D { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public float startSize { get; set; }
            public Vector3 startSize3D { get; set; }
            public Color32 startColor { get; set; }
            public uint randomSeed { get; set; }
        }

        // ---------------------------------------------------------------- lifecycle

        void OnEnable()
        {
            if (m_playOnAwake) Play(false);
        }

        void OnDisable()
        {
            Stop(false);
            m_particles.Clear();
        }
    }
}
