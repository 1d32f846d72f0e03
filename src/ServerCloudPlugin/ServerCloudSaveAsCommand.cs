/*
 * Save As menu command bound to a server cloud view through MyView. ExecuteOn saves only when item
 * is the artifact that view shows and the plugin applies to it.
 */
using System;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Evderen.PExplorer.TagCloudPlugin.Properties;
using System.Windows.Controls;
using System.Windows.Forms;
using Evderen.PExplorer.TagCloudPlugin.CloudPluginBase.Utils;
using Evderen.PExplorer.CloudPluginBase;
using Evderen.PExplorer.TagCloudPlugin;

namespace Evderen.PExplorer.ServerCloudPlugin
{
    class ServerCloudSaveAsCommand : PartialCommand
    {
        private const string text = "Save As...";

        public override string Text
        {
            get { return text; }
        }

        public override bool IsEnabledFor(Element item)
        {
            // The command is disabled while no view is attached or the view's control is hidden.
            if (MyView == null || !MyView.ViewControl.IsVisible)
                return false;
            // Unlike the Refresh command, this also requires the plugin to apply to the item, not
            // just that the item be an Artifact.
            return MyView.MyPlugin.AppliesTo(item);
        }

        public override void ExecuteOn(Element item)
        {
            if (MyView.MyPlugin.AppliesTo(item) && MyView.Artifact.Equals(item))
                MyView.SaveAs();
        }

        internal ServerCloudArtifactView MyView { get; set; }
    }
}
