// Stand-in for Unity's coroutine and Invoke machinery (Unity engine): Coroutine, yield instructions, AsyncOperation; resumed by the player loop (Engine.Frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>Base for yield instructions that wait while keepWaiting is true (checked once per frame).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntilTime = -1f;
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntilTime < 0f) m_WaitUntilTime = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_WaitUntilTime;
                if (!wait) Reset();
                return wait;
            }
        }

        public override void Reset() { m_WaitUntilTime = -1f; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    /// <summary>A running coroutine; yield it to wait for its end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, FixedUpdate, Custom, Async, Child }

        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_routine;
        internal readonly string m_methodName;
        internal bool m_done;
        internal Wait m_wait;
        internal int m_stamp;             // phase counter when the current wait began
        internal double m_resumeTime;
        internal object m_instruction;
        internal Coroutine m_child;       // nested IEnumerator started by yielding it (stopped with this one)
        internal List<Coroutine> m_waiters;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_owner = owner;
            m_routine = routine;
            m_methodName = methodName;
        }
    }

    /// <summary>Asynchronous engine operation (scene load/unload, asset unload…); completes in a later frame.</summary>
    public partial class AsyncOperation : YieldInstruction
    {
        internal bool m_isDone;
        internal float m_progress;
        internal bool m_allowSceneActivation = true;
        Action<AsyncOperation> m_completed;
        bool m_completedRaised;

        public bool isDone { get { Poll(); return m_isDone; } }
        public float progress { get { Poll(); return m_progress; } }
        /// <summary>
        /// Priority is only stored in this stub; in Unity it sets the order in which queued
        /// asynchronous operations run.
        /// </summary>
        public int priority { get; set; }

        public bool allowSceneActivation
        {
            get => m_allowSceneActivation;
            set => m_allowSceneActivation = value;
        }

        /// <summary>Raised when the operation completes; a handler added after completion is called at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_completedRaised) Messages.Raise(value, this);
                else m_completed += value;
            }
            remove => m_completed -= value;
        }

        /// <summary>Hook for stand-ins whose operations finish elsewhere (e.g. an HTTP task): check and call Complete().</summary>
        internal virtual void Poll() { }

        /// <summary>Marks the operation done and raises completed.</summary>
        internal void Complete()
        {
            if (m_isDone) return;
            m_isDone = true;
            m_progress = 1f;
            m_completedRaised = true;
            var handlers = m_completed;
            m_completed = null;
            Messages.Raise(handlers, this);
        }
    }

    /// <summary>Starting, resuming and stopping coroutines for the player loop.</summary>
    internal static class CoroutineScheduler
    {
        internal static readonly List<Coroutine> s_running = new List<Coroutine>();
        internal static int s_updatePhase, s_endPhase, s_fixedPhase;

        public static void Reset()
        {
            foreach (var co in s_running) co.m_done = true;
            s_running.Clear();
            s_updatePhase = s_endPhase = s_fixedPhase = 0;
        }

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine(owner, routine, methodName);
            owner.m_coroutines.Add(co);
            s_running.Add(co);
            Step(co);
            return co;
        }

        public static void Stop(Coroutine co)
        {
            if (co == null || co.m_done) return;
            co.m_done = true;
            co.m_owner?.m_coroutines.Remove(co);
            if (co.m_child != null) Stop(co.m_child);
        }

        /// <summary>Runs the routine to its next yield and records what it waits for.</summary>
        static void Step(Coroutine co)
        {
            if (co.m_done) return;
            bool more;
            try
            {
                more = co.m_routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e, co.m_owner);
                more = false;
            }
            if (co.m_done) return; // stopped from inside
            if (!more) { Finish(co); return; }
            SetWait(co, co.m_routine.Current);
        }

        static void Finish(Coroutine co)
        {
            co.m_done = true;
            co.m_owner?.m_coroutines.Remove(co);
            var waiters = co.m_waiters;
            co.m_waiters = null;
            if (waiters == null) return;
            foreach (var w in waiters)
                if (!w.m_done && w.m_wait == Coroutine.Wait.Child && ReferenceEquals(w.m_instruction, co))
                {
                    w.m_child = null;
                    Step(w);
                }
        }

        static void NextFrame(Coroutine co)
        {
            co.m_wait = Coroutine.Wait.NextFrame;
            co.m_stamp = s_updatePhase;
        }

        static void SetWait(Coroutine co, object y)
        {
            co.m_instruction = y;
            switch (y)
            {
                case null:
                    NextFrame(co);
                    break;
                case WaitForSeconds w:
                    co.m_wait = Coroutine.Wait.Seconds;
                    co.m_stamp = s_updatePhase;
                    co.m_resumeTime = Time.s_time + w.m_Seconds;
                    break;
                case WaitForEndOfFrame _:
                    co.m_wait = Coroutine.Wait.EndOfFrame;
                    co.m_stamp = s_endPhase;
                    break;
                case WaitForFixedUpdate _:
                    co.m_wait = Coroutine.Wait.FixedUpdate;
                    co.m_stamp = s_fixedPhase;
                    break;
                case Coroutine other:
                    if (other.m_done) { NextFrame(co); break; }
                    co.m_wait = Coroutine.Wait.Child;
                    (other.m_waiters ?? (other.m_waiters = new List<Coroutine>())).Add(co);
                    break;
                case AsyncOperation _:
                    co.m_wait = Coroutine.Wait.Async;
                    co.m_stamp = s_updatePhase;
                    break;
                case CustomYieldInstruction custom:
                    bool keep;
                    try { keep = custom.keepWaiting; }
                    catch (Exception e) { Debug.LogException(e, co.m_owner); keep = false; }
                    if (co.m_done) return;
                    co.m_wait = Coroutine.Wait.Custom;
                    co.m_stamp = s_updatePhase;
                    if (!keep) NextFrame(co);
                    break;
                case IEnumerator nested:
                    var child = new Coroutine(co.m_owner, nested, null);
                    co.m_owner?.m_coroutines.Add(child);
                    s_running.Add(child);
                    co.m_child = child;
                    co.m_wait = Coroutine.Wait.Child;
                    co.m_instruction = child;
                    Step(child);
                    if (co.m_done) return;
                    if (child.m_done) { co.m_child = null; NextFrame(co); } // finished at once: go on next frame
                    else child.m_waiters = new List<Coroutine> { co };
                    break;
                default:
                    NextFrame(co);
                    break;
            }
        }

        /// <summary>A new frame: what waits for the update phase from now on resumes in the next frame's, as in Unity.</summary>
        public static void BeginFrame() => s_updatePhase++;

        /// <summary>After Update: null, WaitForSeconds, custom instructions, finished async operations (of earlier frames).</summary>
        public static void RunUpdatePhase()
        {
            foreach (var co in s_running.ToArray())
            {
                if (co.m_done || co.m_stamp >= s_updatePhase) continue;
                switch (co.m_wait)
                {
                    case Coroutine.Wait.NextFrame:
                        Step(co);
                        break;
                    case Coroutine.Wait.Seconds:
                        if (Time.s_time >= co.m_resumeTime) Step(co);
                        break;
                    case Coroutine.Wait.Custom:
                        bool keep;
                        try { keep = ((CustomYieldInstruction)co.m_instruction).keepWaiting; }
                        catch (Exception e) { Debug.LogException(e, co.m_owner); keep = false; }
                        if (!keep) Step(co);
                        break;
                    case Coroutine.Wait.Async:
                        if (((AsyncOperation)co.m_instruction).isDone) Step(co);
                        break;
                }
            }
            Compact();
        }

        public static void RunEndOfFramePhase()
        {
            s_endPhase++;
            foreach (var co in s_running.ToArray())
                if (!co.m_done && co.m_wait == Coroutine.Wait.EndOfFrame && co.m_stamp < s_endPhase) Step(co);
            Compact();
        }

        public static void RunFixedPhase()
        {
            s_fixedPhase++;
            foreach (var co in s_running.ToArray())
                if (!co.m_done && co.m_wait == Coroutine.Wait.FixedUpdate && co.m_stamp < s_fixedPhase) Step(co);
        }

        static void Compact() => s_running.RemoveAll(c => c.m_done);
    }

    /// <summary>Invoke / InvokeRepeating by method name, on game time.</summary>
    internal static class InvokeScheduler
    {
        sealed class Entry
        {
            public MonoBehaviour target;
            public string method;
            public double due;
            public float rate; // <= 0: once
            public bool cancelled;
        }

        static readonly List<Entry> s_entries = new List<Entry>();

        public static void Reset() => s_entries.Clear();

        public static void Add(MonoBehaviour target, string method, float time, float rate)
        {
            if (target.m_destroyed) return;
            s_entries.Add(new Entry { target = target, method = method, due = Time.s_time + Math.Max(0f, time), rate = rate });
        }

        public static void Cancel(MonoBehaviour target, string method)
        {
            foreach (var e in s_entries)
                if (ReferenceEquals(e.target, target) && (method == null || e.method == method)) e.cancelled = true;
            s_entries.RemoveAll(e => e.cancelled);
        }

        public static bool IsInvoking(MonoBehaviour target, string method)
        {
            foreach (var e in s_entries)
                if (!e.cancelled && ReferenceEquals(e.target, target) && (method == null || e.method == method)) return true;
            return false;
        }

        /// <summary>Calls what is due (each entry at most once per frame).</summary>
        public static void Run()
        {
            foreach (var e in s_entries.ToArray())
            {
                if (e.cancelled) continue;
                if (e.target.m_destroyed) { e.cancelled = true; continue; }
                if (Time.s_time < e.due) continue;
                if (e.rate > 0f) e.due += e.rate;
                else e.cancelled = true;
                var m = Messages.FindByName(e.target.GetType(), e.method, null);
                if (m == null || m.GetParameters().Length != 0)
                {
                    Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
                    e.cancelled = true;
                    continue;
                }
                Messages.InvokeLogged(e.target, m, null);
            }
            s_entries.RemoveAll(e => e.cancelled);
        }
    }
}
