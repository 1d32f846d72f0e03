/*
 * Settings page for desktop search that uses the DesktopSearchSettings default instance as its
 * DataContext and forwards that object's PropertyChanged events as OptionsValueChanged, with this
 * control as sender. Save, Reload and Reset pass straight through to the same settings object, and
 * CanExit always allows leaving without a message.
 */
using System.Windows;
using System.ComponentModel;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;

namespace Evderen.PExplorer.DesktopSearchPlugin.Controls
{
    /// <summary>
    /// SettingsForm.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingsForm : System.Windows.Controls.UserControl, SettingsControl
    {
        public SettingsForm()
        {
            InitializeComponent();
            // Bindings therefore change the shared settings object itself; Reload or Reset undo
            // unsaved edits.
            this.DataContext = Properties.DesktopSearchSettings.Default;
            Properties.DesktopSearchSettings.Default.PropertyChanged += new PropertyChangedEventHandler(Default_PropertyChanged);
        }



        void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Raised only when someone has subscribed; with no handler the event field is null.
            if (OptionsValueChanged != null)
                this.OptionsValueChanged(this, e);
        }

        #region SettingsControl メンバ

        public string DisplayedName
        {
            get
            {
                return "Desktop Search";
            }
        }

        public void Save()
        {
            Properties.DesktopSearchSettings.Default.Save();
        }

        public void Reload()
        {
            Properties.DesktopSearchSettings.Default.Reload();
        }

        public void Reset()
        {
            Properties.DesktopSearchSettings.Default.Reset();
        }

        public bool CanExit(out string message)
        {
            message = null;
            return true;
        }

        public event PropertyChangedEventHandler OptionsValueChanged;

        #endregion
    }
}
