/*
 * The plugin's user settings, shown on its options page. DocumentsOnly keeps only results that
 * DocumentStrategy supports; RestrictSameFolder makes a "Same folder" search list only the files
 * of exactly that folder.
 */
namespace Evderen.PExplorer.DesktopSearchPlugin.Properties {
    
    
    internal sealed class DesktopSearchSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static DesktopSearchSettings defaultInstance = ((DesktopSearchSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new DesktopSearchSettings())));
        
        public static DesktopSearchSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DocumentsOnly {
            get {
                return ((bool)(this["DocumentsOnly"]));
            }
            set {
                this["DocumentsOnly"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool RestrictSameFolder {
            get {
                return ((bool)(this["RestrictSameFolder"]));
            }
            set {
                this["RestrictSameFolder"] = value;
            }
        }
    }
}
