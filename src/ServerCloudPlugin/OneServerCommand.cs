/*
 * Context-menu command that restricts the search of the folder holding the clicked artifact to the
 * single server named in Search. ExecuteOn uses the lowercased folder name as the current query
 * and lets QueryHelper.NewServerSearch drop its site filters and OR words and append that one
 * server. It then always reruns the search through the frontend callback.
 */
using System;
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
    class OneServerCommand : TagCloudSearchCommand, Command
    {
        private const string text = "Search on one server";
        private readonly IProjectGraph Graph;
        private string searchQuery;
        private readonly CacheFacade cacheFacade;
        private FrontendCallback callback;

        public string Search
        {
            get { return searchQuery; }
            set { searchQuery = value; }
        }

        public OneServerCommand(IProjectGraph graph, FrontendCallback callback)
        {
            Graph = graph;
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
            // This lowercases the stored property itself, so Search keeps the lowercase value
            // after the command has run.
            Search = Search.ToLower();
            callback.RunSearch(QueryHelper.NewServerSearch(s, Search), true);
        }
    }
}
