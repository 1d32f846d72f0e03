/*
 * Lets a backend list the artifact types it knows, the same kind of value that
 * ArtifactCreator.Create takes as its type.
 */
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.Core.BackendInterfaces
{
    /// <summary>
    /// Provides information about artifact types that can be created.
    /// </summary>
    public interface ArtifactTypesProvider
    {
        ArtifactType[] GetArtifactTypes();
    }
}
