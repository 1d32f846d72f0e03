/*
 * The plugin's page of the options dialog, over DeliciousSettings.
 */
using System.ComponentModel;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;

namespace Evderen.PExplorer.DeliciousPlugin.Controls
{
    public partial class SettingsForm : System.Windows.Controls.UserControl, SettingsControl
    {
        public SettingsForm()
        {
            InitializeComponent();
            this.DataContext = DeliciousSettings.Default;
            // Each change to the shared settings is raised again as OptionsValueChanged, with this
            // form as the sender and the same property arguments.
            DeliciousSettings.Default.PropertyChanged += new PropertyChangedEventHandler(Default_PropertyChanged);
        }

        void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (OptionsValueChanged != null)
                this.OptionsValueChanged(this, e);
        }

        public string DisplayedName
        {
            get
            {
                return "del.icio.us";
            }
        }

        public void Save()
        {
            // ApplicationSettingsBase writes the user-scoped values to storage; Reload reads them
            // back, dropping unsaved edits, and Reset restores the defaults.
            DeliciousSettings.Default.Save();
        }

        public void Reload()
        {
            DeliciousSettings.Default.Reload();
        }

        public void Reset()
        {
            DeliciousSettings.Default.Reset();
        }

        public bool CanExit(out string message)
        {
            // There is nothing to check before leaving the page, so leaving is always allowed and
            // no message is given.
            message = null;
            return true;
        }

        public event PropertyChangedEventHandler OptionsValueChanged;
    }
}
