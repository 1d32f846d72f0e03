/*
 * "Delete" on a favorites folder or a favorite: removes the folder or the .url file and refreshes
 * the parent's children in the graph.
 */
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.IEFavoritesPlugin.FavoritesAPI;

namespace Evderen.PExplorer.IEFavoritesPlugin.Commands
{
    class DeleteBookmarkCommand : PartialCommand
    {
        public override string Text
        {
            get { return "Delete"; }
        }

        public override bool IsEnabledFor(Element item)
        {
            return item.TypeName == IEFavoritesPlugin.ArtifactTypeIEFavoritesFolder.Name
                || item.TypeName == IEFavoritesPlugin.ArtifactTypeWebPage.Name && item[IEFavoritesPlugin.fileNameAttribute].Value != null;
        }

        public override void ExecuteOn(Element item)
        {
            Artifact artifact = (Artifact)item;
            FavoritesManager.Delete(artifact);
            IEFavoritesPlugin.IEFavoritesRoot.Graph.Refresh(artifact.Parent ?? IEFavoritesPlugin.IEFavoritesRoot, ElementUpdateKind.Children);
        }
    }
}
