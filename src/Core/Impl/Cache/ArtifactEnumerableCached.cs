/*
 * Wraps a child list so that reads never wait for the backend. Positions already fetched are
 * answered from the wrapped list. Anything past FetchedCount queues GetArtifactByIndex on the
 * PluginCache's thread pool and returns null, zero or false at once. When that work item finishes,
 * AfterPoolFetch raises a notification for the list's start artifact so readers ask again. Adding
 * to a list that refuses additions swaps in a composite that appends the item. Enumeration stops
 * at the fetched boundary after queuing a fetch further ahead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Amib.Threading;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Util;

namespace Evderen.PExplorer.Core.Impl.Cache
{
    public class ArtifactEnumerableCached : IArtifactEnumerable
    {
        /// <summary>
        /// Not readonly because Add may replace it with a composite.
        /// </summary>
        private IArtifactEnumerable wrapped;

        /// <summary>
        /// Used only for its thread pool.
        /// </summary>
        private readonly PluginCache cache;
        public ArtifactEnumerableCached (IArtifactEnumerable wrapped, PluginCache cache)
        {
            this.wrapped = wrapped;
            this.cache = cache;
        }

        #region Implementation of IArtifactEnumerable

        Artifact
            IArtifactEnumerable.this[int index]
        {
            get { return ((IArtifactEnumerable) this).GetArtifact(index); }
        }

        /// <summary>
        /// Runs on a pool thread with the index as state. The returned artifact is discarded, so
        /// only the call's effect on the wrapped list counts, and the Connections result is not
        /// read by this class's AfterPoolFetch.
        /// </summary>
        private object GetArtifactByIndex(object param)
        {
            int index = (int) param;
            wrapped.GetArtifact(index);
            return ElementUpdateKind.Connections;
        }

        /// <summary>
        /// Completion callback for every work item queued here. Failures are only logged, with
        /// State being the requested index; success notifies the start artifact with kind
        /// Properties and way DatabaseResult, whatever the work item returned.
        /// </summary>
        private void AfterPoolFetch(IWorkItemResult result)
        {
            if (result.Exception != null)
            {
                Logging.Error(result.Exception as Exception, "Can't read index " + result.State + "of " + wrapped.Start);
                return;
            }
            if(result.IsCompleted && wrapped.Graph != null)
            {
                wrapped.Graph.Notifier.Notify(new ElementUpdateArgs(wrapped.Start, ElementUpdateKind.Properties, ElementUpdateWay.DatabaseResult, null));
            }
        }

        /// <summary>
        /// A negative index throws. Each call past FetchedCount queues another work item, so
        /// repeated reads of an unfetched index queue duplicate fetches until the data arrives.
        /// </summary>
        Artifact IArtifactEnumerable.GetArtifact(int index)
        {
            if (index < 0)
                throw new IndexOutOfRangeException();
            // A failure reading an already fetched position is logged and reads as null, just like
            // a position that is not loaded yet.
            try
            {
                if (index < wrapped.FetchedCount)
                    return wrapped[index];
            }
            catch (Exception e)
            {
                Logging.Error(e);
                return null;
            }
            cache.threadPool.QueueWorkItem(GetArtifactByIndex, index, AfterPoolFetch, WorkItemPriority.AboveNormal);
            return null;
        }

        /// <summary>
        /// Same pattern as GetArtifact but without the try/catch, so exceptions from the wrapped
        /// list reach the caller.
        /// </summary>
        RelationType IArtifactEnumerable.GetRelationType(int index)
        {
            if (index < 0)
                throw new IndexOutOfRangeException();
            if (index < wrapped.FetchedCount)
                return wrapped.GetRelationType(index);
            else
            {
                cache.threadPool.QueueWorkItem(GetArtifactByIndex, index, AfterPoolFetch, WorkItemPriority.AboveNormal);
            }return null;
        }

        Relation IArtifactEnumerable.GetRelation(int index)
        {
            if (index < 0)
                throw new IndexOutOfRangeException();
            if (index < wrapped.FetchedCount)
                return wrapped.GetRelation(index);
            else
            {
                cache.threadPool.QueueWorkItem(GetArtifactByIndex, index, AfterPoolFetch, WorkItemPriority.AboveNormal);
            }return null;
        }

        Artifact
            IArtifactEnumerable.Start
        {
            get { return wrapped.Start; }
        }

        IProjectGraph
            IArtifactEnumerable.Graph
        {
            get { return wrapped.Graph; }
            set { wrapped.Graph = value; }
        }

        int
            IArtifactEnumerable.FetchedCount
        {
            get { return wrapped.FetchedCount; }
        }

        public bool
            FetchCalled
        {
            get { return wrapped.FetchCalled; }
        }
        #endregion

        #region Implementation of ICollection<Artifact>

        /// <summary>
        /// When the wrapped list throws NotSupportedException, it becomes the first part of a
        /// composite whose second part holds only the new item under the same start, so the item
        /// follows the existing children.
        /// </summary>
        void ICollection<Artifact>.Add (Artifact item)
        {
            try
            {
                wrapped.Add(item);
            }
            catch(NotSupportedException)
            {
                ArtifactEnumerableComposite newWrapped = new ArtifactEnumerableComposite();
                newWrapped.AddProviderWrapper(wrapped);
                newWrapped.AddProviderWrapper(new ArtifactEnumerable(new Artifact[] {item}, wrapped.Start));
                wrapped = newWrapped;
            }
        }

        void ICollection<Artifact>.Clear()
        {
            try
            {
                wrapped.Clear();
            }
            catch(Exception e)
            {
                Logging.Error(e);
            }
        }

        /// <summary>
        /// Membership tests are not supported and always throw.
        /// </summary>
        bool ICollection<Artifact>.Contains (Artifact item)
        {
            throw new NotSupportedException();
        }

        void ICollection<Artifact>.
            CopyTo (Artifact[] array, int arrayIndex)
        {
            wrapped.CopyTo(array, arrayIndex);
        }

        bool ICollection<Artifact>.
            Remove (Artifact item)
        {
            try
            {
                return wrapped.Remove(item);
            }
            catch (Exception e)
            {
                Logging.Error(e);
                return false;
            }
        }

        int
            ICollection<Artifact>.Count
        {
            get
            {
                try
                {
                    // A negative FetchedCount means the size is unknown. Fetching index 0 is
                    // queued and 0 is reported meanwhile, so callers see an empty list until the
                    // notification arrives.
                    if (wrapped.FetchedCount < 0)
                    {
                        Logging.Debug(string.Format("EnqueueCount: {0}", wrapped.Start));
                        cache.threadPool.QueueWorkItem(GetArtifactByIndex, 0, AfterPoolFetch, WorkItemPriority.AboveNormal);
                        return 0;
                    }
                }
                catch(Exception e)
                {
                    Logging.Error(e);
                    return 0;
                }
                return wrapped.Count;
            }
        }

        bool
            ICollection<Artifact>.IsReadOnly
        {
            get
            {
                return wrapped.IsReadOnly;
            }
        }
        #endregion

        #region Implementation of IEnumerable

        IEnumerator IEnumerable.GetEnumerator ()
        {
            return ((IEnumerable<Artifact>) this).GetEnumerator();
        }

        /// <summary>
        /// The fetch-on-demand enumerator needs the wrapped list's own Enumerator type; any other
        /// list, such as a composite created by Add, is enumerated directly.
        /// </summary>
        IEnumerator<Artifact> IEnumerable<Artifact>.
            GetEnumerator ()
        {
            ArtifactEnumerable ae = wrapped as ArtifactEnumerable;
            if (ae != null)
                return new CahcedEnumerator(((IEnumerable<Artifact>) ae).GetEnumerator() as ArtifactEnumerable.Enumerator, this);
            else
            return wrapped.GetEnumerator();
        }
        #endregion

        /// <summary>
        /// Enumerator that ends at the fetched boundary instead of waiting; the caller enumerates
        /// again after the update notification.
        /// </summary>
        private class CahcedEnumerator : IEnumerator<Artifact>
        {
            private ArtifactEnumerable.Enumerator wrapped;
            private ArtifactEnumerableCached owner;
            public CahcedEnumerator(ArtifactEnumerable.Enumerator wrapped, ArtifactEnumerableCached owner)
            {
                if (wrapped == null)
                    throw new ArgumentNullException();
                this.wrapped = wrapped;
                this.owner = owner;
            }

            /// <summary>
            /// After disposal, MoveNext hits a null reference, logs it and returns false.
            /// </summary>
            void IDisposable.Dispose ()
            {
                wrapped = null;
                owner = null;
            }

            bool IEnumerator.MoveNext ()
            {
                try
                {
                    // At the boundary, enumeration ends normally if no fetch was ever started or
                    // the whole list has been read. Otherwise a fetch 20 positions ahead, capped
                    // at the last index, is queued and enumeration stops early. Example: Index 40,
                    // FetchedCount 40, Count 100 queues index 60; with Count 50 it queues 49.
                    if (wrapped.Index >= owner.wrapped.FetchedCount)
                    {
                        if (!owner.wrapped.FetchCalled)
                            return false;
                        if (wrapped.Index >= owner.wrapped.Count)
                            return false;
                        Logging.Debug(string.Format("EnqueueIndex4: {0}[next]", wrapped));
                        owner.cache.threadPool.QueueWorkItem(owner.GetArtifactByIndex, Math.Min(wrapped.Index + 20, owner.wrapped.Count - 1), owner.AfterPoolFetch, WorkItemPriority.AboveNormal);
                        return false;
                    }
                    return ((IEnumerator) wrapped).MoveNext();
                }
                catch(Exception e)
                {
                    Logging.Error(e);
                    return false;
                }
            }

            void IEnumerator.Reset ()
            {
                try
                {
                    ((IEnumerator)wrapped).Reset();
                }
                catch (Exception e)
                {
                    Logging.Error(e);
                }
            }

            object IEnumerator.Current
            {
                get { return ((IEnumerator<Artifact>) this).Current; }
            }

            Artifact IEnumerator<Artifact>.Current
            {
                get
                {
                    try
                    {
                        // Current at an unfetched position queues the same look-ahead fetch and
                        // yields null.
                        if (wrapped.Index >= owner.wrapped.FetchedCount)
                        {
                            owner.cache.threadPool.QueueWorkItem(owner.GetArtifactByIndex, Math.Min(wrapped.Index + 20, owner.wrapped.Count - 1), owner.AfterPoolFetch, WorkItemPriority.AboveNormal);
                            return null;
                        }
                        return ((IEnumerator<Artifact>) wrapped).Current;
                    }
                    catch (Exception e)
                    {
                        Logging.Error(e);
                        return null;
                    }
                }
            }
        }
    }
}
