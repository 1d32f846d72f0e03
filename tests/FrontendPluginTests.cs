/*
 * Checks that TreeArtifactRegistry gives one tree node per artifact and parent: an equal artifact
 * under the same parent returns the existing node, and the same artifact under another parent gets
 * a node of its own. The first test builds a small project graph whose Pages root holds two pages
 * and reads the root node's children. The second works on the registry alone, with two roots, and
 * deletes a node to show that a later Create makes a fresh one.
 */
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Impl;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Xunit;

namespace Evderen.PExplorer.Tests
{
    public class FrontendPluginTests
    {
        private const string PageType = "EVDEREN::P-Navigator::Page";

        /// <summary>
        /// The uri serves as both name and uri, so two calls with one uri give separate Artifact
        /// instances that the registry is expected to match as the same artifact.
        /// </summary>
        private static Artifact Page(string uri)
        {
            return new Artifact(PageType, uri, uri);
        }

        [Fact]
        public void ChildrenAreBuiltThroughTheRegistryAndFoundAgain()
        {
            ProjectGraph graph = new ProjectGraph("frontend-test.pex");
            Artifact pages = new Artifact("EVDEREN::P-Navigator::PagesRoot", "Pages", "pex://Pages");
            graph.AddNode(pages, null);
            graph.AddNode(Page("http://a.example/"), pages);
            graph.AddNode(Page("http://b.example/"), pages);
            // The registry is made only after this refresh, and root.Children below is expected to
            // mirror pages.Children in count and order.
            graph.Refresh(pages, ElementUpdateKind.Connectivity, 0, true);

            TreeArtifactRegistry registry = new TreeArtifactRegistry();
            TreeArtifact root = registry.CreateRoot(pages);
            var children = root.Children;

            Assert.Equal(2, children.Count);
            for (int i = 0; i < children.Count; i++)
            {
                // Node i wraps graph child i, so the node order follows the graph's child order.
                Assert.Equal(pages.Children[i], children[i].MyArtifact);
                Assert.Same(root, children[i].Parent);
            }
            // a new instance of the same artifact under the same parent gives the same node
            Assert.Same(children[1], registry.Create(Page("http://b.example/"), root));
            // Reading Children a second time hands back the same node objects.
            Assert.Same(children[0], root.Children[0]);
            graph.Dispose();
        }

        [Fact]
        public void OneArtifactUnderTwoParentsHasTwoNodes()
        {
            TreeArtifactRegistry registry = new TreeArtifactRegistry();
            TreeArtifact searches = registry.CreateRoot(new Artifact("EVDEREN::P-Navigator::Searches", "Searches", "pex://Searches"));
            TreeArtifact pages = registry.CreateRoot(new Artifact("EVDEREN::P-Navigator::PagesRoot", "Pages", "pex://Pages"));

            // the navigator finds the program's roots as nodes without a parent
            Assert.Same(searches, registry.Create(searches.MyArtifact, null));
            Assert.Equal(new[] { searches, pages }, registry.GetRoots());

            TreeArtifact underSearches = registry.Create(Page("http://a.example/"), searches);
            TreeArtifact underPages = registry.Create(Page("http://a.example/"), pages);
            Assert.NotSame(underSearches, underPages);
            // The lookup is by an equal artifact, not by instance, and yields one node per parent.
            Assert.Equal(2, registry.GetTreeArtifacts(Page("http://a.example/")).Count);

            registry.Delete(underSearches);
            Assert.Equal(new[] { underPages }, registry.GetTreeArtifacts(Page("http://a.example/")));
            // After Delete the old node is no longer found, so creating under the same parent
            // builds a new instance.
            Assert.NotSame(underSearches, registry.Create(Page("http://a.example/"), searches));
        }
    }
}
