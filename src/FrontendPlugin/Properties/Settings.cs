/*
 * The user's settings of the common views: how many children the navigator shows before the pager
 * (Pimpochka), how many more each pager step shows, and the search type last chosen in the
 * address bar.
 */
namespace Evderen.PExplorer.FrontendPlugin.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the instance so that each read and write from different threads takes
        /// a lock. The instance is built once, when the class is first used.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        /// <summary>
        /// All callers share this one instance, so a value set through it is seen everywhere at
        /// once. The value outlasts the session only if Save is called on it.
        /// </summary>
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// The setting is user-scoped, so each user has their own stored value. 10 is used until a
        /// value is saved.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int PimpochkaDefaultElements {
            get {
                return ((int)(this["PimpochkaDefaultElements"]));
            }
            set {
                this["PimpochkaDefaultElements"] = value;
            }
        }
        
        /// <summary>
        /// The setter takes any int, and nothing here rejects a zero or negative step.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int PimpochkaStep {
            get {
                return ((int)(this["PimpochkaStep"]));
            }
            set {
                this["PimpochkaStep"] = value;
            }
        }
        
        /// <summary>
        /// The default text applies only while no user value is stored. The setter does not check
        /// the name against any list of search types.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Web search")]
        public string DefaultSearchType {
            get {
                return ((string)(this["DefaultSearchType"]));
            }
            set {
                this["DefaultSearchType"] = value;
            }
        }
    }
}
