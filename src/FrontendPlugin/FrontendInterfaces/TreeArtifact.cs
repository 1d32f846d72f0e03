/*
 * A node of the UI tree: one artifact under one parent node. The same artifact can sit under
 * several parents, so it can have several nodes; the registry keeps one node per artifact and
 * parent, so nodes compare by reference.
 */
using System.Collections;
using System.Collections.Generic;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Util;

namespace Evderen.PExplorer.FrontendPlugin.FrontendInterfaces
{
    public class TreeArtifact
    {
        private readonly ITreeArtifactRegistry registry;

        internal TreeArtifact(Artifact myArtifact, TreeArtifact parent, ITreeArtifactRegistry registry)
        {
            this.MyArtifact = myArtifact;
            this.Parent = parent;
            this.registry = registry;
        }

        public Artifact MyArtifact { get; private set; }

        public TreeArtifact Parent { get; set; }

        /// <summary>
        /// The nodes of the artifact's children fetched so far, element i for MyArtifact.Children[i],
        /// each made through the registry when read; null when the artifact has no children
        /// collection (no graph). An element is null where the child cannot be read.
        /// </summary>
        public IReadOnlyList<TreeArtifact> Children
        {
            get
            {
                IArtifactEnumerable children = this.MyArtifact.Children;
                if (children == null)
                {
                    return null;
                }
                return new ChildList(this, children);
            }
        }

        public string Name
        {
            get { return this.MyArtifact.Name; }
        }

        public string Uri
        {
            get { return this.MyArtifact.Uri; }
        }

        public ArtifactType Type
        {
            get { return this.MyArtifact.Type; }
        }

        public override string ToString()
        {
            return this.MyArtifact.ToString();
        }

        private class ChildList : IReadOnlyList<TreeArtifact>
        {
            private readonly TreeArtifact owner;
            private readonly IArtifactEnumerable children;

            public ChildList(TreeArtifact owner, IArtifactEnumerable children)
            {
                this.owner = owner;
                this.children = children;
            }

            public TreeArtifact this[int index]
            {
                get { return this.owner.registry.Create(this.children[index], this.owner); }
            }

            public int Count
            {
                get { return this.children.FetchedCount; }
            }

            public IEnumerator<TreeArtifact> GetEnumerator()
            {
                for (int i = 0; i < this.Count; i++)
                {
                    yield return this[i];
                }
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }
        }
    }
}
