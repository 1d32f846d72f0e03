/*
 * "Logout" on the del.icio.us root: forgets the account for this session (the saved one stays for
 * the next start) and empties the root.
 */
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;

namespace Evderen.PExplorer.DeliciousPlugin.Commands
{
    class LogOutCommand : PartialCommand
    {
        private readonly IProjectGraph _graph;

        public LogOutCommand(IProjectGraph graph)
        {
            _graph = graph;
        }

        public override string Text => "Logout";

        public override bool IsEnabledFor(Element item)
        {
            return item.TypeName == DeliciousPlugin.ArtifactTypeDeliciousRoot.Name;
        }

        public override void ExecuteOn(Element item)
        {
            DeliciousPlugin.LogOut();
            DeliciousPlugin.DeliciousRoot.Name = "del.icio.us (Please Login)";
            _graph.Refresh(DeliciousPlugin.DeliciousRoot, ElementUpdateKind.Children);
        }
    }
}
