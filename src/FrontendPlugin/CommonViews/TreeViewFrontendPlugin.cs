/*
 * Supplies a tree view over the project graph: CreateView builds a TreeViewArtifactView and links
 * it to the graph and this plugin, while AppliesTo reports no element as applicable.
 */
using System.Windows;

using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.FrontendPlugin;

namespace Evderen.PExplorer.FrontendPlugin.CommonViews
{
    public class TreeViewFrontendPlugin : FrontendPluginBase
    {
        private const string pluginName = "EVDEREN TreeView Frontend";
                
        public override ArtifactView CreateView(Artifact item, IProjectGraph Graph)
        {
            TreeViewArtifactView view = new TreeViewArtifactView();
            view.Graph = Graph;
            view.MyPlugin = this;
            // Every view starts at the graph root, whatever artifact was passed in as item.
            view.DisplayRoot(Graph.Root);

            return view;
        }

        public override string PluginName
        {
            get { return pluginName; }
        }

        public override bool AppliesTo(Element item)
        {
            return false;
        }    
    }
}
