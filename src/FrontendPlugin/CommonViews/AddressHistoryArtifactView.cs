/*
 * Drives the address-bar toolbar: it keeps a back/forward list of visited artifact URIs, a combo
 * box of known URIs and a map from each URI to the tree artifact that should be reactivated when
 * that URI is chosen. When a tree artifact is selected, its URI is added to history and shown in
 * the bar. The back and forward commands move the position through the HistoryPosition setter,
 * which rewrites the address text, and the combo's selection handler then looks up the artifact in
 * the map and makes it active. Pressing Return or Go either selects a known URI or asks the plugin
 * callback to create a search artifact. Callbacks for deleted or replaced artifacts keep the combo
 * items, the map and the history in step.
 */
namespace Evderen.PExplorer.FrontendPlugin.CommonViews
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    using Evderen.PExplorer.Controls.Util;
    using Evderen.PExplorer.Core.BackendInterfaces;
    using Evderen.PExplorer.Core.Graph;
    using Evderen.PExplorer.Core.Plugins;
    using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
    using Evderen.PExplorer.FrontendPlugin.Properties;
    using System.Windows.Controls;

    public class AddressHistoryArtifactView : ArtifactViewBase, ToolbarProvider, IPropertyProvider
    {
        #region Fields

        /// <summary>
        /// Placeholder shown in gray while the bar is empty; NewPage returns early on it, so it is
        /// never submitted as a search.
        /// </summary>
        const string enterSearchMessage = "<Enter your search or URL here>";

        public const string ToolbarName = "Address bar";

        /// <summary>
        /// Created with the view, but its event handlers are wired only when InitToolbar runs on
        /// the first GetToolbar call.
        /// </summary>
        AddressHistoryControl historyControl = new AddressHistoryControl();

        private AddressTextProperty addressTextProperty;
        private SearchTypeProperty searchTypeProperty;

        CommandBinding cbBack = new CommandBinding(PNavigatorCommands.Back);
        CommandBinding cbForward = new CommandBinding(PNavigatorCommands.Forward);

        /// <summary>
        /// Maps a URI to the tree artifact that Address_SelectionChanged activates when that URI is
        /// picked; entries are removed or renamed by the delete and replace callbacks.
        /// </summary>
        Dictionary<string, TreeArtifact> opened = new Dictionary<string, TreeArtifact>();        
        List<string> history = new List<string>();
        /// <summary>
        /// True while code writes AddressText, so that Address_SelectionChanged does not treat the
        /// write as a user choice and activate the artifact again.
        /// </summary>
        bool updating = false;
        /// <summary>
        /// Index of the current entry in history. Back is enabled while it is above 0, and forward
        /// while it is below Count - 1; with history [a, b, c] at position 2, only back is enabled.
        /// </summary>
        int historyPosition = 0;
        /// <summary>
        /// Hands the target URI from the HistoryPosition setter to Address_SelectionChanged when
        /// the selection event carries no added item; it is cleared once used.
        /// </summary>
        string nextURI = "";

        private ToolbarWrapper myToolbar;

        #endregion


        #region ArtifactView overrides

        public override FrameworkElement ViewControl
        {
            get
            {
                // The view has no tab content and shows itself only through its toolbar.
                return null;
            }
        }

        /// <summary>
        /// Wires the command, callback and search-type handlers once; the command bindings reach
        /// the main window only later, in Activate.
        /// </summary>
        public override void Initialized()
        {
            cbBack.CanExecute += new CanExecuteRoutedEventHandler(cbBack_CanExecute);
            cbBack.Executed += new ExecutedRoutedEventHandler(cbBack_Executed);
            cbForward.CanExecute += new CanExecuteRoutedEventHandler(cbForward_CanExecute);
            cbForward.Executed += new ExecutedRoutedEventHandler(cbForward_Executed);

            MyPlugin.Callback.ArtifactDeleted += Callback_ArtifactDeleted;
            MyPlugin.Callback.TreeArtifactReplaced += Callback_TreeArtifactReplaced;

            historyControl.SearchTypeChanged += historyControl_SearchTypeChanged;

            base.Initialized();
        }

        void historyControl_SearchTypeChanged(string oldValue, string newValue)
        {
            // Persists the chosen search type at once, so it becomes the default in later
            // sessions.
            Settings.Default.DefaultSearchType = newValue;
            Settings.Default.Save();
        }

        public override void Activate(object sender)
        {
            // Registers the bindings so that the back and forward buttons, whose commands are set
            // in InitToolbar, run this view's CanExecute and Executed handlers.
            MyPlugin.Callback.MainWindow.RegisterRoutedCommand(cbBack);
            MyPlugin.Callback.MainWindow.RegisterRoutedCommand(cbForward);

            base.Activate(sender);
        }

        public override void Update(TreeArtifact item, ElementUpdateArgs args)
        {
            // Refreshes only artifacts already recorded in opened, keyed by the item's URI; the
            // base fan-out is not called.
            if (opened.ContainsValue(item))
            {
                opened[item.Uri] = item;
            }
        }

        protected override void TreeArtifactChanged(TreeArtifact newSelected,
                    TreeArtifact oldSelected)
        {
            // The root artifact is skipped entirely: it gets no history entry, no combo item and
            // no base notification.
            if (newSelected.Type.Name == "root")
            {
                return; /* no tabpage for root artifact */
            }
            string uri = newSelected.Uri;
            // Counts as navigation only when the bar does not already show this URI. When a back
            // or forward step has already written the text, history is left unchanged and no
            // duplicate entry is added.
            if (historyControl.AddressText != uri)
            {
                if (!historyControl.AddressItems.Contains(uri))
                {
                    // New URIs go to the top of the combo list and are recorded in opened at the
                    // same time.
                    historyControl.AddressItems.Insert(0, uri);
                    opened[uri] = newSelected;
                }
                AddUriToHistory(uri);
                UpdateButtons();
                // Guards the programmatic text write from Address_SelectionChanged.
                updating = true;
                historyControl.AddressText = uri;
                updating = false;
            }
            else if (!opened.ContainsKey(uri))
            {
                // The bar already shows this URI but no artifact was recorded for it yet, so it is
                // recorded without touching history.
                opened[uri] = newSelected;
            }
            base.TreeArtifactChanged(newSelected, oldSelected);
        }


        protected override void InitDisplay()
        {
            base.InitDisplay();

            // Keeps the display hidden, because the view has no visible control of its own.
            MyDisplay.IsVisible = false;
        }
        #endregion

        /// <summary>
        /// Both properties are created on the first call and reused afterwards; the search type
        /// starts at DEFAULT.
        /// </summary>
        public Property[] GetProperties()
        {
            if (addressTextProperty == null)
            {
                addressTextProperty = new AddressTextProperty("Address bar text", false, this); 
            }
            if (searchTypeProperty == null)
            {
                searchTypeProperty = new SearchTypeProperty("Address bar search type", false, this);
                searchTypeProperty.SetValue(this, SearchType.DEFAULT);
            }
            return new Property[] { addressTextProperty, searchTypeProperty };
        }

        internal string GetText()
        {
            return this.historyControl.CmbAddress.Text;
        }

        /// <summary>
        /// Accepts both known properties by returning true. An address value sets the combo text,
        /// optionally focuses it and optionally starts NewPage; any other property throws.
        /// </summary>
        public bool PropertyValueChangeQueried(Property property, object newValue)
        {
            if (property == this.addressTextProperty)
            {
                AddressText at = (AddressText)newValue;
                historyControl.CmbAddress.Text = at.text;
                if (at.setFocus)
                {
                    historyControl.CmbAddress.Focus();
                }
                if (at.startSearch)
                {
                    NewPage();
                }
                return true;
            }
            else if (property == this.searchTypeProperty)
            {
                return true;
            }
            else
            {
                throw new Exception("Unknown property in address bar");
            }
        }

        void hlProperty_ValueChanged(Property property, object oldValue, object newValue)
        {
            historyControl.Highlight = (Boolean)newValue;
        }

        /// <summary>
        /// Removes the deleted URI from the combo, the map and every history slot.
        /// </summary>
        void Callback_ArtifactDeleted(Artifact art)
        {
            if (historyControl.AddressItems.Contains(art.Uri))
            {
                historyControl.AddressItems.Remove(art.Uri);
            }
            opened.Remove(art.Uri);
            // the position moves back over each removed entry at or before it
            for (int i = history.Count - 1; i >= 0; i--)
            {
                if (history[i] == art.Uri)
                {
                    history.RemoveAt(i);
                    // Example: history [a, b, a, c] at position 3, deleting a. Removing i=2 gives
                    // position 2, and removing i=0 gives position 1, so the result is [b, c] with
                    // position 1 still on c.
                    if (i <= historyPosition && historyPosition > 0)
                    {
                        historyPosition--;
                    }
                }
            }
        }

        void Callback_TreeArtifactReplaced(TreeArtifact oldArtifact, TreeArtifact newArtifact)
        {
            try
            {
                // Captured before the combo items are edited, so the later check reflects what the
                // bar showed when the event arrived.
                bool current = (historyControl.AddressText == oldArtifact.Uri);
                if (historyControl.AddressItems.Contains(oldArtifact.Uri))
                {
                    // The replacement takes the old item's index, so the combo order is unchanged.
                    int pos = historyControl.AddressItems.IndexOf(oldArtifact.Uri);
                    historyControl.AddressItems.Remove(oldArtifact.Uri);
                    historyControl.AddressItems.Insert(pos, newArtifact.Uri);
                }
                // The new artifact is recorded only if the old one was recorded.
                if (opened.Remove(oldArtifact.Uri))
                {
                    opened[newArtifact.Uri] = newArtifact;
                }
                // Every occurrence is renamed in place, so the history length and historyPosition
                // stay valid.
                history = history.ConvertAll(uri => uri == oldArtifact.Uri ? newArtifact.Uri : uri);
                if (current)
                {
                    historyControl.AddressText = newArtifact.Uri;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the callback that raised the event is
                // unaffected.
                string message = string.Format("Failed to replace artifact {0} with {1}", oldArtifact, newArtifact);
                Core.Util.Logging.Error(ex, message);
            }
        }

        private void cbForward_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Goes through the property setter, which clamps the value, updates the text and
            // requeries the buttons.
            HistoryPosition++;
        }

        void cbForward_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (historyPosition < history.Count - 1);
        }

        private void cbBack_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            HistoryPosition--;
        }

        void cbBack_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (historyPosition > 0);
        }

        /// <summary>
        /// Pushes the control's highlight state into the plugin's shared hlProperty;
        /// hlProperty_ValueChanged, subscribed in InitToolbar, writes changes back to the control.
        /// </summary>
        void historyControl_Highlight_Clicked(object sender, RoutedEventArgs e)
        {
            ((AddressHistoryFrontendPlugin)MyPlugin).hlProperty.SetValue(this, historyControl.Highlight);
        }

        #region GoSearch tooltip and default

        private void historyControl_Address_LostFocus(object sender, RoutedEventArgs e)
        {
            // Restores the placeholder when the bar is left empty.
            if (historyControl.CmbAddress.Text == "")
            {
                historyControl.CmbAddress.Text = enterSearchMessage;
            }
        }

        private void historyControl_Address_Loaded(object sender, RoutedEventArgs e)
        {
            this.ShowSearchMessage();
        }

        private void historyControl_Address_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears the placeholder and switches to black so that typed text is not shown gray.
            if (historyControl.CmbAddress.Text == enterSearchMessage)
            {
                historyControl.CmbAddress.Foreground = Brushes.Black;
                historyControl.CmbAddress.Text = "";
            }
        }

        private void historyControl_GoSearch_Clicked(object sender, RoutedEventArgs e)
        {
            NewPage();
        }

        #endregion

        private void cmbAddress_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                NewPage();
            }
        }

        private void Address_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs before the updating check, so the color is restored on programmatic changes as
            // well.
            this.RestoreAddressBarColor();
            if (updating)
            {
                return;
            }
            string selected;
            // A user pick supplies the added item. Without one, a URI left by the HistoryPosition
            // setter is used; otherwise there is nothing to do.
            if (e.AddedItems.Count > 0)
            {
                selected = e.AddedItems[0].ToString();
            }
            else if ("" != this.nextURI)
            {
                selected = this.nextURI;
                this.nextURI = "";
            }
            else
            {
                return;
            }
            // URIs without a recorded artifact, such as typed text, are ignored here.
            if (opened.ContainsKey(selected))
            {
                TreeArtifact art = opened[selected];
                OnArtifactChanged(art);
            }
        }


        #region History

            /// <summary>
            /// Adds new URI at end of artifact history.
            /// </summary>
            /// <param name="uri">Uri of new artifact in browse history</param>
        void AddUriToHistory(string uri)
        {
            // a browse operation interrupted an artifact undo operation: remove artifacts now "in the future"
            if (history.Count > historyPosition + 1)
            {
                // Example: history [a, b, c, d] at position 1 removes the 2 entries c and d;
                // adding e then gives [a, b, e] at position 2.
                history.RemoveRange(historyPosition + 1, history.Count - historyPosition - 1);
            }
            history.Add(uri);
            historyPosition = history.Count - 1;
        }

        /// <summary>
        /// Sets postion in artifact history.
        /// Updated artifact into History is called as well.
        /// </summary>
        int HistoryPosition
        {
            get
            {
                return historyPosition;
            }

            set
            {
                // The value is clamped to [0, Count - 1]: with 3 entries, 5 becomes 2 and -1
                // becomes 0. Text and nextURI change only if the position really moves, but the
                // buttons are requeried every time.
                int newVal = value;
                if (value < 0)
                {
                    newVal = 0;
                }
                if (value > history.Count - 1)
                {
                    newVal = history.Count - 1;
                }
                if (newVal != historyPosition)
                {
                    historyPosition = newVal;
                    string uri = history[newVal];
                    // Set before UpdateText so that the selection handler triggered by the text
                    // change can fall back to it.
                    nextURI = uri;
                    UpdateText(uri);
                }
                UpdateButtons();
            }
        }

        #endregion

        #region Toolbar

        /// <summary>
        /// Initializes the ToolbarWrapper Class.
        /// </summary>
        private void InitToolbar()
        {
            // Built once; GetToolbar calls this only while myToolbar is still null.
            this.myToolbar = new ToolbarWrapper();

            this.myToolbar.Name = ToolbarName; // toolbar button name

            this.myToolbar.Toolbar = this.historyControl;
            historyControl.Address_SelectionChanged += Address_SelectionChanged;
            historyControl.CmbAddress.KeyDown += new KeyEventHandler(cmbAddress_KeyDown);
            // The back and forward buttons use the routed commands whose bindings this view
            // registers in Activate.
            historyControl.BtnBack.Command = PNavigatorCommands.Back;
            historyControl.BtnForward.Command = PNavigatorCommands.Forward;
            historyControl.BtnStop.Command = NavigationCommands.BrowseStop;
            historyControl.BtnRefresh.Command = NavigationCommands.Refresh;
            historyControl.BtnBookmark.Command = PNavigatorCommands.PostBookmark;
            
            ((AddressHistoryFrontendPlugin)MyPlugin).hlProperty.ValueChanged += hlProperty_ValueChanged;
            this.historyControl.Highlight_Clicked += new RoutedEventHandler(historyControl_Highlight_Clicked);
            // The initial highlight state is read from the plugin's shared property.
            this.historyControl.Highlight = (bool)((AddressHistoryFrontendPlugin)MyPlugin).hlProperty.GetValue();
            this.historyControl.GoSearch_Clicked += new RoutedEventHandler(historyControl_GoSearch_Clicked);
            this.historyControl.Address_GotFocus += new RoutedEventHandler(historyControl_Address_GotFocus);
            this.historyControl.Address_Loaded += new RoutedEventHandler(historyControl_Address_Loaded);
            this.historyControl.Address_LostFocus += new RoutedEventHandler(historyControl_Address_LostFocus);
        }
        #endregion

        public string[] GetToolbarNames()
        {
            return new string[] { ToolbarName };
        }

        /// <summary>
        /// The toolbar is built lazily on the first request for ToolbarName; any other name is
        /// logged and yields null.
        /// </summary>
        public ToolbarWrapper GetToolbar(string name, FrameworkElement parent)
        {
            if (name == ToolbarName)
            {
                if (this.myToolbar == null)
                {
                    this.InitToolbar();
                }

                return this.myToolbar;
            }
            else
            {
                Core.Util.Logging.Info("AddressBar: wrong name requested: " + name);
                return null;
            }
        }

        #region control updates

        private void UpdateText(string uri)
        {
            this.historyControl.AddressText = uri;
        }

        private void UpdateButtons()
        {
            // Makes WPF re-run CanExecute, so the back and forward buttons reflect the new history
            // position.
            CommandManager.InvalidateRequerySuggested();
        }
        #endregion

        #region misc
        private void ShowSearchMessage()
        {
            // The placeholder appears only when no artifact is set or when the current artifact is
            // of the searches type.
            if (artifact == null || artifact.Type.Name == "EVDEREN::P-Navigator::Searches")
            {
                this.historyControl.CmbAddress.Foreground = Brushes.Gray;
                this.historyControl.CmbAddress.Text = enterSearchMessage;
            }
        }

        private void NewPage()
        {
            // A known URI is just selected in the combo, which leads through
            // Address_SelectionChanged to its artifact. An unknown one becomes a creation request,
            // after which the search type is reset to DEFAULT.
            string uri = this.historyControl.AddressText;
            if (uri == enterSearchMessage)
            {
                return;
            }
            if (historyControl.AddressItems.Contains(uri))
            {
                historyControl.CmbAddress.SelectedItem = uri;
            }
            else
            {
                NewArtifactEventArgs args = NewArtifactEventArgs.Create(uri);
                // WEB creates a query artifact; every other search type creates a desktop search.
                if ((SearchType)searchTypeProperty.GetValue() == SearchType.WEB)
                {
                    args.ArtifactType = "EVDEREN::P-Navigator::Query";
                }
                else
                {
                    args.ArtifactType = "EVDEREN::P-Navigator::Desktop::Search";
                }
                INewArtifactsCreator creator = myPlugin.Callback as INewArtifactsCreator;
                creator.AddArtifactStarted(this, args);
                searchTypeProperty.SetValue(this, SearchType.DEFAULT);
            }
        }

        private void RestoreAddressBarColor()
        {
            if (this.historyControl.CmbAddress.Foreground != Brushes.Black)
            {
                this.historyControl.CmbAddress.Foreground = Brushes.Black;
            }
        }
        #endregion
    }
}
