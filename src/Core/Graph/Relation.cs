/*
 * Represents a typed, directed link from a start artifact to an end artifact; the type name goes
 * to the base element and is resolved once into a RelationType.
 */
namespace Evderen.PExplorer.Core.Graph {
    public sealed class Relation : Element {
        readonly private Artifact start;
        readonly private Artifact end;
        readonly private RelationType relType;

        public Relation(string type, Artifact start, Artifact end)
            : base(type) {
            this.start = start;
            this.end = end;
            relType = RelationType.ForName(type);
        }

        public Artifact Start {
            get { return start; }
        }

        public Artifact End {
            get { return end; }
        }

        public RelationType Type {
            get { return relType; }
        }
    }

}
