/*
 * Backend hook that lets an implementation carry a name change made on an artifact over to its own
 * stored data.
 */
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.Core.BackendInterfaces
{
    /// <summary>
    /// Implements rename method. Method is called only when Artifact name was successfully changed
    /// and input Artifact has this feature.
    /// </summary>
    public interface ArtifactRenamer
    {
        void Rename(Artifact item, string newName);
    }
}
