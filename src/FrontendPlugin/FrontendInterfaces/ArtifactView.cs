using System.Windows;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;
using System.Windows.Controls;

namespace Evderen.PExplorer.FrontendPlugin.FrontendInterfaces
{
    /// <summary>
    /// Interface that need to be implemented by views, which represent artifacts
    /// </summary>
    public interface ArtifactView
    {
        /// <summary>
        /// property to get or set the represented artifact
        /// </summary>
        Artifact Artifact { get; set; }

        /// <summary>
        /// property to get the element tree which is displayed. Especially needed
        /// for root elements in trees
        /// </summary>
        TreeArtifact TreeArtifact { get; set; }


        /// <summary>
        /// should return the control to display in the artifact view
        /// </summary>
        FrameworkElement ViewControl { get; }

        void Update(TreeArtifact item, ElementUpdateArgs args);

        void Update(Artifact item, ElementUpdateArgs args);

        void Activate(object sender);

        void Deactivate(object sender);

        void SettingChanged(string name, string value);

        Command[] GetContextMenuCommands(Element item);

        FrontendPlugin MyPlugin { get; set; }
        ArtifactViewDisplay MyDisplay { get; }
    }
}
