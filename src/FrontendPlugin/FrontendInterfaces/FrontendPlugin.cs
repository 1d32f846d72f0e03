using System.Windows.Controls;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.FrontendPlugin.CommonViews;

namespace Evderen.PExplorer.FrontendPlugin.FrontendInterfaces
{
    /// <summary>
    /// Interface of frontend plugins
    /// </summary>
    public interface FrontendPlugin : Plugin, ISettingsProvider
    {
        /// <summary>
        /// Create the view which should be shows in the main window
        /// </summary>
        /// <param name="item">artifact which is represented</param>
        /// <param name="graph">the project graph</param>
        /// <returns>the specific view which represent the artifact</returns>
        ArtifactView CreateView(Artifact item, IProjectGraph Graph);

        /// <summary>
        /// the frontend callback object completed the virutal the deferred loading of the plugin
        /// </summary>
        FrontendCallback Callback
        {
            get;
            set;
        }
    }
}
