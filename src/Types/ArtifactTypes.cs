/*
 * Holds the string identifiers the program uses to tag artifact kinds, name frontend views and key
 * plugin settings, all as compile-time constants. The only logic is a prefix test that groups the
 * desktop search types, so any identifier that extends the desktop search string counts as one of
 * them.
 */
namespace Evderen.PExplorer.Types
{
    /// <summary>
    /// Because these are const fields, their values are copied into calling code at compile time,
    /// so changing one means rebuilding everything that uses it.
    /// </summary>
    public sealed class ArtifactTypes
    {
        public const string Root = "root";
        public const string SearchesRoot = "EVDEREN::P-Navigator::Searches";
        public const string WebPage = "EVDEREN::P-Navigator::Page";
        public const string SearchFolder = "EVDEREN::P-Navigator::Query";
        public const string OutLinks = "EVDEREN::P-Navigator::OutgoingLink";
        public const string InLinks = "EVDEREN::P-Navigator::IncomingLink";
        public const string SameDomain = "EVDEREN::P-Navigator::SameDomain";
        public const string OutLinksSearch = "EVDEREN::P-Navigator::OutgoingLinkSearch";
        public const string InLinksSearch = "EVDEREN::P-Navigator::IncomingLinkSearch";
        public const string SameDomainSearch = "EVDEREN::P-Navigator::SameDomainSearch";
        public const string SimilarPages = "EVDEREN::P-Navigator::SimilarPages";

        public const string MyBookmarks = "EVDEREN::P-Navigarot::MyBookmarks";
        public const string DeliciousRoot = "EVDEREN::P-Navigator::Delicious::Root";
        public const string DeliciousTag = "EVDEREN::P-Navigator::Delicious::Tag";
        public const string DeliciousError = "EVDEREN::P-Navigator::Delicious::Error";
        public const string IEFavoritesRoot = "EVDEREN::P-Navigator::Favorites::InternetExplorer::Root";
        public const string IEFavoritesFolder = "EVDEREN::P-Navigator::Favorites::InternetExplorer::Folder";
        public const string FFFavoritesRoot = "EVDEREN::P-Navigator::Favorites::Firefox::Root";
        public const string FFFavoritesFolder = "EVDEREN::P-Navigator::Favorites::Firefox::Folder";
        public const string OfficeDocument = "EVDEREN::P-Navigator::OfficeDocument";
        public const string PagesRoot = "EVDEREN::P-Navigator::PagesRoot";

        /// <summary>
        /// The SameAuthor, SameFolder and SameDate identifiers below begin with the full
        /// DesktopSearch string, which is what lets IsDesktopSearch match them. DesktopFile,
        /// DesktopFolder and DesktopOutbound do not begin with it.
        /// </summary>
        public const string DesktopSearch = "EVDEREN::P-Navigator::Desktop::Search";
        public const string DesktopFile = "EVDEREN::P-Navigator::Desktop::File";
        public const string DesktopFolder = "EVDEREN::P-Navigator::Desktop::Folder";
        public const string DesktopSameAuthor = "EVDEREN::P-Navigator::Desktop::Search::SameAuthor";
        public const string DesktopSameFolder = "EVDEREN::P-Navigator::Desktop::Search::SameFolder";
        public const string DesktopSameDate = "EVDEREN::P-Navigator::Desktop::Search::SameDate";
        public const string DesktopOutbound = "EVDEREN::P-Navigator::Desktop::OutboundLinks";

        /// <summary>
        /// Returns true for DesktopSearch itself and for any type that extends it. For example,
        /// "EVDEREN::P-Navigator::Desktop::Search::SameDate" passes, while
        /// "EVDEREN::P-Navigator::Desktop::File" fails because it diverges right after "Desktop::".
        /// </summary>
        public static bool IsDesktopSearch(string type)
        {
            // StartsWith with no comparison argument uses the current culture, and a null type
            // throws here rather than returning false.
            return type.StartsWith(DesktopSearch);
        }
    }

    /// <summary>
    /// Display names for frontends rather than namespaced identifiers. ArtifactViews.DesktopSearch
    /// is a different value from ArtifactTypes.DesktopSearch despite the shared member name.
    /// </summary>
    public sealed class ArtifactViews
    {
        public const string TagCloud = "Tag Cloud";
        public const string WebBrowser = "EVDEREN WebBrowser Frontend";
        public const string TableView = "EVDEREN TableView Frontend";
        public const string AddressHistory = "EVDEREN AddressHistory Frontend";
        public const string HtmlSource = "EVDEREN HtmlSource Frontend";
        public const string TreeView = "EVDEREN TreeView Frontend";
        public const string ServerCloud = "Server Cloud";
        public const string PlainText = "EVDEREN PlainText frontend";
        public const string DocumentPreview = "EVDEREN Document Preview frontend";
        public const string DesktopSearch = "EVDEREN Windows Desktop Search Plugin";
        public const string SemanticMap = "Semantic Map";
    }

    /// <summary>
    /// Plugin properties
    /// </summary>
    public sealed class PluginProperties
    {
	    /// <summary>
	    /// Lookup keys for plugin settings. The spaces in the AddressBarSearchType value are part
	    /// of the key itself.
	    /// </summary>
	    public const string DesktopSearchEnabled = "DesktopSearchEnabled";
        public const string AddressBarSearchType = "Address bar search type";
    }
}
