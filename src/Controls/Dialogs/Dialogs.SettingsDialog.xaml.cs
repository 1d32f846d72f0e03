/*
 * Exposes two combo boxes through text properties. Callers preset the current tree and view icon
 * styles before showing the dialog and read the chosen ones back afterward.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evderen.PExplorer.Controls.Dialogs
{
    public partial class SettingsDialog : Window
    {
        public SettingsDialog()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Selected icon style for the tree
        /// </summary>
        public string TreeIconStyle
        {
            get { return cmbTreeIconStyle.Text; }
            set { cmbTreeIconStyle.Text = value; }
        }
        /// <summary>
        /// Selected icon style for the views
        /// </summary>
        public string ViewsIconStyle
        {
            get { return cmbViewsIconStyle.Text; }
            set { cmbViewsIconStyle.Text = value;}
        }
        /// <summary>
        /// To Close OK
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a dialog shown with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }
    }
}
