/*
 * Help > About: shows the program version. Clicking a link closes the dialog and leaves the
 * link's address in Hyperlink, which the main window then opens in a tab; otherwise Hyperlink
 * stays empty.
 */
using System.Windows;

using Evderen.PExplorer.UI.Util;

namespace Evderen.PExplorer.UI.Dialogs
{
	public partial class AboutDialog : Window
	{
		public string Hyperlink { get; private set; }

		public AboutDialog()
		{
			InitializeComponent();
			tblVersion.Text = "Version " + SystemInfo.PNavigatorVersion;
		}

		private void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			Hyperlink = ((System.Windows.Documents.Hyperlink)sender).NavigateUri.ToString();
			Close();
		}
	}
}
