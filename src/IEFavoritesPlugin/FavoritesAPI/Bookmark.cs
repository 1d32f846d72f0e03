/*
 * A favorite: one .url file of the favorites folder. Its artifact is a web page carrying the
 * description, the icon name and the file's path (read by FavoritesManager.Delete).
 */
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.DocumentManager;

namespace Evderen.PExplorer.IEFavoritesPlugin.FavoritesAPI
{
    class Bookmark : BookmarkObject
    {
        public string URL { get; set; }
        public string Description { get; set; }

        public Bookmark(string url, string name, string path = null)
        {
            URL = url;
            Name = name;
            Path = path;
        }

        public override Artifact ToArtifact(IProjectGraph graph)
        {
            Artifact artifact = new Artifact(IEFavoritesPlugin.ArtifactTypeWebPage.Name, Name, URL);
            artifact.Graph = graph;
            artifact[IEFavoritesPlugin.descriptionAttribute] = new AttributeValue(IEFavoritesPlugin.descriptionAttribute, Description);
            artifact[IEFavoritesPlugin.iconAttribute] = new AttributeValue(IEFavoritesPlugin.iconAttribute, GetIconName(URL, artifact.Type.Name));
            artifact[IEFavoritesPlugin.fileNameAttribute] = new AttributeValue(IEFavoritesPlugin.fileNameAttribute, Path);
            return artifact;
        }

        private static string GetIconName(string uri, string type)
        {
            DocumentStrategy ds = DocumentStrategy.DocumentStrategyFromUri(uri);
            return ds.GetIconName(type);
        }
    }
}
