/*
 * Context-menu command labelled Go to Web-Site whose ExecuteOn runs no search. Instead it wraps
 * the Search value with NewArtifactEventArgs.Create and passes it to the frontend callback's
 * AddArtifactStarted; the clicked item is not used.
 */
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Impl;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Evderen.PExplorer.TagCloudPlugin;
using Evderen.PExplorer.TagCloudPlugin.CloudPluginBase;
using Evderen.PExplorer.Core.BackendInterfaces;
using System.Windows;

namespace Evderen.PExplorer.ServerCloudPlugin
{
    class OpenServerCommand : TagCloudSearchCommand, Command
    {
        private const string text = "Go to Web-Site";
        private readonly IProjectGraph Graph;
        private string searchQuery;
        private readonly CacheFacade cacheFacade;
        private FrontendCallback callback;

        public string Search
        {
            get { return searchQuery; }
            set { searchQuery = value; }
        }

        public OpenServerCommand(IProjectGraph graph, FrontendCallback callback)
        {
            Graph = graph;
            // This needs a ProjectGraph, as in the other server commands, or the cast result is
            // null and this line throws.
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
            // The callback must also implement INewArtifactsCreator; if it does not, the as-cast
            // gives null and the next line throws a NullReferenceException.
            INewArtifactsCreator newArtifactsCreator = callback as INewArtifactsCreator;
            newArtifactsCreator.AddArtifactStarted(this, NewArtifactEventArgs.Create(Search));
        }
    }
}
