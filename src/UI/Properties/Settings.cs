/*
 * The program's settings, kept by the framework's settings provider (user.config for the user
 * scope, the exe's .config for the application scope). The class name must stay as it is: the web
 * browser plugin reads the "Evderen.PExplorer.UI.Properties.Settings" section of the exe's config.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace Evderen.PExplorer.UI.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        private const string BookmarkingPlugins =
            "<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n" +
            "<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n" +
            "  <string>EVDEREN Internet Explorer Favorites Plugin</string>\r\n" +
            "  <string>EVDEREN Firefox Bookmarks Plugin</string>\r\n" +
            "  <string>EVDEREN Delicious Plugin</string>\r\n" +
            "</ArrayOfString>";

        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("P-Navigator encountered an internal error. Send an error report?")]
        public string InternalErrorMessage
        {
            get { return (string)this["InternalErrorMessage"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("Preparing e-mail message, please wait...")]
        public string WaitEmailDialogMessage
        {
            get { return (string)this["WaitEmailDialogMessage"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("http://www.product.example/update/feed.xml")]
        public string UpdateFeed
        {
            get { return (string)this["UpdateFeed"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("EVDEREN P-Navigator")]
        public string RegistryKey
        {
            get { return (string)this["RegistryKey"]; }
        }

        /// <summary>
        /// ';'-separated file patterns that the *Plugin.dll scan skips.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string NonPluginDlls
        {
            get { return (string)this["NonPluginDlls"]; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool CheckForUpdateOnStartup
        {
            get { return (bool)this["CheckForUpdateOnStartup"]; }
            set { this["CheckForUpdateOnStartup"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool MinimizeOnClose
        {
            get { return (bool)this["MinimizeOnClose"]; }
            set { this["MinimizeOnClose"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool RunAtStartup
        {
            get { return (bool)this["RunAtStartup"]; }
            set { this["RunAtStartup"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool EnablePrefetch
        {
            get { return (bool)this["EnablePrefetch"]; }
            set { this["EnablePrefetch"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue(BookmarkingPlugins)]
        public StringCollection ActiveBookmarkingPlugins
        {
            get { return (StringCollection)this["ActiveBookmarkingPlugins"]; }
            set { this["ActiveBookmarkingPlugins"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue(BookmarkingPlugins)]
        public StringCollection AddReadyBookmarkingPlugins
        {
            get { return (StringCollection)this["AddReadyBookmarkingPlugins"]; }
            set { this["AddReadyBookmarkingPlugins"] = value; }
        }

        [UserScopedSetting]
        public StringCollection SearchFolders
        {
            get { return (StringCollection)this["SearchFolders"]; }
            set { this["SearchFolders"] = value; }
        }

        [UserScopedSetting]
        public StringCollection Pages
        {
            get { return (StringCollection)this["Pages"]; }
            set { this["Pages"] = value; }
        }

        [UserScopedSetting]
        public StringCollection OpenTabs
        {
            get { return (StringCollection)this["OpenTabs"]; }
            set { this["OpenTabs"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool SaveTabs
        {
            get { return (bool)this["SaveTabs"]; }
            set { this["SaveTabs"] = value; }
        }

        /// <summary>
        /// True in a fresh user.config, so SettingsManager upgrades from the previous version once.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool UpdateVersionNeeded
        {
            get { return (bool)this["UpdateVersionNeeded"]; }
            set { this["UpdateVersionNeeded"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool MinimizeToTray
        {
            get { return (bool)this["MinimizeToTray"]; }
            set { this["MinimizeToTray"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowTrayBaloons
        {
            get { return (bool)this["ShowTrayBaloons"]; }
            set { this["ShowTrayBaloons"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowMinimizeBaloon
        {
            get { return (bool)this["ShowMinimizeBaloon"]; }
            set { this["ShowMinimizeBaloon"] = value; }
        }

        /// <summary>
        /// Read by the web browser plugin straight from the exe's config file (App.config).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool EnableBrowserPreload
        {
            get { return (bool)this["EnableBrowserPreload"]; }
            set { this["EnableBrowserPreload"] = value; }
        }
    }
}
