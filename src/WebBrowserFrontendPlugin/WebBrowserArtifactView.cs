/*
 * Shows web pages of the project graph in an embedded cEXWB browser hosted in a WPF
 * WindowsFormsHost, and keeps the graph in step with what the browser shows. Selecting an artifact
 * runs DisplayPage, which first paints cached HTML or a placeholder and then navigates for real on
 * the dispatcher. DocumentComplete stores the loaded HTML and title back into the artifact and
 * queues its outgoing links, while NavigateComplete2 turns link clicks into graph artifacts and
 * artifact changes. The loadingNow, updating and newPageLoading flags are shared across these
 * handlers and tell programmatic loads apart from user navigation. While the Highlight toolbar
 * property is on, search terms from the nearest Query ancestor are highlighted after each load or
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Linq;

using Evderen.PExplorer.Collections;
using Evderen.PExplorer.Controls.Util;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.FrontendPlugin;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;

using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows;
using System.Xml;

using csExWB;

namespace Evderen.PExplorer.WebBrowserFrontendPlugin
{
    /// <summary>
    /// Remarks: useful resource : http://www.codeproject.com/csharp/cebrowser.asp
    /// </summary>
    class WebBrowserArtifactView : ArtifactViewBase, IDisposable
    {
        /// <summary>
        /// Name of the user-machine property read by HighlightedProperty; its bool value switches
        /// search highlighting on and off.
        /// </summary>
        internal const string ToolbarName = "Highlight";

        // Context
        private readonly WindowsFormsHost wfhBrowserHost = new WindowsFormsHost();
        /// <summary>
        /// The override-key handler has to be static because a field initializer cannot refer to
        /// instance members.
        /// </summary>
        private readonly cEXWB webBrowser = new cEXWB(new GetOptionKeyPathEventHandler(webBrowser_WBGetOverrideKeyPath));
        private AttributeType htmlAttributeType;
        private AttributeType htmlLoadedAttributeType;
        /// <summary>
        /// True only while NavigateComplete2 is raising OnArtifactChanged, so the resulting
        /// ArtifactSelected does not start a second DisplayPage for the page already shown.
        /// </summary>
        private bool updating;

        // Obtain highlight toolbar value
        private Property _highlightedProperty = null;
        /// <summary>
        /// Checked and trimmed in webBrowser_DocumentComplete once the current artifact's page
        /// finishes loading.
        /// </summary>
        private readonly List<Artifact> queue = new List<Artifact>();
        /// <summary>
        /// Set by DisplayPage and DisplayPageReal before navigating, and cleared by
        /// DocumentComplete on any non-blank page or when Navigate throws; while it is set,
        /// NavigateComplete2 ignores navigations and Update does not reload.
        /// </summary>
        private bool loadingNow;

        // Detect new page loaded
        private bool newPageLoading = false;

        /// <summary>
        /// Handlers for these bindings are attached in Initialized.
        /// </summary>
        private readonly CommandBinding cbStop = new CommandBinding(NavigationCommands.BrowseStop);
        private readonly CommandBinding cbRefresh = new CommandBinding(NavigationCommands.Refresh);
        private readonly CommandBinding cbIncreaseFontSize = new CommandBinding(PNavigatorCommands.IncreaseFontSize);
        private readonly CommandBinding cbDecreaseFontSize = new CommandBinding(PNavigatorCommands.DecreaseFontSize);

        /// <summary>
        /// Wires the browser into the WPF host and subscribes to the browser events the view reacts
        /// to; no page is loaded until an artifact is selected.
        /// </summary>
        public WebBrowserArtifactView(IProjectGraph graph)
            : base()
        {
            Graph = graph;

            // Setup some basic stuff
            wfhBrowserHost.Child = webBrowser;
            webBrowser.DocumentComplete += webBrowser_DocumentComplete;
            webBrowser.UseInternalDownloadManager = false;
            webBrowser.FileDownload += webBrowser_FileDownload;
            webBrowser.NavigateComplete2 += webBrowser_NavigateComplete2;
            webBrowser.StatusTextChange += webBrowser_StatusTextChange;

            webBrowser.NewWindow3 += webBrowser_NewWindow3;
            webBrowser.RefreshEnd += webBrowser_RefreshEnd;
            webBrowser.DownloadComplete += webBrowser_DownloadComplete;

            webBrowser.AllowFocusChange += webBrowser_AllowFocusChange;
            webBrowser.ScriptError += webBrowser_ScriptError;
        }

        /// <summary>
        /// Supplies the registry key path from which the embedded browser reads its option
        /// overrides, and marks the request handled so that path is used.
        /// </summary>
        private static void webBrowser_WBGetOverrideKeyPath(object sender, GetOptionKeyPathEventArgs e)
        {
            e.keypath = "SOFTWARE\\EVDEREN\\P-Navigator\\IEOverrides"; //This is the path where the registry settings are stored
            e.handled = true;
        }

        void webBrowser_DownloadComplete(object sender)
        {
            if (webBrowser.LocationUrl == "about:blank") return; // Ignore past history navigations to initial page
            
            // Re-applies highlighting once the download finishes, since freshly downloaded content
            // carries no marks yet.
            if(Highlighted) Highlight();
        }        

        void webBrowser_ScriptError(object sender, ScriptErrorEventArgs e)
        {
            // Indicates whether to continue to run scripts on the Web page.
            e.continueScripts = false;
        }

        /// <summary>
        /// Every focus change request from the browser control is refused.
        /// </summary>
        void webBrowser_AllowFocusChange(object sender, AllowFocusChangeEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Looked up once by name and cached for the view's lifetime; ForName expects the "html"
        /// attribute type to be registered already.
        /// </summary>
        private AttributeType HtmlAttributeType
        {
            get
            {
                if (htmlAttributeType == null)
                    htmlAttributeType = Graph.AttributeRegistry.ForName("html");
                return htmlAttributeType;
            }
        }

        /// <summary>
        /// Cached like HtmlAttributeType, but GetOrCreate registers the type as Bool when the
        /// registry lacks it.
        /// </summary>
        private AttributeType HtmlLoadedAttributeType
        {
            get
            {
                if (htmlLoadedAttributeType == null)
                    htmlLoadedAttributeType = Graph.AttributeRegistry.GetOrCreate("htmlLoadedBrowser", "Bool");
                return htmlLoadedAttributeType;
            }
        }

        /// <summary>
        /// Reads the EnableBrowserPreload user setting straight from the raw XML of the
        /// application's settings section. The result is true when the userSettings group is
        /// missing or when no setting element with that name and a value child exists. Otherwise
        /// only the exact text "True" yields true, so "true" or "False" give false.
        /// </summary>
        bool GetEnableBrowserPrefetch()
        {
            // Get all configuration locations
            System.Configuration.Configuration exeConfiguration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            ConfigurationSectionGroup userSettings = exeConfiguration.GetSectionGroup("userSettings");
            if (userSettings == null) return true;

            // Get setting section
            ConfigurationSection settingsSection = userSettings.Sections.Get("Evderen.PExplorer.UI.Properties.Settings");
            XmlDocument doc = new XmlDocument();
            // A null resolver keeps the parser from fetching external DTDs or entities while
            // loading the raw section XML.
            doc.XmlResolver = null;
            doc.LoadXml(settingsSection.SectionInformation.GetRawXml());
            XmlNodeList settingNodes = doc.GetElementsByTagName("setting");
            foreach (XmlNode setting in settingNodes)
            {
                XmlElement xmlValue = setting["value"];
                if (setting.Attributes["name"] != null &&
                    setting.Attributes["name"].InnerText == "EnableBrowserPreload" &&
                    xmlValue != null)
                {
                    return xmlValue.InnerText == "True";
                }
            }
            return true;
        }

        void webBrowser_RefreshEnd(object sender)
        {
            if (Highlighted) Highlight();
        }

        /// <summary>
        /// Pop-up requests never open a browser window. The target URL is resolved to, or added as,
        /// a child of the page's outgoing-link node and opened in a new tab; if the page has no
        /// outgoing-link node, nothing opens.
        /// </summary>
        void webBrowser_NewWindow3(object sender, NewWindow3EventArgs e)
        {
            e.Cancel = true;
            Logging.Info("[WebBrowser] - request to open page in new window: " + e.url);
            // Add to P-Tree, open new tab
            TreeArtifact item = GetOutgoingChild(e.url);
            if (item != null) MyPlugin.Callback.NewTab(item);
        }
         
        /// <summary>
        /// Status text is passed on only while the host control is visible; a null text is sent as
        /// an empty string.
        /// </summary>
        void webBrowser_StatusTextChange(object sender, StatusTextChangeEventArgs e)
        {
            if (!ViewControl.IsVisible) return;
            if (!string.IsNullOrEmpty(e.text))
                OnStatusTextChanged(e.text);
            else
                OnStatusTextChanged("");
        }

        /// <summary>
        /// Reacts only to navigations that happen outside a programmatic load. Blank pages,
        /// navigations whose URL is not the browser's current location, and inactive views are
        /// skipped. A new URL becomes an outgoing child artifact and the view switches to it; the
        /// same URL only re-highlights.
        /// </summary>
        void webBrowser_NavigateComplete2(object sender, NavigateComplete2EventArgs e)
        {
            if (e.url == "about:blank") return; // Not a page they would like us to update
            if (loadingNow) return;
            if (e.url != webBrowser.LocationUrl) return;
            if (!IsActive) return;

            // We navigated!
            if (e.url != artifact.Uri)
            {
                // Redo TreeGraph + keep displaying in this WebBrowserView
                Logging.Info("[WebBrowser] - navigate to a new page: " + e.url);
                // Null when the page has no outgoing-link node; the graph is then left unchanged
                // and the browser keeps showing the new page.
                TreeArtifact ta = GetOutgoingChild(e.url);
                if (ta == null) return;
                try
                {
                    // The flag stops ArtifactSelected from navigating again to the page the
                    // browser is already on; finally clears it even if OnArtifactChanged throws.
                    updating = true;
                    OnArtifactChanged(ta);
                }
                finally
                {
                    updating = false;
                }
            }
            else if (Highlighted)
                Highlight();
        }

        /// <summary>
        /// Creates a Page artifact whose name and Uri are both the URL, and links it under the
        /// outgoing-link artifact. It then refreshes that parent in the graph and returns a tree
        /// item for the new artifact, parented to the outgoing tree item.
        /// </summary>
        private TreeArtifact AddLink(TreeArtifact outgoing, string uri)
        {
            Artifact a = new Artifact("EVDEREN::P-Navigator::Page", uri, uri);

            Graph.AddNodeFromHead(a, outgoing.MyArtifact);
            Graph.Refresh(outgoing.MyArtifact, ElementUpdateKind.UpdateParent, 0, true);

            return MyPlugin.Callback.TreeArtifactRegistry.Create(a, outgoing);
        }

        // Child == navigated to
        private TreeArtifact GetOutgoingChild(string url)
        {
            // Get the first element of Children
            TreeArtifact outgoing = GetOutgoing();
            // Without an outgoing-link node there is nowhere to attach the URL, so callers get
            // null and do nothing.
            if (outgoing == null)
            {
                Logging.Info("[WebBrowser] - No outgoing links for web page : " + artifact.Uri);
                return null;
            }
            // Matching is an exact, case-sensitive string comparison on Uri. A miss creates the
            // link, so later calls with the same URL reuse the child made by the first call.
            TreeArtifact child = PLinq.FirstOrDefault(outgoing.Children, x => x.MyArtifact.Uri == url);
            if (child == null)
            {
                Logging.Info("[WebBrowser] - Outgoing link not found : " + url);
                child = AddLink(outgoing, url);
            }
            return child;
        }

        /// <summary>
        /// The first direct child of this view's tree item whose artifact type is the outgoing-link
        /// type, or null.
        /// </summary>
        private TreeArtifact GetOutgoing()
        {
            return PLinq.FirstOrDefault(TreeArtifact.Children, x => x.MyArtifact.Type.Name == "EVDEREN::P-Navigator::OutgoingLink");
        }

        private static void webBrowser_FileDownload(object sender, FileDownloadEventArgs e)
        {
            // Ignore all downloads
            e.Cancel = true;
        }

        /// <summary>
        /// Writes the browser's current source into the html attribute, renames the artifact to a
        /// non-empty document title, and sets the loaded flag to "True". The notice names both
        /// attribute types and reaches listeners, including this view's Update.
        /// </summary>
        private void UpdateArtifactHtml(Artifact item, cEXWB browser)
        {
            item[HtmlAttributeType] = new AttributeValue(HtmlAttributeType, browser.DocumentSource);
            if (!string.IsNullOrEmpty(browser.DocumentTitle) && item.Name != browser.DocumentTitle)
                item.Name = browser.DocumentTitle;
            item[HtmlLoadedAttributeType] = new AttributeValue(HtmlLoadedAttributeType, true.ToString());
            // Notification is skipped for an artifact not attached to a graph.
            if (item.Graph != null)
                item.Graph.Notifier.Notify(new ElementUpdateArgs(item,
                                                                 ElementUpdateKind.Content,
                                                                 ElementUpdateWay.UpdateHeard,
                                                                 new[] { HtmlLoadedAttributeType, HtmlAttributeType }));
        }

        /// <summary>
        /// Falls back to the location URL when the page has no title.
        /// </summary>
        private string GetArtifactName()
        {
            if (string.IsNullOrEmpty(webBrowser.DocumentTitle))
                return webBrowser.LocationUrl;
            return webBrowser.DocumentTitle;
        }

        /// <summary>
        /// May run for documents other than the selected page, so work specific to the selected
        /// page is guarded by comparing e.url with its Uri.
        /// </summary>
        private void webBrowser_DocumentComplete(object sender, DocumentCompleteEventArgs e)
        {
            if (e.url == "about:blank") return; // Ignore past history navigations to initial page
            // Any non-blank completion ends the programmatic load, letting NavigateComplete2 and
            // Update act again.
            loadingNow = false;
            // After the host announces a new artifact, the first completed document stores its
            // HTML on the current artifact. It then replaces this view's tree item with a new Page
            // item, named by GetArtifactName, under the same parent.
            if (newPageLoading)
            {
                newPageLoading = false;
                UpdateArtifactHtml(Artifact, webBrowser);
                Artifact navigated = new Artifact("EVDEREN::P-Navigator::Page", GetArtifactName(), webBrowser.LocationUrl);
                TreeArtifact ta = MyPlugin.Callback.TreeArtifactRegistry.Create(navigated, TreeArtifact.Parent);
                MyPlugin.Callback.Replace(TreeArtifact, ta);
            }
            if (Highlighted) Highlight();

            // This artifact is done loaded
            if (e.url == Artifact.Uri)
            {
                // Stores the final HTML and title. The resulting notice comes back to Update,
                // which does nothing because the browser already shows this Uri.
                UpdateArtifactHtml(Artifact, webBrowser);

                // Almost as async (backend), load all embedded pages
                TreeArtifact ta = GetOutgoing();
                // Hands the outgoing-link node to the graph cache queue instead of refreshing it
                // synchronously as AddLink does.
                if (ta != null)
                    Graph.MyCache.Enqueue(ta.MyArtifact, ElementUpdateKind.UpdateParent, 0, true);

                // Avoid Showing a usage-less queue into the log
                if (queue.Contains(Artifact))
                {
                    // Removing the artifact is the only effect of this branch, since nothing
                    // follows it in the method.
                    queue.Remove(Artifact);
                    return;
                }
            }
            else
                Logging.Info("[WebBrowser] - Wrong url, probably ads: " + e.url);
        }

        // Mandatory method
        public override FrameworkElement ViewControl { get { return wfhBrowserHost; } }
        public override void Update(Artifact item, ElementUpdateArgs args)
        {
            // The shown page is loaded again only while the browser is neither loading nor showing it:
            // UpdateArtifactHtml's own notice of the shown page comes back here.
            if (item.Equals(artifact) && !loadingNow && item.Uri != webBrowser.LocationUrl)
                DisplayPage(item);
        }
        /// <summary>
        /// An artifact the plugin does not apply to is logged, and the previous selection is
        /// restored without calling the base method. Selecting the page already in the browser also
        /// returns early, skipping both DisplayPage and the base call.
        /// </summary>
        protected override void ArtifactSelected(Artifact newSelected, Artifact oldSelected)
        {
            if (myPlugin.AppliesTo(newSelected) == false)
            {
                string msg = "Wrong artifact passed to WebBrowser: " + newSelected.ToString();
                Logging.Error(msg);
                artifact = oldSelected;
                return;
            }

            // ensure not a repeat display of the browser page
            if (newSelected.Uri == webBrowser.LocationUrl) return;

            // Selecting a new item should load a new webpage if not updating
            if (!updating)
                DisplayPage(newSelected);
            
            base.ArtifactSelected(newSelected, oldSelected);
        }

        // delegate class for referencing an async artifact selector
        private delegate void UpdateBrowserEntryDelegate(Artifact item);
        /// <summary>
        /// Second half of DisplayPage, run later on the dispatcher. The artifact is kept in the
        /// browser's Tag, and loadingNow is reset if Navigate throws so the view does not stay
        /// stuck ignoring navigations.
        /// </summary>
        void DisplayPageReal(Artifact newSelected)
        {
            webBrowser.Tag = newSelected;
            try
            {
                loadingNow = true;
                webBrowser.Navigate(newSelected.Uri);
            }
            catch (Exception e)
            {
                loadingNow = false;
                Logging.Error(e, "[WebBrowser] - Cannot navigate to page " + newSelected.Uri);
            }
        }

        /// <summary>
        /// Fills the browser before the real navigation. It first blanks any non-blank page, then
        /// shows the cached HTML when the loaded flag has a value, or else an HTML-encoded "Loading
        /// page" line with the artifact name. Errors are logged rather than thrown, so DisplayPage
        /// still schedules the navigation.
        /// </summary>
        private void DisplayPageFromAttribute(Artifact newSelected)
        {
            try
            {
                if (webBrowser.LocationUrl != "about:blank") // Not a page they would like us to update
                    webBrowser.Navigate("about:blank");
                // Any non-null loaded flag counts, whatever its text; the cached html is then
                // loaded with the artifact's Uri passed alongside.
                if (newSelected[HtmlLoadedAttributeType].Value != null)
                    webBrowser.LoadHtmlIntoBrowser(newSelected[HtmlAttributeType].Value.ToString(), newSelected.Uri);
                else
                {
                    string data = string.Format("Loading page: \"{0}\"...", newSelected.Name);
                    data = webBrowser.UnicodeToHTMLEncoding(data);
                    webBrowser.LoadHtmlIntoBrowser(data);
                }
            }
            catch (Exception e)
            {
                Logging.Error(e, "[WebBrowser] - Failed to load HTML into browser!");
            }
        }

        /// <summary>
        /// Sets loadingNow before anything is loaded, so the blank and cached pages do not count as
        /// user navigation in NavigateComplete2.
        /// </summary>
        void DisplayPage(Artifact item)
        {
            loadingNow = true;

            // reset/clear page using temporary source
            DisplayPageFromAttribute(item);

            // Doing something to avoid the 'flick' effect of non-updated IE
            OnStatusTextChanged("Loading page...");
            UpdateBrowserEntryDelegate d = DisplayPageReal;
            // BeginInvoke queues DisplayPageReal behind the current dispatcher work, so the cached
            // or placeholder page and the status text appear before the live navigation starts.
            wfhBrowserHost.Dispatcher.BeginInvoke(d, item);
        }

        protected override void InitDisplay()
        {
            base.InitDisplay();
            // UI - DisplayName
            myDisplay.DisplayName = "Native View";
            // UI - Icon
            myDisplay.AddIcon("normal", ConvertToByteArray(Resources.native_view));
            myDisplay.AddIcon("highlight", ConvertToByteArray(Resources.native_view_h));
            myDisplay.AddIcon("pressed", ConvertToByteArray(Resources.native_view_t));
        }

        /// <summary>
        /// Attaches the command handlers before registering them with the main window, then hooks
        /// the highlight property and the new-artifact event; the base call comes last.
        /// </summary>
        public override void Initialized()
        {
            cbStop.CanExecute += cbStop_CanExecute;
            cbStop.Executed += cbStop_Executed;
            cbRefresh.CanExecute += cbRefresh_CanExecute;
            cbRefresh.Executed += cbRefresh_Executed;
            cbIncreaseFontSize.CanExecute += cbIncreaseFontSize_CanExecute;
            cbIncreaseFontSize.Executed += cbIncreaseFontSize_Executed;
            cbDecreaseFontSize.CanExecute += cbDecreaseFontSize_CanExecute;
            cbDecreaseFontSize.Executed += cbDecreaseFontSize_Executed;
            RegisterCommands();
            RegisterToolbar();
            RegisterNewPage();
            base.Initialized();
        }

        /// <summary>
        /// Steps the text size one level down on the browser's size scale, stopping at 0; for
        /// example, 2 becomes 1 and 0 stays 0.
        /// </summary>
        private void cbDecreaseFontSize_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            int size = (int)webBrowser.TextSize;
            if (size > 0) size--;
            else size = 0;
            webBrowser.TextSize = (IfacesEnumsStructsClasses.TextSizeWB)size;
        }

        private static void cbDecreaseFontSize_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Steps one level up, clamped to 4: 3 becomes 4 and 4 stays 4.
        /// </summary>
        private void cbIncreaseFontSize_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            int size = (int)webBrowser.TextSize;
            if (size < 4) size++;
            else size = 4;
            webBrowser.TextSize = (IfacesEnumsStructsClasses.TextSizeWB)size;
        }

        private void cbIncreaseFontSize_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Register Commands.
        /// </summary>
        private void RegisterCommands()
        {
            myPlugin.Callback.MainWindow.RegisterRoutedCommand(cbStop);
            myPlugin.Callback.MainWindow.RegisterRoutedCommand(cbIncreaseFontSize);
            myPlugin.Callback.MainWindow.RegisterRoutedCommand(cbDecreaseFontSize);
        }

        private WebBrowserFrontendPlugin MyTypedPlugin
        {
            get { return MyPlugin as WebBrowserFrontendPlugin; }
        }

        /// <summary>
        /// Re-registers the commands and binds the plugin's shared refresh and Save As commands to
        /// this view, so those commands act on whichever view was activated last.
        /// </summary>
        public override void Activate(object sender)
        {
            // override view menu item state: original untyped / WebBrowser typed ... 
            RegisterCommands();
            MyTypedPlugin.UpdateCommandBinding(this);
            base.Activate(sender);
        }

        private void cbRefresh_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Refresh();
        }
        private static void cbRefresh_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void cbStop_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Stop();
        }

        /// <summary>
        /// Stop failures are logged with the current artifact Uri rather than thrown.
        /// </summary>
        private void Stop()
        {
            try
            {
                webBrowser.Stop();
            }
            catch (Exception e)
            {
                Logging.Error(e, "Failed to stop! " + artifact.Uri);
            }
        }

        private static void cbStop_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Highlight Toolbar.
        /// </summary>
        private void RegisterToolbar()
        {
            HighlightedProperty.ValueChanged += Highlight_ValueChanged;
        }

        private void Highlight_ValueChanged(Property property, object oldValue, object newValue)
        {
            // The new value is cast to bool, so the property must hold a bool.
            if ((bool)newValue) Highlight();
            else UnHighlight();
        }

        /// <summary>
        /// Fetched once from the host callback and cached; later changes are seen through its
        /// ValueChanged event.
        /// </summary>
        private Property HighlightedProperty
        {
            get
            {
                if (_highlightedProperty == null)
                    _highlightedProperty = MyPlugin.Callback.GetProperty(ToolbarName, PropertyScope.UserMachine);
                return _highlightedProperty;
            }
        }

        /// <summary>
        /// Read from the property on every call, with no caching of the value.
        /// </summary>
        bool Highlighted
        {
            get
            {
                return (bool)HighlightedProperty.GetValue();
            }
        }

        // --- Exposed Features ---

        internal void Refresh()
        {
            // Highlights right after Refresh returns; webBrowser_RefreshEnd highlights again when
            // the refresh actually ends.
            try
            {
                webBrowser.Refresh();
                if (Highlighted) Highlight();
            }
            catch (Exception e)
            {
                Logging.Error(e, "Failed to refresh! " + artifact.Uri);
            }
        }

        /// <summary>
        /// The host callback viewed as a creator of new artifacts; the as cast gives null if the
        /// callback is not one.
        /// </summary>
        private INewArtifactsCreator ArtifactCreator
        {
            get
            {
                return myPlugin.Callback as INewArtifactsCreator;
            }
        }

        private void RegisterNewPage()
        {
            // Each new artifact announced by the host sets newPageLoading, which the next
            // non-blank DocumentComplete consumes.
            ArtifactCreator.NewArtifact += ArtifactCreator_NewArtifact;
        }

        private void ArtifactCreator_NewArtifact(object sender, NewArtifactEventArgs args)
        {
            newPageLoading = true;
        }

        /// <summary>
        /// Splits a search query into terms. Words outside double quotes are split on spaces, text
        /// inside quotes is kept whole, and a lone "-" word before a quoted phrase prefixes that
        /// phrase with "-". Example, a - "b c": the first quote flushes "a - ", giving a and
        /// setting the negative flag. The closing quote flushes "b c" as -b c, and the empty tail
        /// adds nothing, so the result is a, -b c.
        /// </summary>
        private static List<string> SplitQuery(string query)
        {
            // Split query to sub-queries
            int markStart = 0;
            int markIndex = 0;
            int markNext = 0;
            bool insideString = false;
            string part = "";
            char delimitter = '"';
            bool nextNegative = false;
            List<string> parameters = new List<string>();
            for (int i = 0; i < query.Length; i++)
            {
                // markNext is where the current segment starts, and markIndex is its length
                // counted since the previous quote.
                if (query[i].Equals(delimitter)) // We found a quote
                {
                    // markStart is never changed, so this branch runs whenever at least one
                    // character has been counted since the previous quote; otherwise the quote
                    // only sets insideString to true.
                    if (markStart != 0 || markIndex != 0) // Arguments before the quote
                    {
                        part = query.Substring(markNext, markIndex);
                        if (insideString)
                        {
                            if (part != "")
                            {
                                if (nextNegative) // Negative field inside query
                                {
                                    parameters.Add("-" + part);
                                    nextNegative = false;
                                }
                                else
                                    parameters.Add(part);
                            }
                        }
                        else
                        {
                            string[] parsed = part.Split(" ".ToCharArray());
                            foreach (string n in parsed)
                            {
                                if (n != "")
                                {
                                    if (n == "-") // Catch neagtive query
                                        nextNegative = true;
                                    else
                                        parameters.Add(n);
                                }
                            }
                        }
                        // Reset
                        markIndex = 0;
                        // Each flushed quote toggles between quoted and unquoted text.
                        insideString = !insideString;
                        part = "";
                    }
                    else // No args before the quote, just import it
                        insideString = true;
                    markNext = i + 1;
                }
                else
                {
                    // Add to query until next delimitter
                    markIndex++;
                }
            }

            // Add next string
            part = query.Substring(markNext, markIndex);
            // Handles the text after the last quote. An unclosed quote keeps it whole, honouring
            // the pending negative flag. Unquoted words are split on spaces, and here a lone "-"
            // is kept as a term of its own.
            if (insideString)
            {
                if (part != "")
                {
                    if (nextNegative) // Negative field inside query
                        parameters.Add("-" + part);
                    else
                        parameters.Add(part);
                }
            }
            else
            {
                string[] parsed = part.Split(" ".ToCharArray());
                foreach (string n in parsed)
                    if (n != "") parameters.Add(n);
            }

            return parameters;
        }

        /// <summary>
        /// Find in WebBrowser.
        /// </summary>
        private void Highlight()
        {
            try
            {
                // Null or empty when neither the artifact nor any ancestor is a Query, so nothing
                // is highlighted.
                string query = GetSearchQuery(artifact);
                if (string.IsNullOrEmpty(query)) return;

                string[] queries = SplitQuery(query).ToArray();
                Highlight(queries);
            }
            catch (Exception e)
            {
                Logging.Error(e);
            }
        }

        /// <summary>
        /// Dehighlight do that when talking about Highlighted attribute.
        /// </summary>
        private void UnHighlight()
        {
            string query = GetSearchQuery(artifact);
            if (string.IsNullOrEmpty(query)) return;

            string[] queries = SplitQuery(query).ToArray();
            UnHighlight(queries);
        }

        /// <summary>
        /// Finds a Query from the artifacts up towards someone on ours.
        /// </summary>
        private static string GetSearchQuery(Artifact artifact)
        {
            // Walks up the Parent chain, starting with the artifact itself, and returns the Name
            // of the first Query-typed artifact.
            if (artifact == null) return null;
            if (artifact.Type.Name == "EVDEREN::P-Navigator::Query") return artifact.Name;
            return GetSearchQuery(artifact.Parent);
        }

        /// <summary>
        /// HighlightText Workers.
        /// </summary>
        private void Highlight(string[] searches)
        {
            foreach (string search in searches)
            {
                // Highlight all instances of the text
                try
                {
                    // Each term is tried on its own, so a failing term is logged without stopping
                    // the rest.
                    webBrowser.FindAndHightAllInPage(search, false, false, Color.Yellow, Color.Black);
                }
                catch (Exception e)
                {
                    Logging.Error(e, "[WebBrowser] - Highlight failed: " + search);
                }
            }
        }

        private void UnHighlight(string[] searches)
        {
            foreach (string search in searches)
            {
                // Remove the highlight from all instances of the text
                try
                {

                    // Repainting with a transparent background is how the marks laid by Highlight
                    // are removed.
                    webBrowser.FindAndHightAllInPage(search, false, false, Color.Transparent, Color.Black);
                }
                catch (Exception e)
                {
                    Logging.Error(e, "[WebBrowser] - UnHighlight failed: " + search);
                }
            }
        }

        internal void SaveAs()
        {
            try
            {
                webBrowser.SaveAs();
            }
            catch (Exception e)
            {
                Logging.Error(e, "[WebBrowser] - Can't save page in browser, URL: " + webBrowser.LocationUrl);
            }
        }

        /// <summary>
        /// Disposes the browser control, logging instead of throwing if that fails.
        /// </summary>
        public void Dispose()
        {
            try
            {
                webBrowser.Dispose();
            }
            catch (Exception e)
            {
                Logging.Error(e, "[Dispose] - Cannot dispose web-browser!");
            }
        }
    }
}
