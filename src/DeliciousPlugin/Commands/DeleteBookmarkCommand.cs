/*
 * "Delete" of a del.icio.us post: removes it from the service and from its tags. Other artifacts
 * the plugin is asked to delete (a tag dropped from the root when its last post goes) have no
 * post on the service, so nothing is sent for them.
 */
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;

namespace Evderen.PExplorer.DeliciousPlugin.Commands
{
    class DeleteBookmarkCommand : PartialCommand
    {
        public override string Text => "Delete";

        public override bool IsEnabledFor(Element item)
        {
            return item.TypeName == DeliciousPlugin.ArtifactTypePage.Name && item[DeliciousPlugin.tagsAttribute].Value != null;
        }

        public override void ExecuteOn(Element item)
        {
            if (IsEnabledFor(item))
            {
                DeliciousPlugin.DeleteBookmark((Artifact)item);
            }
        }
    }
}
