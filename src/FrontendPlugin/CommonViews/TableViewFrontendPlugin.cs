/*
 * Offers the table view for every element, since AppliesTo accepts anything; each call to
 * InternalCreateView returns a new TableViewArtifactView without using the artifact or graph
 * passed in.
 */
using System.Windows.Controls;

using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;

namespace Evderen.PExplorer.FrontendPlugin.CommonViews
{
    public class TableViewFrontendPlugin : FrontendPluginBase
    {
        private const string pluginName = "EVDEREN TableView Frontend";

        public override string PluginName
        {
            get { return pluginName; }
        }

        public override bool AppliesTo(Element item)
        {
            // Accepts every element, including those that are not artifacts.
            return true;
        }

        protected override ArtifactViewBase InternalCreateView(Artifact item, Evderen.PExplorer.Core.Graph.IProjectGraph Graph)
        {
            return new TableViewArtifactView();
        }
    }
}
