/*
 * Represents one bookmark by name, URL, path and optional description, and turns it into a page
 * artifact that joins its parent's graph and carries description, path and an icon name.
 */
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.DocumentManager;

namespace Evderen.PExplorer.FirefoxFavoritesPlugin.FavoritesAPI
{
    class Bookmark : BookmarkObject
    {
        public string URL { get; set; }
        public string Description { get; set; }

        public Bookmark(string name, string url, string path)
            : base(name, path)
        {
            this.URL = url;
        }

        public override Artifact ToArtifact(Artifact parent)
        {
            Artifact artifact = new Artifact("EVDEREN::P-Navigator::Page", Name, URL);
            artifact.Graph = parent.Graph;
            artifact[FirefoxFavoritesPlugin.descriptionAttribute] = new AttributeValue(FirefoxFavoritesPlugin.descriptionAttribute, Description);
            artifact[FirefoxFavoritesPlugin.pathAttribute] = new AttributeValue(FirefoxFavoritesPlugin.pathAttribute, Path);
            // The icon name comes from the document strategy chosen for the URL, asked with the
            // new artifact's type name.
            artifact[FirefoxFavoritesPlugin.iconAttribute] = new AttributeValue(FirefoxFavoritesPlugin.iconAttribute, GetIconName(URL, artifact.Type.Name));            
            return artifact;
        }

        private static string GetIconName(string uri, string type)
        {
            DocumentStrategy ds = DocumentStrategy.DocumentStrategyFromUri(uri);
            return ds.GetIconName(type);
        }

        public override string ToString()
        {
            return string.Format("{0};{1};{2}", Name, URL, Path);
        }
    }
}
