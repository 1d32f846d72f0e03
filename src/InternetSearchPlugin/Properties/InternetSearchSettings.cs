/*
 * Holds the base address of the search web service. The default is the address the plugin always
 * used; a user (or a test) points it at another server, e.g. a local stand-in, by setting it.
 */
namespace Evderen.PExplorer.InternetSearchPlugin.Properties {

    public sealed class InternetSearchSettings : global::System.Configuration.ApplicationSettingsBase {

        private static InternetSearchSettings defaultInstance = ((InternetSearchSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new InternetSearchSettings())));

        public static InternetSearchSettings Default {
            get {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Ends with "/"; the request paths (WebSearchService/V1/webSearch, ...) are appended to it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://search.yahooapis.com/")]
        public string SearchServiceUrl {
            get {
                return ((string)(this["SearchServiceUrl"]));
            }
            set {
                this["SearchServiceUrl"] = value;
            }
        }
    }
}
