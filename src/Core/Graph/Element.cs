/*
 * An element with a fixed type name whose attributes live in a local list until a graph is
 * attached, and in that graph afterwards. Setting Graph moves the buffered values into the new
 * graph, and from then on the indexer reads and writes through that graph's attribute calls.
 */
using System;
using System.Collections.Generic;

namespace Evderen.PExplorer.Core.Graph {
    public class Element {
        IProjectGraph graph;
        List<AttributeValue> attributeListNoGraph;

        public readonly string TypeName;

        public IProjectGraph Graph {
            [System.Diagnostics.DebuggerStepThrough]
            get { return graph; }
            // Attaching a non-null graph drains the buffer: values are copied and the list cleared
            // under the lock, then written to the graph outside it. The field is assigned only
            // after all writes; detaching with null leaves nothing buffered.
            set {
                if (value == graph) return;
                if (attributeListNoGraph != null && value != null) {
                    List<AttributeValue> attrs = new List<AttributeValue>();

                    lock (this) {
                        // Checked again inside the lock because another thread may have drained it
                        // in the meantime.
                        if (attributeListNoGraph != null) {
                            attrs.AddRange(attributeListNoGraph);
                        }
                        attributeListNoGraph = null;
                    }

                    foreach (AttributeValue it in attrs) {
                        value.SetAttributeValue(this, it.Type, it.Value);
                    }
                }
                graph = value;
            }
        }

        public AttributeValue this[AttributeType attrType] {
            get {
                // Without a graph this returns Empty when nothing was ever set, otherwise
                // List.Find, which yields the type's default value when no entry has this type.
                if (this.Graph == null) {
                    if (attributeListNoGraph == null) {
                        return AttributeValue.Empty;
                    }
                    lock (this) {
                        return attributeListNoGraph.Find(x => x.Type == attrType);
                    }
                }
                // The graph's raw value is wrapped with the requested type even when it is null.
                object val = this.Graph.GetAttributeValue(this, attrType);
                return new AttributeValue(attrType, val);
            }
            set {
                if (this.Graph == null) {
                    lock (this) {
                        if (attributeListNoGraph == null)
                            attributeListNoGraph = new List<AttributeValue>();
                        // One entry per attribute type: a match is replaced, and only a new entry
                        // needs a non-null Type on the value.
                        int index = attributeListNoGraph.FindIndex(x => x.Type == attrType);
                        if (index < 0) {
                            if (value.Type == null)
                                throw new ArgumentException("Attribute type can't be null");
                            attributeListNoGraph.Add(value);
                        }
                        else
                            attributeListNoGraph[index] = value;
                    }
                    return;
                }
                // Only the value's payload reaches the graph; the type comes from the index.
                this.Graph.SetAttributeValue(this, attrType, value.Value);
            }
        }

        public Element(string type) {
            if (type == null)
                throw new ArgumentNullException("Type can't be null");
            TypeName = type;
        }
    }
}
