/*
 * Handler signature that is passed the Artifact that was deleted.
 */
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.FrontendPlugin.FrontendInterfaces
{
    public delegate void ArtifactDeletedDelegate(Artifact art);
}
