/*
 * Menu command that reloads the document view it is attached to. It is offered only when a view is
 * set, its control is visible and the item is an artifact. Execution refreshes only the view's own
 * artifact, and only if the view's plugin applies to it.
 */
using System;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;

namespace Evderen.PExplorer.OfficePlugin
{
    class DocumentViewRefresh : PartialCommand
    {
        const string text = "Refresh";
        public override string Text { get { return text; } }

        internal DocumentViewArtifactViewBase MyView { get; set; }

        public override bool IsEnabledFor(Element item)
        {
            if (MyView == null)
                return false;
            if (!MyView.ViewControl.IsVisible)
            {
                return false;
            }

            return (item is Artifact);
        }

        public override void ExecuteOn(Element item)
        {
            // IsEnabledFor does not compare the item with the view's artifact, so this check is
            // the one that keeps Refresh away from other artifacts.
            if (MyView.MyPlugin.AppliesTo(item) && MyView.Artifact.Equals(item))
            {
                MyView.Refresh();
            }
        }
    }
}
