/*
 * Puts an in-memory artifact cache and a SmartThreadPool in front of a backend graph. Connection
 * and attribute reads come from cache entries. A miss queues FetchRecursive, which fills the entry
 * (NotFetched, then Fetching, then Ready); AfterPoolFetch then raises a Complete notification so
 * listeners read again. High-priority requests run on the pool, low-priority ones in a four-wide
 * group started whenever high-priority work is queued. The pool starts suspended, so
 * StartRetrieval must run before any fetch executes. Attribute writes hit the cache first and
 * reach the backend only when editable.
 */
#region

using System;
using System.Collections.Generic;
using System.Threading;
using Amib.Threading;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.Core.Util;

#endregion

namespace Evderen.PExplorer.Core.Impl.Cache
{
    public class PluginCache
        : IProjectGraph, ArtifactEnumerableProvider, ArtifactCreator, ArtifactDeleter, AttributeProvider,
          CachingPolicy, CacheFacade, FetcherFacade, IDisposable
    {
        /// <summary>
        /// The backend graph; every real read and write goes to it.
        /// </summary>
        private readonly IProjectGraph wrapped;
        /// <summary>
        /// Internal so ArtifactEnumerableCached can queue its index fetches on the same pool.
        /// </summary>
        internal readonly SmartThreadPool threadPool;
        /// <summary>
        /// Low-priority fetches, at most 4 running at once; DiscardLowPriority cancels what is
        /// queued here.
        /// </summary>
        private readonly IWorkItemsGroup lowPriTasks;

        private readonly ArtifactCache artifactCache
            = new ArtifactCache();

        private bool enablePrefetch = true;

        public PluginCache(IProjectGraph wrapped)
        {
            this.wrapped = wrapped;

            // Starting suspended means queued work only collects until StartRetrieval; after that
            // the pool runs between 4 and 7 workers.
            var stpStartInfo = new STPStartInfo
                               {
                                   StartSuspended = true,
                                   MinWorkerThreads = 4,
                                   MaxWorkerThreads = 7,
                                   ThreadPriority = ThreadPriority.Normal
                               };
            this.threadPool = new SmartThreadPool(stpStartInfo);
            this.lowPriTasks = threadPool.CreateWorkItemsGroup(4);
        }


        #region FetcherFacade Members

        bool FetcherFacade.EnablePrefetch
        {
            get { return enablePrefetch; }
            set { enablePrefetch = value; }
        }

        /// <summary>
        /// Reports the configured minimum, 4, not the current number of threads.
        /// </summary>
        int FetcherFacade.ThreadsCount
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return threadPool.MinThreads; }
            set { throw new NotImplementedException(); }
        }

        void FetcherFacade.DeprioritizeLowPriority()
        {
            throw new NotImplementedException("Not with ThreadPool");
        }

        /// <summary>
        /// AfterPoolFetch drops results flagged as cancelled, so discarded requests raise no
        /// notification.
        /// </summary>
        void FetcherFacade.DiscardLowPriority()
        {
// hack
            lowPriTasks.Cancel();
        }

        void FetcherFacade.StartRetrieval()
        {
            threadPool.Start();
        }

        /// <summary>
        /// Cancel(true) also asks running items to abort, not only queued ones.
        /// </summary>
        void FetcherFacade.StopRetrieval()
        {
            threadPool.Cancel(true);
        }

        #endregion

        #region CacheFacade Members

        bool CacheFacade.IsInCache(Element item, ElementUpdateKind kind)
        {
            return artifactCache.IsReady(item, kind);
        }

        /// <summary>
        /// An element with no cache entry counts as not cached; no entry is created here.
        /// </summary>
        bool CacheFacade.IsInCache(Element item, AttributeType attibute)
        {
            var artifactCacheItem = artifactCache.TryGet(item);
            if (artifactCacheItem == null)
                return false;
            return artifactCacheItem.HasAttribute(attibute);
        }

        #endregion


        /// <summary>
        /// Builds a probe artifact only for lookup. Artifact equality uses the type name and
        /// address, so the placeholder name does not matter, and the cached instance, if any, is
        /// returned.
        /// </summary>
        Artifact IProjectGraph.FindArtifact(string url, string type)
        {
            var a = new Artifact(type, "dummy", url);
            return artifactCache.TryGetArtifact(a) as Artifact;
        }

        /// <summary>
        /// Blocks the caller until the pool reports idle.
        /// </summary>
        public void Join()
        {
            threadPool.WaitForIdle();
        }


        #region CacheFacade Members

        void CacheFacade.Enqueue(Artifact item, ElementUpdateKind kind, int depth, bool highPriority)
        {
            // Queues only when a requested part is still NotFetched; parts already Fetching or
            // Ready are not requested again. Example: kind Connections with connectionsState Ready
            // queues nothing, even when depth is above zero.
            bool connec = (kind & ElementUpdateKind.Connections) != 0;
            bool attr = (kind & ElementUpdateKind.Attributes) != 0;
            ArtifactCacheItem cacheItem = artifactCache.GetOrCreate(item);
            if (connec && cacheItem.connectionsState == ArtifactCache.ElementState.NotFetched ||
                attr && cacheItem.attributesState == ArtifactCache.ElementState.NotFetched)
            {
                ((CacheFacade) this).Enqueue((IEnumerable<Artifact>) new[]{ item }, kind, depth, highPriority);
            }
        }
        /// <summary>
        /// Always queues one work item for the whole collection. Its state is the ArtifactAndDepth,
        /// which AfterPoolFetch unwraps to notify every artifact in it.
        /// </summary>
        void CacheFacade.Enqueue(IEnumerable<Artifact> items, ElementUpdateKind kind, int depth, bool highPriority)
        {
            WorkItemPriority priority = highPriority ? WorkItemPriority.AboveNormal : WorkItemPriority.BelowNormal;
            IWorkItemsGroup workItemsGroup = highPriority ? (IWorkItemsGroup)threadPool : lowPriTasks;
            workItemsGroup.QueueWorkItem(FetchRecursive, new ArtifactAndDepth(items, depth, kind),
                                         AfterPoolFetch, priority);
            if (highPriority)
            {
                lowPriTasks.Start();
            }
        }


        #endregion

        #region asynchronous delegates

        /// <summary>
        /// For a single artifact this fetches attributes if asked, connections if asked or if depth
        /// remains (children are needed to descend), then the children with depth minus one.
        /// Example: depth 2 with Attributes loads attributes and connections for the item and its
        /// children, and only attributes for the grandchildren.
        /// </summary>
        private object FetchRecursive(object param)
        {
            // Non-null only when param held a collection; each member has then been processed and
            // their kinds combined.
            object resultObj = ResolveMultipleCallback(FetchRecursive, param);
            if (resultObj != null)
                return (ElementUpdateKind) resultObj;
            var request = param as ArtifactAndDepth;
            if (request == null)
                return ElementUpdateKind.None;
            var item = request.item as Artifact;
            if (item == null)
                return ElementUpdateKind.None;


            Logging.Debug("FetchRecursive:" + item);
            ArtifactCacheItem cacheItem = artifactCache.GetOrCreate(item);
            ElementUpdateKind updateKind = ElementUpdateKind.None;


            if ((request.kind & ElementUpdateKind.Attributes) != 0)
            {
                var accomplishedKind = (ElementUpdateKind) FetchAttributes(item);

                updateKind |= accomplishedKind;
            }

            if ((request.kind & ElementUpdateKind.Connections) != 0 || request.depth > 0)
            {
                var accomplishedKind = (ElementUpdateKind) FetchConnections(item);

                updateKind |= accomplishedKind;
            }

            // Children are null when connections were not fetched here, for instance while another
            // request is still Fetching them, so the descent is skipped.
            if (request.depth > 0 && cacheItem.children != null)
            {
                var accomplishedKind = ElementUpdateKind.None;
                try
                {
                    accomplishedKind = (ElementUpdateKind) FetchRecursive(
                        new ArtifactAndDepth(cacheItem.children, request.depth - 1, request.kind));

                    updateKind |= accomplishedKind;
                    // Children are handled inside this work item, not queued separately, so they
                    // get their notification here with the whole child list as Changed.
                    AfterPoolFetch(false, cacheItem.children, accomplishedKind, null);
                }
                catch (Exception ex)

                {
                    // A failing child fetch goes to AfterPoolFetch, which logs it and clears
                    // connections of every child; the parent's own result is still returned.
                    updateKind |= accomplishedKind;
                    AfterPoolFetch(false, cacheItem.children, accomplishedKind, ex);
                }
            }
            return updateKind;
        }

        /// <summary>
        /// Splits batch requests. A bare collection has the function applied to each artifact; an
        /// ArtifactAndDepth holding a collection has each artifact wrapped in a request with the
        /// same depth and kind. Returns null for a single item so the caller handles it itself, and
        /// otherwise the OR of the members' results.
        /// </summary>
        private static object ResolveMultipleCallback(WorkItemCallback function, object param)
        {
            var items = param as IEnumerable<Artifact>;
            if (items != null)
            {
                var updateKind = ElementUpdateKind.None;
                foreach (var item in items)
                {
                    object retValue = function(item);
                    if (retValue is ElementUpdateKind)
                        updateKind |= (ElementUpdateKind) retValue;
                }
                return updateKind;
            }
            var itemDepth = param as ArtifactAndDepth;
            if (itemDepth == null)
                return null;
            var artifacts = itemDepth.item as IEnumerable<Artifact>;
            if (artifacts == null)
                return null;
            // The request now holds a List copy. The same object is the work item's state, so
            // AfterPoolFetch later walks this list.
            itemDepth.item = new List<Artifact>(artifacts);
            {
                var updateKind = ElementUpdateKind.None;

                foreach (var item in artifacts)
                {
                    // Depth is carried unchanged here; it only drops when FetchRecursive descends
                    // to children.
                    var retValue = function(new ArtifactAndDepth(item, itemDepth.depth, itemDepth.kind));
                    if (retValue is ElementUpdateKind)
                        updateKind |= (ElementUpdateKind) retValue;
                }
                return updateKind;
            }
        }


        /// <param name="param">param</param>
        /// <returns>Accomplished ElementUpdateKind (this should be the same as request)</returns>
        private object FetchConnections(object param)
        {
            object resultObj = ResolveMultipleCallback(FetchConnections, param);
            if (resultObj != null)
                return (ElementUpdateKind) resultObj;
            var item = param as Artifact;
            if (item == null)
                return ElementUpdateKind.None;

            Logging.Debug("FetchConnections:" + item);
            ArtifactCacheItem cacheItem = artifactCache.GetOrCreate(item);
            // Any state other than NotFetched returns None, so overlapping requests for one
            // artifact fetch it once and the later one reports nothing.
            if (cacheItem.connectionsState != ArtifactCache.ElementState.NotFetched)
            {
// If elem is begin fetched or even "ready", another retrieve would be waster of time/bandwidth
                return ElementUpdateKind.None;
            }
            cacheItem.connectionsState = ArtifactCache.ElementState.Fetching;
            // Wrapping makes reads of the child list non-blocking; its on-demand fetches and their
            // notifications go through this pool.
            IArtifactEnumerable connList = new ArtifactEnumerableCached(wrapped.GetConnected(item), this);

            // Touches the last of the first 20 positions to start loading them. Example: 5
            // children touch index 4; 0 children, or an unknown size reported as 0, give -1 and
            // touch nothing.
            int fetchMore = Math.Min(connList.Count, 20) - 1;
            if (fetchMore >= 0)
                connList.GetArtifact(fetchMore);

            // The entry becomes Ready once the wrapper exists, even if its items are still
            // loading.
            cacheItem.children = connList;

            cacheItem.connectionsState = ArtifactCache.ElementState.Ready;
            // Gives the wrapper the artifact's graph when the backend left it unset, so its
            // completion notifications have a notifier to use.
            if (connList.Graph == null)
                connList.Graph = item.Graph;
            Logging.Debug("Got: " + fetchMore);
            return ElementUpdateKind.Connections;
        }


        /// <returns>Accomplished ElementUpdateKind (this should be the same as request)</returns>
        private object FetchAttributes(object param)
        {
            object resultObj = ResolveMultipleCallback(FetchAttributes, param);
            if (resultObj != null)
                return (ElementUpdateKind) resultObj;
            var item = param as Artifact;
            if (item == null)
                return ElementUpdateKind.None;
            Logging.Debug("FetchAttributes:" + item);
            ArtifactCacheItem cacheItem = artifactCache.GetOrCreate(item);
            if (cacheItem.attributesState != ArtifactCache.ElementState.NotFetched)
            {
// If elem is begin fetched or even "ready", another retrieve would be waster of time/bandwidth
                return ElementUpdateKind.None;
            }
            cacheItem.attributesState = ArtifactCache.ElementState.Fetching;
            // Reads every attribute type the backend lists, one call per type. Null values are not
            // stored, so HasAttribute stays false for them.
            AttributeType[] attributes = wrapped.GetAttributes();
            foreach (AttributeType attr in attributes)
            {
                object value = wrapped.GetAttributeValue(item, attr);
                if (value != null)
                    cacheItem[attr] = new AttributeValue(attr, value);
            }
            cacheItem.attributesState = ArtifactCache.ElementState.Ready;
            Logging.Debug("FetchAttributes done:" + item);
            return ElementUpdateKind.Attributes;
        }

        /// <summary>
        /// Common completion handler. State may be an Artifact, a collection, or a queue request
        /// wrapping either; cancelled results are dropped without notice.
        /// </summary>
        private void AfterPoolFetch(bool cancelled, object state, ElementUpdateKind updateKind, Exception exception)
        {
            if (cancelled)
            {
                return;
            }
            var artifact = state as Artifact;
            var artifacts = state as IEnumerable<Artifact>;

            if (state is ElementQueueInfo)
            {
                artifact = (state as ElementQueueInfo).item as Artifact;
                artifacts = (state as ElementQueueInfo).item as IEnumerable<Artifact>;
            }

            // On failure the error is logged, ClearConnections is called for each affected
            // artifact, and no notification is raised.
            if (exception != null)
            {
                Logging.Error(exception, "Error retrieving artifact: " + ((object) artifact ?? "<?>"));
                if (artifact != null)
                {
                    artifactCache.ClearConnections(artifact);
                    return;
                }
                if (artifacts != null)
                {
                    foreach (var a in artifacts)
                    {
                        artifactCache.ClearConnections(a);
                    }
                }
                return;
            }
            // A batch gives one notification per artifact that has a graph, each carrying the
            // whole batch as Changed.
            if (artifacts != null)
            {
                foreach (var a in artifacts)
                {
                    Logging.Debug(
                        String.Format(
                            "DequeuedMulti[{1}][{2}+{3} remain]: {0}", a.Name, updateKind,
                            threadPool.WaitingCallbacks, lowPriTasks.WaitingCallbacks));
                    if (a.Graph != null)
                    {
                        a.Graph.Notifier.Notify(new ElementUpdateArgs(
                                                    a, updateKind, ElementUpdateWay.Complete,
                                                    artifacts));
                    }
                }
                return;
            }
            // Any other state, including null, is rejected with an exception.
            if (artifact == null)
            {
                throw new ArgumentException("Argumnt should be Artifact or Artifact[]");
            }
            Logging.Debug(
                String.Format(
                    "Dequeued[{1}][{2}+{3} remain]: {0}", artifact.Name, updateKind,
                    threadPool.WaitingCallbacks, lowPriTasks.WaitingCallbacks));

            if (artifact.Graph != null)
                artifact.Graph.Notifier.Notify(new ElementUpdateArgs(
                                                   artifact, updateKind, ElementUpdateWay.Complete, null));
        }

        /// <summary>
        /// Uses the work item's result only when it succeeded, was not cancelled and is an
        /// ElementUpdateKind; otherwise the kind reported is None.
        /// </summary>
        internal void AfterPoolFetch(IWorkItemResult wiResult)
        {
            bool ret = wiResult.Exception == null
                       && !wiResult.IsCanceled
                       && wiResult.Result is ElementUpdateKind;
            ElementUpdateKind accomplishedKind = ret ? (ElementUpdateKind) wiResult.Result : ElementUpdateKind.None;
            AfterPoolFetch(wiResult.IsCanceled, wiResult.State, accomplishedKind, wiResult.Exception as Exception);
        }

        #endregion

        #region IProjectGraph Members

        /// <summary>
        /// Backends that disable caching are read directly. Without a cache entry, a high-priority
        /// connections fetch is queued and null returned. An entry that is not Ready returns null
        /// without queuing anything more.
        /// </summary>
        IArtifactEnumerable ArtifactEnumerableProvider.GetConnected(Artifact item)
        {
            CachingKind cachingKind = wrapped.GetCachingKind(item);
            if (cachingKind == CachingKind.None)
            {
                return wrapped.GetConnected(item);
            }
            var artifactCacheItem = artifactCache.TryGet(item);
            if (artifactCacheItem == null)
            {
                ((CacheFacade) this).Enqueue(item, ElementUpdateKind.Connections, 0, true);
                return null;
            }
            if (artifactCacheItem.connectionsState != ArtifactCache.ElementState.Ready)
                return null;
            return artifactCacheItem.children;
        }

        /// <summary>
        /// Artifact creation
        /// </summary>
        Artifact ArtifactCreator.Create(string newName, ArtifactType type, string uri, Artifact after, RelationType conectionType,
                                        Dictionary<string, object> attributes)
        {
            return wrapped.Create(newName, type, uri, after, conectionType,
                                                               attributes);
        }

        Artifact IProjectGraph.Root
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return wrapped.Root; }
        }



        AttributeTypesRegistry IProjectGraph.AttributeRegistry
        {
            get { return wrapped.AttributeRegistry; }
        }

        ElementNotifier IProjectGraph.Notifier
        {
            get { return wrapped.Notifier; }
        }

        void IProjectGraph.AddNode(Artifact item, Artifact parent)
        {
            wrapped.AddNode( item, parent );
            
            // The backend is updated first. The new item is appended to the parent's cached
            // children (the root's when parent is null) only if those were already loaded, and it
            // gets a cache entry of its own.
            var cached = artifactCache.GetOrCreate(parent ?? ((IProjectGraph) this).Root);
            if (cached!=null && cached.children != null)
                cached.children.Add(item);

            artifactCache.GetOrCreate(item);
        }

        void IProjectGraph.AddNodeFromHead(Artifact item, Artifact after)
        {
            wrapped.AddNodeFromHead(item, after);
        }

        void IProjectGraph.AddPlugin(Plugin p)
        {
            wrapped.AddPlugin(p);
        }

        void IProjectGraph.Refresh(Artifact item, ElementUpdateKind kind, int depth)
        {
            ((IProjectGraph) this).Refresh(item, kind, depth, false);
        }

        void IProjectGraph.Refresh(Artifact item, ElementUpdateKind kind, int depth, bool synchronous)
        {
            // Backends cached Forever are never fetched again.
            CachingKind ck = wrapped.GetCachingKind(item);
            if (ck == CachingKind.Forever || ck == CachingKind.ForeverAndKeep)
            {
                return; // no refresh for immutable backends
            }
            // Runs before queuing because Enqueue and FetchConnections act only on connections
            // still in the NotFetched state.
            artifactCache.ClearConnections(item);
            if (synchronous == false)
            {
                ((CacheFacade) this).Enqueue(item, kind, depth, true);
            }
            else
            {
                // Synchronous mode fetches on the caller's thread and notifies directly, so
                // listeners run before Refresh returns.
                var accomplishedKind = ElementUpdateKind.None;
                try
                {
                    accomplishedKind = (ElementUpdateKind) FetchRecursive(new ArtifactAndDepth(item, depth, kind));
                    AfterPoolFetch(false, item, accomplishedKind, null);
                }
                catch (Exception ex)
                {
                    AfterPoolFetch(false, item, accomplishedKind, ex);
                }
            }
        }

        #endregion

        public CacheFacade MyCache { get { return this; } }

        /// <summary>
        /// Stops and cancels work first, then shuts the pool down.
        /// </summary>
        public void Dispose()
        {
            ((FetcherFacade) this).StopRetrieval();
            threadPool.Shutdown();
        }

        CachingKind CachingPolicy.GetCachingKind(Artifact item)
        {
            return wrapped.GetCachingKind(item);
        }

        #region AttributeProvider Members

        AttributeType[] AttributeProvider.GetAttributes()
        {
            return wrapped.GetAttributes();
        }

        private bool AttributeIsInBackends(AttributeType attributeType)
        {
            AttributeType[] backendAttributes = wrapped.GetAttributes();
            if ( backendAttributes==null )
                return false;
            return Array.Exists(backendAttributes, x => x.Equals(attributeType));
        }
        /// <summary>
        /// Answers from the cache only and never asks the backend; an attribute not cached yields
        /// null. The cache entry is created as a side effect.
        /// </summary>
        object AttributeProvider.GetAttributeValue(Element item, AttributeType attributeType)
        {
            ArtifactCacheItem cachedItem = artifactCache.GetOrCreate(item);
            if (!cachedItem.HasAttribute(attributeType))
            {
                if (!AttributeIsInBackends(attributeType))
                {
                    return null;
                }

                return null;
            }
            return cachedItem[attributeType].Value;
        }

        void AttributeProvider.SetAttributeValue(Element item, AttributeType attributeType, object value)
        {
            ArtifactCacheItem cachedItem = artifactCache.GetOrCreate(item);
            AttributeValue attrValue;
            // An AttributeValue passed as the raw value is logged and used as is, not wrapped
            // again.
            if (value is AttributeValue)
            {
                Logging.Warning("AttributeValue malformed: " + value);
                attrValue = (AttributeValue) value;
            }
            else
                attrValue = new AttributeValue(attributeType, value);

            // An unchanged value is written nowhere.
            if (cachedItem[attributeType].Equals(attrValue))
                return;
            cachedItem[attributeType] = attrValue;
            // Non-editable attributes change only in the cache; only editable ones reach the
            // backend. No notification is raised here.
            if (!attributeType.CanEdit)
                return;
            wrapped.SetAttributeValue(item, attributeType, attrValue.Value);
        }

        List<AttributeValue> AttributeProvider.GetAttributes(Element item)
        {
            // Returns the list exposed by the cache entry, not a copy made here.
            ArtifactCacheItem cachedItem = artifactCache.GetOrCreate(item);
            return cachedItem.AttributeList;
        }

        bool AttributeProvider.IsReadOnly(Element item, AttributeType attributeType)
        {
            return wrapped.IsReadOnly(item, attributeType);
        }
        object[] AttributeProvider.GetAttributeTypeValues(AttributeType attr)
        {
            return wrapped.GetAttributeTypeValues(attr);
        }

        #endregion

        #region ArtifactDeleter Members

        void ArtifactDeleter.Delete(Artifact item)
        {
            // The backend goes first; if it throws, the cache entry stays.
            wrapped.Delete(item);
            artifactCache.Remove(item);
        }

        #endregion

        #region Nested types

        /// <summary>
        /// Work-item state: item holds an Artifact or a collection of them.
        /// </summary>
        private class ElementQueueInfo
        {
            public object item;

            public ElementQueueInfo(object item)
            {
                this.item = item;
            }
        }

        /// <summary>
        /// Fetch request: depth is how many child levels remain below item, and kind says which
        /// parts to load.
        /// </summary>
        private class ArtifactAndDepth : ElementQueueInfo
        {
            public readonly int depth;
            public readonly ElementUpdateKind kind;

            [System.Diagnostics.DebuggerStepThrough]
            public ArtifactAndDepth(object item, int depth, ElementUpdateKind kind) : base(item)
            {
                this.depth = depth;
                this.kind = kind;
            }
        }

        private class ElementAttribute : ElementQueueInfo
        {
            public readonly AttributeType attributeType;

            public ElementAttribute(Element item, AttributeType attributeType) : base(item)
            {
                this.attributeType = attributeType;
            }
        }

        #endregion



    }
}
