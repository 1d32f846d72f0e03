/*
 * The plugin's user settings. BookmarksFile names the Netscape bookmarks file the plugin shows
 * and edits; left empty (the default) FavoritesManager takes bookmarks.html of the Firefox
 * profile folder.
 */
namespace Evderen.PExplorer.FirefoxFavoritesPlugin.Properties {
    
    
    internal sealed class FirefoxFavoritesSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static FirefoxFavoritesSettings defaultInstance = ((FirefoxFavoritesSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new FirefoxFavoritesSettings())));
        
        public static FirefoxFavoritesSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BookmarksFile {
            get {
                return ((string)(this["BookmarksFile"]));
            }
            set {
                this["BookmarksFile"] = value;
            }
        }
    }
}
