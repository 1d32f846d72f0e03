/*
 * A WPF user control that re-raises a left mouse button release as its own Clicked event, passing
 * along the original sender and arguments.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Evderen.PExplorer.ServerCloudPlugin
{
    public partial class SCLegend : UserControl
    {
        public event MouseButtonEventHandler Clicked;

        public SCLegend()
        {
            InitializeComponent();
        }

        void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // With no subscribers, Clicked is null and the release is ignored.
            if (this.Clicked != null)
            {
                this.Clicked(sender, e);
            }
        }
    }
}
