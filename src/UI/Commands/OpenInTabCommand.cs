/*
 * "Open in New Tab": opens the tree node in a new, selected tab.
 */
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;

namespace Evderen.PExplorer.UI.Commands
{
	internal class OpenInTabCommand : TreeCommand
	{
		private readonly MainApplicationFrontendCallback callback;

		public OpenInTabCommand(MainApplicationFrontendCallback callback)
		{
			this.callback = callback;
		}

		public string Text
		{
			get { return "Open in New Tab"; }
		}

		public bool IsEnabledFor(TreeArtifact item)
		{
			return true;
		}

		public void ExecuteOn(TreeArtifact item)
		{
			callback.NewTab(item, true);
		}

		/// <summary>
		/// A tab needs the tree node, so the artifact-only form is never enabled.
		/// </summary>
		public bool IsEnabledFor(Element item)
		{
			return false;
		}

		public void ExecuteOn(Element item)
		{
		}
	}
}
