/*
 * Adds a tag cloud view for a fixed set of artifact types, with refresh and save-as commands. One
 * instance of each command belongs to the plugin. Every view it creates rebinds both commands to
 * itself, so they act on the most recently created view. A new settings form is built on each read
 * of SettingsControl.
 */
using System; 
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces; 
using Evderen.PExplorer.Core.Plugins; 
using System.Windows.Controls;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Types;

namespace Evderen.PExplorer.TagCloudPlugin
{
    public class TagCloudFrontendPlugin : FrontendPluginBase
    {
        /// <summary>
        /// Shared by all views of this plugin; UpdateCommandBinding points them at one view at a
        /// time.
        /// </summary>
        TagCloudRerfreshCommand refreshCommand = new TagCloudRerfreshCommand();
        TagCloudSaveAsCommand saveAsCommand = new TagCloudSaveAsCommand();
        private const string pluginName = "Tag Cloud";

        public override string PluginName
        {
            get { return pluginName; }
        }
        
        /// <summary>
        /// Only artifacts qualify. Type names are compared with exact, case-sensitive string
        /// equality. Desktop search types are matched by ArtifactTypes.IsDesktopSearch instead of
        /// by name.
        /// </summary>
        public override bool AppliesTo(Evderen.PExplorer.Core.Graph.Element item)
        {            
            if (item is Artifact)
            {
                Artifact a = item as Artifact;
                return a.Type.Name == "EVDEREN::P-Navigator::Page" ||
                       a.Type.Name == "EVDEREN::P-Navigator::Searches" ||
                       a.Type.Name == "EVDEREN::P-Navigator::Query" ||
                       a.Type.Name == "EVDEREN::P-Navigator::IncomingLinkSearch" ||
                       a.Type.Name == "EVDEREN::P-Navigator::OutgoingLinkSearch" ||
                       a.Type.Name == "EVDEREN::P-Navigator::IncomingLink" ||
                       a.Type.Name == "EVDEREN::P-Navigator::OutgoingLink" ||
                       a.Type.Name == "EVDEREN::P-Navigator::SameDomain" ||
                       a.Type.Name == "EVDEREN::P-Navigator::SameDomainSearch" ||
                       a.Type.Name == "EVDEREN::P-Navigator::Delicious::Root" ||
                       a.Type.Name == "EVDEREN::P-Navigator::Delicious::Tag" ||
                       a.Type.Name == "EVDEREN::P-Navigator::PagesRoot" ||
                       a.Type.Name == "EVDEREN::P-Navigator::Favorites::InternetExplorer::Root" ||
                       a.Type.Name == "EVDEREN::P-Navigator::Favorites::InternetExplorer::Folder" ||
                       a.Type.Name == "EVDEREN::P-Navigator::Favorites::Firefox::Root" ||
                       a.Type.Name == "EVDEREN::P-Navigator::Favorites::Firefox::Folder" ||
                       ArtifactTypes.IsDesktopSearch(a.Type.Name) ||
                       a.Type.Name == "EVDEREN::P-Navigator::Desktop::File" ||
                       a.Type.Name == "EVDEREN::P-Navigator::Desktop::Folder" ||
                       a.Type.Name == "EVDEREN::P-Navigator::Desktop::OutboundLinks";
            }
            // Any element that is not an Artifact gets no tag cloud.
            return false;
        }
        /// <summary>
        /// The same two command instances are returned whatever the item is.
        /// </summary>
        public override Core.Plugins.Command[] GetAvailableCommands(Core.Graph.Element item)
        {
            return new Core.Plugins.Command[] { refreshCommand, saveAsCommand };
        }

        /// <summary>
        /// After this call both commands target view, and any view bound earlier no longer receives
        /// them.
        /// </summary>
        internal void UpdateCommandBinding(TagCloudArtifactView view)
        {
            refreshCommand.MyView = view;
            saveAsCommand.MyView = view;
        }
        
        /// <summary>
        /// The view starts empty; only the command binding is set up here.
        /// </summary>
        protected override ArtifactViewBase InternalCreateView(Artifact item, Core.Graph.IProjectGraph Graph)
        {
            var v = new TagCloudArtifactView();
            UpdateCommandBinding(v);                
            return v;
        }

        public override Control SettingsControl
        {
            get
            {
                // Each access builds a fresh form, so two reads give two separate controls.
                return new SettingsForm();
            }
        }
    }
}
