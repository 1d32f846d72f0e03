/*
 * Contract for the whole project graph. It combines child enumeration, artifact creation and
 * deletion, attribute access and caching policy with a root artifact, an attribute registry and a
 * change notifier. It also adds nodes under a parent, registers plugins, finds artifacts by
 * address and type, and refreshes parts of an artifact to a given depth through its cache.
 */
using System.Diagnostics;

using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Plugins;

namespace Evderen.PExplorer.Core.Graph
{
    public interface IProjectGraph: ArtifactEnumerableProvider,
                                    ArtifactCreator,
                                    ArtifactDeleter,
                                    AttributeProvider,
                                    CachingPolicy
    {
        Artifact Root
        {
            get;
        }

        AttributeTypesRegistry AttributeRegistry
        {
            get;
        }

        ElementNotifier Notifier
        {
            [DebuggerStepThrough]
            get;
        }

        void AddNode(Artifact item, Artifact parent);
        void AddNodeFromHead(Artifact item, Artifact parent);
        void AddPlugin(Plugin p);

        void Refresh(Artifact item, ElementUpdateKind kind) { Refresh(item, kind, 0, false); }
        void Refresh(Artifact item, ElementUpdateKind kind, int depth);
        Artifact FindArtifact(string url, string type);
        void Refresh(Artifact item, ElementUpdateKind kind, int depth, bool synchronous);

        CacheFacade MyCache
        {
            get;
        }
    }
}
