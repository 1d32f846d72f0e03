/*
 * Builds GET requests for Yahoo's web search and site explorer endpoints and turns the XML replies
 * into ResultSet objects. The three entry points differ only in the endpoint path and in which
 * options they fill in. Each one delegates to InternalWebSearch, which appends a query-string
 * parameter for every option that is not at its default, fetches the reply and parses it with one
 * shared XmlSerializer. A reply that parses comes back with a non-null Result array, while one
 * that does not parse yields an empty ResultSet instead of an exception. Network and request
 * failures are logged and rethrown as BackendException.
 */
namespace Evderen.PExplorer.InternetSearchPlugin.YahooSearch {
    #region YAHOO! API STRUCTURE OBJECTS

    /// <summary>
    /// Root of the reply, in the urn:yahoo:srch namespace. The serializer collects each repeated
    /// Result element into the array and reads the three counts from attributes of the root
    /// element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:yahoo:srch")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="urn:yahoo:srch", IsNullable=false)]
    public class ResultSet {
        [System.Xml.Serialization.XmlElementAttribute("Result")]
        public WebPage[] Result;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="int")]
        public int totalResultsAvailable;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="int")]
        public int totalResultsReturned;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="int")]
        public int firstResultPosition;
    }
    
    /// <summary>
    /// One hit: each public field is filled from a child element of the same name, and Cache holds
    /// the nested cached-copy element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:yahoo:srch")]
    public class WebPage {
        public string Title;
        public string Summary;
        public string Url;
        public string ClickUrl;
        public string MimeType;
        public string ModificationDate;
        public CacheType Cache;
    }
  
    /// <summary>
    /// Details of the cached copy; Size is kept as the text that appears in the XML.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:yahoo:srch")]
    public class CacheType {
        public string Url;
        public string Size;
    }
    #endregion /YAHOO! API STRUCTURE OBJECTS


    internal class YahooSearchService {
        #region ATTRIBUTES AND METHODS RELATED TO YAHOO's API

        // Paths under the service's base address, which InternetSearchSettings.SearchServiceUrl names.
        private const string yahooSearchApiUrl = "WebSearchService/V1/webSearch";
        private const string yahooSiteExplorerApiUrl = "SiteExplorerService/V1/pageData";
        private const string yahooSiteExplorerInLinkApiUrl = "SiteExplorerService/V1/inlinkData";
        /// <summary>
        /// Sent as the appid parameter of every request, and replaced by *** when a failing URL is
        /// logged.
        /// </summary>
        private const string AppId = "YOUR_YAHOO_APP_ID";

        /// <summary>
        /// Number of results requested per call; it is also used to decide when the 1000-result cap
        /// is applied.
        /// </summary>
        public const int PageSize = 100;

        /// <summary>
        /// None adds no parameter; Domain and Subdomain add omit_inlinks=domain or
        /// omit_inlinks=subdomain.
        /// </summary>
        internal enum YahooOmitInlinks {
            None,
            Domain,
            Subdomain
        }
        #endregion /ATTRIBUTES AND METHODS RELATED TO YAHOO's API


        #region WEB SEARCH WEB SERVICES

        /// <summary>
        /// Built once for ResultSet and reused by every call, so no serializer is constructed per
        /// request.
        /// </summary>
        private static readonly System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(ResultSet));
        
        internal static ResultSet WebSearch(string query, string type, int start, string format, bool adultOk, bool similarOk, string language, string[] site) {
            return InternalWebSearch(yahooSearchApiUrl, query, type, start, format, adultOk, similarOk, language, YahooOmitInlinks.None, site, false, false);
        }

        internal static ResultSet SiteExplorerSearch(string query, int start, bool domainOnly) {
            // Type, format and language are empty, so those parameters are left out of the URL;
            // domainOnly becomes domain_only=1.
            return InternalWebSearch(yahooSiteExplorerApiUrl, query, "", start, "", false, false, "", YahooOmitInlinks.None, null, domainOnly, false);
        }

        internal static ResultSet SiteExplorerInLinkSearch(string query, int start, bool entireSite, YahooOmitInlinks omitInlinks) {
            // entireSite becomes entire_site=1, and omitInlinks picks the omit_inlinks value.
            return InternalWebSearch(yahooSiteExplorerInLinkApiUrl, query, "", start, "", false, false, "", omitInlinks, null, false, entireSite);
        }

        private static ResultSet InternalWebSearch(string apiUrl, string query, string type, int start, string format, bool adultOk, bool similarOk, string language, YahooOmitInlinks omitInlinks, string[] site, bool domainOnly, bool entireSite) {
            // Checked before any URL is built, so asking for more than 30 sites fails without a
            // network call.
            if (site != null && site.Length > 30) {
                throw new System.ArgumentException("Yahoo! can't accept more then 30 sites, sorry");
            }

            string sites = ArrayToGetParams(site);
            // Create request url
            System.Text.StringBuilder url = new System.Text.StringBuilder(Properties.InternetSearchSettings.Default.SearchServiceUrl + apiUrl);
            url.Append("?");
            // Only the query is URL-encoded, as UTF-8, and appid always comes first after the
            // question mark.
            url.Append(string.Format("appid={0}&query={1}", AppId, System.Web.HttpUtility.UrlEncode(query, System.Text.Encoding.UTF8)));

            if (!string.IsNullOrEmpty(type)) {
                url.Append("&type=").Append(type);
            }

            url.Append("&results=").Append(PageSize);
            // start is passed through unchanged, and results is fixed at PageSize.
            url.Append("&start=").Append(start);

            if (!string.IsNullOrEmpty(format)) {
                url.Append("&format=").Append(format);
            }
            if (adultOk) {
                url.Append("&adult_ok=1");
            }
            if (similarOk) {
                url.Append("&similar_ok=1");
            }
            if (!string.IsNullOrEmpty(language)) {
                url.Append("&language=").Append(language);
            }
            if (omitInlinks == YahooOmitInlinks.Domain) {
                url.Append("&omit_inlinks=domain");
            }
            if (omitInlinks == YahooOmitInlinks.Subdomain) {
                url.Append("&omit_inlinks=subdomain");
            }
            if (domainOnly) {
                url.Append("&domain_only=1");
            }
            if (entireSite) {
                url.Append("&entire_site=1");
            }

            if (!string.IsNullOrEmpty(sites)) {
                url.Append(sites);
            }

            // Retrieve and parse results
            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest) System.Net.WebRequest.Create(url.ToString());
            try {
                using (System.Net.HttpWebResponse response = (System.Net.HttpWebResponse) request.GetResponse()) {
                    using (System.IO.Stream respStream = response.GetResponseStream()) {
                        // The whole body is read into a string first so that the raw text can be
                        // logged if it fails to parse.
                        System.IO.StreamReader reader = new System.IO.StreamReader(respStream);
                        string responseStr = reader.ReadToEnd();
                        try {
                            ResultSet yahooResults = (ResultSet) serializer.Deserialize(new System.IO.StringReader(responseStr));
                            if (yahooResults.Result == null) yahooResults.Result = new WebPage[] {}; //unify to 0, as other have null or 0
                            // Example: start 950 gives 950 + 100 = 1050, so a reported total of
                            // 5000 becomes 1000; at start 100 the total is left as reported.
                            if (start + PageSize >= 1000 && yahooResults.totalResultsAvailable > 1000) {
                                yahooResults.totalResultsAvailable = 1000; //imposed by y!
                            }
                            return yahooResults;
                        }
                        catch(System.InvalidOperationException ex) {
                            Core.Util.Logging.Warning(ex, "Can't deserialize Y! results: " + responseStr);
                            // A parse failure gives an empty page with all counts at zero rather
                            // than an exception.
                            return new ResultSet { Result = new WebPage[] {} };
                        }
                    }
                }
            }
            catch (System.Net.WebException e) {
                // A WebException covers failed connections and error HTTP statuses; the URL is
                // logged with the app id masked, then the error is wrapped.
                Core.Util.Logging.Warning(e, "Error querying Y!" + url.ToString().Replace(AppId, "***"));
                throw new Core.BackendInterfaces.BackendException("Error retrieveing search results", e);
            }
            catch (System.InvalidOperationException e) {
                // Handles InvalidOperationException raised while sending the request or reading
                // the reply; parse errors never reach here because the inner catch handles them.
                Core.Util.Logging.Error(e);
                throw new Core.BackendInterfaces.BackendException("Error retrieveing search results", e);
            }
            catch (System.NotSupportedException e) {
                Core.Util.Logging.Error(e);
                throw new Core.BackendInterfaces.BackendException("Error retrieveing search results", e);
            }
        }


        /// <summary>
        /// Turns site names into repeated site parameters: ["a.com", "b.org"] gives
        /// "&amp;site=a.com&amp;site=b.org", and null or an empty array gives an empty string.
        /// </summary>
        internal static string ArrayToGetParams(string[] param) {
            if (param == null || param.Length == 0) return "";
            string strParam = string.Join("&site=", param);
            return "&site=" + strParam;
        }

        #endregion /WEB SEARCH WEB SERVICES
    }
}
