/*
 * The views of one tab: one view per frontend plugin that applies to the shown artifact, created
 * the first time that plugin applies and reused afterwards. Views of disabled plugins are included;
 * the tab filters them out.
 */
using System.Collections.Generic;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Evderen.PExplorer.Types;

namespace Evderen.PExplorer.UI.Util
{
    internal class ArtifactViewsCollection
    {
        private readonly ICollection<FrontendPlugin.FrontendInterfaces.FrontendPlugin> plugins;
        private readonly IProjectGraph graph;
        private readonly Dictionary<string, ArtifactView> created = new Dictionary<string, ArtifactView>();

        /// <summary>
        /// Plugin names tried in this order when the tab has no remembered view for a type.
        /// </summary>
        public IEnumerable<string> defaultViews = new[]
            {
                ArtifactViews.WebBrowser, ArtifactViews.DocumentPreview, ArtifactViews.PlainText, ArtifactViews.TableView,
                ArtifactViews.TagCloud, ArtifactViews.ServerCloud, ArtifactViews.HtmlSource
            };

        public ArtifactViewsCollection(ICollection<FrontendPlugin.FrontendInterfaces.FrontendPlugin> plugins, IProjectGraph graph, List<string> disabledViews)
        {
            this.plugins = plugins;
            this.graph = graph;
        }

        public ICollection<FrontendPlugin.FrontendInterfaces.FrontendPlugin> DetailsPlugins
        {
            get { return plugins; }
        }

        /// <summary>
        /// Keyed by plugin name.
        /// </summary>
        public Dictionary<string, ArtifactView> GetViews(Artifact item)
        {
            Dictionary<string, ArtifactView> views = new Dictionary<string, ArtifactView>();
            foreach (FrontendPlugin.FrontendInterfaces.FrontendPlugin plugin in plugins)
            {
                if (!plugin.AppliesTo(item))
                {
                    continue;
                }
                ArtifactView view;
                if (!created.TryGetValue(plugin.PluginName, out view))
                {
                    view = plugin.CreateView(item, graph);
                    created[plugin.PluginName] = view;
                }
                views[plugin.PluginName] = view;
            }
            return views;
        }
    }
}
