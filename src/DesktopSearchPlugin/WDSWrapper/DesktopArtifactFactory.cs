/*
 * Turns desktop search results into graph artifacts and builds related "same author", "same
 * folder" and "same date" search artifacts. Each related search's URI is SearchPrefix followed by
 * a query, and QueryFromUri and FolderFromUri read those URIs back. Every attribute type is
 * registered on first use and cached in a static field that all artifacts share. ToArtifact
 * handles the items made by SearchItemFactory. ReloadFile later adds document text to an artifact
 * and tells its graph.
 */
using System;
using System.IO;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.DesktopSearchPlugin.Properties;
using Evderen.PExplorer.DocumentManager;

namespace Evderen.PExplorer.DesktopSearchPlugin.WDSWrapper
{
    // not in the factory because it has way too many responsibilities to only create an artifact :-)
    internal class DesktopArtifactFactory
    {
        /// <summary>
        /// Every related-search URI starts with this prefix: MakeSearchUri adds it, and
        /// QueryFromUri and FolderFromUri remove it, so changing it changes how stored URIs are
        /// read back.
        /// </summary>
        private const string SearchPrefix = "search-ms:query=";

        /// <summary>
        /// Each attribute-type property below works the same way: the first read registers the type
        /// by name and value type through AttributeTypesRegistry.GetOrCreate and caches it in its
        /// static field, and later reads return the cached instance.
        /// </summary>
        private static AttributeType fileAttributeType;
        private static AttributeType FileAttributeType
        {
            get
            {
                // lazy init to avoid initializing in the DesktopSearchPlugin constructor
                if (fileAttributeType == null)
                {
                    fileAttributeType = AttributeTypesRegistry.Instance.GetOrCreate("File", "string");
                }
                return fileAttributeType;
            }
        }

        private static AttributeType descriptionAttributeType;
        private static AttributeType DescriptionAttributeType
        {
            get
            {
                // lazy init to avoid initializing in the DesktopSearchPlugin constructor
                if (descriptionAttributeType == null)
                {
                    descriptionAttributeType = AttributeTypesRegistry.Instance.GetOrCreate("Description", "string");
                }
                return descriptionAttributeType;
            }
        }

        private static AttributeType iconAttributeType;
        private static AttributeType IconAttributeType
        {
            get
            {
                // lazy init to avoid initializing in the DesktopSearchPlugin constructor
                if (iconAttributeType == null)
                {
                    iconAttributeType = AttributeTypesRegistry.Instance.GetOrCreate("Display.Icon", "string");
                }
                return iconAttributeType;
            }
        }

        private static AttributeType dateUpdatedAttributeType;
        private static AttributeType DateUpdatedAttributeType
        {
            get
            {
                // lazy init to avoid initializing in the DesktopSearchPlugin constructor
                if (dateUpdatedAttributeType == null)
                {
                    dateUpdatedAttributeType = AttributeTypesRegistry.Instance.GetOrCreate("DateUpdated", "DateTime");
                }
                return dateUpdatedAttributeType;
            }
        }

        private static AttributeType authorAttributeType;
        private static AttributeType AuthorAttributeType
        {
            get
            {
                if (authorAttributeType == null)
                {
                    authorAttributeType = AttributeTypesRegistry.Instance.GetOrCreate("Author", "string", false, false, true);
                }
                return authorAttributeType;
            }
        }

        private static AttributeType searchResultCountAttributeType;
        internal static AttributeType SearchResultCountAttributeType
        {
            get
            {
                if (searchResultCountAttributeType == null)
                {
                    searchResultCountAttributeType = AttributeTypesRegistry.Instance.GetOrCreate("Evderen.SearchResultCount", "int");
                }
                return searchResultCountAttributeType;
            }
        }

        private static AttributeType fetchedCountAttributeType;
        internal static AttributeType FetchedCountAttributeType
        {
            get
            {
                if (fetchedCountAttributeType == null)
                {
                    // The value type is given as the full name of FetchedCountInfo, the paging
                    // state class in SearchWrapper.cs, so renaming or moving that class changes
                    // what this registers.
                    fetchedCountAttributeType = AttributeTypesRegistry.Instance.GetOrCreate("Evderen.FetchedCount",
                                                                                       "Evderen.PExplorer.DesktopSearchPlugin.WDSWrapper.FetchedCountInfo");
                }
                return fetchedCountAttributeType;
            }
        }

        private static AttributeType plainTextAttributeType;
        private static AttributeType PlainTextAttributeType
        {
            get
            {
                if (plainTextAttributeType == null)
                {
                    plainTextAttributeType = AttributeTypesRegistry.Instance.GetOrCreate("PlainText", "string");
                }
                return plainTextAttributeType;
            }
        }

        private static AttributeType htmlAttributeType;
        private static AttributeType HtmlAttributeType
        {
            get
            {
                if (htmlAttributeType == null)
                {
                    htmlAttributeType = AttributeTypesRegistry.Instance.GetOrCreate("html", "string");
                }
                return htmlAttributeType;
            }
        }

        private static AttributeType[]providerAttributes;
        /// <summary>
        /// Holds only the PlainText type; ReloadFile passes this array as the list of changed
        /// attributes in its update notification.
        /// </summary>
        internal static AttributeType[] ProviderAttributes
        {
            get
            {
                if (providerAttributes == null)
                {
                    providerAttributes = new[] {PlainTextAttributeType};
                }
                return providerAttributes;
            }
        }

        /// <summary>
        /// Compares against the cached PlainText type, which the property returns as the same
        /// instance on every read after the first.
        /// </summary>
        internal static bool IsProviderAttribute(AttributeType attributeType)
        {
            return  attributeType == PlainTextAttributeType;
        }

        /// <summary>
        /// Returns null when the item's author is missing or empty, so callers must handle having
        /// no related search. For example, author writer1 gives the name "Same author: writer1" and
        /// the URI "search-ms:query=author:(writer1)".
        /// </summary>
        internal static Artifact CreateSameAuthor(Artifact item)
        {
            string author = GetAuthor(item);
            if (!string.IsNullOrEmpty(author))
            {
                return CreateSameAuthor(author);
            }
            else
            {
                return null;
            }
        }

        internal static Artifact CreateSameAuthor(string author)
        {
            return new Artifact("EVDEREN::P-Navigator::Desktop::Search::SameAuthor",
                                GetSameAuthorName(author), GetSameAuthorUri(author));
        }

        internal static string GetSameAuthorQuery(string author)
        {
            // The author text goes inside the parentheses as it is, with no quoting.
            return String.Format("author:({0})", author);
        }

        private static string GetSameAuthorUri(string author)
        {
            return MakeSearchUri(GetSameAuthorQuery(author));
        }

        private static string GetSameAuthorName(string author)
        {
            return String.Format("Same author: {0}", author);
        }

        /// <summary>
        /// Takes the folder from the artifact's URI read as a file path, e.g. C:\docs\a.txt gives
        /// C:\docs.
        /// </summary>
        internal static Artifact CreateSameFolder(Artifact item)
        {
            string folder = GetFolder(item);
            return CreateSameFolder(folder);
        }

        private static string GetFolder(Artifact item)
        {
            string path = item.Uri;
            var fi = new FileInfo(path);
            return fi.DirectoryName;
        }

        internal static Artifact CreateSameFolder(string folder)
        {
            return new Artifact("EVDEREN::P-Navigator::Desktop::Search::SameFolder",
                                GetSameFolderName(folder), GetSameFolderUri(folder));
        }

        internal static string GetSameFolderQuery(string folder)
        {
            // Wraps the folder in double quotes so that a path with spaces stays one term;
            // FolderFromUri depends on that closing quote.
            return String.Format("folder:\"{0}\"", folder);
        }

        private static string GetSameFolderName(string folder)
        {
            return String.Format("Same folder: {0}", folder);
        }

        private static string GetSameFolderUri(string folder)
        {
            return MakeSearchUri(GetSameFolderQuery(folder));
        }

        /// <summary>
        /// Reverses GetSameFolderUri: search-ms:query=folder:"C:\docs" loses the prefix and then
        /// its last double quote, which leaves C:\docs. Text without the prefix is kept as it is,
        /// and text with no double quote makes Remove throw, because LastIndexOf returns -1.
        /// </summary>
        internal static string FolderFromUri(string uri)
        {
            string s = RemovePrefix(uri, SearchPrefix + "folder:\"");
            s = s.Remove(s.LastIndexOf('"'), 1);
            return s;
        }

        internal static Artifact CreateSameDate(Artifact item)
        {
            string date = GetDate(item);
            return CreateSameDate(date);
        }

        /// <summary>
        /// Reads DateUpdated when the item has one and formats it with ToShortDateString, so the
        /// query follows the current culture's short date format. Otherwise it returns an empty
        /// string, which CreateSameDate still turns into an artifact.
        /// </summary>
        private static string GetDate(Artifact item)
        {
            if(item[DateUpdatedAttributeType].Value != null)
            {
                var d = (DateTime) item[DateUpdatedAttributeType].Value;
                return d.ToShortDateString();
            }
            return "";
        }

        internal static Artifact CreateSameDate(string date)
        {
            return new Artifact("EVDEREN::P-Navigator::Desktop::Search::SameDate",
                                GetSameDateName(date), GetSameDateUri(date));
        }

        internal static string GetSameDateQuery(string date)
        {
            return String.Format("date:{0}", date);
        }

        private static string GetSameDateName(string date)
        {
            return String.Format("Same date: {0}", date);
        }

        private static string GetSameDateUri(string date)
        {
            return MakeSearchUri(GetSameDateQuery(date));
        }

        internal static string MakeSearchUri(string searchName)
        {
            return DesktopArtifactFactory.SearchPrefix + searchName;
        }

        /// <summary>
        /// Gives the plain user query behind a related-search URI; a URI without the prefix comes
        /// back unchanged.
        /// </summary>
        internal static string QueryFromUri(string uri)
        {
            return RemovePrefix(uri, DesktopArtifactFactory.SearchPrefix);
        }
        private static string RemovePrefix(string val, string prefix)
        {
            if (val.StartsWith(prefix))
            {
                return val.Remove(0, prefix.Length);
            }
            return val;
        }

        /// <summary>
        /// The artifact's type, name and URI come straight from the search item, with the path used
        /// as the URI. File path, icon, author and summary are set only for file items. Every item
        /// gets DateUpdated, and web items carry the default DateTime because their UpdateTime is
        /// never set.
        /// </summary>
        internal static Artifact ToArtifact(SearchItem si)
        {
            var a = new Artifact(si.Type, si.Name, si.Path);
            if (si is SearchItemFile)
            {
                a[FileAttributeType] = new AttributeValue(FileAttributeType, si.Path);
                a[IconAttributeType] = new AttributeValue(IconAttributeType, GetIconName(si.Path, si.Type));
                a[AuthorAttributeType] = new AttributeValue(AuthorAttributeType, (si as SearchItemFile).Author);
                a[DescriptionAttributeType] = new AttributeValue(DescriptionAttributeType, (si as SearchItemFile).AutoSummary);
            }
            a[DateUpdatedAttributeType] = new AttributeValue(DateUpdatedAttributeType, si.UpdateTime);
            return a;
        }

        /// <summary>
        /// Leaves the choice of icon to the strategy picked for the URI, passing it the artifact
        /// type.
        /// </summary>
        private static string GetIconName(string uri, string type)
        {
            var ds = DocumentStrategy.DocumentStrategyFromUri(uri);
            return ds.GetIconName(type);
        }

        /// <summary>
        /// Loads the content for the artifact's URI, stores its plain text and its HTML with links
        /// as attributes, and returns the link strings, the same string array that
        /// SearchItemFactory.CreateFromLinks takes.
        /// </summary>
        internal static string[] ReloadFile(Artifact item)
        {
            string uri = item.Uri;
            var ds = DocumentStrategy.DocumentStrategyFromUri(item.Uri);
            DocumentInfo di = ds.GetDocumentInfo(uri);
            string plainText = di.plainText;
            string html = di.htmlWithLinks;

            item[PlainTextAttributeType] = new AttributeValue(PlainTextAttributeType, plainText);
            item[HtmlAttributeType] = new AttributeValue(HtmlAttributeType, html);

            // An artifact that is not yet in a graph gets the new attributes without any
            // notification.
            if (item.Graph != null)
            {
                // The notification names ProviderAttributes, which holds only PlainText, as the
                // changed attributes and marks the change as made by the backend.
                item.Graph.Notifier.Notify(new ElementUpdateArgs(item, ElementUpdateKind.Attributes, ElementUpdateWay.ByBackend, ProviderAttributes));
            }

            return di.links;
        }

        /// <summary>
        /// Returns the author value as text, or an empty string when there is none;
        /// CreateSameAuthor treats that empty string as having no author.
        /// </summary>
        internal static string GetAuthor(Artifact item)
        {
            if (item[AuthorAttributeType].Value != null)
            {
                return item[AuthorAttributeType].Value.ToString();
            }
            return "";
        }
    }
}
