/*
 * Presents desktop search results as graph artifacts. A file artifact expands into an
 * outbound-links artifact and same-author, same-folder and same-date search artifacts. Search
 * artifacts are then listed page by page through one lazily created SearchWrapper. The total
 * result count and the fetch progress are stored on each search artifact as attribute values, so
 * later pages and count queries reuse them instead of starting over. File attributes are filled on
 * demand by reloading the file. The plugin also reports the search version as system info and
 * exposes an enabled property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.DesktopSearchPlugin.WDSWrapper;
using Evderen.PExplorer.Core.Impl;
using AttributeValue = Evderen.PExplorer.Core.Graph.AttributeValue;
using Element = Evderen.PExplorer.Core.Graph.Element;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.Controls.Util;
using Evderen.PExplorer.FrontendPlugin;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Evderen.PExplorer.FrontendPlugin.DesktopSearchPlugin;
using System.Windows.Controls;
using System.Drawing.Imaging;
using Evderen.PExplorer.DesktopSearchPlugin.Properties;
using System.Text.RegularExpressions;
using Evderen.PExplorer.Types;
using Evderen.PExplorer.DesktopSearchPlugin.Controls;

namespace Evderen.PExplorer.DesktopSearchPlugin {
    // The jobs of the plugin; the program loads DesktopSearchPluginWithSettings, which adds the options
    // page (see there why the two are apart).
    public abstract class DesktopSearchPlugin :
			Plugin,
            ArtifactProviderNatural,
            ArtifactProviderNaturalPaged,
			ArtifactCreator,
			ArtifactTypesProvider,
			AttributeProvider,
			ArtifactDeleter,
            ISystemInfoProvider,
            IPropertyProvider
    {
        /// <summary>
        /// This is the only system-info name offered. GetProperty compares names against it
        /// exactly, so any other string ends in an exception.
        /// </summary>
        private const string sysinfoVersion = "Windows Desktop Search Version";

        static DesktopSearchPlugin() {
            // The icons are WPF images made of System.Drawing bitmaps, both of them Windows only; in a
            // method of their own, so that elsewhere (the tests on Linux) the plugin loads without them.
            if (OperatingSystem.IsWindows())
                RegisterIcons();
        }

        /// <summary>
        /// The keys are the same type names that AppliesTo and GetConnected test, one image per
        /// desktop artifact type.
        /// </summary>
        private static void RegisterIcons() {
            ImageStorage.AddSource("EVDEREN::P-Navigator::Desktop::Search", ImageStorage.GetImageSourceFormat(DesktopSearchResources.search_folder_icon_desktop, ImageFormat.Png));
            ImageStorage.AddSource("EVDEREN::P-Navigator::Desktop::Search::SameAuthor", ImageStorage.GetImageSourceFormat(DesktopSearchResources.search_icons_same_author_desktop, ImageFormat.Png));
            ImageStorage.AddSource("EVDEREN::P-Navigator::Desktop::Search::SameFolder", ImageStorage.GetImageSourceFormat(DesktopSearchResources.search_icons_same_folder_desktop, ImageFormat.Png));
            ImageStorage.AddSource("EVDEREN::P-Navigator::Desktop::Search::SameDate", ImageStorage.GetImageSourceFormat(DesktopSearchResources.search_icons_same_date_desktop, ImageFormat.Png));
            ImageStorage.AddSource("EVDEREN::P-Navigator::Desktop::File", ImageStorage.GetImageSourceFormat(DesktopSearchResources.page_ico_desktop, ImageFormat.Png));
            ImageStorage.AddSource("EVDEREN::P-Navigator::Desktop::OutboundLinks", ImageStorage.GetImageSourceFormat(DesktopSearchResources.search_icons_out_desktop, ImageFormat.Png));
        }

        string Plugin.PluginName { get { return "EVDEREN Windows Desktop Search Plugin"; } }

        /// <summary>
        /// An element qualifies only if it is an Artifact and its type is a desktop-search type or
        /// one of the three listed types; everything else, non-artifacts included, returns false.
        /// </summary>
        bool Plugin.AppliesTo(Element item)
        {
            if (!(item is Artifact)) {
                return false;
            }

            if (ArtifactTypes.IsDesktopSearch(item.TypeName)) {
                return true;
            }

            if (item.TypeName == "EVDEREN::P-Navigator::Desktop::File" ||
                item.TypeName == "EVDEREN::P-Navigator::Desktop::Folder" ||
                item.TypeName == "EVDEREN::P-Navigator::Desktop::OutboundLinks") {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The plugin adds no commands to any element.
        /// </summary>
        Command[] Plugin.GetAvailableCommands(Element item)
        {
            return ProjectGraph.EmptyCommands;
        }

        private SearchWrapper searchWrapper;

        /// <summary>
        /// The wrapper is created on first use and then shared by every search, count and version
        /// call of this instance.
        /// </summary>
        private SearchWrapper SearchWrapper {
            get {
                if (searchWrapper == null) {
                    searchWrapper = new SearchWrapper();
                }

                return searchWrapper;
            }
        }

        /// <summary>
        /// A file expands in a fixed order: links, author, folder, date. When the factory gives no
        /// same-author artifact, only three children are returned. Outbound links are rebuilt from
        /// the parent file, and a folder yields null because it already holds its children.
        /// </summary>
        Artifact[] ArtifactProviderNatural.GetConnected(Artifact item)
        {
            if (item.Type.Name == "EVDEREN::P-Navigator::Desktop::File") {
                Artifact folder = DesktopArtifactFactory.CreateSameFolder(item);
                Artifact author = DesktopArtifactFactory.CreateSameAuthor(item);
                Artifact date = DesktopArtifactFactory.CreateSameDate(item);
                Artifact links = new Artifact("EVDEREN::P-Navigator::Desktop::OutboundLinks", "Outbound links", GetOutboundUri(item));
                if (author == null) { 
                    return new Artifact[] { links, folder, date };
                }
                else {
                    return new Artifact[] { links, author, folder, date };
                }
            }

            if (item.Type.Name == "EVDEREN::P-Navigator::Desktop::OutboundLinks") {
                // The links are read from the parent file, so without a parent nothing can be
                // listed; the error is logged and null returned.
                if (item.Parent == null) {
                    Logging.Error("[DesktopSearch] - null parent for item " + item.ToString());
                    return null;
                }
                string[] links = DesktopArtifactFactory.ReloadFile(item.Parent);
                List<SearchItem> searchItems = SearchItemFactory.CreateFromLinks(links);
                return CreateArtifactList(searchItems);
            }

            if (item.Type.Name == "EVDEREN::P-Navigator::Desktop::Folder") { // do nothing. It should already have children by itself.
                return null;
            }

            return null;
        }

        private static string GetOutboundUri(Artifact item)
        {
            return "outlink://" + item.Uri;
        }

        /// <summary>
        /// Keeps the order of the search items one to one; an empty list gives an empty array.
        /// </summary>
        private Artifact[] CreateArtifactList(List<SearchItem> searchItems)
        {
            Artifact[] result = new Artifact[searchItems.Count];

            for (int ii = 0; ii < searchItems.Count; ii++) {
                result[ii] = DesktopArtifactFactory.ToArtifact(searchItems[ii]);
            }

            return result;
        }

        /// <summary>
        /// Same-folder searches are checked first and, with the RestrictSameFolder setting on, run
        /// as an SQL query limited to that folder. Other desktop-search types run the plain query.
        /// Both branches share the same caching: the total count is kept once, and the fetch
        /// progress is carried from page to page on the artifact. Any other type returns null.
        /// </summary>
        Artifact[] ArtifactProviderNaturalPaged.GetConnected(Artifact item, int page)
        {

            if (DesktopSearchSettings.Default.RestrictSameFolder && item.Type.Name == "EVDEREN::P-Navigator::Desktop::Search::SameFolder") {

                string query = DesktopArtifactFactory.QueryFromUri(item.Uri);
                string folder = DesktopArtifactFactory.FolderFromUri(item.Uri);
                string sqlQuery = SearchWrapper.GetSqlQuerySameFolder(query, folder);

                // A missing count attribute means this search has not been counted yet, so the
                // wrapper is asked to count it during this fetch.
                bool firstTime = (item[DesktopArtifactFactory.SearchResultCountAttributeType].Value == null);

                FetchedCountInfo fetched = new FetchedCountInfo();

                // Progress from earlier pages is reused; on the first page a fresh
                // FetchedCountInfo starts it.
                if (item[DesktopArtifactFactory.FetchedCountAttributeType].Value != null) {
                    fetched = (FetchedCountInfo)item[DesktopArtifactFactory.FetchedCountAttributeType].Value;
                }

                int count;
                List<SearchItem> searchItems = SearchWrapper.PerformSearchPagedSql(sqlQuery, page, firstTime, fetched, out count);
                // The count is stored only on the first fetch; later pages keep the total already
                // cached.
                if (firstTime) {
                    item[DesktopArtifactFactory.SearchResultCountAttributeType] = 
                        new AttributeValue(DesktopArtifactFactory.SearchResultCountAttributeType, count);
                }
                // This is written back after every page, so a FetchedCountInfo created here for
                // the first page is kept for the next call.
                item[DesktopArtifactFactory.FetchedCountAttributeType] =
                        new AttributeValue(DesktopArtifactFactory.FetchedCountAttributeType, fetched);

                return CreateArtifactList(searchItems);
            }
            else if (ArtifactTypes.IsDesktopSearch(item.Type.Name)) {

                string query = DesktopArtifactFactory.QueryFromUri(item.Uri);
                
                bool firstTime = (item[DesktopArtifactFactory.SearchResultCountAttributeType].Value == null);

                FetchedCountInfo fetched = new FetchedCountInfo();

                if (item[DesktopArtifactFactory.FetchedCountAttributeType].Value != null) {
                    fetched = (FetchedCountInfo)item[DesktopArtifactFactory.FetchedCountAttributeType].Value;
                }

                int count;
                // This matches the same-folder branch above, except that the plain query is not
                // narrowed to a folder.
                List<SearchItem> searchItems = SearchWrapper.PerformSearchPaged(query, page, firstTime, fetched, out count);
                if (firstTime) {
                    item[DesktopArtifactFactory.SearchResultCountAttributeType] = 
                        new AttributeValue(DesktopArtifactFactory.SearchResultCountAttributeType, count);
                }
                item[DesktopArtifactFactory.FetchedCountAttributeType] =
                        new AttributeValue(DesktopArtifactFactory.FetchedCountAttributeType, fetched);

                return CreateArtifactList(searchItems);
            }

            return null;
        }

        /// <summary>
        /// The page size belongs to the wrapper, which also performs the paged fetches.
        /// </summary>
        int ArtifactProviderNaturalPaged.PageSize
        {
            get {
                return SearchWrapper.PageSize;
            }
        }

        /// <summary>
        /// A cached count, for instance one set by the first paged fetch, is returned without a new
        /// query; the cast requires it to be an int. Otherwise the count is queried and cached.
        /// Non-search artifacts count as 0.
        /// </summary>
        int ArtifactProviderNaturalPaged.GetConnectedCount(Artifact item)
        {
            if (ArtifactTypes.IsDesktopSearch(item.Type.Name))
            {
                if (item[DesktopArtifactFactory.SearchResultCountAttributeType].Value != null) {
                    return (int)item[DesktopArtifactFactory.SearchResultCountAttributeType].Value;
                }

                string query = DesktopArtifactFactory.QueryFromUri(item.Uri);
                // counts what GetConnected lists: with the setting on, a same-folder search only that folder's files
                string folder = DesktopSearchSettings.Default.RestrictSameFolder && item.Type.Name == "EVDEREN::P-Navigator::Desktop::Search::SameFolder"
                    ? DesktopArtifactFactory.FolderFromUri(item.Uri) : null;
                // The folder stays null unless the restricted same-folder case applies.
                int count = SearchWrapper.GetResultsCount(query, folder);

                item[DesktopArtifactFactory.SearchResultCountAttributeType] =
                    new AttributeValue(DesktopArtifactFactory.SearchResultCountAttributeType, count);

                return count;
            }

            return 0;
        }

        /// <summary>
        /// Only plain searches can be created by hand. Any other type is logged and rejected with
        /// NotSupportedException, since the derived types come from GetConnected.
        /// </summary>
        Artifact ArtifactCreator.Create(string newName, ArtifactType type, string uri, Artifact after, RelationType conectionType, Dictionary<string, object> attributes)
        {
            if (type.Name != "EVDEREN::P-Navigator::Desktop::Search") {
                Logging.Error("[DesktopSearch] - attempted to create artifact of unsupported type: " + type.Name);
                throw new NotSupportedException("Only searches should be created manually, all other types will be returned from GetConnected");
            }
            // Runs of whitespace collapse to one space and the ends are trimmed, so "  cats   dogs
            // " becomes "cats dogs". Both the name and the Uri use this cleaned text.
            newName = Regex.Replace(newName, @"\s{2,}", " ").Trim();
            return new Artifact(type.Name, newName, DesktopArtifactFactory.MakeSearchUri(newName));
        }

        /// <summary>
        /// Plain search is the only type offered here, matching the single type Create accepts.
        /// </summary>
        public ArtifactType[] GetArtifactTypes()
        {
            return new ArtifactType[] {
				ArtifactType.ForName("EVDEREN::P-Navigator::Desktop::Search"),
			};
        }

        AttributeType[] AttributeProvider.GetAttributes()
        {
            return DesktopArtifactFactory.ProviderAttributes;
        }

        /// <summary>
        /// Values are served only for file artifacts and for the factory's own attribute types;
        /// anything else returns null. A missing value triggers ReloadFile, which this code relies
        /// on to fill the artifact's attributes before it reads the value again. The value can
        /// still be null if the reload does not set it.
        /// </summary>
        object AttributeProvider.GetAttributeValue(Element item, AttributeType attributeType)
        {
            Artifact artifact = item as Artifact;

            if (artifact == null) {
                Logging.Error("[DesktopSearch] - Null item passed");
                return null;
            }

            if (artifact.Type.Name != "EVDEREN::P-Navigator::Desktop::File") {
                return null;
            }

            if (!DesktopArtifactFactory.IsProviderAttribute(attributeType)) {
                return null;
            }

            if (artifact[attributeType].Value == null) {
                DesktopArtifactFactory.ReloadFile(artifact);
            }

            return artifact[attributeType].Value;
        }

        void AttributeProvider.SetAttributeValue(Element item, AttributeType attributeType, object value)
        {
            
        }

		/// <summary>
		/// This returns an empty list, not null, for any element.
		/// </summary>
		List<AttributeValue> AttributeProvider.GetAttributes(Element item) 
		{
			return new List<AttributeValue>();
		}

        /// <summary>
        /// Read-only status depends only on the attribute type's CanEdit flag, whatever the item.
        /// </summary>
        bool AttributeProvider.IsReadOnly(Element item, AttributeType attributeType)
        {
            return !attributeType.CanEdit;
        }

		object[] AttributeProvider.GetAttributeTypeValues(AttributeType attr)
		{
			return null;
		}

        void ArtifactDeleter.Delete(Artifact item)
        {
        }

        /// <summary>
        /// Each read builds a new settings control.
        /// </summary>
        public System.Windows.Controls.Control SettingsControl
        {
            get
            {
                return new SettingsForm();
            }
        }

        ICollection<string> ISystemInfoProvider.PropertyNames
        {
            get
            {
                return new string[] { sysinfoVersion };
            }
        }

        /// <summary>
        /// Only the version name is answered, from the wrapper. Any other name is logged and then
        /// thrown as NotSupportedException.
        /// </summary>
        object ISystemInfoProvider.GetProperty(string name)
        {
            if (name == sysinfoVersion) {
                return SearchWrapper.Version;
            }

            string msg = string.Format("[DesktopSearch] - wrong SysInfo Property requested: '{0}'", name);
            Logging.Error(msg);
            throw new NotSupportedException(msg);
        }

        private DesktopSearchEnabledProperty enabledProp;

        /// <summary>
        /// The property is built on first access, and its starting value is the negation of the
        /// wrapper's IsDisabled. Later reads return the same instance without asking the wrapper
        /// again.
        /// </summary>
        private DesktopSearchEnabledProperty EnabledProp
        {
            get
            {
                if (enabledProp == null) {
                    enabledProp = new DesktopSearchEnabledProperty(this);
                    enabledProp.ValueTyped = !SearchWrapper.IsDisabled;
                }

                return enabledProp;
            }
        }

        /// <summary>
        /// The enabled property is the only property offered.
        /// </summary>
        Property[] IPropertyProvider.GetProperties()
        {
            return new Property[] { EnabledProp };
        }

        /// <summary>
        /// Every queried change is answered with false, whatever the property or the new value.
        /// </summary>
        bool IPropertyProvider.PropertyValueChangeQueried(Property property, object newValue)
        {
            return false;
        }
    }
   
}
