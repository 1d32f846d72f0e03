/*
 * The user's server cloud options, shaped like TCSettings: typed properties over the store of
 * ApplicationSettingsBase, one synchronized instance through Default. The sort mode default must be
 * a SortOrder string and the action default a server command text.
 */
namespace Evderen.PExplorer.TagCloudPlugin.Properties {

    internal sealed class SCSettings : global::System.Configuration.ApplicationSettingsBase {

        /// <summary>
        /// Created once, when the class is first used, and wrapped with
        /// ApplicationSettingsBase.Synchronized so indexer reads and writes are thread-safe; the
        /// code shown reaches it only through Default.
        /// </summary>
        private static SCSettings defaultInstance = ((SCSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new SCSettings())));

        public static SCSettings Default {
            get {
                return defaultInstance;
            }
        }

        /// <summary>
        /// User-scoped: a changed value is kept per user once Save is called on the instance, and
        /// until a value is stored, or after Reset, the attribute text "100" is converted to int as
        /// the default.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int SCDefaultTagLimit {
            get {
                // The indexer key must match the property name exactly; the stored object is
                // unboxed to int, so a value of any other type in the store throws
                // InvalidCastException.
                return ((int)(this["SCDefaultTagLimit"]));
            }
            set {
                this["SCDefaultTagLimit"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Frequency Down")]
        public string SCDefaultSortMode {
            get {
                // The stored string comes back unchecked; nothing here keeps it among the sort
                // names the rest of the program can parse.
                return ((string)(this["SCDefaultSortMode"]));
            }
            set {
                this["SCDefaultSortMode"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public int SCServersDepth {
            get {
                return ((int)(this["SCServersDepth"]));
            }
            set {
                this["SCServersDepth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("40")]
        public int SCMaxPagesToAnalyze {
            get {
                return ((int)(this["SCMaxPagesToAnalyze"]));
            }
            set {
                this["SCMaxPagesToAnalyze"] = value;
            }
        }

        /// <summary>
        /// The key keeps the same spelling as the property name, so a rename must change both
        /// together or the lookup fails.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Add server to search")]
        public string SCDefaultrAction {
            get {
                return ((string)(this["SCDefaultrAction"]));
            }
            set {
                this["SCDefaultrAction"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("12")]
        public int SCMinTagSize {
            get {
                return ((int)(this["SCMinTagSize"]));
            }
            set {
                this["SCMinTagSize"] = value;
            }
        }

        /// <summary>
        /// Nothing here keeps SCMinTagSize at or below this value, or keeps either size positive.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("32")]
        public int SCMaxTagSize {
            get {
                return ((int)(this["SCMaxTagSize"]));
            }
            set {
                this["SCMaxTagSize"] = value;
            }
        }

        /// <summary>
        /// Like the other integers, any int is accepted; no range is enforced when the value is
        /// set.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("500")]
        public int SCTagsUpperBound {
            get {
                return ((int)(this["SCTagsUpperBound"]));
            }
            set {
                this["SCTagsUpperBound"] = value;
            }
        }
    }
}
