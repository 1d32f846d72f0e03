/*
 * Caches per-artifact data: an enumeration of children, three volatile load states (connections,
 * attributes, relations) that other threads read without stale cached values, and a list of
 * attribute values looked up by type. The list stays null until the indexer's setter first runs,
 * so reads on a fresh item report no attribute and return AttributeValue.Empty.
 */
using System;
using System.Collections.Generic;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Impl.Cache;
using Evderen.PExplorer.Core.Util;

namespace Evderen.PExplorer.Core.Impl.Cache {
    class ArtifactCacheItem {
        public IArtifactEnumerable children;
        volatile internal ArtifactCache.ElementState connectionsState = ArtifactCache.ElementState.NotInitialized;
        volatile internal ArtifactCache.ElementState attributesState = ArtifactCache.ElementState.NotInitialized;
        volatile internal ArtifactCache.ElementState relationsState = ArtifactCache.ElementState.NotInitialized;

        List<AttributeValue> attributeList = null;

        public List<AttributeValue> AttributeList {
            get {
                return attributeList;
            }
        }

        public bool HasAttribute(AttributeType attrType) {
            if (attributeList == null)
                return false;
            int index = attributeList.FindIndex(x => x.Type == attrType);
            return index >= 0;
        }

        public AttributeValue this[AttributeType attrType] {
            get {
                if (attributeList == null)
                    return AttributeValue.Empty;
                // With the list present, a type that is absent yields List.Find's default for
                // AttributeValue, not AttributeValue.Empty.
                return attributeList.Find(x => x.Type == attrType);
            }
            set {
                if (attributeList == null)
                    attributeList = new List<AttributeValue>();
                int index = attributeList.FindIndex(x => x.Type == attrType);
                // Matching is by attrType; the null-type check only guards new entries, and a
                // found entry is overwritten in place.
                if (index < 0) {
                    if (value.Type == null)
                        throw new ArgumentNullException("value", "Attribute type can't be null");
                    attributeList.Add(value);
                }
                else
                    attributeList[index] = value;
            }
        }

    }


}
