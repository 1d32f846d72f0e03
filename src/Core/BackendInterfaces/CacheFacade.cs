/*
 * Entry point to the cache. Artifacts are queued for updating of the parts chosen by an
 * ElementUpdateKind, to a given depth and with a priority, and an element can be checked for
 * whether a part or an attribute is already cached.
 */
using System.Collections.Generic;

using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.BackendInterfaces;

namespace Evderen.PExplorer.Core.BackendInterfaces
{
    /// <summary>
    /// Facade for the cache system
    /// </summary>
    public interface CacheFacade
    {
        void Enqueue(Artifact item, ElementUpdateKind kind, int depth, bool highPriority);
        void Enqueue(IEnumerable<Artifact> items, ElementUpdateKind kind, int depth, bool highPriority);

        void Enqueue(Artifact item, ElementUpdateKind kind) { Enqueue(item, kind, 0, false); }
        void Enqueue(IEnumerable<Artifact> items, ElementUpdateKind kind) { Enqueue(items, kind, 0, false); }

        void Join();

        bool IsInCache(Element item, ElementUpdateKind kind);

        bool IsInCache(Element item, AttributeType attibute);
    }

}
