/*
 * The "Views" page of the options dialog: how many children the navigator shows at first and how
 * many more each step of the pager (Pimpochka) shows.
 */
using System.ComponentModel;
using System.Windows.Controls;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Evderen.PExplorer.FrontendPlugin.Properties;

namespace Evderen.PExplorer.FrontendPlugin.CommonViews
{
    public partial class CommonViewsOptions : UserControl, SettingsControl
    {
        public CommonViewsOptions()
        {
            InitializeComponent();
            // Binds the page's controls to the settings object, so edits go straight into
            // Settings.Default, and Save, Reload and Reset act on those same values.
            this.DataContext = Settings.Default;
            // A change to any setting, made on this page or anywhere else, is passed on as
            // OptionsValueChanged.
            Settings.Default.PropertyChanged += new PropertyChangedEventHandler(Default_PropertyChanged);
        }

        void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Raised only when there is a subscriber; the sender becomes this page, while the
            // event arguments are passed through unchanged.
            if (OptionsValueChanged != null)
                this.OptionsValueChanged(this, e);
        }

        public string DisplayedName
        {
            get { return "Views"; }
        }

        public void Save()
        {
            Settings.Default.Save();
        }

        public void Reload()
        {
            Settings.Default.Reload();
        }

        public void Reset()
        {
            Settings.Default.Reset();
        }

        public bool CanExit(out string message)
        {
            // This page has no values to check, so leaving it is never blocked.
            message = null;
            return true;
        }

        public event PropertyChangedEventHandler OptionsValueChanged;
    }
}
