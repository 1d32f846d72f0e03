/*
 * Asks whether to send an error report after an internal error. Send closes it with
 * DialogResult true; Cancel or the window's close button leave it false or null.
 */
using System.Windows;

namespace Evderen.PExplorer.UI.Dialogs
{
	public partial class InternalErrorWindow : Window
	{
		public string Message
		{
			get { return tblMessage.Text; }
			set { tblMessage.Text = value; }
		}

		public InternalErrorWindow()
		{
			InitializeComponent();
		}

		private void btnSend_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
