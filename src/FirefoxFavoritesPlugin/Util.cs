/*
 * Bookmark paths of artifacts. A path is the parent's path, '/' and the folder title or the
 * bookmark URL; the root's path is its Uri.
 */
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.FirefoxFavoritesPlugin
{
    static class Util
    {
        public static string GetPath(Artifact artifact)
        {
            // root and folders carry their path as Uri, a page (Uri = URL) in the path attribute
            if (artifact.Type == FirefoxFavoritesPlugin.ArtifactTypeWebPage)
                return artifact[FirefoxFavoritesPlugin.pathAttribute].Value as string;
            return artifact.Uri;
        }

        public static string GetParentPath(Artifact artifact)
        {
            // cut by the last part's length, not at the last '/': URLs hold '/' too
            string path = GetPath(artifact);
            string last = artifact.Type == FirefoxFavoritesPlugin.ArtifactTypeWebPage ? artifact.Uri : artifact.Name;
            return path.Substring(0, path.Length - last.Length - 1);
        }
    }
}
