/*
 * Holds a user's tag cloud options as typed properties over the string-keyed store of
 * ApplicationSettingsBase. Each getter reads its value by key and casts it, and each setter writes
 * it back. If a user has no stored value, the string in the default attribute is converted to the
 * property's type. All callers share one synchronized instance through Default. Values change only
 * in memory until Save on the base class is called. None of the setters check ranges or the
 * relation between values.
 */
namespace Evderen.PExplorer.TagCloudPlugin.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "" +
            "9.0.0.0")]
    internal sealed class TCSettings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the single instance so that reads and writes from several threads are
        /// serialized on it; every caller of Default therefore shares this state.
        /// </summary>
        private static TCSettings defaultInstance = ((TCSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new TCSettings())));
        
        public static TCSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// The default attribute holds text that is parsed into the property's type, for example
        /// "32" becomes the int 32, whenever no value is stored for this user. User scope makes the
        /// value writable at run time and stored per user.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("32")]
        public int TCMaxTagSize {
            get {
                // The key string must match the property name exactly, because the base class
                // builds its setting list from the properties by name. The unboxing cast throws if
                // the stored value is not an int.
                return ((int)(this["TCMaxTagSize"]));
            }
            set {
                this["TCMaxTagSize"] = value;
            }
        }
        
        /// <summary>
        /// The minimum of 12 and the maximum of 32 are independent settings, and nothing here stops
        /// a minimum larger than the maximum from being saved.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("12")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public int TCMinTagSize {
            get {
                return ((int)(this["TCMinTagSize"]));
            }
            set {
                this["TCMinTagSize"] = value;
            }
        }
        
        /// <summary>
        /// The upper bound defaults to 500 and the default limit to 100, so by default the limit
        /// lies inside the bound, but no code here keeps it there.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("500")]
        public int TCTagsUpperBound {
            get {
                return ((int)(this["TCTagsUpperBound"]));
            }
            set {
                this["TCTagsUpperBound"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int TCDefaultTagLimit {
            get {
                return ((int)(this["TCDefaultTagLimit"]));
            }
            set {
                this["TCDefaultTagLimit"] = value;
            }
        }
        
        /// <summary>
        /// The action is free text. Any string is accepted and stored unchanged, and the default is
        /// the phrase given in the attribute.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("New extended search")]
        public string TCDefaultAction {
            get {
                return ((string)(this["TCDefaultAction"]));
            }
            set {
                this["TCDefaultAction"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("40")]
        public int TCMaxPagesToAnalyze {
            get {
                return ((int)(this["TCMaxPagesToAnalyze"]));
            }
            set {
                this["TCMaxPagesToAnalyze"] = value;
            }
        }
        
        /// <summary>
        /// The default text "True" is parsed into the bool true, so the legend is on for users who
        /// have not changed it.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowLegend {
            get {
                return ((bool)(this["ShowLegend"]));
            }
            set {
                this["ShowLegend"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("99")]
        public int TCDescriptionsToAnalyze {
            get {
                return ((int)(this["TCDescriptionsToAnalyze"]));
            }
            set {
                this["TCDescriptionsToAnalyze"] = value;
            }
        }
        
        /// <summary>
        /// The sort mode is stored as text with no check that it names a known mode.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Alphabetical Up")]
        public string TCDefaultSortMode {
            get {
                return ((string)(this["TCDefaultSortMode"]));
            }
            set {
                this["TCDefaultSortMode"] = value;
            }
        }
        
        /// <summary>
        /// With the default of 4 and the minimum of 2 below, the limits take effect only where
        /// other code reads these two values.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("4")]
        public int MaxWordsInPhraseLimiter {
            get {
                return ((int)(this["MaxWordsInPhraseLimiter"]));
            }
            set {
                this["MaxWordsInPhraseLimiter"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int FrequencyLimiterMinValue {
            get {
                return ((int)(this["FrequencyLimiterMinValue"]));
            }
            set {
                this["FrequencyLimiterMinValue"] = value;
            }
        }
    }
}
