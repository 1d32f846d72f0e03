/*
 * Presents a set of plugins as one project graph under a single synthetic root artifact. Plugins
 * are registered in order with AddPlugin. Most requests go to the first plugin that applies to the
 * element and implements the needed interface, but attribute type lists and attribute type values
 * are gathered from all plugins. Artifacts added by hand through AddNode are kept in pluginRoots
 * with their Parent set, and GetConnected merges them into the children of any artifact whose path
 * from the root matches that parent's path. Paths compare the Uris along the Parent chain, so
 * distinct artifact objects with the same Uris count as the same place.
 */
using System;
using System.Collections.Generic;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.Core.Util;

namespace Evderen.PExplorer.Core.Impl {
    public class PluginComposite : IProjectGraph, ArtifactEnumerableProvider, 
        ArtifactCreator, ArtifactDeleter, AttributeProvider, CachingPolicy {
        readonly private Artifact root;

        readonly private AttributeTypesRegistry attributeRegistry;

        /// <summary>
        /// Hand-added artifacts, each attached under a parent; this order is the order in which
        /// they are offered as extra children.
        /// </summary>
        readonly private List<Artifact> pluginRoots = new List<Artifact>();

        /// <summary>
        /// Registration order decides which plugin wins in the first-match dispatch methods below.
        /// </summary>
        readonly private List<Plugin> plugins = new List<Plugin>();

        readonly private ElementNotifier notifier = new ElementNotifier();

        /// <summary>
        /// Identifies a position in the graph by the Uris of an artifact and all its ancestors,
        /// leaf first and root last.
        /// </summary>
        private class GraphPath {
            public readonly string[] urls;
            public GraphPath(string[] urls) {
                this.urls = urls;
            }
            public static bool PathIs(GraphPath path, Artifact item, IProjectGraph graph)
            {
                string[] myPath = GetPath(item, graph);
                return PathsEqual(path.urls, myPath);
            }
            /// <summary>
            /// Follows Parent links up to the top, collecting Uris. For an artifact whose parent is
            /// the root this gives two entries: its own Uri, then the root's. Throws if the topmost
            /// ancestor is not the graph's root, so any artifact passed in must already be attached
            /// under the root.
            /// </summary>
            public static string[] GetPath(Artifact item, IProjectGraph graph)
            {
                List<string> res = new List<string>();
                Artifact a = item;
                Artifact b = item;
                while (a != null) {
                    res.Add(a.Uri);
                    b = a;
                    a = a.Parent;
                }
                if (b != graph.Root)
                    throw new InvalidOperationException("Can't get path for "+item);
                return res.ToArray();
            }

            public override bool Equals(object obj)
            {
                if (obj == null) return false;
                if (obj == this) return true;
                // Requires the exact type, so an instance of a subclass is never equal.
                if (obj.GetType() != typeof(GraphPath)) return false;
                GraphPath gp = obj as GraphPath;
                return PathsEqual(urls, gp.urls);
            }

            static private bool PathsEqual(string[] my, string[] o)
            {
                if (my.Length != o.Length) return false;
                for (int i = 0; i < my.Length; ++i) {
                    if (my[i] != o[i]) return false;
                }
                return true;
            }

            /// <summary>
            /// Sums the Uri hashes, so equal paths get equal hashes; order is ignored, which only
            /// leads to more Equals calls on collisions.
            /// </summary>
            public override int GetHashCode()
            {
                int res = 0;
                foreach (string x in urls) {
                    res += x.GetHashCode();
                }
                return res;
            }

            public override string ToString()
            {
                return String.Join(" -> ", urls);
            }
        }

        #region Constructor and data manipulation
        /// <summary>
        /// Attribute types from plugins are added to the registry returned by
        /// AttributeTypesRegistry.Instance, not to one owned by this composite.
        /// </summary>
        public PluginComposite(string rootName) {
            attributeRegistry = AttributeTypesRegistry.Instance;
            root = new Artifact("root", rootName, "pex://" + rootName);
        }
        #endregion


        IArtifactEnumerable ArtifactEnumerableProvider.GetConnected(Artifact item)
        {
            //plugin will return only children from connected roots
            GraphPath pathToItem = new GraphPath(GraphPath.GetPath(item, this));
            // Picks the hand-added artifacts whose parent sits at the same path as item; GetPath
            // throws if any registered artifact's parent chain does not reach the root.
            List<Artifact> connectedRoots = pluginRoots.FindAll(x => GraphPath.PathIs(pathToItem, x.Parent, this));
            List<IArtifactEnumerable> res = new List<IArtifactEnumerable>();
            foreach (Plugin p in plugins) {
                if (p.AppliesTo(item)) {
                    // A plugin that implements both provider interfaces contributes two
                    // enumerations for the same item.
                    if (p is ArtifactProviderNatural) {
                        res.Add(new ArtifactEnumerable(p as ArtifactProviderNatural, item));
                    }
                    if (p is ArtifactProviderNaturalPaged) {
                        res.Add(new ArtifactEnumerable(p as ArtifactProviderNaturalPaged, item));
                    }
                }
            }
            // With one plugin source and no hand-added children, the root gets that source back
            // unwrapped.
            if (item == root && res.Count == 1 && connectedRoots.Count == 0) {
                return res[0];
            }
            return JoinArtifactEnumerables(item, res, connectedRoots);
        }

        /// <summary>
        /// Merges child sources by appending the tail artifacts to arts as one more enumeration,
        /// which changes the caller's list. For example, two plugin sources and one tail artifact
        /// give a composite of three; no sources and one tail give just the tail enumeration; a
        /// single source with no tail comes back as is.
        /// </summary>
        public static IArtifactEnumerable JoinArtifactEnumerables(Artifact start, List<IArtifactEnumerable> arts, ICollection<Artifact> tail)
        {
            if (arts.Count == 1 && tail.Count == 0) {
                return arts[0];
            }
            if (tail.Count > 0) {
                arts.Add(new ArtifactEnumerable(tail, start));
            }
            if (arts.Count == 1) {
                return arts[0];
            }
            return new ArtifactEnumerableComposite(arts);
        }

        /// <summary>
        /// Appends in place when the collection can take it (a modifiable ArtifactEnumerable or a
        /// composite) and returns that same object. Otherwise it wraps the collection and the tail
        /// in a new join, so callers must use the returned value.
        /// </summary>
        public static IArtifactEnumerable AddToArtifactEnumerable(IArtifactEnumerable collection, Artifact tail)
        {
            if (collection is ArtifactEnumerable) {
                ArtifactEnumerable ae = collection as ArtifactEnumerable;
                if (ae.Modifiable) {
                    collection.Add(tail);
                    return collection;
                }
            }
            if (collection is ArtifactEnumerableComposite) {
                collection.Add(tail);
                return collection;
            }
            Artifact start = collection.Start;
            List<IArtifactEnumerable> res = new List<IArtifactEnumerable>();
            res.Add(collection);
            return JoinArtifactEnumerables(start, res, new Artifact[] { tail });
        }

        #region IProjectData Members

        Artifact IProjectGraph.Root {
            [System.Diagnostics.DebuggerStepThrough]
            get { return root; }
        }

        AttributeTypesRegistry IProjectGraph.AttributeRegistry {
            get { return attributeRegistry; }
        }

        ElementNotifier IProjectGraph.Notifier {
            get { return notifier; }
        }

        /// <summary>
        /// A null after means the root. Parent is assigned before the duplicate check, so an
        /// artifact equal to one already registered under the same parent path still gets its
        /// Parent set but is not stored twice. GetPath throws if after is not attached under the
        /// root.
        /// </summary>
        private void AddNodeInternal(Artifact item, Artifact after, bool FromHead) {
            if (after == null)
                after = root;

            GraphPath pathToParent = new GraphPath(GraphPath.GetPath(after, this));

            List<Artifact> duplicates = pluginRoots.FindAll(x => x.Equals(item) && GraphPath.PathIs(pathToParent, x.Parent, this));

            //do not join with connected children as i cannot code that for now
            item.Parent = after;

            if (duplicates.Count > 0)
                return;

            // Inserting at the head puts the artifact before earlier hand-added ones in
            // pluginRoots.
            if (FromHead) {
                pluginRoots.Insert(0, item);
                return;
            }
            pluginRoots.Add(item);
        }

        void IProjectGraph.AddNode(Artifact item, Artifact after)
        {
            AddNodeInternal(item, after, false);
        }

        void IProjectGraph.AddNodeFromHead(Artifact item, Artifact after) {
            AddNodeInternal(item, after, true);
        }

        void IProjectGraph.AddPlugin(Plugin p)
        {
            if (p == null)
                throw new ArgumentNullException("p");
            // Contains uses Equals, so an equal but distinct plugin object is rejected too.
            if (plugins.Contains(p))
                throw new InvalidOperationException("Plugin is already in project: "+p.PluginName);
            plugins.Add(p);


            if (p is AttributeProvider) {
                AttributeProvider ap = p as AttributeProvider;
                foreach (AttributeType at in ap.GetAttributes()) {
                    // The first type registered under a name wins; later types with the same name
                    // from other plugins are ignored.
                    if (!attributeRegistry.ContainsName(at.Name)) {
                        attributeRegistry.Add(at);
                    }
                }
            }
        }

        public Artifact FindArtifact(string url, string type)
        {
            throw new NotImplementedException("This can be handled by Cache only");
        }

        void IProjectGraph.Refresh(Artifact item, ElementUpdateKind kind, int depth, bool synchronous)
        {
            // Every plugin that applies and itself implements IProjectGraph is refreshed, not just
            // the first; other plugins are skipped.
            foreach (Plugin p in plugins) {
                if (!p.AppliesTo(item))
                    continue;
                if (p is IProjectGraph)
                    (p as IProjectGraph).Refresh(item, kind, depth, synchronous);
            }
        }

        /// <summary>
        /// Passes false for synchronous.
        /// </summary>
        void IProjectGraph.Refresh(Artifact item, ElementUpdateKind kind, int depth) {
            ((IProjectGraph)this).Refresh(item, kind, depth, false);
        }

        #endregion

        public CacheFacade MyCache {
            get { throw new NotImplementedException(); }

        }

        #region ArtifactCreator Members

        Artifact ArtifactCreator.Create(string newName, ArtifactType type, string uri, Artifact after, RelationType conectionType, Dictionary<string, object> attributes)
        {
            //try all... if none is able to create such artifact of throw

            foreach (Plugin p in plugins) {
                // Only plugins that both create artifacts and list the requested type among their
                // types are tried, in registration order.
                if (p is ArtifactCreator && p is ArtifactTypesProvider) {
                    ArtifactTypesProvider reg = p as ArtifactTypesProvider;
                    if (Array.IndexOf(reg.GetArtifactTypes(), type) < 0)
                        continue;
                    try {
                        return (p as ArtifactCreator).Create(newName, type, uri, after, conectionType, attributes);
                    }
                    catch (BackendException ex) {
                        Logging.Error(ex, "Error creating Artifact in back-end: "+newName);
                        continue;
                    }
                }
            }
            // Reached when there is no candidate or every candidate failed with a
            // BackendException.
            throw new BackendNotFoundException("No back-end to create"+newName+" of type"+type);
        }

        #endregion

        #region ICacheUsingPolicy Members

        CachingKind CachingPolicy.GetCachingKind(Artifact item)
        {
            // The synthetic root is never cached. Otherwise the first applying plugin with a
            // caching policy decides, and UntilRefresh is the default.
            if (item == root)
                return CachingKind.Never;
            foreach (Plugin p in plugins) {
                if (p.AppliesTo(item) && p is CachingPolicy) {
                    return (p as CachingPolicy).GetCachingKind(item);
                }
            }
            return CachingKind.UntilRefresh;
        }

        #endregion

        #region ArtifactAttributesProvider Members

        /// <summary>
        /// Concatenates the types of every provider and skips null arrays; types repeated across
        /// plugins are not removed.
        /// </summary>
        AttributeType[] AttributeProvider.GetAttributes()
        {
            List<AttributeType> res = new List<AttributeType>();
            foreach (Plugin p in plugins) {
                if (!(p is AttributeProvider))
                    continue;
                AttributeType[] at = (p as AttributeProvider).GetAttributes();
                if (at == null)
                    continue;
                res.AddRange(at);
            }
            return res.ToArray();
        }

        object AttributeProvider.GetAttributeValue(Element item, AttributeType attributeType)
        {
            // The first applying provider answers, and a null result from it is returned without
            // asking the others.
            foreach (Plugin p in plugins) {
                if ((p is AttributeProvider) && p.AppliesTo(item)) {
                    return (p as AttributeProvider).GetAttributeValue(item, attributeType);
                }
            }
            return null;
        }

        void AttributeProvider.SetAttributeValue(Element item, AttributeType attributeType, object value)
        {
            foreach (Plugin p in plugins) {
                if ((p is AttributeProvider) && p.AppliesTo(item)) {
                    (p as AttributeProvider).SetAttributeValue(item, attributeType, value);
                    return;
                }
            }
            // With no applying provider the method only logs and returns.
            Logging.Warning("Back-end not found for attribute: "+attributeType.Name+", storing as temporary");
        }

        List<AttributeValue> AttributeProvider.GetAttributes(Element item)
        {
            List<AttributeValue> res = new List<AttributeValue>();
            foreach (Plugin p in plugins) {
                if (!(p is AttributeProvider))
                    continue;
                if (!p.AppliesTo(item))
                    continue;
                res.AddRange((p as AttributeProvider).GetAttributes(item));
            }
            return res;
        }

        bool AttributeProvider.IsReadOnly(Element item, AttributeType attributeType)
        {
            foreach (Plugin p in plugins) {
                if (p is AttributeProvider && p.AppliesTo(item)) {
                    return (p as AttributeProvider).IsReadOnly(item, attributeType);
                }
            }
            // Unlike GetAttributeValue, an attribute with no applying provider is an error here.
            throw new BackendNotFoundException("For attribute: "+attributeType.Name);

        }

        object[] AttributeProvider.GetAttributeTypeValues(AttributeType attr)
        {
            List<object> res = new List<object>();
            foreach (Plugin p in plugins) {
                if (p is AttributeProvider) {
                    try {
                        res.AddRange((p as AttributeProvider).GetAttributeTypeValues(attr));
                    }
                    catch (BackendException ex) {
                        Logging.Info(ex, "Wrong attribute queried");
                    }
                }
            }
            return res.ToArray();
        }


        #endregion

        #region ArtifactDeleter Members

        void ArtifactDeleter.Delete(Artifact item)
        {
            // The artifact is removed from pluginRoots before a deleter is looked up, so it is
            // gone from there even when the method then throws; List.Remove drops only the first
            // equal entry.
            if (pluginRoots.Contains(item)) {
                pluginRoots.Remove(item);
            }
            // Only the first applying deleter is called.
            foreach (Plugin p in plugins) {
                if (p is ArtifactDeleter && p.AppliesTo(item)) {
                    (p as ArtifactDeleter).Delete(item);
                    return;
                }
            }
            throw new BackendNotFoundException(String.Format("Deleter for: {0}: {1}", item.Uri, item.Type.Name));
        }

        #endregion
    }
}
