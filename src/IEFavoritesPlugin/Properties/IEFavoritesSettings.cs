/*
 * The plugin's user settings. FavoritesFolder names the folder of .url files the plugin shows
 * and edits; left empty (the default) it is the user's Favorites folder.
 */
using System;

namespace Evderen.PExplorer.IEFavoritesPlugin.Properties {
    
    
    internal sealed class IEFavoritesSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static IEFavoritesSettings defaultInstance = ((IEFavoritesSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new IEFavoritesSettings())));
        
        public static IEFavoritesSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FavoritesFolder {
            get {
                string folder = ((string)(this["FavoritesFolder"]));
                return string.IsNullOrEmpty(folder) ? Environment.GetFolderPath(Environment.SpecialFolder.Favorites) : folder;
            }
            set {
                this["FavoritesFolder"] = value;
            }
        }
    }
}
