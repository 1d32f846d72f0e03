/*
 * A node of the project graph: a typed, named address with a parent, children fetched through the
 * graph and its relations. Two artifacts are equal when their type name and address are, because
 * the backends build a new instance on every fetch and the cache looks them up by value.
 */
using System;
using System.Collections.Generic;
using Evderen.PExplorer.Core.Util;

namespace Evderen.PExplorer.Core.Graph {
    public class Artifact : Element {
        List<Relation> relations;

        public Artifact(string type, string name, string uri) : base(type) {
            Type = ArtifactType.ForName(type);
            Name = name;
            Uri = uri;
        }

        public ArtifactType Type { get; private set; }

        public string Name { get; set; }

        public string Uri { get; private set; }

        public Artifact Parent { get; set; }

        /// <summary>
        /// The children as the graph holds them; null while they are not fetched yet.
        /// </summary>
        public IArtifactEnumerable Children {
            get { return Graph == null ? null : Graph.GetConnected(this); }
        }

        public List<Relation> Relations {
            get {
                if (relations == null)
                    relations = new List<Relation>();
                return relations;
            }
        }

        public override bool Equals(object obj) {
            Artifact other = obj as Artifact;
            return other != null && other.GetType() == GetType() && other.TypeName == TypeName &&
                   string.Equals(other.Uri, Uri, StringComparison.Ordinal);
        }

        public override int GetHashCode() {
            return TypeName.GetHashCode() ^ (Uri == null ? 0 : Uri.GetHashCode());
        }

        public override string ToString() {
            return TypeName + ": " + Name + " <" + Uri + ">";
        }
    }

    public class ArtifactRelation {
        public ArtifactRelation(Artifact artifact, Relation relation) {
            Artifact = artifact;
            Relation = relation;
        }

        public Artifact Artifact { get; private set; }

        public Relation Relation { get; private set; }
    }
}
