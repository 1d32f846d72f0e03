/*
 * Base for the entries of the favorites folder, holding a name and a file-system path; each
 * subclass builds its own artifact in a given graph.
 */
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.IEFavoritesPlugin.FavoritesAPI
{
    abstract class BookmarkObject
    {
        public string Name { get; set; }
        public string Path { get; set; }

        public abstract Artifact ToArtifact(IProjectGraph graph);
    }
}
