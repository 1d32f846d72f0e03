/*
 * View > Refresh: fetches the artifact again. A partial command, so it joins the plugins'
 * "Refresh" parts in one composite command instead of replacing them.
 */
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;

namespace Evderen.PExplorer.UI.Commands
{
	internal class RefreshCommand : PartialCommand
	{
		public override string Text
		{
			get { return "Refresh"; }
		}

		public override bool IsEnabledFor(Element item)
		{
			return item is Artifact;
		}

		public override void ExecuteOn(Element item)
		{
			item.Graph.Refresh((Artifact)item, ElementUpdateKind.All, 0);
		}
	}
}
