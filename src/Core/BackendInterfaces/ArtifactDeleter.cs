/*
 * Backend hook through which an implementation drops the given artifact from whatever data it
 * keeps for it.
 */
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.Core.BackendInterfaces
{
    /// <summary>
    /// Deletes Artifact, yes it called after Artifact was deleted
    /// so this operation should delete Artifact from memory.
    /// This action serves for property delete.
    /// </summary>
    public interface ArtifactDeleter
    {
        void Delete(Artifact item);
    }
}
