/*
 * File > New Search and the searches root's "New Search..." entry: asks for the query in an
 * input box whose search type starts at the current tab's address bar type, then runs a desktop
 * or a web search with it.
 */
using System.Windows;

using Evderen.PExplorer.Controls.Dialogs;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;

namespace Evderen.PExplorer.UI.Commands
{
	internal class AddSearchFolderCommand : Command
	{
		private readonly MainApplicationFrontendCallback callback;

		/// <summary>
		/// The graph and the cache are not kept: RunSearch adds the search to the graph and queues
		/// its results itself.
		/// </summary>
		public AddSearchFolderCommand(IProjectGraph graph, CacheFacade cache, MainApplicationFrontendCallback callback)
		{
			this.callback = callback;
		}

		public string Text
		{
			get { return "New Search..."; }
		}

		public bool IsEnabledFor(Element item)
		{
			Artifact artifact = item as Artifact;
			return artifact != null && artifact.Type.Name == "EVDEREN::P-Navigator::Searches";
		}

		public void ExecuteOn(Element item)
		{
			InputBox box = new InputBox { Title = "New Search", Owner = Application.Current.MainWindow };
			box.SearchType = callback.CurrentSearchType;
			if (box.ShowDialog() != true)
			{
				return;
			}
			if (box.SearchType == "Desktop search")
			{
				callback.RunDesktopSearch(box.Value);
			}
			else
			{
				callback.RunSearch(box.Value);
			}
		}
	}
}
