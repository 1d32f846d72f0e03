/*
 * Handler signature for new-artifact events: a sender plus NewArtifactEventArgs.
 */
using Evderen.PExplorer.Core.BackendInterfaces;

namespace Evderen.PExplorer.FrontendPlugin.FrontendInterfaces
{
    public delegate void NewArtifactDegelate(object sender, NewArtifactEventArgs args);
}
