// Small replacement standing in for the SmartThreadPool library (Amib.Threading): only the members this project calls.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Amib.Threading
{
    public delegate object WorkItemCallback(object state);

    public delegate void PostExecuteWorkItemCallback(IWorkItemResult r);

    public enum WorkItemPriority { Lowest, BelowNormal, Normal, AboveNormal, Highest }

    public interface IWorkItemResult
    {
        object State { get; }
        object Result { get; }
        object Exception { get; }
        bool IsCompleted { get; }
        bool IsCanceled { get; }
    }

    public interface IWorkItemsGroup
    {
        IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state, PostExecuteWorkItemCallback postExecuteWorkItemCallback, WorkItemPriority workItemPriority);
        int WaitingCallbacks { get; }
        void Start();
        void Cancel();
        void WaitForIdle();
    }

    public class STPStartInfo
    {
        public bool StartSuspended { get; set; }
        public int MinWorkerThreads { get; set; }
        public int MaxWorkerThreads { get; set; }
        public ThreadPriority ThreadPriority { get; set; } = ThreadPriority.Normal;
    }

    internal sealed class WorkItem : IWorkItemResult
    {
        internal WorkItemsGroup Group;
        internal WorkItemCallback Callback;
        internal PostExecuteWorkItemCallback Post;
        internal WorkItemPriority Priority;

        public object State { get; internal set; }
        public object Result { get; internal set; }
        public object Exception { get; internal set; }
        public bool IsCompleted { get; internal set; }
        public bool IsCanceled { get; internal set; }

        internal void PostExecute()
        {
            if (Post == null)
                return;
            try { Post(this); }
            catch (System.Exception) { } // a faulty post callback must not kill the worker
        }
    }

    // Items of a group run on the pool's workers, at most Concurrency at once.
    internal sealed class WorkItemsGroup : IWorkItemsGroup
    {
        private readonly SmartThreadPool pool;
        internal readonly int Concurrency;
        internal bool Started = true;
        internal int Queued;
        internal int Running;

        internal WorkItemsGroup(SmartThreadPool pool, int concurrency)
        {
            this.pool = pool;
            Concurrency = Math.Max(1, concurrency);
        }

        public IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state, PostExecuteWorkItemCallback postExecuteWorkItemCallback, WorkItemPriority workItemPriority)
        {
            return pool.Enqueue(this, callback, state, postExecuteWorkItemCallback, workItemPriority);
        }

        public int WaitingCallbacks { get { lock (pool.Sync) return Queued; } }

        public void Start()
        {
            lock (pool.Sync)
            {
                Started = true;
                Monitor.PulseAll(pool.Sync);
            }
        }

        public void Cancel() { pool.CancelQueued(this); }

        public void WaitForIdle() { pool.WaitIdle(this); }
    }

    public class SmartThreadPool : IWorkItemsGroup, IDisposable
    {
        internal readonly object Sync = new object();
        private readonly STPStartInfo startInfo;
        private readonly WorkItemsGroup own;
        private readonly List<WorkItem> queue = new List<WorkItem>(); // in queueing order
        private int running;
        private bool started;
        private bool shutdown;

        public SmartThreadPool(STPStartInfo stpStartInfo)
        {
            startInfo = stpStartInfo;
            own = new WorkItemsGroup(this, int.MaxValue);
            if (!startInfo.StartSuspended)
                Start();
        }

        public int MinThreads { get { return startInfo.MinWorkerThreads; } }

        public IWorkItemsGroup CreateWorkItemsGroup(int concurrency)
        {
            return new WorkItemsGroup(this, concurrency);
        }

        public IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state, PostExecuteWorkItemCallback postExecuteWorkItemCallback, WorkItemPriority workItemPriority)
        {
            return Enqueue(own, callback, state, postExecuteWorkItemCallback, workItemPriority);
        }

        // Items queued on the pool itself (not those of its groups).
        public int WaitingCallbacks { get { lock (Sync) return own.Queued; } }

        public void Start()
        {
            lock (Sync)
            {
                if (started || shutdown)
                    return;
                started = true;
                // Starts MaxWorkerThreads workers (at least one) all at once and keeps them until
                // shutdown, whereas the library keeps MinWorkerThreads alive and adds threads up
                // to the maximum as work arrives.
                for (int i = 0; i < Math.Max(1, startInfo.MaxWorkerThreads); i++)
                {
                    var worker = new Thread(Work) { IsBackground = true, Name = "SmartThreadPool worker " + i };
                    worker.Priority = startInfo.ThreadPriority;
                    worker.Start();
                }
                Monitor.PulseAll(Sync);
            }
        }

        // Drops every queued item of the pool and its groups.
        public void Cancel() { CancelQueued(null); }

        // Running items cannot be aborted on .NET; they run to their end.
        public void Cancel(bool abortExecution) { CancelQueued(null); }

        public void WaitForIdle() { WaitIdle(null); }

        // Workers leave after their current item; no wait for them.
        public void Shutdown()
        {
            CancelQueued(null);
            lock (Sync)
            {
                shutdown = true;
                Monitor.PulseAll(Sync);
            }
        }

        public void Dispose() { Shutdown(); }

        internal IWorkItemResult Enqueue(WorkItemsGroup group, WorkItemCallback callback, object state, PostExecuteWorkItemCallback post, WorkItemPriority priority)
        {
            var item = new WorkItem { Group = group, Callback = callback, State = state, Post = post, Priority = priority };
            lock (Sync)
            {
                queue.Add(item);
                group.Queued++;
                Monitor.PulseAll(Sync);
            }
            return item;
        }

        internal void CancelQueued(WorkItemsGroup group)
        {
            var dropped = new List<WorkItem>();
            lock (Sync)
            {
                queue.RemoveAll(item =>
                {
                    if (group != null && item.Group != group)
                        return false;
                    item.Group.Queued--;
                    dropped.Add(item);
                    return true;
                });
                Monitor.PulseAll(Sync);
            }
            foreach (var item in dropped)
            {
                item.IsCanceled = true;
                item.PostExecute();
            }
        }

        internal void WaitIdle(WorkItemsGroup group)
        {
            lock (Sync)
            {
                while (group == null ? queue.Count > 0 || running > 0 : group.Queued > 0 || group.Running > 0)
                    Monitor.Wait(Sync);
            }
        }

        // Highest priority first, then first queued; skips groups not started or at their concurrency.
        private WorkItem Next()
        {
            if (!started)
                return null;
            WorkItem best = null;
            foreach (var item in queue)
            {
                if (item.Group.Started && item.Group.Running < item.Group.Concurrency
                    && (best == null || item.Priority > best.Priority))
                    best = item;
            }
            return best;
        }

        private void Work()
        {
            while (true)
            {
                WorkItem item = null;
                lock (Sync)
                {
                    while (!shutdown && (item = Next()) == null)
                        Monitor.Wait(Sync);
                    if (shutdown)
                        return;
                    queue.Remove(item);
                    item.Group.Queued--;
                    item.Group.Running++;
                    running++;
                }
                try
                {
                    item.Result = item.Callback(item.State);
                }
                catch (Exception e)
                {
                    item.Exception = e;
                }
                item.IsCompleted = true;
                item.PostExecute();
                lock (Sync)
                {
                    item.Group.Running--;
                    running--;
                    Monitor.PulseAll(Sync);
                }
            }
        }
    }
}
