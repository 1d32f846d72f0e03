/*
 * Shows Internet Explorer favorites as artifacts in the project graph: a single root artifact
 * under the bookmarks node, then folders and pages that FavoritesManager lists as the graph
 * expands them. The static constructor fixes the artifact types and the root, whose Uri is the
 * favorites folder from settings. GetConnected on the bookmarks node must run before Create,
 * because it stores the graph on the root and registers the description attribute that the create
 * methods use. Creating and deleting write through FavoritesManager or DeleteBookmarkCommand, and
 * creating then refreshes the parent's children in the graph.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using Evderen.PExplorer.Controls.Util;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.FrontendPlugin;
using Evderen.PExplorer.IEFavoritesPlugin.FavoritesAPI;
using Evderen.PExplorer.IEFavoritesPlugin.Commands;
using Evderen.PExplorer.IEFavoritesPlugin.Properties;

namespace Evderen.PExplorer.IEFavoritesPlugin
{
    public class IEFavoritesPlugin : ArtifactProviderNatural, Plugin, ArtifactCreator, ArtifactDeleter, AttributeProvider
    {
        internal static readonly ArtifactType ArtifactTypeIEFavoritesRoot;
        internal static readonly ArtifactType ArtifactTypeIEFavoritesFolder;
        internal static readonly ArtifactType ArtifactTypeWebPage;
        /// <summary>
        /// Only fileNameAttribute is set in the static constructor; the other two stay null until
        /// RegisterAttributes runs.
        /// </summary>
        internal static AttributeType iconAttribute = null,
            descriptionAttribute = null,
            fileNameAttribute;

        static IEFavoritesPlugin()
        {
            ArtifactTypeIEFavoritesRoot = ArtifactType.ForName("EVDEREN::P-Navigator::Favorites::InternetExplorer::Root");
            ArtifactTypeIEFavoritesFolder = ArtifactType.ForName("EVDEREN::P-Navigator::Favorites::InternetExplorer::Folder");
            ArtifactTypeWebPage = ArtifactType.ForName("EVDEREN::P-Navigator::Page");

            fileNameAttribute = AttributeTypesRegistry.Instance.GetOrCreate("IEBookmarkFilename", "string");

            // One root artifact is shared by every plugin instance and every graph, since it is
            // static.
            IEFavoritesRoot = new Artifact(ArtifactTypeIEFavoritesRoot.Name, "Internet Explorer Favorites", IEFavoritesSettings.Default.FavoritesFolder);

            pluginName = "EVDEREN Internet Explorer Favorites Plugin";

            // The icon is a WPF image made of a System.Drawing bitmap, both of them Windows only; in a
            // method of its own, so that elsewhere (the tests on Linux) the plugin loads without it.
            if (OperatingSystem.IsWindows())
                RegisterIcon();
        }

        /// <summary>
        /// The icon is keyed by the root's type name, so it matches the root artifact's type.
        /// </summary>
        private static void RegisterIcon()
        {
            ImageStorage.AddSource(IEFavoritesRoot.Type.Name, ImageStorage.GetImageSourceFormat(FrontendPlugin.Resources.iexplore, ImageFormat.Png));
        }

        public static readonly Artifact IEFavoritesRoot;
        public static readonly string pluginName;

        public Artifact[] GetConnected(Artifact item)
        {
            // Only for this bookmarks node type does the root get its graph, the attributes and
            // the icon value, and it becomes the node's single child.
            if (item.Type.Name == "EVDEREN::P-Navigarot::MyBookmarks")
            {
                RegisterAttributes(item.Graph);
                
                // The first graph seen is kept; later graphs never replace it, and the create
                // methods refresh through this one.
                if (IEFavoritesRoot.Graph == null) {
                    IEFavoritesRoot.Graph = item.Graph;
                }

                // Reset on every call, with the root's name as the value.
                IEFavoritesRoot[iconAttribute] = new AttributeValue(iconAttribute, IEFavoritesRoot.Name);

                return new[] { IEFavoritesRoot };
            }
            else if (item.Type.Name == ArtifactTypeIEFavoritesRoot.Name || item.Type.Name == ArtifactTypeIEFavoritesFolder.Name)
            {
                // The root and folders list their contents by Uri, so the root reads the settings
                // folder; result order follows the list returned.
                List<BookmarkObject> bookmarks = FavoritesManager.GetBookmarks(item.Uri);
                Artifact[] result = new Artifact[bookmarks.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = bookmarks[i].ToArtifact(item.Graph);
                }
                return result;
            }
            else
            {
                // Null, not an empty array, signals that this plugin supplies nothing for other
                // types.
                return null;
            }
        }

        /// <summary>
        /// Static fields make this a one-time registration per process, taken from the first
        /// graph's registry.
        /// </summary>
        private void RegisterAttributes(IProjectGraph graph)
        {
            if (descriptionAttribute == null)
                descriptionAttribute = graph.AttributeRegistry.ForName("Description");
            if (iconAttribute == null)
                iconAttribute = graph.AttributeRegistry.GetOrCreate("Display.Icon", "string");
        }

        public string PluginName
        {
            get { return pluginName; }
        }

        public bool AppliesTo(Element item)
        {
            if (item is Artifact)
            {
                if (item.TypeName == ArtifactTypeIEFavoritesRoot.Name
                    || item.TypeName == ArtifactTypeIEFavoritesFolder.Name)
                    return true;

                // The bookmarks node counts too, as it is where the root is attached.
                if (item.TypeName == @"EVDEREN::P-Navigarot::MyBookmarks")
                    return true;
            }
            return false;
        }

        public Command[] GetAvailableCommands(Element item)
        {
            // The same single command is returned whatever the item is.
            return new Command[] { new DeleteBookmarkCommand() }; // enabled for IE folders and favorites only
        }

        public Artifact Create(string newName, ArtifactType type, string uri, Artifact after, RelationType conectionType, Dictionary<string, object> attributes)
        {
            if (type.Name == "EVDEREN::P-Navigator::Favorites::InternetExplorer::Folder")
            {
                return CreateFolderArtifact(newName, after);
            }
            else if(type.Name == "EVDEREN::P-Navigator::Page")
            {
                // A missing description becomes an empty string; any other value is stored by its
                // ToString.
                string descr = attributes.ContainsKey("Description") ? attributes["Description"].ToString() : "";
                return CreateBookmarkArtifact(newName, uri, descr, after);
            }
            else
            {
                // Other types create nothing, and the anchor artifact comes back unchanged.
                return after;
            }
        }

        private Artifact CreateFolderArtifact(string newName, Artifact parentFolder)
        {
            FavoritesManager.CreateDirectory(newName, parentFolder);

            // Aktualisierung in den Graph-Baum uebertragen
            IEFavoritesRoot.Graph.Refresh(parentFolder, ElementUpdateKind.Children);

            // The result is built locally rather than looked up; for example, parent Uri "Fav" and
            // name "News" give "Fav\News" on Windows.
            return new Artifact(ArtifactTypeIEFavoritesFolder.Name, newName, Path.Combine(parentFolder.Uri, newName))
            {
                Parent = parentFolder
            };
        }

        private Artifact CreateBookmarkArtifact(String name, string url, string description, Artifact parent)
        {
            var newBookmark = new Bookmark(url, name)
            {
                Description = description
            };
        
            // parent auslagern
            var parentFolder = new Folder { Name = parent.Name, Path = parent.Uri };

            FavoritesManager.PostBookmark(parentFolder, newBookmark);

            // Aktualisierung in den Graph-Baum uebertragen
            IEFavoritesRoot.Graph.Refresh(parent, ElementUpdateKind.Children);

            // Es waere etwas umstaendig, hier mit LINQ rauszusuchen
            var newArtifact = new Artifact(ArtifactTypeWebPage.Name, name, url)
            {
                Parent = parent
            };
            // Depends on descriptionAttribute, which is set only after GetConnected has handled
            // the bookmarks node.
            newArtifact[descriptionAttribute] = new AttributeValue(descriptionAttribute, description);

            // Rueckgabewert ist zweckoptimal
            return newArtifact;
        }

        public AttributeType[] GetAttributes()
        {
            return new AttributeType[] { fileNameAttribute };
        }

        public object GetAttributeValue(Element item, AttributeType attributeType)
        {
            // The root and folders have no attribute values here; other elements read what is
            // stored on them.
            if (item.TypeName == @"EVDEREN::P-Navigator::Favorites::InternetExplorer::Root" || item.TypeName == @"EVDEREN::P-Navigator::Favorites::InternetExplorer::Folder")
            {
                return null;
            }
            return item[attributeType].Value;
        }

        public void SetAttributeValue(Element item, AttributeType attributeType, object value)
        {
            item[attributeType] = new AttributeValue(attributeType, value);
        }

        /// <summary>
        /// This per-element overload throws for every element; only the parameterless GetAttributes
        /// lists attribute types.
        /// </summary>
        public System.Collections.Generic.List<AttributeValue> GetAttributes(Element item)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Read-only is decided by the attribute type alone; the item plays no part.
        /// </summary>
        public bool IsReadOnly(Element item, AttributeType attributeType)
        {
            return !attributeType.CanEdit;
        }

        /// <summary>
        /// No attribute offers a fixed set of choices.
        /// </summary>
        public object[] GetAttributeTypeValues(AttributeType attr)
        {
            return new object[0];
        }

        /// <summary>
        /// Deleting goes through the same command that GetAvailableCommands offers.
        /// </summary>
        public void Delete(Artifact item)
        {
            var deleteComand = new DeleteBookmarkCommand();
            deleteComand.ExecuteOn(item);
        }
    }
}
