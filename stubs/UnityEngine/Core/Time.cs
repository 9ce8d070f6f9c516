// Stand-in for UnityEngine.Time (Unity engine): game and real time advanced by Engine.Frame; nothing sleeps.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time, s_unscaledTime, s_realtime, s_fixedTime, s_fixedUnscaledTime, s_levelLoadTime;
        internal static float s_deltaTime, s_unscaledDeltaTime, s_smoothDeltaTime;
        internal static int s_frameCount;
        internal static bool s_inFixedStep;
        static float s_timeScale = 1f;
        static float s_fixedDeltaTime = 0.02f;
        static float s_maximumDeltaTime = 1f / 3f;

        /// <summary>Game time of this frame (the fixed time inside FixedUpdate).</summary>
        public static float time => (float)(s_inFixedStep ? s_fixedTime : s_time);
        public static double timeAsDouble => s_inFixedStep ? s_fixedTime : s_time;
        /// <summary>Scaled seconds of this frame (fixedDeltaTime inside FixedUpdate).</summary>
        public static float deltaTime => s_inFixedStep ? s_fixedDeltaTime : s_deltaTime;
        public static float unscaledTime => (float)s_unscaledTime;
        public static double unscaledTimeAsDouble => s_unscaledTime;
        public static float unscaledDeltaTime => s_inFixedStep ? s_fixedDeltaTime : s_unscaledDeltaTime;
        public static float smoothDeltaTime => s_smoothDeltaTime;
        public static float fixedTime => (float)s_fixedTime;
        public static double fixedTimeAsDouble => s_fixedTime;
        public static float fixedUnscaledTime => (float)s_fixedUnscaledTime;
        public static float fixedUnscaledDeltaTime => s_fixedDeltaTime;
        /// <summary>
        /// Only BeginFrame advances this value, so it stays the same for the whole frame; in Unity
        /// it reads a real clock and grows even between two calls in the same frame.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_realtime;
        public static double realtimeSinceStartupAsDouble => s_realtime;
        public static int frameCount => s_frameCount;
        public static float timeSinceLevelLoad => (float)(s_time - s_levelLoadTime);
        public static bool inFixedTimeStep => s_inFixedStep;
        /// <summary>
        /// These two values are stored but BeginFrame never reads them, so frames still advance by
        /// the dt they are given. In Unity, a nonzero value makes each frame advance game time by a
        /// fixed step, regardless of how long the frame really took.
        /// </summary>
        public static int captureFramerate { get; set; }
        public static float captureDeltaTime { get; set; }
        public static float maximumParticleDeltaTime { get; set; } = 0.03f;

        public static float timeScale
        {
            get => s_timeScale;
            set
            {
                if (value < 0f || float.IsNaN(value)) { Debug.LogError("Time.timeScale is out of range. The value must be greater or equal to 0."); return; }
                s_timeScale = value;
            }
        }

        public static float fixedDeltaTime
        {
            get => s_fixedDeltaTime;
            set => s_fixedDeltaTime = Math.Max(0.0001f, value);
        }

        public static float maximumDeltaTime
        {
            get => s_maximumDeltaTime;
            set => s_maximumDeltaTime = Math.Max(s_fixedDeltaTime, value);
        }

        internal static void Reset()
        {
            s_time = s_unscaledTime = s_realtime = s_fixedTime = s_fixedUnscaledTime = s_levelLoadTime = 0;
            s_deltaTime = s_unscaledDeltaTime = s_smoothDeltaTime = 0f;
            s_frameCount = 0;
            s_inFixedStep = false;
            s_timeScale = 1f;
            s_fixedDeltaTime = 0.02f;
            s_maximumDeltaTime = 1f / 3f;
            captureFramerate = 0;
            captureDeltaTime = 0f;
        }

        /// <summary>Starts a frame of dt real seconds.</summary>
        internal static void BeginFrame(float dt)
        {
            if (dt < 0f || float.IsNaN(dt)) dt = 0f;
            s_unscaledDeltaTime = dt;
            s_deltaTime = Math.Min(dt, s_maximumDeltaTime) * s_timeScale;
            s_time += s_deltaTime;
            s_unscaledTime += dt;
            s_realtime += dt;
            s_frameCount++;
            s_smoothDeltaTime = s_frameCount == 1 ? s_deltaTime : s_smoothDeltaTime + (s_deltaTime - s_smoothDeltaTime) * 0.2f;
        }

        /// <summary>Whether another fixed step fits before the frame's game time; if so, enters it.</summary>
        internal static bool BeginFixedStep()
        {
            if (s_fixedTime + s_fixedDeltaTime > s_time + 1e-7) return false;
            s_fixedTime += s_fixedDeltaTime;
            s_fixedUnscaledTime += s_timeScale > 0f ? s_fixedDeltaTime / s_timeScale : 0f;
            s_inFixedStep = true;
            return true;
        }

        internal static void EndFixedStep() => s_inFixedStep = false;

        internal static void LevelLoaded() => s_levelLoadTime = s_time;
    }
}
