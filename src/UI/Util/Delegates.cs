/*
 * Delegate types the window and the callback hand to Dispatcher.BeginInvoke/Invoke.
 */
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.UI.Util
{
    public delegate void InitDelegate();

    /// <summary>
    /// Binds to the Artifact overload of ArtifactView.Update.
    /// </summary>
    public delegate void UpdateViewDelegate(Artifact item, ElementUpdateArgs args);
}
