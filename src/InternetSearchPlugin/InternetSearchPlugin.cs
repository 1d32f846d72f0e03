/*
 * Exposes web search as graph artifacts. Search folders list result pages fetched a page at a time
 * from YahooSearchService. Each page offers child folders for inbound links, outbound links and
 * same-domain results, plus query-scoped versions of these under a search folder. Reading html,
 * file, plain text and similar attributes of a page calls ReloadPage. ReloadPage downloads the URI
 * when nothing has been stored yet or a reload is forced. It stores html, or for office documents
 * a temp file and extracted text, as attributes on the artifact, then notifies the graph. Paged
 * listing caches the total result count on each folder, so later pages and count queries can stop
 * without calling the service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Serialization;
using Evderen.PExplorer.Collections;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Impl;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.HTMLParser;
using Evderen.PExplorer.DocumentManager;
using Evderen.PExplorer.InternetSearchPlugin.YahooSearch;
using RelationType = Evderen.PExplorer.Core.Graph.RelationType;


namespace Evderen.PExplorer.InternetSearchPlugin {
    /// <summary>
    /// Every interface member is implemented explicitly, so it can only be reached through an
    /// interface reference. The exceptions are the public GetAttributes(Element) and the static
    /// members.
    /// </summary>
    public class InternetSearchPlugin : Plugin, ArtifactProviderNatural, ArtifactProviderNaturalPaged, ArtifactTypesProvider, ArtifactCreator, ArtifactDeleter, RelationProvider,AttributeProvider, IDisposable {
        #region Members

        /// <summary>
        /// Name reported through Plugin.PluginName.
        /// </summary>
        private const string pluginName = "EVDEREN::InternetMagician";
        public static readonly ArtifactType ArtifactTypeSearchFolder = ArtifactType.ForName("EVDEREN::P-Navigator::Query");
        public static readonly ArtifactType ArtifactTypePage = ArtifactType.ForName("EVDEREN::P-Navigator::Page");
        public static readonly ArtifactType ArtifactTypeOutLink = ArtifactType.ForName("EVDEREN::P-Navigator::OutgoingLink");
        public static readonly ArtifactType ArtifactTypeInLink = ArtifactType.ForName("EVDEREN::P-Navigator::IncomingLink");
        public static readonly ArtifactType ArtifactTypeSimilarPages = ArtifactType.ForName("EVDEREN::P-Navigator::SimilarPages");
        public static readonly ArtifactType ArtifactTypeSameDomain = ArtifactType.ForName("EVDEREN::P-Navigator::SameDomain");

        /// <summary>
        /// Query-scoped variants of the inbound, outbound and same-domain folders. GetConnected
        /// creates them only under a page that has a search folder ancestor. Their queries combine
        /// that folder's name with the link or site restriction.
        /// </summary>
        public static readonly ArtifactType ArtifactTypeOutLinkSearch = ArtifactType.ForName("EVDEREN::P-Navigator::OutgoingLinkSearch");
        public static readonly ArtifactType ArtifactTypeInLinkSearch = ArtifactType.ForName("EVDEREN::P-Navigator::IncomingLinkSearch");
        public static readonly ArtifactType ArtifactTypeSameDomainSearch = ArtifactType.ForName("EVDEREN::P-Navigator::SameDomainSearch");

        /// <summary>
        /// Shared zero-length result for paged requests with nothing left. Callers can tell "no
        /// more results" from the null returned for types this provider does not page.
        /// </summary>
        private readonly Artifact[] emptyPage = new Artifact[0];
        /// <summary>
        /// Membership list used by AppliesTo and returned by GetArtifactTypes.
        /// </summary>
        private static readonly ArtifactType[] artifactTypes = {
                                                                   ArtifactTypeSearchFolder, ArtifactTypePage, ArtifactTypeOutLink, ArtifactTypeInLink, ArtifactTypeSimilarPages, ArtifactTypeSameDomain, 
                                                                   ArtifactTypeOutLinkSearch, ArtifactTypeInLinkSearch, ArtifactTypeSameDomainSearch
                                                               };

        /// <summary>
        /// These relation types are advertised and checked by AppliesTo. The relations GetConnected
        /// actually attaches use RelationType.Natural.
        /// </summary>
        private static readonly RelationType linkRelationType = RelationType.ForName("EVDEREN::InternetMagician::OutgoingLink");
        private static readonly RelationType inLinkRelationType = RelationType.ForName("EVDEREN::InternetMagician::IncomingLink");
        private static readonly RelationType similarRelationType = RelationType.ForName("EVDEREN::InternetMagician::SimilarPage");
        private static readonly RelationType sponsoredRelationType = RelationType.ForName("EVDEREN::InternetMagician::SponsoredLink");

        private static readonly RelationType[] relationTypes = {
                                                                  linkRelationType,inLinkRelationType,similarRelationType,sponsoredRelationType
                                                              };
        /// <summary>
        /// Attribute types come from the shared registry through GetOrCreate, so every plugin that
        /// asks for the same name works with the same registered type.
        /// </summary>
        private static readonly AttributeType dateUpdatedAttribute = AttributeTypesRegistry.Instance.GetOrCreate("DateUpdated", "DateTime",false,false, true);
        private static readonly AttributeType descriptionAttribute = AttributeTypesRegistry.Instance.GetOrCreate("Description", "string");
        private static readonly AttributeType yahooClickUrlAttribute = AttributeTypesRegistry.Instance.GetOrCreate("YahooClickUrl", "string");
        private static readonly AttributeType mimeTypeAttribute = AttributeTypesRegistry.Instance.GetOrCreate("MimeType", "string",false,false);
        private static readonly AttributeType requestStatusAttribute = AttributeTypesRegistry.Instance.GetOrCreate("RequestStatus", "string");
        private static readonly AttributeType webExceptionStatusAttribute = AttributeTypesRegistry.Instance.GetOrCreate("WebExceptionStatus", "string");
        private static readonly AttributeType htmlAttribute = AttributeTypesRegistry.Instance.GetOrCreate("html", "string");
        private static readonly AttributeType officeDocumentFlagAttribute = AttributeTypesRegistry.Instance.GetOrCreate("officeDocumentFlag", "bool");
        private static readonly AttributeType fileAttribute = AttributeTypesRegistry.Instance.GetOrCreate("File", "string");
        private static readonly AttributeType plainTextAttribute = AttributeTypesRegistry.Instance.GetOrCreate("PlainText", "string",true,false);
        private static readonly AttributeType metaDescriptionAttribute = AttributeTypesRegistry.Instance.GetOrCreate("MetaDescription", "string", false, false);
        private static readonly AttributeType iconAttribute = AttributeTypesRegistry.Instance.GetOrCreate("Display.Icon", "string");
        private static readonly AttributeType dateVisitedAttribute = AttributeTypesRegistry.Instance.GetOrCreate("DateVisited", "DateTime", true, false);
        /// <summary>
        /// Per-folder cache of the total result count, used by both paging members. It is not in
        /// attrTypes, so GetAttributes does not advertise it and reload notifications do not list
        /// it.
        /// </summary>
        private static readonly AttributeType searchResultCountAttribute = AttributeTypesRegistry.Instance.GetOrCreate("Evderen.SearchResultCount", "int", false, false);
        
        
        /// <summary>
        /// Advertised by GetAttributes, and passed as the changed attribute set in the notification
        /// ReloadPage sends after a successful fetch.
        /// </summary>
        private static readonly AttributeType[] attrTypes = {
                                                   dateUpdatedAttribute,
                                                   descriptionAttribute,
                                                   yahooClickUrlAttribute,
                                                   mimeTypeAttribute,
                                                   htmlAttribute,
                                                   dateVisitedAttribute,
                                                   officeDocumentFlagAttribute,
                                                   plainTextAttribute,
                                                   metaDescriptionAttribute,
                                                   fileAttribute,
                                                   requestStatusAttribute,
                                                   iconAttribute,
                                                   webExceptionStatusAttribute,
                                               };
        #endregion

        #region Properties - Getters/ Setters

        /// <summary>
        /// Static accessor that returns the same type as ArtifactTypeSearchFolder.
        /// </summary>
        public static ArtifactType artifactTypeSearchFolder {
            get { return ArtifactTypeSearchFolder; }
        }

        ArtifactType[] ArtifactTypesProvider.GetArtifactTypes() {
            return artifactTypes;
        }

        #endregion


        
        private static string MakeSearchUri(string searchName) {
            return SearchPrefix + searchName;
        }


        #region Plugin Members

        /// <summary>
        /// GetSameDomainUri and GetInboundUri repeat this prefix literally, so changing it means
        /// changing those builders too.
        /// </summary>
        private const string SearchPrefix = "yahoo-search://";

        string Plugin.PluginName {
            get { return pluginName; }
        }

        /// <summary>
        /// Claims an artifact or relation whose type is in this plugin's lists. Array.IndexOf
        /// compares with Equals, so any equal type matches, not only these exact instances.
        /// </summary>
        bool Plugin.AppliesTo(Element item) {
            var artifact = item as Artifact;
            if (artifact != null && Array.IndexOf(artifactTypes, artifact.Type) >= 0) {
                return true;
            }
            var relation = item as Relation;
            if (relation != null && Array.IndexOf(relationTypes, relation.Type) >= 0) {
                return true; 
            }
            return false;
        }

        Command[] Plugin.GetAvailableCommands(Element item) {
            return ProjectGraph.EmptyCommands;
        }

        #endregion

        #region RelationProvider Members

        /// <summary>
        /// Relations cannot be created through this plugin.
        /// </summary>
        Relation RelationProvider.CreateRelation(Artifact source, Artifact dest, RelationType type) {
            throw new NotSupportedException();
        }

        RelationType[] RelationProvider.GetRelationTypes() {
            return relationTypes;
        }

        RelationType[] RelationProvider.GetRelationTypes(Artifact source, Artifact dest) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// No stored relations are reported. The relations that exist are the Natural ones attached
        /// to artifacts built in GetConnected.
        /// </summary>
        Relation[] RelationProvider.GetRelations(Artifact item) {
            return ProjectGraph.EmptyRelations;
        }

        Relation[] RelationProvider.GetSubtreeRelations(Artifact item) {
            throw new NotImplementedException();
        }
        #endregion

        #region AttributeProvider Members
        AttributeType[] AttributeProvider.GetAttributes() {
            return attrTypes;
        }

        /// <summary>
        /// Non-Page artifacts answer only the html attribute. They forward it recursively to their
        /// parent until a Page or a parentless artifact is reached, e.g. an outbound-link folder
        /// returns its page's html. Pages answer only the five content attributes. They call
        /// ReloadPage first, so a page that was never fetched causes a network request on the
        /// caller's thread. Every other combination returns null.
        /// </summary>
        object AttributeProvider.GetAttributeValue(Element item, AttributeType attributeType) {
            if (!(item is Artifact)) {
                return null;
            }
            var art = item as Artifact;
            if (art.Type != ArtifactTypePage) {
                if (attributeType.Name == "html") {
                    if (art.Parent == null) {
                        return null;
                    }
                    return ((AttributeProvider)this).GetAttributeValue(art.Parent, attributeType);
                }
                return null;
            }
            if (attributeType == htmlAttribute
                    || attributeType == officeDocumentFlagAttribute
                    || attributeType == fileAttribute
                    || attributeType == dateUpdatedAttribute
                    || attributeType == plainTextAttribute
               )
            {
                ReloadPage(art,false);
                return art[attributeType].Value;
            }
            return null;
        }

        /// <summary>
        /// Fetches a Page over HTTP when it has no stored content or forceReload is set, and stores
        /// the results as attributes. Returns the html attribute value. On any failure it returns
        /// whatever html was stored before, which may be AttributeValue.Empty. Non-Page artifacts
        /// throw InvalidOperationException.
        /// </summary>
        internal static AttributeValue ReloadPage(Artifact item,bool forceReload) {
            if (item.Type != ArtifactTypePage) {
                throw new InvalidOperationException("Reload only Pages pls");
            }
            AttributeValue htmlattribute = item[htmlAttribute];
            AttributeValue fileattribute = item[fileAttribute];
            object isofficedocval = item[officeDocumentFlagAttribute].Value;
            bool isOfficeDocument = isofficedocval != null && (bool)isofficedocval;
            
            // Counts as visited only when the content matching the stored kind is present (html
            // for web pages, file for office documents) and DateUpdated is set. For example, a
            // page holding html but no DateUpdated is fetched again.
            bool hasAlreadyBeenVisited = (htmlattribute.Value != null && !isOfficeDocument || fileattribute.Value != null && isOfficeDocument) && !item[dateUpdatedAttribute].Equals(AttributeValue.Empty);
            DateTime lastVisit = DateTime.MinValue;
            // A DateUpdated value that is not a DateTime cannot be used for a conditional request.
            // The page is then treated as unvisited and fetched in full.
            try {
                if (hasAlreadyBeenVisited) {
                    lastVisit = (DateTime)item[dateUpdatedAttribute].Value;
                }
            } catch (InvalidCastException e) {
                Logging.Info(e, "Strange last dateUpdated: " + item[dateUpdatedAttribute].Value);
                hasAlreadyBeenVisited = false;
            }

            if (!hasAlreadyBeenVisited || forceReload) {
                Logging.Debug("Requesting page: " + item.Uri);
                HttpWebRequest httpWebRequest;
                try {
                    httpWebRequest = (HttpWebRequest)WebRequest.Create(item.Uri);
                } catch (UriFormatException e) {
                    var requeststatus = new AttributeValue(requestStatusAttribute, HttpStatusCode.NotFound);
                    item[requestStatusAttribute] = requeststatus;
                    Logging.Error(e, "Bad URL: " + item.Uri);
                    return htmlattribute;
                }
                httpWebRequest.AllowAutoRedirect = true;
                httpWebRequest.MaximumAutomaticRedirections = 10;
                
                // A conditional request happens only when a page is both visited and
                // force-reloaded. The server's 304 reply arrives as a WebException and is handled
                // below.
                if (hasAlreadyBeenVisited) {
                    httpWebRequest.IfModifiedSince = lastVisit;
                    
                }
                HttpWebResponse httpWebResponse = null;
                int len = 0;

                try {

                    // GetResponse throws WebException for error statuses such as 404 or 304, so
                    // everything after it runs only for a successful response.
                    httpWebResponse = httpWebRequest.GetResponse() as HttpWebResponse;
                    if (httpWebResponse == null) {
                        return htmlattribute;
                    }
                    var requeststatus = new AttributeValue(requestStatusAttribute, httpWebResponse.StatusCode.ToString());
                    item[requestStatusAttribute] = requeststatus;
                   

                    Stream istream = httpWebResponse.GetResponseStream();
                    if (istream == null) {
                        return htmlattribute;
                    }
                    var mimeType = new AttributeValue(mimeTypeAttribute, httpWebResponse.ContentType);
                 item[mimeTypeAttribute] = mimeType;
                    // ContentLength is the header value, -1 when the server sends none. It is
                    // handed to ReadFully unchanged.
                    len = (int)httpWebResponse.ContentLength;
                    Logging.Info("Downloading document(" + len + " bytes): " + item.Uri);
                    byte[] content = HTMLParser.HTMLParser.ReadFully(istream, len);
                    Logging.Info("Finished downloading document(" + len + " bytes): " + item.Uri);
                    
                    // Only the first 400 bytes are given to the signature check, which decides
                    // between the office-document path and the html path. A shorter body is passed
                    // whole.
                    if (SignatureAnalyser.IsOfficeDocument(content.Take(400).ToArray())) {
                        item[officeDocumentFlagAttribute]=new AttributeValue(officeDocumentFlagAttribute,true);
                        // The file name is the random part of Path.GetRandomFileName with the
                        // URI's extension appended. The document strategy is also chosen from the
                        // URI, so the extension matters for both saving and text extraction.
                        string filePath = item.Uri;
                        string extension = UriUtility.GetExtension(item.Uri);
                        filePath = Path.GetRandomFileName();
                        filePath = Path.GetFileNameWithoutExtension(filePath) + extension;
                        filePath = SaveFileToTemp(filePath, content);

                        fileattribute = new AttributeValue(fileAttribute, filePath);
                        item[fileAttribute]=fileattribute;
                        Logging.Info("Extracting text from document:" + item.Uri);
                        // The html attribute receives the document's html with links, so
                        // outbound-link extraction works for office documents as well as web
                        // pages.
                        DocumentStrategy documentStrategy = DocumentStrategy.DocumentStrategyFromUri(item.Uri);
                        DocumentInfo documentInfo = documentStrategy.GetDocumentInfo(filePath);
                        
                        string pText = documentInfo.plainText;
                        string htmlWithLinks = documentInfo.htmlWithLinks;
                        var plainText = new AttributeValue(plainTextAttribute, pText);
                        item[plainTextAttribute]= plainText;

                        htmlattribute = new AttributeValue(htmlAttribute, htmlWithLinks);
                        item[htmlAttribute] = htmlattribute;
                    } else {

                        // The body is decoded with the response's character set and stored. The
                        // plain text and meta description are then derived from that html.
                        string html = HTMLParser.HTMLParser.FromByteArray(content, httpWebResponse.CharacterSet);
                        htmlattribute = new AttributeValue(htmlAttribute, html);
                        item[htmlAttribute] = htmlattribute;
                        // Every page whose URI does not end in ".txt" has its icon attribute set
                        // to a null value. Pages ending in ".txt" keep the icon they had.
                        if (!item.Uri.EndsWith(".txt")) {
                            item[iconAttribute] = new AttributeValue(iconAttribute, null);
                        }
                        Logging.Info("Parsing text from page:" + item.Uri);
                        StrippedHTML stripHtml = HTMLParser.HTMLParser.StripHTML(html);
                        // Concatenating with "" converts the StrippedHTML result through its
                        // string conversion.
                        string plaintext = stripHtml + "";
                        var plainText = new AttributeValue(plainTextAttribute, plaintext);
                        item[plainTextAttribute] = plainText;
                        if (!String.IsNullOrEmpty(stripHtml.Description)) {
                            item[metaDescriptionAttribute] = new AttributeValue(metaDescriptionAttribute, stripHtml.Description);
                        }
                    }
                    // This stores the server's Last-Modified time, not the local visit time. A
                    // later conditional request sends it back as If-Modified-Since.
                    var dateUpdated = new AttributeValue(dateUpdatedAttribute, httpWebResponse.LastModified);
                    item[dateUpdatedAttribute] = dateUpdated;
                    
                } catch (ProtocolViolationException e) {
                    Logging.Error(String.Format("ProtocolViolationException: '{0}':{2}, {1}", e.Message, item.Uri, httpWebResponse != null ? httpWebResponse.StatusCode.ToString() : ""));

                    return htmlattribute;
                } catch (WebException e) {
                    // A WebException carries a response for HTTP error statuses. Without one (e.g.
                    // name resolution or timeout failures), the exception's own status goes to a
                    // separate attribute.
                    if (httpWebResponse == null) {
                        httpWebResponse = e.Response as HttpWebResponse;
                    }
                    if (httpWebResponse != null) {
                        var requeststatus = new AttributeValue(requestStatusAttribute, httpWebResponse.StatusCode.ToString());
                        item[requestStatusAttribute] = requeststatus;
                    } else {
                        var requeststatus = new AttributeValue(webExceptionStatusAttribute, e.Status.ToString());
                        item[webExceptionStatusAttribute] = requeststatus;
                    }
                    
                    // 304 means the stored html is still current, so it is returned as is.
                    if (httpWebResponse != null && httpWebResponse.StatusCode == HttpStatusCode.NotModified) {
                        Logging.Info(String.Format("Page not modified since {0}: {1}", lastVisit, item.Uri));
                        return htmlattribute;
                    } 
                    
                    Logging.Error(String.Format("WebException: '{0}':{2}, {1}", e.Message, item.Uri, httpWebResponse != null ? httpWebResponse.StatusCode.ToString() : ""));
                    return htmlattribute;
                } catch (IOException ex) {
                    Logging.Error(String.Format("IOException: '{0}':{2}, {1}", ex.Message, item.Uri, httpWebResponse != null ? httpWebResponse.StatusCode.ToString() : ""));
                    return htmlattribute;
                } finally {
                    if (httpWebResponse != null) {
                        httpWebResponse.Close();
                    }
                }

                // Listeners are told that every type in attrTypes may have changed, not only the
                // ones written on this fetch.
                if (item.Graph != null) {
                    item.Graph.Notifier.Notify(new ElementUpdateArgs(
                            item, ElementUpdateKind.Attributes,
                            ElementUpdateWay.CacheUpdate, attrTypes)
                        );
                }
            }
            return htmlattribute;

        }

        /// <summary>
        /// Writes into a per-day subfolder of the temp path, named "P-Navigator" followed by
        /// today's year-month-day, creating it on first use. Returns the full path. WriteAllBytes
        /// overwrites an existing file of the same name.
        /// </summary>
        private static string SaveFileToTemp(string fileName, byte[] bytes) {
            string tempDir = Path.GetTempPath();
            string todayDir = Path.Combine(tempDir, "P-Navigator" + DateTime.Now.ToString("yyyy-MM-dd"));
            if (!Directory.Exists(todayDir)) {
                Directory.CreateDirectory(todayDir);
            }
            tempDir = todayDir + Path.DirectorySeparatorChar;
            File.WriteAllBytes(tempDir + fileName, bytes);
            return tempDir + fileName;
        }

        void AttributeProvider.SetAttributeValue(Element item, AttributeType attributeType, Object value) {
        }


        public List<AttributeValue> GetAttributes(Element item) {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Editability is decided by the attribute type alone, whatever the element.
        /// </summary>
        bool AttributeProvider.IsReadOnly(Element item, AttributeType attributeType) {
            return !attributeType.CanEdit;
        }

        /// <summary>
        /// No fixed value lists are offered for any attribute.
        /// </summary>
        object[] AttributeProvider.GetAttributeTypeValues(AttributeType attr) {
            return null;
        }
        #endregion

        #region ArtifactProviderNatural Members

        Artifact[] ArtifactProviderNatural.GetConnected(Artifact item) {
            if (item.Type == ArtifactTypePage) {
                var symbolArt = new Artifact[] {
                    new Artifact(ArtifactTypeInLink.Name, "Inbound links", GetInboundUri(item)),
                    new Artifact(ArtifactTypeOutLink.Name, "Outbound links", GetOutboundUri(item)),
                    new Artifact(ArtifactTypeSameDomain.Name, "Same domain: " + UriUtility.GetHost(item.Uri), GetSameDomainUri(item))
                };
                symbolArt[0].Relations.Add(new Relation(RelationType.Natural.Name, item, symbolArt[0]));
                symbolArt[1].Relations.Add(new Relation(RelationType.Natural.Name, item, symbolArt[1]));
                var searchName = GetSearchFolderName(item);
                if (String.IsNullOrEmpty(searchName)) {
                    return symbolArt;
                }
                // GetSearchFolderName starts at the page itself, which is never a search folder,
                // so the name always comes from an ancestor.
                var arts2 = new Artifact[] {
                    new Artifact(ArtifactTypeInLinkSearch.Name, GetSearchFolderName(item)+" in inbound", GetInboundSearchUri(item)),
                    new Artifact(ArtifactTypeOutLinkSearch.Name, GetSearchFolderName(item)+" in outbound", GetOutboundSearchUri(item)),
                    new Artifact(ArtifactTypeSameDomainSearch.Name, GetSearchFolderName(item)+" in same domain", GetSameDomainSearchUri(item))
                };
                var allArts = new Artifact[symbolArt.Length + arts2.Length];
                symbolArt.CopyTo(allArts, 0);
                arts2.CopyTo(allArts, symbolArt.Length);
                return allArts;
            }
            if (item.Type == ArtifactTypeOutLink) {

                // When the folder has no parent, the folder itself goes to ReloadPage, which
                // throws because it is not a Page.
                var html = ReloadPage(item.Parent ?? item, false);
                // A page with no html yields null, meaning no children.
                if (html.Equals(AttributeValue.Empty)) {
                    return null;
                }
                string[] links = HTMLParser.HTMLParser.GetLinksDirty(html.Value.ToString(), "http://" + UriUtility.GetHost(item.Parent.Uri));
                links = Array.FindAll(links, x => x != item.Parent.Uri);
                var arts = Array.ConvertAll<string, Artifact>(links, s => new Artifact(ArtifactTypePage.Name, HttpUtility.UrlDecode(s), s));


                Array.ForEach(arts,
                              a => a[iconAttribute] = new AttributeValue(iconAttribute, GetIconName(a.Uri, a.Type.Name))
                            );
                return arts;
            }
            // Search-backed folders return null here. Their children come from the paged
            // GetConnected.
            return null;
        }


        
        private static string GetSameDomainSearchUri(Artifact item) {
            return SearchPrefix + GetSearchFolderName(item) + " site:" + UriUtility.GetHost(item.Uri);
        }

        private static string GetOutboundSearchUri(Artifact item) {
            return "outlink://" + GetSearchFolderName(item) + " " + item.Uri;
        }

        private static string GetInboundSearchUri(Artifact item) {
            return SearchPrefix + GetSearchFolderName(item) + " link:" + item.Uri;
        }

        private static string GetSameDomainUri(Artifact item) {
            return "yahoo-search://site:" + UriUtility.GetHost(item.Uri);
        }

        private static string GetOutboundUri(Artifact item) {
            return "outlink://" + item.Uri;
        }

        private static string GetInboundUri(Artifact item) {
            return "yahoo-search://link:" + item.Uri;
        }


        #endregion

        #region ArtifactProviderNaturalPaged Members

        /// <summary>
        /// Returns one page of results for search-backed folders and null for every other type.
        /// </summary>
        Artifact[] ArtifactProviderNaturalPaged.GetConnected(Artifact item, int page) {
            if (IsSearchFolder(item)) {
                // The cached count lets exhausted pages skip the service. With a page size of 10
                // and 25 cached results, page 2 is still fetched (25 < 20 is false), but page 3
                // returns empty (25 < 30).
                if (!item[searchResultCountAttribute].Equals(AttributeValue.Empty)) {
                    int totalResults = (int)item[searchResultCountAttribute].Value;
                    if (totalResults == 0 || totalResults < (page * YahooSearchService.PageSize)) {
                        return emptyPage;
                    }
                }
                string[] sites;
                string searchQuery=GetSearchQuery(item, out sites);
                // An empty query with no site restriction means there is nothing to search, e.g.
                // an outbound search whose page links only to its own domain.
                if (String.IsNullOrEmpty(searchQuery) && sites == null)
                {
                    return emptyPage;
                }
                int total;

                Artifact[] arts = GetSearchResult(item,searchQuery, page, out total, sites);
                // A page is last when it is short or holds at least the reported total. The total
                // is then made exact from the filtered count: page 2 holding 7 results with size
                // 10 gives 7 + 20 = 27. On pages that are not last, the service's estimate is
                // kept.
                bool isLast = arts.Length >= total || arts.Length <YahooSearchService.PageSize;
                arts = Array.FindAll(arts, x => x.Uri != item.Uri);
                if (isLast) {
                    total = arts.Length + (page * YahooSearchService.PageSize);
                }
                // Cached so GetConnectedCount and later pages can answer without another request.
                item[searchResultCountAttribute] = new AttributeValue(searchResultCountAttribute, total);
                return arts;

            } else {
                return null;
            }

        }

        /// <summary>
        /// Returns the name of the nearest search folder, starting with the item itself and walking
        /// up parents, or "" when there is none.
        /// </summary>
        private static string GetSearchFolderName(Artifact item) {
            for (Artifact a = item; a != null; a = a.Parent) {
                if (a.Type == ArtifactTypeSearchFolder) {
                    return a.Name;
                }
            }
            return "";
        }

        /// <summary>
        /// Folder types answered by web search. The plain outbound folder is not among them because
        /// its children come from page html; its query-scoped variant is.
        /// </summary>
        private static bool IsSearchFolder(Artifact item) {
            return item.Type == ArtifactTypeSearchFolder || item.Type == ArtifactTypeInLink || item.Type == ArtifactTypeSameDomain ||
                   item.Type == ArtifactTypeSameDomainSearch || item.Type == ArtifactTypeInLinkSearch || item.Type == ArtifactTypeOutLinkSearch;
        }

        /// <summary>
        /// Returns the query text and, through sites, an optional host restriction. A search
        /// folder's query is its own name. Inbound folders use a "link:" operator on the parent
        /// page's URI. Same-domain folders restrict to the parent's host. Unknown types throw
        /// NotImplementedException.
        /// </summary>
        private static string GetSearchQuery(Artifact item, out string[] sites) {
            sites = null;
            if (item.Type == ArtifactTypeSearchFolder) {
                return item.Name;
            }
            if (item.Type == ArtifactTypeInLink) {

                return "link:" + item.Parent.Uri;
            }
            if (item.Type == ArtifactTypeInLinkSearch) {
                return GetSearchFolderName(item) + " link:" + item.Parent.Uri;
            }
            // Restricts the search name to hosts the parent page links to, minus those that
            // UriUtility.IsSubdomain matches against this folder's URI. When no host remains it
            // returns "" with null sites, which callers treat as nothing to search.
            if (item.Type == ArtifactTypeOutLinkSearch) {
                
                sites = GetOutLinkDomains(item.Parent);
                if (sites != null) {
                    sites = Array.FindAll(sites,x=>!UriUtility.IsSubdomain(item.Uri,x));
                }
                if (sites == null || sites.Length==0) {
                    sites = null;
                    return "";
                }
                return GetSearchFolderName(item);
            }
            // An empty query with exactly one site is sent to GetSearchResult's site-explorer
            // branch.
            if (item.Type == ArtifactTypeSameDomain) {
                sites = new[] { UriUtility.GetHost(item.Parent.Uri) };
                return "";
            }
            if (item.Type == ArtifactTypeSameDomainSearch) {
                sites = new[] { UriUtility.GetHost(item.Parent.Uri) };
                return GetSearchFolderName(item);
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Collects distinct hosts of the page's links in order of first appearance. Links that do
        /// not parse as absolute URIs are skipped. Returns null when there is no html or no host.
        /// </summary>
        private static string[] GetOutLinkDomains(Artifact item) {
            AttributeValue val = item[htmlAttribute];
            // Stored html is used when present. ReloadPage is called only when nothing is stored.
            if (val.Equals(AttributeValue.Empty)) {
                val = ReloadPage(item,false);
            }

            if (val.Equals(AttributeValue.Empty)) {
                return null;
            }
            string[] links = HTMLParser.HTMLParser.GetLinksDirty(val.Value.ToString(), "http://" + UriUtility.GetHost(item.Uri));
            var hosts = new List<string>();
            foreach (string s in links) {
                Uri ur;
                if (!Uri.TryCreate(s, UriKind.Absolute, out ur)) {
                    continue;
                }
                if (!hosts.Contains(ur.Host)) {
                    hosts.Add(ur.Host);
                }
                // The check runs after adding, so the list stops at 30 hosts.
                if (hosts.Count >= 30) {
                    break;
                }
            }
            if (hosts.Count == 0) {
                return null;
            }
            return hosts.ToArray();
        }

        /// <summary>
        /// The paging size is the search service's, so page numbers here match its result offsets.
        /// </summary>
        int ArtifactProviderNaturalPaged.PageSize {
            get { return YahooSearchService.PageSize; }
        }

        /// <summary>
        /// Returns the cached int count when present. Otherwise it requests the first result page
        /// only to read the total, discards the results and caches the total. Unlike the paged
        /// GetConnected, this total is not reduced by the self-link filter. Pages and outbound
        /// folders report 0. Other types throw NotImplementedException.
        /// </summary>
        int ArtifactProviderNaturalPaged.GetConnectedCount(Artifact item) {
            if (IsSearchFolder(item)) {
                if (!item[searchResultCountAttribute].Equals(AttributeValue.Empty)) {
                    AttributeValue totalResultsAttr = item[searchResultCountAttribute];
                    if (totalResultsAttr.Value is int) {
                        return (int)totalResultsAttr.Value;
                    }
                }
                int total;
                string[] sites;
                GetSearchResult(item, GetSearchQuery(item, out sites), 0, out total, sites);
                item[searchResultCountAttribute] = new AttributeValue(searchResultCountAttribute, total);
                return total;
            }
            if (item.Type == ArtifactTypePage) {
                return 0;
            }
            if (item.Type == ArtifactTypeOutLink) {
                return 0;
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Chooses one of three service calls and returns the results as Page artifacts under
        /// parent. Total receives the service's available-result count, or 0 when there is nothing
        /// to search.
        /// </summary>
        private static Artifact[] GetSearchResult(Artifact parent, string query, int page, out int total,string[] sites) {
            Logging.Info(String.Format("Websearch[{1}]: {0}", query, page));

            if (query == "" && sites==null) {
                total = 0;
                return new Artifact[] { };
            }
            bool siteExplorerQuery = false;
            bool siteExplorerInLink = false;
            // A single site with no query, as from a same-domain folder, becomes a site-explorer
            // listing of that host.
            if (String.IsNullOrEmpty(query) && sites!=null && sites.Length==1) {
                // siteexplorer query
                siteExplorerQuery = true;
                query = sites[0];
            }
            if (query != null && query.StartsWith("link:") && sites == null) {
                // siteexplorer inlink search
                query = query.Replace("link:", "");
                siteExplorerInLink = true;
            }
            string sitescheck = YahooSearchService.ArrayToGetParams(sites);

            Logging.Info(String.Format("Websearch actual[SE:{1}/{2}]: {0}, sites: {3}", query, siteExplorerQuery, siteExplorerInLink, sitescheck));  
            
            // Result offsets are 1-based: page 0 starts at 1, and page 2 starts at 21 with a page
            // size of 10.
            int start = page * YahooSearchService.PageSize + 1;

            ResultSet set = siteExplorerQuery ? YahooSearchService.SiteExplorerSearch(query, start, false) : 
                siteExplorerInLink ? YahooSearchService.SiteExplorerInLinkSearch(query, start, false, YahooSearchService.YahooOmitInlinks.Subdomain) :
                YahooSearchService.WebSearch(query, "", start, "", false, false, "", sites);

            Logging.Info(String.Format("Websearch[{1}] results: {0}: {2}", query, page, set.totalResultsReturned));
            total = set.totalResultsAvailable;
            return Array.ConvertAll(set.Result, x => ResultToArtifact(x, parent));
        }

        /// <summary>
        /// The icon depends on the document strategy chosen from the URI, e.g. by its extension.
        /// </summary>
        private static string GetIconName(string uri, string type) {
            DocumentStrategy documentStrategy = DocumentStrategy.DocumentStrategyFromUri(uri);
            return documentStrategy.GetIconName(type);
        }


       
        /// <summary>
        /// Builds a Page artifact from one search hit. It joins the parent's graph so ReloadPage
        /// can later notify it. ModificationDate is read as Unix time. A null parent throws
        /// ArgumentNullException.
        /// </summary>
        private static Artifact ResultToArtifact(WebPage searchResult, Artifact parent) {
            if (parent == null) {
                throw new ArgumentNullException();
            }
            var art = new Artifact(
                ArtifactTypePage.Name,
                CleanString(searchResult.Title),
                searchResult.Url);
            art.Graph = parent.Graph;
            art[descriptionAttribute] = new AttributeValue(descriptionAttribute, CleanString(searchResult.Summary));
            art[yahooClickUrlAttribute] = new AttributeValue(yahooClickUrlAttribute, searchResult.ClickUrl);
            art[mimeTypeAttribute] = new AttributeValue(mimeTypeAttribute, searchResult.MimeType);
            art[dateUpdatedAttribute] = new AttributeValue(dateUpdatedAttribute, DateTimeUtility.UnixToDateTime(searchResult.ModificationDate));
            art[iconAttribute] = new AttributeValue(iconAttribute, GetIconName(art.Uri, art.Type.Name));
            return art;
        }

        /// <summary>
        /// Null or empty input gives "". Because "&amp;amp;" is replaced last, "&amp;amp;lt;"
        /// becomes "&amp;lt;" rather than "&lt;".
        /// </summary>
        private static string CleanString(string source) {
            if (String.IsNullOrEmpty(source))
            {
                return "";
            }
            source = source.Replace("&gt;", ">");
            source = source.Replace("&lt;", "<");
            source = source.Replace("&amp;", "&");
            source = source.Replace("&apos", " ");
            source = source.Replace("&quot", " ");

            return source;
        }

        #endregion

        #region ArtifactCreator Members

        Artifact ArtifactCreator.Create(string newName, ArtifactType type, string uri, Artifact after, RelationType conectionType, Dictionary<string, object> attributes) {
            if (type != ArtifactTypeSearchFolder) {
                throw new NotSupportedException("Create only Searches at this level");
            }
            newName = Regex.Replace(newName, @"\s{2,}", " ").Trim();
            return new Artifact(type.Name, newName, MakeSearchUri(newName));
        }

        #endregion

        #region ArtifactDeleter Members

        void ArtifactDeleter.Delete(Artifact item) {
        }

        #endregion



        /// <summary>
        /// FilterThread is reached through a static member, so disposing this plugin disposes it
        /// for every user of DocumentManager.IFilter.
        /// </summary>
        void IDisposable.Dispose() {
            DocumentManager.IFilter.FilterThread.Dispose();
        }

        
        
    }

}
