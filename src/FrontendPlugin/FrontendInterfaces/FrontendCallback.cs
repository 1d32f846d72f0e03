/*
 * Interface a frontend plugin uses to reach the main application: it reads or sets the active
 * TreeArtifact, the status text and the selected view, opens tabs or an external browser, runs
 * searches, replaces tree artifacts and fetches context-menu commands. The ArtifactDeleted and
 * TreeArtifactReplaced events notify subscribers of those changes.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.Core.BackendInterfaces;
using System.Collections;
using System.Windows.Threading;

namespace Evderen.PExplorer.FrontendPlugin.FrontendInterfaces
{
    public interface FrontendCallback
    {
        TreeArtifact ActiveTreeArtifact { get; set; }

        void Update(Artifact item, ElementUpdateArgs args);

        /// <summary>
        /// Both settings calls pass the calling FrontendPlugin along with a name, and the values
        /// are strings in both directions.
        /// </summary>
        void SaveSetting(FrontendPlugin me, string name, string value);

        string LoadSetting(FrontendPlugin me, string name);

        string StatusText { get; set; }

        IMainWindow MainWindow { get; }

        Property GetProperty(string name, PropertyScope scope);


        void NewTab(TreeArtifact art);

        void NewTab(TreeArtifact art, bool activate);

        void OpenInExternalBrowser(Artifact art);

        TreeArtifact RunSearch(string search, bool selectNew);

        TreeArtifact RunSearch(RunSearchArgs args);

        void Replace(TreeArtifact oldArtifact, TreeArtifact newArtifact);

        string SelectedView { get; set; }

        ICollection<Command> GetContextMenuCommands(TreeArtifact item);

        event ArtifactDeletedDelegate ArtifactDeleted;

        event TreeArtifactReplacedDelegate TreeArtifactReplaced;

        ITreeArtifactRegistry TreeArtifactRegistry { get; }
    }
}
