/*
 * Contract with two handlers that take NewArtifactEventArgs, one for when adding an artifact
 * starts and one for when it completes, plus a NewArtifact event with the same signature.
 */
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using System.Windows.Controls;

namespace Evderen.PExplorer.FrontendPlugin.FrontendInterfaces
{
    public interface INewArtifactsCreator
    {
        void AddArtifactComplete(object sender, NewArtifactEventArgs args);

        void AddArtifactStarted(object sender, NewArtifactEventArgs args);

        event NewArtifactDegelate NewArtifact;
    }
}
