/*
 * Registers the server cloud view with the frontend framework. It accepts only artifacts whose
 * type name is in a fixed list and builds a new ServerCloudArtifactView for each. It also offers
 * refresh and save-as commands. Both command objects are plugin fields shared by all views, and
 * each newly created view rebinds them, so the commands act on the view created last.
 */
using System;
using System.Windows;
using System.Windows.Controls;

// P-Navigator core things for plugin handling
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;

// P-Navigator FEI plugin references
using FEI = Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;

namespace Evderen.PExplorer.ServerCloudPlugin
{
    public class ServerCloudFrontendPlugin : FEI.FrontendPluginBase
    {
        private const string pluginName = "Server Cloud";

       

        #region Dynamic bindings to make the commands available

        /// <summary>
        /// These two instances live as long as the plugin and are handed out for every element;
        /// their MyView is overwritten each time InternalCreateView runs.
        /// </summary>
        ServerCloudRerfreshCommand refreshCommand = new ServerCloudRerfreshCommand();
        ServerCloudSaveAsCommand saveAsCommand = new ServerCloudSaveAsCommand();
        #endregion

        public override string PluginName
        {
            get { return pluginName; }
        }


        /// <summary>
        /// Determines which artifact/element can be displayed
        /// </summary>
        /// <param name="item">the element in question</param>
        /// <returns></returns>
        public override bool AppliesTo(Element item)
        {
            if (item is Artifact)
            {
                Artifact tmp = item as Artifact;
                // Exact, case-sensitive comparison of the type name. Any type not named here gets
                // no server cloud view, so supporting a new artifact type means adding its name to
                // this list.
                return  tmp.Type.Name == "EVDEREN::P-Navigator::Query"
                        || tmp.Type.Name == "EVDEREN::P-Navigator::Searches"
                        || tmp.Type.Name == "EVDEREN::P-Navigator::IncomingLinkSearch"
                        || tmp.Type.Name == "EVDEREN::P-Navigator::OutgoingLinkSearch"
                        || tmp.Type.Name == "EVDEREN::P-Navigator::IncomingLink"
                        || tmp.Type.Name == "EVDEREN::P-Navigator::OutgoingLink"
                        || tmp.Type.Name == "EVDEREN::P-Navigator::SameDomain"
                        || tmp.Type.Name == "EVDEREN::P-Navigator::SameDomainSearch"
                        || tmp.Type.Name == "EVDEREN::P-Navigator::PagesRoot"
                        || tmp.Type.Name == "EVDEREN::P-Navigator::Favorites::InternetExplorer::Root"
                        || tmp.Type.Name == "EVDEREN::P-Navigator::Favorites::InternetExplorer::Folder"
                        || tmp.Type.Name == "EVDEREN::P-Navigator::Favorites::Firefox::Root"
                        || tmp.Type.Name == "EVDEREN::P-Navigator::Favorites::Firefox::Folder"
                        || tmp.Type.Name == "EVDEREN::P-Navigator::Delicious::Root"
                        || tmp.Type.Name == "EVDEREN::P-Navigator::Delicious::Tag"
                        || tmp.Type.Name == "EVDEREN::P-Navigator::Page";
            }
            // Elements that are not artifacts never get this view.
            return false;
        }

        public override Command[] GetAvailableCommands(Element item)
        {
            // The item is ignored; every element gets the same two shared command instances.
            return new Command[] { refreshCommand, saveAsCommand };
        }

        internal void UpdateCommandBinding(ServerCloudArtifactView view)
        {
            refreshCommand.MyView = view;
            saveAsCommand.MyView = view;
        }

        protected override FEI.ArtifactViewBase InternalCreateView(Artifact item, IProjectGraph Graph)
        {
            ServerCloudArtifactView _view = new ServerCloudArtifactView();
            // Binding here makes both commands target the newest view, which may not be the view
            // the user is currently looking at.
            UpdateCommandBinding(_view);
            return _view;
        }

        public override Control SettingsControl
        {
            // A new SettingsForm is built on every access of the property.
            get { return new SettingsForm(); }
        }
    }
}
