/*
 * Menu command that starts Save As on its document view. It is enabled only for the view's own
 * artifact when the view's plugin applies to it, and execution checks both conditions again before
 * calling SaveAs.
 */
using System;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;

namespace Evderen.PExplorer.OfficePlugin
{
    class DocumentViewSaveAs : PartialCommand
    {
        const string text = "Save As...";
        public override string Text { get { return text; } }

        internal DocumentViewArtifactViewBase MyView { get; set; }

        public override bool IsEnabledFor(Element item)
        {
            if (MyView == null)
                return false;
            if (!MyView.Artifact.Equals(item))
                return false;
            return MyView.MyPlugin.AppliesTo(item);
        }

        public override void ExecuteOn(Element item)
        {
            if (MyView.MyPlugin.AppliesTo(item) && MyView.Artifact.Equals(item))
            {
                MyView.SaveAs();
            }
        }
    }
}
