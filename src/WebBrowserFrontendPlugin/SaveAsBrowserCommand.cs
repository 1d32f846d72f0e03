/*
 * Provides the browser view's "Save As..." command. It is enabled for any item the bound view's
 * plugin applies to, and it saves only when the item is the artifact that view shows.
 */
using System; 
using Evderen.PExplorer.Core.Graph; 
using Evderen.PExplorer.Core.Plugins; 

namespace Evderen.PExplorer.WebBrowserFrontendPlugin
{
    internal class SaveAsBrowserCommand : PartialCommand
    {
        const string text = "Save As...";
        public override string Text
        {
            get { return text; }
        }

        public override bool IsEnabledFor(Core.Graph.Element item)
        {
            // Without a bound view the command stays disabled.
            if (MyView == null) return false;
            return MyView.MyPlugin.AppliesTo(item);
        }

        public override void ExecuteOn(Core.Graph.Element item)
        {
            // An item that is not the view's current artifact is ignored.
            if (MyView.MyPlugin.AppliesTo(item) && this.MyView.Artifact.Equals(item))
            {
                MyView.SaveAs();
            }
        }

        internal WebBrowserArtifactView MyView { get; set; }
    }
}
