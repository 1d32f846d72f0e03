/*
 * Context-menu command that widens the search of the folder holding the clicked artifact to one
 * more server, the one named in Search. ExecuteOn takes the lowercased folder name as the current
 * query and has QueryHelper.AddServer rewrite it. It reruns the search through the frontend
 * callback only when the rewritten query differs; otherwise a message box explains that the query
 * will not change.
 */
using System;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Impl;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Evderen.PExplorer.TagCloudPlugin;
using System.Windows;
using Evderen.PExplorer.TagCloudPlugin.CloudPluginBase;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.CloudPluginBase;

namespace Evderen.PExplorer.ServerCloudPlugin
{
    class AddServerCommand : TagCloudSearchCommand, Command
    {
        private const string text = "Add server to search";
        private readonly IProjectGraph Graph;
        private string searchQuery;
        private readonly CacheFacade cacheFacade;
        private FrontendCallback callback;

        public string Search
        {
            get { return searchQuery; }
            set { searchQuery = value; }
        }

        public AddServerCommand(IProjectGraph graph, FrontendCallback callback)
        {
            Graph = graph;
            // The graph must be a ProjectGraph; otherwise the as-cast yields null and reading
            // Provider throws a NullReferenceException.
            cacheFacade = (Graph as ProjectGraph).Provider as CacheFacade;
            this.callback = callback;
        }

        public string Text
        {
            get { return text; }
        }

        public bool IsEnabledFor(Element item)
        {
            return true;
        }

        public void ExecuteOn(Element item)
        {
            Artifact searchFolder = ArtifactProcessor.FindSearchFolder((Artifact)item);
            string s = (searchFolder != null ? searchFolder.Name.ToLower() + " " : "");
            string query = QueryHelper.AddServer(s, Search);
            // The comparison trims both strings and ignores case. Re-adding a server that is
            // already present, as with foo site:a.com plus a.com, comes back unchanged and counts
            // as no change.
            if (s.ToLowerInvariant().Trim() != query.ToLowerInvariant().Trim())
            {
                callback.RunSearch(query, true);
            }
            else
            {
                MessageBox.Show("This server is already in query. If You want search only on this server, just click him or click \"=\" on PopUp Menu", "Query will not change", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
    }
}
