/*
 * Help > Report a Bug...: prepares an e-mail to the support address with the system information
 * and the logs attached, behind a wait dialog.
 */
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.UI.Dialogs;
using Evderen.PExplorer.UI.Properties;
using Evderen.PExplorer.UI.Util;

namespace Evderen.PExplorer.UI.Commands
{
	internal class ReportBugCommand : Command
	{
		public string Text
		{
			get { return "Report a Bug..."; }
		}

		public bool IsEnabledFor(Element item)
		{
			return true;
		}

		/// <summary>
		/// The item is not used; the main window passes null.
		/// </summary>
		public void ExecuteOn(Element item)
		{
			EmailPrepareWorker worker = new EmailPrepareWorker("bugs@support.example",
				"Bug report P-Navigator v" + SystemInfo.PNavigatorVersion, "");
			WaitEmailDialog wd = new WaitEmailDialog(worker) { Message = Settings.Default.WaitEmailDialogMessage };
			wd.Show();
		}
	}
}
