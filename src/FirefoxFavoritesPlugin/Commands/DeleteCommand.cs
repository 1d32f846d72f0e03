/*
 * A context command that deletes a bookmark folder or page through FavoritesManager and then
 * updates the graph. If the parent artifact is found, a children update is sent for it with the
 * deleted item as payload. If not, the bookmark root is refreshed.
 */
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.FirefoxFavoritesPlugin.FavoritesAPI;

namespace Evderen.PExplorer.FirefoxFavoritesPlugin.Commands
{
    class DeleteCommand : Command
    {
        FirefoxFavoritesPlugin _plugin;

        public DeleteCommand(FirefoxFavoritesPlugin plugin)
        {
            _plugin = plugin;
        }

        public string Text
        {
            get { return "Delete"; }
        }

        public bool IsEnabledFor(Element item)
        {
            if (item.TypeName == "EVDEREN::P-Navigator::Favorites::Firefox::Folder" || item.TypeName == "EVDEREN::P-Navigator::Page")
                return true;
            return false;
        }

        public void ExecuteOn(Element item)
        {
            var artifact = item as Artifact;
            lock (FavoritesManager.FavoritesTable)
                FavoritesManager.Delete(Util.GetPath(artifact));
            string parentPath = Util.GetParentPath(artifact);
            // A parent whose path equals the root's URI is looked up with the root type; any other
            // parent is looked up with the folder type.
            string parentType = parentPath == FirefoxFavoritesPlugin.FirefoxRoot.Uri ? "EVDEREN::P-Navigator::Favorites::Firefox::Root" : "EVDEREN::P-Navigator::Favorites::Firefox::Folder";
            var parent = GetArt(parentPath, parentType);

            if(parent != null)
            {
                // The deleted element is passed as the payload of a children update on its parent.
                FirefoxFavoritesPlugin.FirefoxRoot.Graph.Notifier.Notify(new ElementUpdateArgs(parent, ElementUpdateKind.Children, ElementUpdateWay.ByGraph, new object[] { item }));
            }
            else
            {
                // out of date with the actual structure
                FirefoxFavoritesPlugin.FirefoxRoot.Graph.Refresh(FirefoxFavoritesPlugin.FirefoxRoot, ElementUpdateKind.Other, 1);
            }
        }

        private Artifact GetArt(string path, string type)
        {
            return FirefoxFavoritesPlugin.FirefoxRoot.Graph.FindArtifact(path, type);
        }
    }
}
