using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Impl;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Xunit;

namespace Evderen.PExplorer.Tests
{
    /// <summary>
    /// The loader's non-GUI part (MainApplicationFrontendCallback.InitNonGUI) through the core calls it
    /// makes; the callback itself builds WPF objects, so it cannot run here. For the same reason the
    /// frontend plugin dlls, whose view types derive from WPF types, fail to load in this test host
    /// (the scan logs them and goes on); the backend plugins beside them are found.
    /// </summary>
    public class StartupTests
    {
        /// <summary>The folder every project builds into, where the program and its plugins lie.</summary>
        private static string ProgramFolder()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "PExplorer.slnx")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "bin");
        }

        [Fact]
        public void LoaderFindsThePluginsAndGivesTheGraphTheSearchesAndPagesRoots()
        {
            // LoadPlugins: the exe's folder, with the default NonPluginDlls setting ("").
            PluginManager pluginManager = new PluginManager();
            pluginManager.ScanDirectory(ProgramFolder(), "");
            ICollection<string> names = pluginManager.GetPluginNames();
            Assert.Contains("EVDEREN::InternetMagician", names);
            Assert.Contains("EVDEREN Firefox Bookmarks Plugin", names);

            // CreateCoreObjects, GetBackends, InitCacheFacade.
            ProjectGraph projectGraph = new ProjectGraph(@"c:\My p-navigations.ixp");
            foreach (Plugin plugin in pluginManager.GetPlugins())
            {
                if (plugin is FrontendPlugin.FrontendInterfaces.FrontendPlugin)
                    continue;
                projectGraph.AddPlugin(plugin);
            }
            FetcherFacade fetcherFacade = projectGraph.Provider as FetcherFacade;
            Assert.NotNull(projectGraph.Provider as CacheFacade);
            Assert.NotNull(fetcherFacade);
            fetcherFacade.StartRetrieval();

            // InitTreeRoots.
            ITreeArtifactRegistry registry = new TreeArtifactRegistry();
            TreeArtifact searchesRoot = registry.CreateRoot(new Artifact("EVDEREN::P-Navigator::Searches", "Searches", "pex://Searches"));
            projectGraph.AddNode(searchesRoot.MyArtifact, null);
            TreeArtifact pagesRoot = registry.CreateRoot(new Artifact("EVDEREN::P-Navigator::PagesRoot", "Pages", "pex://Pages"));
            projectGraph.AddNode(pagesRoot.MyArtifact, null);
            projectGraph.Refresh(projectGraph.Root, ElementUpdateKind.Connectivity, 0, true);

            Artifact[] roots = projectGraph.Root.Children.ToArray();
            Assert.Contains(searchesRoot.MyArtifact, roots);
            Assert.Contains(pagesRoot.MyArtifact, roots);
            Assert.Equal(new[] { searchesRoot, pagesRoot }, registry.GetRoots().ToArray());

            fetcherFacade.StopRetrieval();
            projectGraph.Dispose();
            pluginManager.Dispose();
        }
    }
}
