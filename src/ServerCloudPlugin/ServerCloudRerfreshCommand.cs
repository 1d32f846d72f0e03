/*
 * Refresh menu command bound to a server cloud view through MyView. It is offered for any artifact
 * while that view is visible, but it acts only on the artifact the view currently shows.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Evderen.PExplorer.TagCloudPlugin.Properties;
using Evderen.PExplorer.TagCloudPlugin.CloudPluginBase.Utils;
using System.Windows.Controls;
using Evderen.PExplorer.TagCloudPlugin.CloudPluginBase;
using Evderen.PExplorer.CloudPluginBase;
using Evderen.PExplorer.TagCloudPlugin;
using SWF = System.Windows.Forms;

namespace Evderen.PExplorer.ServerCloudPlugin
{
    class ServerCloudRerfreshCommand : PartialCommand
    {
        private const string text = "Refresh";

        public override string Text
        {
            get { return text; }
        }

        public override bool IsEnabledFor(Element item)
        {
            if (MyView == null || !MyView.ViewControl.IsVisible)
                return false;
            return (item is Artifact);
        }

        public override void ExecuteOn(Element item)
        {
            // The view refreshes only when the plugin applies to item and item is the artifact on
            // display; any other item is ignored.
            if (MyView.MyPlugin.AppliesTo(item) && MyView.Artifact.Equals(item))
                MyView.Refresh();
        }

        internal ServerCloudArtifactView MyView { get; set; }
    }
}
