/*
 * Forwards a left-button release on the legend's border to subscribers of Clicked, passing the
 * arguments unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Evderen.PExplorer.TagCloudPlugin
{
    /// <summary>
    /// Logika interakcji dla klasy TCLegend.xaml
    /// </summary>
    public partial class TCLegend : UserControl
    {
        public event MouseButtonEventHandler Clicked;

        public TCLegend()
        {
            InitializeComponent();
        }

        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Skips raising when nobody has subscribed; handlers receive the border as sender, not
            // this control.
            if (Clicked != null)
            { Clicked(sender, e); }
        }
    }
}
