/*
 * A command that works on a node of the tree (an artifact under its parent) rather than on the
 * artifact alone.
 */
using Evderen.PExplorer.Core.Plugins;

namespace Evderen.PExplorer.FrontendPlugin.FrontendInterfaces
{
    public interface TreeCommand : Command
    {
        bool IsEnabledFor(TreeArtifact item);

        void ExecuteOn(TreeArtifact item);
    }
}
