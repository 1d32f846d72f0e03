/*
 * The plugin's user settings: whether the login dialog keeps the password with the saved account,
 * whether the saved account logs in at start, and the address of the bookmark web service (its v1
 * API, ending in '/'), which a local stand-in can take the place of.
 */
namespace Evderen.PExplorer.DeliciousPlugin
{
    public sealed class DeliciousSettings : global::System.Configuration.ApplicationSettingsBase
    {
        private static DeliciousSettings defaultInstance = ((DeliciousSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new DeliciousSettings())));

        public static DeliciousSettings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SavePassword
        {
            get
            {
                return ((bool)(this["SavePassword"]));
            }
            set
            {
                this["SavePassword"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool LoginAtStartup
        {
            get
            {
                return ((bool)(this["LoginAtStartup"]));
            }
            set
            {
                this["LoginAtStartup"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://api.del.icio.us/v1/")]
        public string ServiceAddress
        {
            get
            {
                return ((string)(this["ServiceAddress"]));
            }
            set
            {
                this["ServiceAddress"] = value;
            }
        }
    }
}
