/*
 * Tools > Delete on a page under the pages root: removes the page from the graph, tells the
 * views, refreshes the pages root and saves the session, so the page is not restored. Pages
 * elsewhere (bookmarks) are left to their plugins' own commands.
 */
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;

namespace Evderen.PExplorer.UI.Commands
{
	internal class DeleteCommand : Command
	{
		private readonly IProjectGraph graph;
		private readonly MainApplicationFrontendCallback callback;

		public DeleteCommand(IProjectGraph graph, MainApplicationFrontendCallback callback)
		{
			this.graph = graph;
			this.callback = callback;
		}

		public string Text
		{
			get { return "Delete"; }
		}

		public bool IsEnabledFor(Element item)
		{
			Artifact artifact = item as Artifact;
			return artifact != null && artifact.Parent != null && artifact.Parent.Type.Name == "EVDEREN::P-Navigator::PagesRoot";
		}

		public void ExecuteOn(Element item)
		{
			Artifact page = (Artifact)item;
			Artifact pages = page.Parent;
			graph.Delete(page);
			callback.OnArtifactDeleted(page);
			callback.RefreshConnections(pages);
			callback.SaveSettings();
		}
	}
}
