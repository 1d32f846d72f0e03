/*
 * Tests the e-mail commands that turn a search's results and a page's outbound links into mail
 * subjects and bodies. SearchAndLinksPlugin serves fixed connections by type name: a query gets
 * two pages, a page gets one outbound-links folder, and that folder gets two pages. The test adds
 * a search and a page to a graph, refreshes both so their children exist, then checks each
 * command's enabling and text.
 */
using System;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Impl;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.UI.Commands.EmailSendCommands;
using Xunit;

namespace Evderen.PExplorer.Tests
{
    /// <summary>A backend that gives a search two results, a page its outbound links folder and the folder two links.</summary>
    public class SearchAndLinksPlugin : Plugin, ArtifactProviderNatural
    {
        public string PluginName { get { return "test search and links"; } }
        /// <summary>
        /// Claims every P-Navigator type, so the graph asks it for the connections of each item the
        /// test adds.
        /// </summary>
        public bool AppliesTo(Element item) { return item.TypeName.StartsWith("EVDEREN::P-Navigator::"); }
        public Command[] GetAvailableCommands(Element item) { return ProjectGraph.EmptyCommands; }

        public Artifact[] GetConnected(Artifact item)
        {
            switch (item.TypeName)
            {
                case "EVDEREN::P-Navigator::Query":
                    return new[] { Page("First result", "http://one.example/"), Page("Second result", "http://two.example/") };
                case "EVDEREN::P-Navigator::Page":
                    return new[] { new Artifact("EVDEREN::P-Navigator::OutgoingLink", "Outbound links", "outlink://" + item.Uri) };
                case "EVDEREN::P-Navigator::OutgoingLink":
                    return new[] { Page("About", "http://site.example/about"), Page("Elsewhere", "http://other.example/") };
            }
            // Any other type has no connections.
            return null;
        }

        private static Artifact Page(string name, string uri)
        {
            return new Artifact("EVDEREN::P-Navigator::Page", name, uri);
        }
    }

    public class EmailCommandTests
    {
        private static string Lines(params string[] lines)
        {
            // Every line, the last one included, ends with the platform newline, the same way as
            // the bodies.
            return string.Join(Environment.NewLine, lines) + Environment.NewLine;
        }

        [Fact]
        public void SearchAndPageLinksBecomeTheMailBodies()
        {
            ProjectGraph graph = new ProjectGraph("test.ixp");
            graph.AddPlugin(new SearchAndLinksPlugin());
            Artifact search = new Artifact("EVDEREN::P-Navigator::Query", "wpf", "yahoo-search://wpf");
            Artifact page = new Artifact("EVDEREN::P-Navigator::Page", "Site", "http://site.example/");
            graph.AddNode(search, graph.Root);
            graph.AddNode(page, graph.Root);
            graph.Refresh(search, ElementUpdateKind.Connections, 0, true);
            // Both refreshes must finish before the commands read the children.
            graph.Refresh(page, ElementUpdateKind.Connections, 1, true);

            SearchSendCommand searchSend = new SearchSendCommand(null);
            Assert.True(searchSend.IsEnabledFor(search));
            Assert.Equal("Search results for wpf", searchSend.GetSubject(search));
            Assert.Equal(Lines("Search results for wpf:", "",
                               "First result", "http://one.example/", "",
                               "Second result", "http://two.example/", ""),
                         searchSend.GetBody(search));

            Artifact outbound = page.Children[0];
            OutboundPageSendCommand linksSend = new OutboundPageSendCommand(null);
            Assert.True(linksSend.IsEnabledFor(outbound));
            // The links command applies to the outbound-links folder, not to the page itself.
            Assert.False(linksSend.IsEnabledFor(page));
            // The body starts with the page's name and URI, then lists each link's name and URI,
            // each followed by a blank line.
            Assert.Equal(Lines("Outbound links of Site:", "http://site.example/", "",
                               "About", "http://site.example/about", "",
                               "Elsewhere", "http://other.example/", ""),
                         linksSend.GetBody(outbound));
            graph.Dispose();
        }
    }
}
