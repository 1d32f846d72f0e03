/*
 * An options page bound to the shared SCSettings.Default instance. The two combo boxes take their
 * text from the settings when the page is built and after Reset, and write each new selection
 * back. While the page is loaded, settings changes are passed on as OptionsValueChanged. Save,
 * Reload and Reset act directly on the shared settings object.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Evderen.PExplorer.TagCloudPlugin.Properties;

namespace Evderen.PExplorer.ServerCloudPlugin
{
    /// <summary>
    /// Interaction logic for SettingsForm.xaml
    /// </summary>
    public partial class SettingsForm : UserControl, SettingsControl
    {
        public SettingsForm()
        {
            InitializeComponent();
            // Bindings on this control resolve against the shared settings instance.
            DataContext = SCSettings.Default;
            cbServerAction.Text = SCSettings.Default.SCDefaultrAction;
            cbSortMode.Text = SCSettings.Default.SCDefaultSortMode;
            // The handler is attached only between Loaded and Unloaded, so the long-lived settings
            // object keeps no reference to a page that is not shown.
            this.Loaded += new RoutedEventHandler(SettingsForm_Loaded);
            this.Unloaded += new RoutedEventHandler(SettingsForm_Unloaded);
        }

        private void SettingsForm_Loaded(object sender, RoutedEventArgs e)
        {
            SCSettings.Default.PropertyChanged += Default_PropertyChanged;
        }

        private void SettingsForm_Unloaded(object sender, RoutedEventArgs e)
        {
            SCSettings.Default.PropertyChanged -= Default_PropertyChanged;
        }

        /// <summary>
        /// The original event arguments are passed on, with the form as the sender.
        /// </summary>
        void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (OptionsValueChanged != null)
                OptionsValueChanged(this, e);
        }

        public string DisplayedName
        {
            get { return "Server Cloud"; }
        }

        public void Save()
        {
            SCSettings.Default.Save();
        }

        public void Reload()
        {
            SCSettings.Default.Reload();
        }

        /// <summary>
        /// The combo boxes are set by Text rather than through the settings, so after restoring the
        /// defaults they are set again here to match.
        /// </summary>
        public void Reset()
        {
            SCSettings.Default.Reset();
            cbServerAction.Text = SCSettings.Default.SCDefaultrAction;
            cbSortMode.Text = SCSettings.Default.SCDefaultSortMode;
        }

        /// <summary>
        /// This page never blocks closing and never returns a message.
        /// </summary>
        public bool CanExit(out string message)
        {
            message = null;
            return true;
        }

        public event System.ComponentModel.PropertyChangedEventHandler OptionsValueChanged;

        /// <summary>
        /// The chosen item's text becomes the default server action that ServerCloudControl runs on
        /// a click; it is persisted only when Save is called.
        /// </summary>
        private void cbServerAction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SCSettings.Default.SCDefaultrAction = (cbServerAction.SelectedItem as ComboBoxItem).Content as string;
        }

        private void cbSortMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SCSettings.Default.SCDefaultSortMode = (cbSortMode.SelectedItem as ComboBoxItem).Content as string;
        }
    }
}
