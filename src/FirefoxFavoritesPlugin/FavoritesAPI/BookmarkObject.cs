/*
 * Base for bookmark entries, holding a name and a path; each subclass builds its own artifact
 * under a given parent.
 */
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.FirefoxFavoritesPlugin.FavoritesAPI
{
    abstract class BookmarkObject
    {
        public string Name { get; set; }
        public string Path { get; set; }

        public BookmarkObject(string name, string path)
        {
            Name = name;
            Path = path;
        }

        public abstract Artifact ToArtifact(Artifact parent);
    }
}
