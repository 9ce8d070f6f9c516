// Part of the engine stand-in (not Unity API): script code runs inside a task of this scheduler, so a Task
// continuation that a script attaches with ContinueWith (the default scheduler is TaskScheduler.Current) runs
// later on the player loop, in the frame after its task completes, instead of racing on a pool thread while
// frames run faster than real time.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal sealed class MainThreadScheduler : TaskScheduler
    {
        internal static readonly MainThreadScheduler Instance = new MainThreadScheduler();
        readonly List<Task> m_queue = new List<Task>();

        /// <summary>Runs action at once, with this scheduler as TaskScheduler.Current; rethrows what it throws.</summary>
        internal static void Run(Action action)
        {
            if (Current == Instance) { action(); return; }
            var task = new Task(action);
            task.RunSynchronously(Instance);
            task.GetAwaiter().GetResult();
        }

        /// <summary>Runs the continuations queued so far (called by the player loop).</summary>
        internal void RunQueued()
        {
            Task[] due;
            lock (m_queue) { due = m_queue.ToArray(); m_queue.Clear(); }
            foreach (var task in due) TryExecuteTask(task);
        }

        internal void Clear() { lock (m_queue) m_queue.Clear(); }

        protected override void QueueTask(Task task) { lock (m_queue) m_queue.Add(task); }
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => !taskWasPreviouslyQueued && TryExecuteTask(task);
        protected override IEnumerable<Task> GetScheduledTasks() { lock (m_queue) return m_queue.ToArray(); }
    }
}
