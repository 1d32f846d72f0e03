/*
 * Joins the Firefox bookmarks file to the graph: under My Bookmarks it shows the Firefox root,
 * under the root and its folders the folders and bookmarks FavoritesManager reads from the file.
 * It adds folders and bookmarks (ArtifactCreator) and deletes them through DeleteCommand.
 */
using System.Collections.Generic;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.FirefoxFavoritesPlugin.Commands;
using Evderen.PExplorer.FirefoxFavoritesPlugin.FavoritesAPI;

namespace Evderen.PExplorer.FirefoxFavoritesPlugin
{
    public class FirefoxFavoritesPlugin : Plugin, ArtifactProviderNatural, ArtifactCreator, ArtifactDeleter
    {
        internal static readonly ArtifactType ArtifactTypeFirefoxRoot = ArtifactType.ForName("EVDEREN::P-Navigator::Favorites::Firefox::Root");
        internal static readonly ArtifactType ArtifactTypeFirefoxFolder = ArtifactType.ForName("EVDEREN::P-Navigator::Favorites::Firefox::Folder");
        internal static readonly ArtifactType ArtifactTypeWebPage = ArtifactType.ForName("EVDEREN::P-Navigator::Page");

        internal static readonly AttributeType descriptionAttribute = AttributeTypesRegistry.Instance.GetOrCreate("Description", "string");
        internal static readonly AttributeType iconAttribute = AttributeTypesRegistry.Instance.GetOrCreate("Display.Icon", "string");
        /// <summary>
        /// Holds a page's bookmark path, because a page's Uri is its URL (see Util.GetPath).
        /// </summary>
        internal static readonly AttributeType pathAttribute = AttributeTypesRegistry.Instance.GetOrCreate("FirefoxBookmarkPath", "string");
        internal static readonly AttributeType isPersonalFolderAttribute = AttributeTypesRegistry.Instance.GetOrCreate("FirefoxPersonalFolder", "bool");

        /// <summary>
        /// The single root artifact. Its Uri is the path prefix of every bookmark, and its Graph,
        /// set on the first GetConnected for My Bookmarks, is used by Create and DeleteCommand to
        /// refresh and notify.
        /// </summary>
        public static readonly Artifact FirefoxRoot = new Artifact(ArtifactTypeFirefoxRoot.Name, "Firefox Bookmarks", "pex://FirefoxBookmarks");

        public string PluginName
        {
            get { return "EVDEREN Firefox Bookmarks Plugin"; }
        }

        public bool AppliesTo(Element item)
        {
            // My Bookmarks, the Firefox root and its folders always belong to this plugin.
            if (item.TypeName == "EVDEREN::P-Navigarot::MyBookmarks"
                || item.TypeName == ArtifactTypeFirefoxRoot.Name
                || item.TypeName == ArtifactTypeFirefoxFolder.Name)
                return true;

            // a page is its own when it was listed under the Firefox root or one of its folders
            if (item.TypeName == ArtifactTypeWebPage.Name)
            {
                // Assumes a page element is an Artifact; a page without a parent is not claimed.
                Artifact parent = ((Artifact)item).Parent;
                return parent != null && (parent.Type == ArtifactTypeFirefoxRoot || parent.Type == ArtifactTypeFirefoxFolder);
            }
            return false;
        }

        public Command[] GetAvailableCommands(Element item)
        {
            // DeleteCommand is enabled for every page; it is offered only for the folders and pages of this plugin
            if (AppliesTo(item) && (item.TypeName == ArtifactTypeFirefoxFolder.Name || item.TypeName == ArtifactTypeWebPage.Name))
                return new Command[] { new DeleteCommand(this) };
            // Returns an empty array, not null, when nothing is offered.
            return new Command[0];
        }

        public Artifact[] GetConnected(Artifact item)
        {
            if (item.Type.Name == "EVDEREN::P-Navigarot::MyBookmarks")
            {
                // Without a bookmarks file, no Firefox root appears under My Bookmarks.
                if (!FavoritesManager.IsBookmarksFileFound)
                    return null;

                // The graph of the first My Bookmarks artifact asked is kept; later graphs do not
                // replace it.
                if (FirefoxRoot.Graph == null)
                    FirefoxRoot.Graph = item.Graph;

                return new[] { FirefoxRoot };
            }
            // Every expansion of the root or a folder re-reads the file, so changes made to it
            // elsewhere appear.
            if (item.Type == ArtifactTypeFirefoxRoot || item.Type == ArtifactTypeFirefoxFolder)
            {
                // the pool fetches folders on several threads, and FavoritesManager keeps one table
                lock (FavoritesManager.FavoritesTable)
                {
                    try
                    {
                        FavoritesManager.Reload();
                    }
                    catch (FavoritesManager.FavoritesManagerException x)
                    {
                        // Keeps the message and the inner exception for the graph backend.
                        throw new BackendException(x.Message, x);
                    }
                    // item.Uri is the folder's path, and each child artifact gets item as its
                    // parent.
                    return FavoritesManager.GetBookmarks(item.Uri).ConvertAll(b => b.ToArtifact(item)).ToArray();
                }
            }
            return null;
        }

        public Artifact Create(string newName, ArtifactType type, string uri, Artifact after, RelationType conectionType, Dictionary<string, object> attributes)
        {
            string parentPath = Util.GetPath(after);
            Artifact newArtifact;
            if (type == ArtifactTypeFirefoxFolder)
            {
                lock (FavoritesManager.FavoritesTable)
                    FavoritesManager.AddFolder(newName, parentPath);
                newArtifact = new Folder(newName, parentPath + '/' + newName).ToArtifact(after);
            }
            else if (type == ArtifactTypeWebPage)
            {
                // A missing Description attribute gives an empty description.
                string descr = attributes.ContainsKey("Description") ? attributes["Description"].ToString() : "";
                lock (FavoritesManager.FavoritesTable)
                    FavoritesManager.AddBookmark(uri, newName, descr, parentPath);
                newArtifact = new Bookmark(newName, uri, parentPath + '/' + uri) { Description = descr }.ToArtifact(after);
            }
            else
            {
                // Other types create nothing and return after unchanged.
                return after;
            }
            // Refreshes the parent's children after the file has been rewritten.
            FirefoxRoot.Graph.Refresh(after, ElementUpdateKind.Children);

            return newArtifact;
        }

        public void Delete(Artifact item)
        {
            // Goes through DeleteCommand so that a delete from the backend updates the graph the
            // same way as the context command.
            new DeleteCommand(this).ExecuteOn(item);
        }
    }
}
