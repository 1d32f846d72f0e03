/*
 * Saves and restores the user session through the application Settings: saved search URIs, page
 * URIs and the URIs of open tabs. Saving copies the URIs from searchesRoot, pagesRoot and
 * tabDetails into string collections and writes them once at the end. Loading first upgrades
 * stored settings if flagged, then rebuilds searches and pages through mainApp and reopens tabs by
 * matching stored URIs against the rebuilt trees. It then queues the choice of tab to show on the
 * main window's dispatcher and raises SettingsLoaded. The three properties must be set before
 * either path runs.
 */
using System;
using System.Collections.Generic;
using Evderen.PExplorer.UI.Properties;
using System.Collections.Specialized;
using Evderen.PExplorer.Core.Util;
using System.Windows.Controls;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using System.Windows.Forms;
using System.Windows.Threading;

namespace Evderen.PExplorer.UI.Util
{
    /// <summary>
    /// A concrete StringCollection type with a public parameterless constructor, used for every
    /// list stored in Settings.
    /// </summary>
    public class LocalSC : StringCollection
    {
        public LocalSC()
            : base() { }
    }


    public class SettingsManager
    {
        private MainApplicationFrontendCallback mainApp;

        internal delegate void NoArgsEventHandler();

        private NoArgsEventHandler settingsLoaded;
        internal event NoArgsEventHandler SettingsLoaded
        {
            add
            {
                lock (this)
                {
                    // Handlers are kept in settingsLoaded under a lock on this instance, so subscribing
                    // from several threads does not lose a handler.
                    this.settingsLoaded += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.settingsLoaded -= value;
                }
            }
        }

        internal SettingsManager(MainApplicationFrontendCallback mainApp)
        {
            this.mainApp = mainApp;
        }


        public TreeArtifact searchesRoot { get; set; }
        public TreeArtifact pagesRoot { get; set; }
        public ItemsControl tabDetails { get; set; }


        private void SaveSettingsSearches()
        {
            try
            {
                if (searchesRoot.MyArtifact.Children == null)
                    return;
                LocalSC searches = new LocalSC();
                foreach (Artifact ta in searchesRoot.MyArtifact.Children)
                {
                    // Duplicate URIs are skipped, and the first occurrence keeps its position.
                    if (!searches.Contains(ta.Uri))
                        searches.Add(ta.Uri);
                }

                // This only changes the in-memory value; nothing is written to disk until
                // SaveSettings calls Save.
                Settings.Default.SearchFolders = searches;
            }
            catch (Exception e)
            {
                Logging.Error(e, "[SettingsManager] - Can't save searches");
            }
        }

        private void SaveSettingsPages()
        {
            try
            {
                if (pagesRoot.MyArtifact.Children == null)
                    return;

                LocalSC pages = new LocalSC();
                foreach (Artifact ta in pagesRoot.MyArtifact.Children)
                {
                    if (!pages.Contains(ta.Uri))
                        pages.Add(ta.Uri);
                }

                Settings.Default.Pages = pages;
            }
            catch (Exception e)
            {
                Logging.Error(e, "[SettingsManager] - Can't save pages!");
            }
        }

        private void SaveSettingsTabs()
        {
            try {
                if (tabDetails == null)
                    return;
                if(tabDetails.Items == null)
                    return;

                LocalSC savedTabs = new LocalSC();

                foreach (DetailsViewTabItem ti in tabDetails.Items)
                {
                    string uri = ti.ActiveTreeArtifact.MyArtifact.Uri;
                    // Tabs are not deduplicated, so two tabs on the same artifact are both stored,
                    // in tab order.
                    savedTabs.Add(uri);
                }

                Settings.Default.OpenTabs = savedTabs;
            }
            catch(Exception e)
            {
                Logging.Error(e, "[SettingsManager] - Can't save open tabs!");
            }
        }

        public void SaveSettings()
        {
            Logging.Info("[SettingsManager] - saving user session");
            // Each step catches its own errors, so one failing collection does not stop the
            // others; Save then writes whatever was assigned.
            SaveSettingsPages();
            SaveSettingsSearches();
            SaveSettingsTabs();
            try
            {
                Settings.Default.Save();
                Logging.Info("[SettingsManager] - user session saved successfully");
            }
            catch (Exception e)
            {
                Logging.Error(e, "[SettingsManager] - Cannot save settings!");
            }
        }

        private TreeArtifact LoadSettingsSearches()
        {
            // This local shadows the searchesRoot property, which is left unchanged here.
            TreeArtifact searchesRoot = null;
            try
            {
                if (Settings.Default.SearchFolders != null)
                    for (int i = Settings.Default.SearchFolders.Count - 1; i >= 0; i--)
                    {
                        string uri = Settings.Default.SearchFolders[i];
                        RunSearchArgs sargs = mainApp.CreateSearchFromUri(uri);
                        sargs.NonBatch = false;
                        sargs.SelectNew = false;


                        searchesRoot = mainApp.RunSearch(sargs);
                    }
            }
            catch (Exception e)
            {
                Logging.Error(e, "[SettingsManager] - Cannot load searches!");
            }

            return searchesRoot;
        }

        private TreeArtifact LoadSettingsPages()
        {
            TreeArtifact pagesRoot = null;

            try
            {
                if (Settings.Default.Pages != null)
                    for (int i = Settings.Default.Pages.Count - 1; i >= 0; i--)
                    {
                        string uri = Settings.Default.Pages[i];
                        pagesRoot = mainApp.NewPage(uri, true);
                    }
            }
            catch (Exception e)
            {
                Logging.Error(e, "[SettingsManager] - Cannot load pages!");
            }

            return pagesRoot;
        }

        private DetailsViewTabItem toSelect;
        private DetailsViewTabItem ToSelect
        {
            get { return toSelect; }
            set
            {
                if (value != null)
                {
                    toSelect = value;
                }
            }
        }

        private TreeArtifact LoadSettingsTabs()
        {
            try
            {
                if (Settings.Default.OpenTabs == null)
                    return null;
                foreach (string uri in Settings.Default.OpenTabs)
                {
                    // The setter ignores null, so ToSelect ends up as the last tab actually
                    // created.
                    ToSelect = LoadTabFromSettings(uri);
                }
            }
            catch (Exception e)
            {
                Logging.Error(e, "[SettingsManager] - Cannot load tabs!");
            }

            return null;
        }

        private DetailsViewTabItem LoadTabFromSettings(string uri)
        {
            TreeArtifact art = null;
            // The URI prefix decides where to look; if duplicates match, the last one found wins.
            if (uri.StartsWith("yahoo-search") && searchesRoot.MyArtifact.Children != null)
            {
                foreach (TreeArtifact ta in searchesRoot.Children)
                {
                    if (ta.MyArtifact.Uri == uri)
                        art = ta;
                }
            }
            if (uri.StartsWith("http") && pagesRoot.Children != null)
            {
                foreach (TreeArtifact ta in pagesRoot.Children)
                {
                    if (ta.MyArtifact.Uri == uri)
                        art = ta;
                }

                // A page tab whose page is no longer in the tree recreates the page; a search tab
                // with no match produces no tab.
                if (art == null)
                    art = mainApp.NewPage(uri, true);
            }

            if (art != null)
                return NewTab(art);

            return null;
        }

        public void LoadSettings()
        {
            // The backing fields are cleared directly because the property setters refuse null.
            toLoad = null;
            toSelect = null;

            // The upgrade must come first so the values read below are the migrated ones.
            UpdateVersionSettings();

            Logging.Info("[SettingsManager] - Loading settings...");

            // The searches root is the fallback artifact to show when no saved tab gets selected.
            this.ToLoad = searchesRoot;
            LoadSettingsSearches();

            // This relies on searchesRoot having been set, since LoadSettingsSearches changes only
            // its local copy.
            mainApp.RefreshConnections(searchesRoot.MyArtifact);

            Logging.Info("[SettingsManager] - Searches loaded");

            LoadSettingsPages();
            Logging.Info("[SettingsManager] - Pages loaded");

            if (Settings.Default.SaveTabs)
            {
                LoadSettingsTabs();
                Logging.Info("[SettingsManager] - Tabs loaded");
            }

            mainApp.RefreshConnections(pagesRoot.MyArtifact);

            InitDelegate id = new InitDelegate(DisplayLoadedArtifacts);
            // Queued rather than run now, so the tab is selected after the UI thread finishes its
            // current work.
            mainApp.MainWindow.Dispatcher.BeginInvoke(DispatcherPriority.Normal, id);

            // SettingsLoaded is raised on a thread pool thread, so handlers may start before
            // DisplayLoadedArtifacts runs.
            System.Threading.Tasks.Task.Run(new Action(settingsLoaded));
        }

        private void DisplayLoadedArtifacts()
        {
            if (ToSelect != null)
            {
                ToLoad = ToSelect.ActiveTreeArtifact;
                ToSelect.IsSelected = true;
                // The restored tab becomes selected and is activated on its own artifact, which
                // also becomes ToLoad.
                ToSelect.Activate(ToLoad);
            }
            else
                NewTab(ToLoad);

            mainApp.ActiveTreeArtifact = ToLoad;
            mainApp.ContinueLoadDetailsPanel();
        }

        private delegate DetailsViewTabItem NewTabDelegate(TreeArtifact art);

        private DetailsViewTabItem NewTab(TreeArtifact art)
        {
            NewTabDelegate Del = new NewTabDelegate(mainApp.NewTab);
            // Dispatcher.Invoke runs mainApp.NewTab on the UI thread and waits, so the new tab can
            // be returned to a caller on any thread.
            return mainApp.MainWindow.Dispatcher.Invoke(DispatcherPriority.Normal, Del, art) as DetailsViewTabItem;
        }

        private TreeArtifact toLoad;
        public TreeArtifact ToLoad
        {
            get { return toLoad; }
            set
            {
                if (value != null)
                {
                    toLoad = value;
                }
            }
        }

        /// <summary>
        /// In case of ClickOnce update, this method upgrades the user.config file with the
        /// settings of the previous version
        /// </summary>
        private void UpdateVersionSettings()
        {
            try
            {
                if (Settings.Default.UpdateVersionNeeded)
                {
                    Logging.Info("[SettingsManager] - upgrading user.config from previous version");
                    Settings.Default.Upgrade();
                    Logging.Info("[SettingsManager] - upgrade succeeded, saving new version");
                    // The flag is cleared and saved right away so later launches do not run the
                    // upgrade again.
                    Settings.Default.UpdateVersionNeeded = false;
                    Settings.Default.Save();
                }
            }
            catch (Exception e)
            {
                Logging.Error(e, "[SettingsManager] - Can't upgrade user.config!");
            }
        }
    }
}
