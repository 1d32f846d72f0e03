/*
 * Shows one artifact in a tab through whichever plug-in views apply to it, and lets the user
 * switch views with toolbar buttons and a menu of checkable entries. Setting the artifact
 * invalidates the cached view list. The Views property then rebuilds it lazily from the views
 * collection, minus the shared disabled list. RefreshViews rebuilds the buttons, picks a view,
 * mounts its control behind a placeholder and activates it. The view last chosen for each artifact
 * type is remembered, update notifications are forwarded to the views, and closing the tab
 * deactivates and disposes them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Util;
using System.Windows;
using Evderen.PExplorer.FrontendPlugin;
using Evderen.PExplorer.Controls.Util;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using Evderen.PExplorer.FrontendPlugin.CommonViews;
using Evderen.PExplorer.UI.Util;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.FrontendPlugin.Util;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.Core.Impl;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Evderen.PExplorer.UI
{
    /// <summary>
    /// All view state belongs to this tab except disabledViews, which is read from
    /// dynamicUIElements, so a change made through this tab's menu is seen by any other code
    /// holding the same object.
    /// </summary>
    public class DetailsViewTabItem : TabItem, IDisposable
    {
        internal const string ToolbarName = "Artifact views";

        private readonly Util.ArtifactViewsCollection viewsCollection;
        private readonly Util.DynamicUIElements dynamicUIElements;

        private Evderen.PExplorer.UI.Util.ToolbarManager toolbarManager;
        private TreeArtifact myArtifact;
        private bool viewsValid = false;
        private PropertyManager _propertyManager;
        private ToolBar tlbViews;

        private TextBlock txtName = new TextBlock { MaxWidth = 100, VerticalAlignment = VerticalAlignment.Center };
        private DockPanel pnlContent = new DockPanel();
        private StackPanel pnlViews = new StackPanel { Orientation = Orientation.Vertical };
        private Image imgIcon = new Image { Width = 16, Margin = new Thickness(0, 0, 3, 0) };
        /// <summary>
        /// Plug-in names whose menu entry cannot be unchecked; child_Unchecked checks them again at
        /// once.
        /// </summary>
        private List<String> cannnotRemoveViews = new List<string>(new[] { "EVDEREN TableView Frontend" });
        private ToolbarWrapper viewsToolbar = new ToolbarWrapper { Name = ToolbarName };

        /// <summary>
        /// Plug-in name of the shown view and a key into Views; it is null until UpdateSelected
        /// first runs.
        /// </summary>
        string selectedView;
        /// <summary>
        /// Maps an artifact type name to the plug-in name the user last picked for that type;
        /// GetViewForArtifact tries it before the default views.
        /// </summary>
        Dictionary<string, string> currentViews = new Dictionary<string, string>();
        /// <summary>
        /// viewsWithDisabled holds every view the collection returned for the current artifact, and
        /// views holds the same minus disabled plug-ins; the menu lists the former and everything
        /// else uses the latter.
        /// </summary>
        Dictionary<string, ArtifactView> views, viewsWithDisabled;

        internal DetailsViewTabItem(Util.ArtifactViewsCollection artifactViews, Util.DynamicUIElements dynamicUIElements)
        {
            InitDefaultViews();
            tlbViews = new ToolBar();
            // The toolbar style comes from the application resources, so it is applied only when
            // an application object exists.
            if (App.Current != null)
            {
                tlbViews.Style = (Style)App.Current.Resources["PNavToolBar"];
            }

            viewsCollection = artifactViews;

            InitUI();
            viewsToolbar.Toolbar = tlbViews;
            this.dynamicUIElements = dynamicUIElements;
        }

        private void InitDefaultViews()
        {
            currentViews["EVDEREN::P-Navigator::Searches"] = "EVDEREN TableView Frontend";
        }

        public TreeArtifact ActiveTreeArtifact
        {
            get { return myArtifact; }
            set
            {
                // Assigning the same artifact again does nothing; ForceSetActiveTreeArtifact is
                // the way to rebuild the views for it.
                if (myArtifact != value)
                    ForceSetActiveTreeArtifact(value);
            }
        }

        internal void ForceSetActiveTreeArtifact(TreeArtifact value)
        {
            // The cache is invalidated before ArtifactSelected runs, so its read of Views rebuilds
            // the list for the new artifact rather than handing back the old one.
            viewsValid = false;
            myArtifact = value;
            UpdateHeader(value.MyArtifact);
            ArtifactSelected(value);
        }

        Dictionary<String, ArtifactView> Views
        {
            get
            {
                // Captured before the rebuild, so properties are loaded only on the very first
                // build; later rebuilds for other artifacts keep the same PropertyManager.
                bool init = views == null;

                if (views == null || !viewsValid)
                {
                    viewsWithDisabled = viewsCollection.GetViews(ActiveTreeArtifact.MyArtifact);
                    views = FilterDisabled(viewsWithDisabled);
                    viewsValid = true;
                }

                if (init)
                {
                    LoadProperties();
                }

                return views;
            }
        }

        private Dictionary<string, ArtifactView> FilterDisabled(Dictionary<string, ArtifactView> views)
        {
            Dictionary<string, ArtifactView> res = new Dictionary<string, ArtifactView>();
            foreach (string pluginName in views.Keys)
            {
                if (!disabledViews.Contains(pluginName))
                {
                    res[pluginName] = views[pluginName];
                }
            }
            return res;
        }

        private void LoadProperties()
        {
            if (_propertyManager != null)
            {
                // The Views getter calls this only when views was null, which happens once per
                // tab; any second call throws.
                throw new Exception("Multiple property initialization");
            }

            _propertyManager = new PropertyManager();
            // Properties are loaded from the views of that first build, and then each
            // ArtifactViewBase is told the tab is initialized.
            _propertyManager.LoadProperties<ArtifactView>(views.Values);

            foreach (ArtifactView view in views.Values)
            {
                if (view is ArtifactViewBase)
                {
                    ((ArtifactViewBase)view).TabInitialized();
                }
            }
        }

        public PropertyManager TabPropertyManager
        {
            get { return _propertyManager; }
        }

        public void RefreshViews(TreeArtifact item)
        {
            // The order matters: the artifact is set first so that Views reflects it, SetViews
            // needs those views, and the toolbars are created once from them.
            ActiveTreeArtifact = item;
            SetViews(item);

            InitToolbars();
        }

        private void SetViews(TreeArtifact item)
        {
            // Buttons are rebuilt before selection; UpdateSelected may change selectedView, and
            // UpdateViewControl mounts a control only while the placeholder is the sole child.
            UpdateViewsButtons();

            if (ActiveTreeArtifact != null)
            {
                UpdateSelected();
                UpdateViewControl();
            }

            Views[selectedView].TreeArtifact = ActiveTreeArtifact;
            Views[selectedView].Activate(this);

            // Views whose display is not visible get no button; they are activated here, and only
            // while this tab is selected.
            if (IsSelected)
            {
                foreach (ArtifactView view in Views.Values)
                {
                    if (!view.MyDisplay.IsVisible)
                    {
                        view.Activate(this);
                    }
                }
            }

            UpdateMenu();
        }

        public void Deactivate()
        {
            // Every enabled view is deactivated, including views that were never activated.
            foreach (ArtifactView iView in Views.Values)
            {
                iView.Deactivate(this);
            }
        }

        public void Activate(TreeArtifact item)
        {
            RefreshViews(item);
            toolbarManager.UpdateToolbars();
        }

        private void InitToolbars()
        {
            // The toolbar manager is created once per tab, from the views of the first refresh,
            // and it registers the view-buttons toolbar as a local toolbar in the main tray.
            if (toolbarManager == null)
            {
                toolbarManager = new ToolbarManager();
                toolbarManager.Toolbars = dynamicUIElements.MainToolBarTray;
                toolbarManager.LocalToolbars.Add(viewsToolbar);
                toolbarManager.InitToolbars(Views.Values, viewsCollection.DetailsPlugins);
            }
        }

        #region menu

        private void UpdateMenu()
        {
            // Without dynamic UI elements there is no menu to fill.
            if (dynamicUIElements == null)
            {
                return;
            }

            MenuItem item = dynamicUIElements.ViewsMenuItem;
            if (item != null)
            {
                // Entries are rebuilt from scratch on each refresh. Disabled views are listed too,
                // so they can be re-enabled, while hidden views are left out.
                item.Items.Clear();

                foreach (ArtifactView viewPlugin in viewsWithDisabled.Values)
                {
                    if (viewPlugin.MyDisplay.IsVisible)
                    {
                        MenuItem child = new MenuItem();
                        String pluginName = viewPlugin.MyPlugin.PluginName;

                        child.Header = viewPlugin.MyDisplay.DisplayName;
                        child.Tag = pluginName;
                        child.IsCheckable = true;
                        // IsChecked is set before the handlers are attached, so building an entry
                        // raises no Checked or Unchecked event.
                        child.IsChecked = !disabledViews.Contains(pluginName);
                        child.Unchecked += new RoutedEventHandler(child_Unchecked);
                        child.Checked += new RoutedEventHandler(child_Checked);
                        item.Items.Add(child);
                    }
                }
            }
        }

        private List<string> disabledViews
        {
            get { return dynamicUIElements.disabledViews; }
        }

        void child_Checked(object sender, RoutedEventArgs e)
        {
            MenuItem c = e.Source as MenuItem;
            if (c == null)
            {
                return;
            }

            String pluginName = c.Tag as string;
            if (pluginName == null)
            {
                return;
            }

            // To re-enable a view, the forced artifact reset invalidates the cached Views so the
            // plug-in comes back. The refresh then rebuilds the buttons and the menu, and the
            // re-enabled view is selected.
            if (disabledViews.Contains(pluginName))
            {
                disabledViews.Remove(pluginName);
                ForceSetActiveTreeArtifact(ActiveTreeArtifact);
                RefreshViews(ActiveTreeArtifact);
                SelectedView = pluginName;
            }
        }

        void child_Unchecked(object sender, RoutedEventArgs e)
        {
            MenuItem c = e.Source as MenuItem;
            if (c == null)
            {
                return;
            }

            String pluginName = c.Tag as string;
            if (pluginName == null)
            {
                return;
            }

            if (cannnotRemoveViews.Contains(pluginName))
            {
                // Checking the entry again raises Checked, which finds the name not disabled and
                // does nothing, so the entry simply stays on.
                c.IsChecked = true;
                return;
            }

            // ActiveTreeArtifact is unchanged here, so the cached Views still contains the
            // plug-in, and UpdateViewsButtons filters it out on its own.
            if (!disabledViews.Contains(pluginName))
            {
                disabledViews.Add(pluginName);
                RefreshViews(ActiveTreeArtifact);
            }
        }
        #endregion

        #region views selection

        public string SelectedView
        {
            get { return selectedView; }
            set
            {
                // Only a real change switches the displayed control.
                if (selectedView != value)
                {
                    selectedView = value;
                    SelectedViewChanged(value);                  
                }
            }
        }

        private void SelectedViewChanged(string value)
        {
            // An unknown name is replaced by the view GetViewForArtifact picks. That nested
            // assignment swaps the control itself, and the steps below then remount the same final
            // selection.
            if (!Views.ContainsKey(value))
            {
                UpdateSelected();
            }

            // Index 0 is the placeholder from InitUI and index 1 is the mounted view control;
            // removing it lets UpdateViewControl mount the new one.
            if (pnlContent.Children.Count > 1)
            {
                pnlContent.Children.RemoveAt(1);
            }
            UpdateViewControl();
        }

        private void UpdateViewControl()
        {
            //the first child is a dummy placeholder
            if (pnlContent.Children.Count == 1)
            {
                // A WPF element can have only one logical parent, so a control still hosted by
                // another panel is detached first.
                FrameworkElement e = Views[selectedView].ViewControl;
                Panel p = e.Parent as Panel;
                if (p != null)
                {
                    p.Children.Remove(e);
                }
                pnlContent.Children.Add(e);
            }
        }

        private void UpdateViewsButtons()
        {
            tlbViews.Items.Clear();
            foreach (string viewId in Views.Keys)
            {
                // Checked again because Views is cached and may predate a change to the shared
                // disabled list; hidden views never get a button.
                if (!disabledViews.Contains(viewId))
                {
                    if (Views[viewId].MyDisplay.IsVisible)
                    {
                        Button btn = CreateViewButton(viewId);
                        tlbViews.Items.Add(btn);
                    }
                }
            }
        }

        private Button CreateViewButton(string name)
        {
            ImagedButton btn = new ImagedButton();
            btn.Margin = new Thickness { Bottom = 2, Top = 2, Left = 2, Right = 2 };
            DrawButtonImage(name, btn);
            btn.Tag = name;
            btn.Click += new RoutedEventHandler(btn_Click);
            return btn;
        }

        private void DrawButtonImage(string name, ImagedButton btn)
        {
            // Icons arrive as encoded image bytes. The highlight and pressed states are looked up
            // only when a normal icon exists, and a view without one gets a text button showing
            // its display name.
            byte[] img = Views[name].MyDisplay.Icon;
            if (img != null)
            {
                System.IO.MemoryStream normalStream = new System.IO.MemoryStream(img);
                btn.NormalState = new Image { Source = BitmapFrame.Create(normalStream), Width = 24 };

                byte[] highlight = Views[name].MyDisplay.GetIcon("highlight");
                if (highlight != null)
                {
                    System.IO.MemoryStream highlightStream = new System.IO.MemoryStream(highlight);
                    btn.HighlightedState = new Image { Source = BitmapFrame.Create(highlightStream), Width = 24 };
                }

                byte[] pressed = Views[name].MyDisplay.GetIcon("pressed");
                if (pressed != null)
                {
                    System.IO.MemoryStream pressedStream = new System.IO.MemoryStream(pressed);
                    btn.PressedState = new Image { Source = BitmapFrame.Create(pressedStream), Width = 24 };
                }

                btn.ToolTip = Views[name].MyDisplay.DisplayName;
            }
            else
            {
                btn.Content = Views[name].MyDisplay.DisplayName;
            }
        }

        void btn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = e.Source as Button;
            string view = btn.Tag.ToString();
            Logging.Info(String.Format("[UserAction:DetailsViewTabItem] - view changed, old '{0}', new '{1}', artifact '{2}'", SelectedView, view, ActiveTreeArtifact));

            // The choice is remembered per artifact type name, so the next artifact of the same
            // type opens in this view through GetViewForArtifact.
            currentViews[ActiveTreeArtifact.MyArtifact.Type.Name] = view;

            SelectedView = view;
        }

        private void UpdateSelected()
        {
            if (ActiveTreeArtifact == null)
            {
                return;
            }

            // The assignment goes through the SelectedView setter, which swaps the control only
            // when the name differs.
            SelectedView = GetViewForArtifact(ActiveTreeArtifact.MyArtifact);
        }

        private bool SelectedIsInvalid()
        {
            if (selectedView == null)
            {
                return true;
            }

            return !Views.ContainsKey(selectedView);
        }
        #endregion

        #region header display
        internal void UpdateHeader(Artifact art)
        {
            txtName.Text = art.Name;
            txtName.ToolTip = art.Name;
            imgIcon.Source = ArtifactIconHelper.GetIcon(art);
        }

        void InitUI()
        {
            // Header layout: the icon is docked left and the close button right, and the name is
            // added last so LastChildFill gives it the remaining width.
            DockPanel pnl = new DockPanel { HorizontalAlignment = HorizontalAlignment.Stretch, LastChildFill = true, Margin = new Thickness(0) };

            pnl.Children.Add(imgIcon);
            DockPanel.SetDock(imgIcon, Dock.Left);

            ImagedButton btn = CreateCloseButton();
            pnl.Children.Add(btn);
            DockPanel.SetDock(btn, Dock.Right);

            pnl.Children.Add(txtName);

            Header = pnl;

            // Placeholder at index 0 of the content panel; view controls are always mounted at
            // index 1.
            pnlContent.Children.Add(new StackPanel());
            Content = pnlContent;
        }

        private ImagedButton CreateCloseButton()
        {
            ImagedButton btn = new ImagedButton { Margin = new Thickness(5, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };

            Image normal = new Image { Stretch = Stretch.None };
            // The close icon follows this tab's own IsSelected through
            // SelectedToImageSourceConverter; the hover image is fixed.
            Binding selectedBinding = new Binding(TabItem.IsSelectedProperty.Name);
            selectedBinding.Converter = new SelectedToImageSourceConverter();
            selectedBinding.Source = this;
            normal.SetBinding(Image.SourceProperty, selectedBinding);
            btn.NormalState = normal;

            btn.HighlightedState = new Image { Source = ImageStorage.GetImageSourcePath("/Images/tab-close-icon-mouse-over.png"), Stretch = Stretch.None };
            btn.Click += new RoutedEventHandler(btnClose_Click);

            return btn;
        }

        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseTab();
        }

        internal void CloseTab()
        {
            TabControl c = this.Parent as TabControl;
            // The last remaining tab is never closed. Views are deactivated and disposed before
            // the tab leaves its TabControl.
            if (c.Items.Count > 1)
            {
                Logging.Info(String.Format("[DetailsViewTabItem] - closing tab '{0}'", this));

                Deactivate();
                Dispose();
                c.Items.Remove(this);
            }
        }
        #endregion

        public ToolbarWrapper ToolbarWrapper
        {
            get { return viewsToolbar; }
        }

        #region updates
        internal void ArtifactUpdated(object sender, ElementUpdateArgs param)
        {
            // Each view's Update is queued on this tab's dispatcher, so the catch covers only the
            // header check and the queueing, not exceptions the views throw later.
            try
            {
                CheckUpdateHeader(param.Element);
                UpdateViewDelegate updateView;
                foreach (ArtifactView iView in Views.Values)
                {
                    updateView = new UpdateViewDelegate(iView.Update);
                    // This overload calls iView.Update(param.Element, param) on the dispatcher
                    // thread.
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, updateView, param.Element, new object[] { param });
                }
            }
            catch (Exception ex)
            {
                Logging.Error(ex);
            }
        }

        private void CheckUpdateHeader(Element Element)
        {
            if (ActiveTreeArtifact == null)
            {
                return;
            }
            // The header is refreshed only when the updated element is the artifact shown.
            if (ActiveTreeArtifact.MyArtifact.Equals(Element))
            {
                UpdateHeader(ActiveTreeArtifact.MyArtifact);
            }
        }

        internal void Update(Artifact item, ElementUpdateArgs args)
        {
            UpdateHeader(item);
            // Unlike ArtifactUpdated, this runs synchronously and only for views whose plug-in
            // applies to the item.
            foreach (ArtifactView view in Views.Values)
            {
                if(view.MyPlugin.AppliesTo(item))
                {
                    view.Update(item, args);
                }
            }
        }

        internal void ArtifactSelected(TreeArtifact art)
        {
            foreach (ArtifactView view in Views.Values)
            {
                // Only applicable views receive the new tree artifact; the others keep the one
                // they had.
                if (view.MyPlugin.AppliesTo(art.MyArtifact))
                {
                    view.TreeArtifact = art;
                }
            }
        }
        #endregion

        public override string ToString()
        {
            return String.Format("Artifact '{0}', view '{1}'", ActiveTreeArtifact, SelectedView);
        }

        #region choose proper views
        /// <summary>
        /// Candidates in order are the view last picked for this type, then the collection's
        /// default views, each skipped if disabled. The first one present in Views and applying to
        /// the item wins. Example: last pick A is disabled, the defaults are B and C, and only C is
        /// in Views and applies; candidates are B, C, so C is returned.
        /// </summary>
        private string GetViewForArtifact(Artifact item)
        {
            string type = item.Type.Name;
            List<string> candidates = new List<string>();

            if (currentViews.ContainsKey(type))
            {
                AddCandidate(currentViews[type], candidates);
            }

            foreach (string candidate in viewsCollection.defaultViews)
            {
                AddCandidate(candidate, candidates);
            }

            foreach (string candidate in candidates)
            {
                if (Views.ContainsKey(candidate) && Views[candidate].MyPlugin.AppliesTo(item))
                {
                    return candidate;
                }
            }

            // When no candidate qualifies, the last candidate is returned anyway, or null for an
            // empty list.
            return Collections.PLinq.LastOrDefault(candidates);
        }

        private void AddCandidate(string view, List<string> candidates)
        {
            if (!disabledViews.Contains(view))
            {
                candidates.Add(view);
            }
        }
        #endregion

        public void Dispose()
        {
            // Each view is disposed on its own; a failure is logged and the remaining views are
            // still disposed.
            foreach (string viewId in Views.Keys)
            {
                try
                {
                    ArtifactView view = Views[viewId];
                    if (view is IDisposable)
                    {
                        ((IDisposable)view).Dispose();
                    }
                }
                catch (Exception ex)
                {
                    Logging.Error(ex, "Failed to dispose view: " + viewId);
                }
            }
        }
    }

    /// <summary>
    /// Turns IsSelected into the close button's image: one icon for the active tab, another for
    /// background tabs. Both sources are static and shared by all instances.
    /// </summary>
    public class SelectedToImageSourceConverter : IValueConverter
    {
        static ImageSource selectedSrc = ImageStorage.GetImageSourcePath("/Images/tab-close-icon-selected-tab.png");
        static ImageSource notSelectedSrc = ImageStorage.GetImageSourcePath("/Images/tab-close-icon-background-tab.png");

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool sel = (bool)value;
            if (!sel)
            {
                return notSelectedSrc;
            }
            return selectedSrc;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Used one way only, so converting back is not supported.
            throw new NotSupportedException();
        }
    }
}
