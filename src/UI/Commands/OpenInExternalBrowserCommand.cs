/*
 * "Open in Default Browser": opens a page in the system's web browser.
 */
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;

namespace Evderen.PExplorer.UI.Commands
{
	internal class OpenInExternalBrowserCommand : Command
	{
		private readonly MainApplicationFrontendCallback callback;

		public OpenInExternalBrowserCommand(MainApplicationFrontendCallback callback)
		{
			this.callback = callback;
		}

		public string Text
		{
			get { return "Open in Default Browser"; }
		}

		public bool IsEnabledFor(Element item)
		{
			Artifact artifact = item as Artifact;
			// Only page-type artifacts qualify; desktop files go through
			// OpenInDefaultApplicationCommand, which makes the same callback call.
			return artifact != null && artifact.Type.Name == "EVDEREN::P-Navigator::Page";
		}

		public void ExecuteOn(Element item)
		{
			// The page is handed to the callback, which opens it outside the application.
			callback.OpenInExternalBrowser((Artifact)item);
		}
	}
}
