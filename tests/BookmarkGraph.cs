/*
 * Builds a project graph for the bookmark tests: the plugin is added, the cache's retrieval is
 * started, and the artifact that rootUnder picks under a My Bookmarks node is added under the
 * graph root and refreshed to the given depth.
 */
using System;
using System.Linq;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Impl;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.Types;

namespace Evderen.PExplorer.Tests
{
    /// <summary>As the UI does: My Bookmarks asks a bookmarking plugin for its root, which becomes a graph root node.</summary>
    internal static class BookmarkGraph
    {
        public static ProjectGraph Open(Plugin plugin, Func<Artifact, Artifact> rootUnder, int depth, out Artifact root)
        {
            ProjectGraph g = new ProjectGraph("test");
            g.AddPlugin(plugin);
            ((FetcherFacade) g.MyCache).StartRetrieval();
            Artifact myBookmarks = new Artifact(ArtifactTypes.MyBookmarks, "My Bookmarks", "pex://MyBookmarks");
            myBookmarks.Graph = g;
            g.AddNode(rootUnder(myBookmarks), null);
            // Single throws unless the added node is the root's only child, so a graph that
            // already had root children would fail here.
            root = g.Root.Children.Single();
            g.Refresh(root, ElementUpdateKind.Children, depth, true);
            return g;
        }
    }
}
