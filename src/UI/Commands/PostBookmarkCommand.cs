/*
 * Tools > Bookmark This Page...: opens the bookmark dialog for a page with the bookmarking
 * plugins, the page's address, name and description.
 */
using System.Windows;

using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.UI.Dialogs;

namespace Evderen.PExplorer.UI.Commands
{
	internal class PostBookmarkCommand : Command
	{
		private readonly MainApplicationFrontendCallback callback;

		public PostBookmarkCommand(MainApplicationFrontendCallback callback)
		{
			this.callback = callback;
		}

		public string Text
		{
			get { return "Bookmark This Page..."; }
		}

		public bool IsEnabledFor(Element item)
		{
			Artifact artifact = item as Artifact;
			return artifact != null && artifact.Type.Name == "EVDEREN::P-Navigator::Page";
		}

		public void ExecuteOn(Element item)
		{
			Artifact page = (Artifact)item;
			AttributeType description = page.Graph.AttributeRegistry.GetOrCreate("Description", "string");
			PostBookmarkDialog.Show(page, page.Graph, callback.GetBookmarkingPlugins(), page.Uri, page.Name,
				page[description].Value as string, Application.Current.MainWindow);
		}
	}
}
