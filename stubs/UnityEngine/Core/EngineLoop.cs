// Stand-in for Unity's native player loop (Unity engine): the internal state behind Engine.Frame (script registry, Start queue, destroy queue, load batches).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class EngineLoop
    {
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static bool s_behavioursDirty;
        static readonly List<MonoBehaviour> s_startQueue = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, double>> s_destroyQueue = new List<KeyValuePair<Object, double>>();
        static List<Component> s_batch;
        static int s_batchDepth;
        static int s_assetMode;
        internal static bool s_inFrame;

        // ---------------------------------------------------------------- registry

        public static void RegisterBehaviour(MonoBehaviour b) => s_behaviours.Add(b);

        /// <summary>
        /// The argument is ignored. A removed script stays in s_behaviours until the sweep at the
        /// end of the next Frame, and until then only the per-script flag checks in LiveBehaviours
        /// and CallAll keep it out.
        /// </summary>
        public static void UnregisterBehaviour(MonoBehaviour b) => s_behavioursDirty = true;

        public static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            foreach (var b in s_behaviours.ToArray())
                if (!b.m_destroyed && !b.m_gameObject.m_isAsset) yield return b;
        }

        // ---------------------------------------------------------------- asset mode and load batches

        /// <summary>While positive (inside Engine.CreatePrefab), new GameObjects are prefab assets.</summary>
        public static bool AssetMode => s_assetMode > 0;
        public static void EnterAssetMode() => s_assetMode++;
        public static void ExitAssetMode() => s_assetMode--;

        public static bool InBatch => s_batch != null;

        /// <summary>Opens a load batch: components added until the matching EndBatch get Awake/OnEnable only then (scene load, Instantiate).</summary>
        public static void BeginBatch()
        {
            if (s_batchDepth++ == 0) s_batch = new List<Component>();
        }

        public static void AddToBatch(Component c)
        {
            c.m_pendingLoad = true;
            s_batch.Add(c);
        }

        public static void EndBatch()
        {
            if (--s_batchDepth > 0) return;
            var list = s_batch;
            s_batch = null;
            if (list == null) return;
            foreach (var c in list) c.m_pendingLoad = false;
            foreach (var c in list)
            {
                if (c.m_destroyed || c.m_gameObject == null || c.m_gameObject.m_destroyed) continue;
                if (c.m_gameObject.activeInHierarchy) Lifecycle.AwakeAndEnable(c);
            }
        }

        // ---------------------------------------------------------------- start / destroy queues

        public static void QueueStart(MonoBehaviour b)
        {
            if (b.m_startQueued) return;
            b.m_startQueued = true;
            s_startQueue.Add(b);
        }

        /// <summary>Start for every enabled script that hasn't started yet (also those created by another's Start).</summary>
        public static void RunStarts()
        {
            // Starts that queue more scripts are drained in repeated rounds, capped at 1000 rounds
            // per call. Anything still queued after that waits for the next RunStarts.
            for (int guard = 0; guard < 1000 && s_startQueue.Count > 0; guard++)
            {
                var batch = s_startQueue.ToArray();
                s_startQueue.Clear();
                foreach (var b in batch)
                {
                    b.m_startQueued = false;
                    if (b.m_started || b.m_destroyed || !b.m_enableCalled || b.m_gameObject.m_isAsset) continue;
                    b.m_started = true;
                    var start = MessageTable.For(b.GetType()).Start;
                    if (start == null) continue;
                    var result = Messages.Call(b, start);
                    if (result is IEnumerator routine && !b.m_destroyed && b.m_gameObject.activeInHierarchy)
                        b.StartCoroutineInternal(routine, "Start");
                }
            }
        }

        public static void ScheduleDestroy(Object obj, float t)
        {
            s_destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_time + Math.Max(0f, t)));
        }

        /// <summary>Destroys what is due; destroying can schedule more, which is handled in the same pass.</summary>
        public static void RunDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = new List<Object>();
                for (int i = 0; i < s_destroyQueue.Count; i++)
                {
                    if (s_destroyQueue[i].Value <= Time.s_time)
                    {
                        due.Add(s_destroyQueue[i].Key);
                        s_destroyQueue.RemoveAt(i--);
                    }
                }
                if (due.Count == 0) return;
                foreach (var o in due) Object.DestroyNow(o);
            }
        }

        // ---------------------------------------------------------------- one frame

        static void CallAll(Func<MonoBehaviour, Action> pick, Func<MessageTable, System.Reflection.MethodInfo> method)
        {
            foreach (var b in s_behaviours.ToArray())
            {
                if (!b.m_started || !b.m_enableCalled || b.m_destroyed) continue;
                if (method(MessageTable.For(b.GetType())) == null) continue;
                BindDelegates(b);
                var a = pick(b);
                if (a == null) continue;
                try { a(); }
                catch (Exception e) { Debug.LogException(e, b); }
            }
        }

        static void BindDelegates(MonoBehaviour b)
        {
            if (b.m_delegatesBound) return;
            b.m_delegatesBound = true;
            var t = MessageTable.For(b.GetType());
            b.m_update = Bind(b, t.Update);
            b.m_lateUpdate = Bind(b, t.LateUpdate);
            b.m_fixedUpdate = Bind(b, t.FixedUpdate);
        }

        static Action Bind(MonoBehaviour b, System.Reflection.MethodInfo m)
        {
            if (m == null) return null;
            if (m.ReturnType == typeof(void)) return (Action)Delegate.CreateDelegate(typeof(Action), b, m);
            return () => Messages.Call(b, m);
        }

        public static void Frame(float dt)
        {
            if (s_inFrame) throw new InvalidOperationException("Engine.Frame was called from inside a frame.");
            s_inFrame = true;
            try
            {
                Time.BeginFrame(dt);
                CoroutineScheduler.BeginFrame();
                RunStarts();
                int maxSteps = (int)Math.Ceiling(Time.maximumDeltaTime / Time.fixedDeltaTime) + 1;
                for (int i = 0; i < maxSteps && Time.BeginFixedStep(); i++)
                {
                    try
                    {
                        RunStarts();
                        CallAll(b => b.m_fixedUpdate, t => t.FixedUpdate);
                        Engine.PhysicsStep?.Invoke();
                        CoroutineScheduler.RunFixedPhase();
                    }
                    finally { Time.EndFixedStep(); }
                }
                RunStarts();
                CallAll(b => b.m_update, t => t.Update);
                CoroutineScheduler.RunUpdatePhase();
                InvokeScheduler.Run();
                CallAll(b => b.m_lateUpdate, t => t.LateUpdate);
                CoroutineScheduler.RunEndOfFramePhase();
                RunDestroys();
                var due = s_nextFrame.ToArray();
                s_nextFrame.Clear();
                foreach (var action in due) Messages.Safe(action);
                MainThreadScheduler.Instance.RunQueued();
                SceneManager.ProcessPending();
                Input.EndFrame();
                if (s_behavioursDirty)
                {
                    s_behaviours.RemoveAll(b => b.m_destroyed || b.m_gameObject == null || b.m_gameObject.m_isAsset);
                    s_behavioursDirty = false;
                }
            }
            finally
            {
                s_inFrame = false;
            }
        }

        /// <summary>Forgets every script, queue and batch (Engine.Reset).</summary>
        internal static readonly List<Action> s_nextFrame = new List<Action>();

        public static void Clear()
        {
            s_nextFrame.Clear();
            s_behaviours.Clear();
            s_startQueue.Clear();
            s_destroyQueue.Clear();
            s_batch = null;
            s_batchDepth = 0;
            s_assetMode = 0;
            s_behavioursDirty = false;
            CoroutineScheduler.Reset();
            InvokeScheduler.Reset();
        }
    }
}
