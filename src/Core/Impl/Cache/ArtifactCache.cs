/*
 * Keeps one cache entry per element in a dictionary, and every read and write locks on that
 * dictionary. Callers create entries with GetOrCreate, check readiness per update kind with
 * IsReady, and reset or drop entries with ClearConnections and Remove. Entries are handed out by
 * reference, so changes callers make to an entry are what IsReady sees later.
 */
using System.Collections.Generic;
using Evderen.PExplorer.Collections;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.Core.Impl.Cache {
    class ArtifactCache {
        /// <summary>
        /// NotInitialized and NotFetched share the value of Uninitialized, so all three names
        /// compare equal.
        /// </summary>
        internal enum ElementState {Uninitialized, Ready, Fetching, NotInitialized = Uninitialized, NotFetched = Uninitialized}

        readonly private IDictionary<Element, ArtifactCacheItem> artifacts = new Dictionary<Element, ArtifactCacheItem>();

        public bool IsReady(Element item, ElementUpdateKind kind)
        {
            lock (artifacts) {
                if (!artifacts.ContainsKey(item))
                    return false;
                // Only the requested parts are checked, so a kind with neither flag makes any
                // cached element ready.
                bool forConnections = ((kind & ElementUpdateKind.Children) != 0);
                bool forAttributes = ((kind & ElementUpdateKind.Attributes) != 0);

                if (forConnections && artifacts[item].connectionsState != ElementState.Ready)
                    return false;
                if (forAttributes && artifacts[item].attributesState != ElementState.Ready)
                    return false;
                return true;
            }
        }

        public ArtifactCacheItem TryGet(Element item)
        {
            lock (artifacts) {
                if (artifacts.ContainsKey(item))
                    return artifacts[item];
                return null;
            }
        }

        public ArtifactCacheItem GetOrCreate(Element item)
        {
            lock (artifacts) {
                if (!artifacts.ContainsKey(item))
                    artifacts[item] = new ArtifactCacheItem();
                return artifacts[item];
            }
        }

        public Element TryGetArtifact(Element item)
        {
            lock (artifacts) {
                // Scans the keys one by one and returns the stored key that equals the argument,
                // which may be a different object from the one passed.
                return PLinq.FirstOrDefault(artifacts.Keys, x => x.Equals(item));
            }
        }

        public void Remove(Element item)
        {
            lock (artifacts) {
                if (artifacts.ContainsKey(item))
                    artifacts.Remove(item);
            }
        }

        public void ClearConnections(Element item) {
            lock (artifacts) {
                if (artifacts.ContainsKey(item)) {
                    // Only the connection half is reset; attribute state and values stay cached.
                    artifacts[item].connectionsState = ElementState.Uninitialized;
                    artifacts[item].children = null;
                }
            }
        }
    }
}
