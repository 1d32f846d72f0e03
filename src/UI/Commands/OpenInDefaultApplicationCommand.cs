/*
 * "Open in Default Application": opens a desktop search's file with the program the system
 * associates with it.
 */
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;

namespace Evderen.PExplorer.UI.Commands
{
	internal class OpenInDefaultApplicationCommand : Command
	{
		private readonly MainApplicationFrontendCallback callback;

		public OpenInDefaultApplicationCommand(MainApplicationFrontendCallback callback)
		{
			this.callback = callback;
		}

		public string Text
		{
			get { return "Open in Default Application"; }
		}

		public bool IsEnabledFor(Element item)
		{
			Artifact artifact = item as Artifact;
			return artifact != null && artifact.Type.Name == "EVDEREN::P-Navigator::Desktop::File";
		}

		/// <summary>
		/// OpenInExternalBrowser shell-opens desktop files as well as pages.
		/// </summary>
		public void ExecuteOn(Element item)
		{
			callback.OpenInExternalBrowser((Artifact)item);
		}
	}
}
