/*
 * Settings page for the tag cloud that edits the shared TCSettings.Default instance and keeps two
 * limits of the static TextIndexer in step with it. The constructor copies the saved limits into
 * TextIndexer and the text boxes and fills the combo boxes. Edits flow back in two ways: combo
 * selections write straight into the settings, while text boxes are validated on losing focus,
 * written into TextIndexer and then into the settings. Any change to the settings object or to the
 * text boxes is passed on to the host through OptionsValueChanged, and the settings subscription
 * lasts only from Loaded to Unloaded.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Evderen.PExplorer.HTMLParser;
using Evderen.PExplorer.TagCloudPlugin.Properties;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;

namespace Evderen.PExplorer.TagCloudPlugin
{
    /// <summary>
    /// Interaction logic for SettingsForm.xaml
    /// </summary>
    public partial class SettingsForm : UserControl, SettingsControl
    {
        /// <summary>
        /// Backing delegate for the explicit OptionsValueChanged accessors; it is raised both for
        /// settings property changes and, with null event args, for raw text edits.
        /// </summary>
        private PropertyChangedEventHandler event_OptionsValueChanged;
        public SettingsForm()
        {
            InitializeComponent();
            // Bindings declared in the XAML resolve against the shared settings instance, so bound
            // controls edit TCSettings.Default directly.
            this.DataContext = TCSettings.Default;
            
            // These are static fields, so every user of TextIndexer sees the saved limits from
            // this point on, not only this form.
            TextIndexer.MaxWordsInPhraseLimiter = TCSettings.Default.MaxWordsInPhraseLimiter;
            TextIndexer.FrequencyLimiterMinValue = TCSettings.Default.FrequencyLimiterMinValue;

            tbMaxWords.Text = TextIndexer.MaxWordsInPhraseLimiter.ToString();
            tbSensivity.Text = TextIndexer.FrequencyLimiterMinValue.ToString();

            // load settings
            cbAction.Text = TCSettings.Default.TCDefaultAction;
            cbSortMode.Text = TCSettings.Default.TCDefaultSortMode;

            // Subscribing only while loaded means the static settings object holds no handler to
            // this form once it is unloaded, so a closed form is not kept alive or notified.
            this.Loaded += SettingsForm_Loaded;
            this.Unloaded += SettingsForm_Unloaded;
        }

        void SettingsForm_Loaded(object sender, RoutedEventArgs e)
        {
            TCSettings.Default.PropertyChanged += new PropertyChangedEventHandler(Default_PropertyChanged);
        }

        void SettingsForm_Unloaded(object sender, RoutedEventArgs e)
        {
            TCSettings.Default.PropertyChanged -= Default_PropertyChanged;
        }

        /// <summary>
        /// Passes on the settings' own PropertyChangedEventArgs with this form as the sender, so
        /// listeners can read which property changed.
        /// </summary>
        void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (event_OptionsValueChanged != null)
                event_OptionsValueChanged(this, e);
        }

        #region Settings Interafec
        public string DisplayedName
        {
            get { return "Tag Cloud"; }
        }

        public void Save()
        {
            TCSettings.Default.Save();
        }

        public void Reload()
        {
            TCSettings.Default.Reload();
        }

        /// <summary>
        /// Order matters: TextIndexer is reset before the text boxes are refilled, and the combo
        /// boxes read the settings only after TCSettings.Reset, so they show the restored defaults;
        /// refilling the text boxes also raises OptionsValueChanged through their TextChanged
        /// handlers.
        /// </summary>
        public void Reset()
        {
            TextIndexer.FrequencyLimiterMinValue = TextIndexer.defaultFrequencyLimiterMinValue;
            TextIndexer.MaxWordsInPhraseLimiter = TextIndexer.defaultMaxWordsInPhraseLimiter;

            tbSensivity.Text = TextIndexer.FrequencyLimiterMinValue.ToString();
            tbMaxWords.Text = TextIndexer.MaxWordsInPhraseLimiter.ToString();

            TCSettings.Default.Reset();

            cbAction.Text = TCSettings.Default.TCDefaultAction;
            cbSortMode.Text = TCSettings.Default.TCDefaultSortMode;
        }

        /// <summary>
        /// Nothing blocks leaving the page, so message is always null and the result always true.
        /// </summary>
        public bool CanExit(out string message)
        {
            message = null;
            return true;
        }

        public event PropertyChangedEventHandler OptionsValueChanged
        {
            add { event_OptionsValueChanged += value; }
            remove { event_OptionsValueChanged -= value; }
        }

        /// <summary>
        /// Stores the chosen item's text as-is; TagCloudSettings and the control states later turn
        /// it into a mode with SortOrder.StringToMode.
        /// </summary>
        private void cbAction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TCSettings.Default.TCDefaultAction = (this.cbAction.SelectedItem as ComboBoxItem).Content as string;
        }

        private void cbSortMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TCSettings.Default.TCDefaultSortMode = (this.cbSortMode.SelectedItem as ComboBoxItem).Content as string;
        }

        #endregion

        /// <summary>
        /// TryParse writes straight into the static limit; for "abc" it stores 0 and returns false,
        /// so the message is shown and the default put back both in TextIndexer and in the box; for
        /// "3" the limit becomes 3, the second parse gives newVal 3 and that is saved.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!int.TryParse(tbMaxWords.Text.ToString(), out TextIndexer.MaxWordsInPhraseLimiter) || TextIndexer.MaxWordsInPhraseLimiter <= 0)
            {
                MessageBox.Show("Please enter value more than 0", "Invalid value", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                TextIndexer.MaxWordsInPhraseLimiter = TextIndexer.defaultMaxWordsInPhraseLimiter;
                tbMaxWords.Text = TextIndexer.defaultMaxWordsInPhraseLimiter.ToString();
                return;
            }
            int newVal;
            int.TryParse(tbMaxWords.Text.ToString(), out newVal);
            TCSettings.Default.MaxWordsInPhraseLimiter = newVal;
        }

        private void tbSensivity_LostFocus(object sender, RoutedEventArgs e)
        {
            // Unlike the word limit, zero is accepted here; only unparsable or negative text falls
            // back to the default.
            if (!int.TryParse(tbSensivity.Text.ToString(), out TextIndexer.FrequencyLimiterMinValue) || TextIndexer.FrequencyLimiterMinValue < 0)
            {
                MessageBox.Show("Please enter value more than 0", "Invalid value", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                TextIndexer.FrequencyLimiterMinValue = TextIndexer.defaultFrequencyLimiterMinValue;
                tbSensivity.Text = TextIndexer.defaultFrequencyLimiterMinValue.ToString();
                return;
            }
            int newVal;
            int.TryParse(tbSensivity.Text.ToString(), out newVal);
            TCSettings.Default.FrequencyLimiterMinValue = newVal;
        }

        /// <summary>
        /// Raised with null event args, so handlers of OptionsValueChanged must allow a null
        /// PropertyChangedEventArgs.
        /// </summary>
        private void tbMaxWords_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (event_OptionsValueChanged != null)
                event_OptionsValueChanged(this, null);
        }

        private void tbSensivity_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (event_OptionsValueChanged != null)
                event_OptionsValueChanged(this, null);
        }
    }
}
