/*
 * The "Address bar" toolbar: Back, Forward, Stop and Refresh buttons, the editable address combo
 * with the addresses opened so far, Go, the search type choice, Highlight and Bookmark. It only
 * passes the user's actions on as events; AddressHistoryArtifactView does the work.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Evderen.PExplorer.FrontendPlugin.Properties;

namespace Evderen.PExplorer.FrontendPlugin.CommonViews
{
    /// <summary>
    /// Builds all its items in code in the constructor. Back, Forward, Stop, Refresh and Bookmark
    /// get no handlers here and are exposed as properties for others to wire.
    /// </summary>
    public class AddressHistoryControl : ToolBar
    {
        /// <summary>
        /// These two strings are both the combo's items and the values compared with the
        /// DefaultSearchType setting and passed to SearchTypeChanged.
        /// </summary>
        private const string WebSearch = "Web search";
        private const string DesktopSearch = "Desktop search";

        /// <summary>
        /// Backs the address combo; as an ObservableCollection, changes made through AddressItems
        /// show in the list at once.
        /// </summary>
        private ObservableCollection<string> addressItems = new ObservableCollection<string>();
        private ComboBox cmbSearchType;
        private ToggleButton btnHighlight;

        internal event SearchTypeChangedDelegate SearchTypeChanged;

        public event SelectionChangedEventHandler Address_SelectionChanged;
        public event RoutedEventHandler Highlight_Clicked;
        public event RoutedEventHandler GoSearch_Clicked;
        public event RoutedEventHandler Address_GotFocus;
        public event RoutedEventHandler Address_Loaded;
        public event RoutedEventHandler Address_LostFocus;

        public AddressHistoryControl()
        {
            this.BtnBack = new Button { Content = "Back" };
            this.BtnForward = new Button { Content = "Forward" };
            this.BtnStop = new Button { Content = "Stop" };
            this.BtnRefresh = new Button { Content = "Refresh" };

            this.CmbAddress = new ComboBox { IsEditable = true, Width = 400, ItemsSource = this.addressItems };
            // Each forwarder checks for subscribers when it fires, so handlers added after
            // construction are still called, with the combo rather than the toolbar as sender.
            this.CmbAddress.SelectionChanged += (sender, e) => { if (Address_SelectionChanged != null) Address_SelectionChanged(sender, e); };
            this.CmbAddress.GotFocus += (sender, e) => { if (Address_GotFocus != null) Address_GotFocus(sender, e); };
            this.CmbAddress.Loaded += (sender, e) => { if (Address_Loaded != null) Address_Loaded(sender, e); };
            this.CmbAddress.LostFocus += (sender, e) => { if (Address_LostFocus != null) Address_LostFocus(sender, e); };

            Button btnGo = new Button { Content = "Go" };
            btnGo.Click += (sender, e) => { if (GoSearch_Clicked != null) GoSearch_Clicked(sender, e); };

            this.cmbSearchType = new ComboBox();
            this.cmbSearchType.Items.Add(WebSearch);
            this.cmbSearchType.Items.Add(DesktopSearch);
            // Any setting other than "Desktop search", including an empty one, selects web search.
            // The handler is attached only afterwards, so this initial choice does not raise
            // SearchTypeChanged.
            this.cmbSearchType.SelectedItem = Settings.Default.DefaultSearchType == DesktopSearch ? DesktopSearch : WebSearch;
            this.cmbSearchType.SelectionChanged += cmbSearchType_SelectionChanged;

            this.btnHighlight = new ToggleButton { Content = "Highlight" };
            // A ToggleButton raises Click after it has toggled, so a handler reading Highlight
            // sees the new state.
            this.btnHighlight.Click += (sender, e) => { if (Highlight_Clicked != null) Highlight_Clicked(sender, e); };

            this.BtnBookmark = new Button { Content = "Bookmark" };

            // The order of these Add calls is the left-to-right order on the toolbar.
            this.Items.Add(this.BtnBack);
            this.Items.Add(this.BtnForward);
            this.Items.Add(this.BtnStop);
            this.Items.Add(this.BtnRefresh);
            this.Items.Add(this.CmbAddress);
            this.Items.Add(btnGo);
            this.Items.Add(this.cmbSearchType);
            this.Items.Add(this.btnHighlight);
            this.Items.Add(this.BtnBookmark);
        }

        void cmbSearchType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Either list may be empty, for example on a first selection, in which case the value
            // passed is null.
            string oldValue = e.RemovedItems.Count > 0 ? (string)e.RemovedItems[0] : null;
            string newValue = e.AddedItems.Count > 0 ? (string)e.AddedItems[0] : null;
            if (SearchTypeChanged != null)
            {
                SearchTypeChanged(oldValue, newValue);
            }
        }

        /// <summary>
        /// Assigned once in the constructor; the private setters keep other code from swapping the
        /// controls.
        /// </summary>
        public ComboBox CmbAddress { get; private set; }

        public ButtonBase BtnBack { get; private set; }

        public ButtonBase BtnForward { get; private set; }

        public ButtonBase BtnStop { get; private set; }

        public ButtonBase BtnRefresh { get; private set; }

        public ButtonBase BtnBookmark { get; private set; }

        /// <summary>
        /// The addresses opened in the tab, newest first; the address combo lists them.
        /// </summary>
        public IList<string> AddressItems
        {
            get { return this.addressItems; }
        }

        public string AddressText
        {
            get { return this.CmbAddress.Text; }
            set { this.CmbAddress.Text = value; }
        }

        public bool Highlight
        {
            // IsChecked is nullable; a null state reads as false. Setting this property does not
            // raise Highlight_Clicked.
            get { return this.btnHighlight.IsChecked == true; }
            set { this.btnHighlight.IsChecked = value; }
        }
    }
}
