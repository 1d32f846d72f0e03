/*
 * "Login" on the del.icio.us root: the login dialog, then the root's tags anew. The UI's Post
 * Bookmark dialog finds this command by its text.
 */
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;

namespace Evderen.PExplorer.DeliciousPlugin.Commands
{
    class ChangeLoginCommand : PartialCommand
    {
        private readonly IProjectGraph _graph;

        public ChangeLoginCommand(IProjectGraph graph)
        {
            _graph = graph;
        }

        public override string Text => "Login";

        public override bool IsEnabledFor(Element item)
        {
            return item.TypeName == DeliciousPlugin.ArtifactTypeDeliciousRoot.Name;
        }

        public override void ExecuteOn(Element item)
        {
            if (new Dialogs.LoginDialog().ShowDialog() == true)
            {
                _graph.Refresh(DeliciousPlugin.DeliciousRoot, ElementUpdateKind.Children);
            }
        }
    }
}
