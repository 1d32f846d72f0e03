/*
 * "Delete" on a search under the searches root: removes it from the graph and the tree, tells the
 * views, refreshes the searches root and saves the session, so the search is not restored.
 */
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;

namespace Evderen.PExplorer.UI.Commands
{
	internal class DeleteSearchFolderCommand : TreeCommand
	{
		private readonly MainApplicationFrontendCallback callback;

		public DeleteSearchFolderCommand(MainApplicationFrontendCallback callback)
		{
			this.callback = callback;
		}

		public string Text
		{
			get { return "Delete"; }
		}

		public bool IsEnabledFor(TreeArtifact item)
		{
			return item.Parent != null && item.Parent.MyArtifact.Type.Name == "EVDEREN::P-Navigator::Searches";
		}

		public void ExecuteOn(TreeArtifact item)
		{
			Artifact search = item.MyArtifact;
			Artifact searches = item.Parent.MyArtifact;
			search.Graph.Delete(search);
			callback.OnArtifactDeleted(search);
			callback.TreeArtifactRegistry.Delete(item);
			callback.RefreshConnections(searches);
			callback.SaveSettings();
		}

		/// <summary>
		/// The tree node is needed to know the search's parent, so the artifact-only form is never
		/// enabled.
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
