/*
 * Turns a favorites folder into a graph artifact of the IE favorites folder type, carrying its
 * name, path and the given graph.
 */
using System.IO;
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.IEFavoritesPlugin.FavoritesAPI
{
    class Folder : BookmarkObject
    {
        public override Artifact ToArtifact(Core.Graph.IProjectGraph graph)
        {
            return new Artifact(IEFavoritesPlugin.ArtifactTypeIEFavoritesFolder.Name, Name, Path)
            {
                Graph = graph,
            };
        }
    }
}
