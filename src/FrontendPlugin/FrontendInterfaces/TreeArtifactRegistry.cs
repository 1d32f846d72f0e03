/*
 * Keeps the nodes of the UI tree, one per artifact and parent node, so that every view and the
 * navigator share the same node for the same place in the tree. Used from the loader, the pool
 * and the UI threads.
 */
using System.Collections.Generic;
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.FrontendPlugin.FrontendInterfaces
{
    public class TreeArtifactRegistry : ITreeArtifactRegistry
    {
        private readonly Dictionary<Artifact, List<TreeArtifact>> nodes = new Dictionary<Artifact, List<TreeArtifact>>();
        private readonly List<TreeArtifact> roots = new List<TreeArtifact>();

        /// <summary>
        /// The node of the artifact under the parent node: the existing one, or a new one. Null for
        /// a null artifact.
        /// </summary>
        public TreeArtifact Create(Artifact data, TreeArtifact parent)
        {
            if (data == null)
            {
                return null;
            }
            lock (this.nodes)
            {
                List<TreeArtifact> list;
                if (!this.nodes.TryGetValue(data, out list))
                {
                    list = new List<TreeArtifact>();
                    this.nodes[data] = list;
                }
                foreach (TreeArtifact node in list)
                {
                    if (node.Parent == parent)
                    {
                        return node;
                    }
                }
                TreeArtifact created = new TreeArtifact(data, parent, this);
                list.Add(created);
                return created;
            }
        }

        public TreeArtifact CreateRoot(Artifact data)
        {
            lock (this.nodes)
            {
                TreeArtifact root = this.Create(data, null);
                if (!this.roots.Contains(root))
                {
                    this.roots.Add(root);
                }
                return root;
            }
        }

        public void Delete(TreeArtifact item)
        {
            lock (this.nodes)
            {
                List<TreeArtifact> list;
                if (this.nodes.TryGetValue(item.MyArtifact, out list))
                {
                    list.Remove(item);
                    if (list.Count == 0)
                    {
                        this.nodes.Remove(item.MyArtifact);
                    }
                }
                this.roots.Remove(item);
            }
        }

        /// <summary>
        /// Every node of the artifact, under whatever parent.
        /// </summary>
        public ICollection<TreeArtifact> GetTreeArtifacts(Artifact data)
        {
            lock (this.nodes)
            {
                List<TreeArtifact> list;
                if (this.nodes.TryGetValue(data, out list))
                {
                    return new List<TreeArtifact>(list);
                }
                return new List<TreeArtifact>();
            }
        }

        public ICollection<TreeArtifact> GetRoots()
        {
            lock (this.nodes)
            {
                return new List<TreeArtifact>(this.roots);
            }
        }
    }
}
