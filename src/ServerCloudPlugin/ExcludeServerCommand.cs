/*
 * Context-menu command that narrows the search of the folder holding the clicked artifact by
 * taking out the server named in Search. ExecuteOn lowercases the folder name as the current query
 * and has QueryHelper.ExcludeServer rewrite it. It reruns the search through the frontend callback
 * only when the text changed, and shows no message otherwise.
 */
using System;
using System.Linq;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Impl;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Evderen.PExplorer.TagCloudPlugin;
using Evderen.PExplorer.TagCloudPlugin.CloudPluginBase;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.CloudPluginBase;

namespace Evderen.PExplorer.ServerCloudPlugin
{
    class ExcludeServerCommand : TagCloudSearchCommand, Command
    {
        private const string text = "Exclude server from search";
        private readonly IProjectGraph Graph;
        private string searchQuery;
        private readonly CacheFacade cacheFacade;
        private readonly FrontendCallback callback;

        public string Search
        {
            get { return searchQuery; }
            set { searchQuery = value; }
        }

        public ExcludeServerCommand(IProjectGraph graph, FrontendCallback callback)
            : base()
        {
            Graph = graph;
            // As in the other server commands, a graph that is not a ProjectGraph makes this line
            // throw.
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
            string query = QueryHelper.ExcludeServer(s, Search);
            // The comparison is trimmed and case-insensitive. For foo -site:a.com and server a.com
            // the query comes back unchanged, so nothing runs.
            if (s.ToLowerInvariant().Trim() != query.ToLowerInvariant().Trim())
            {
                callback.RunSearch(query, true);
            }
        }
    }
}
