/*
 * Drives the internet search plugin against a local SearchServer that answers queries over HTML
 * pages written to a temp folder. The constructor picks a free loopback port, writes four pages
 * (two under the server's own address, two under example.org), starts the server, points the
 * plugin's service URL setting at it, adds the plugin to a graph and starts retrieval. Each test
 * creates a search artifact, refreshes it and reads the matching pages as its children. Dispose
 * shuts down the graph, then the server, then deletes the folder.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Impl;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.InternetSearchPlugin.Properties;
using SearchService;
using Xunit;
using InternetSearch = Evderen.PExplorer.InternetSearchPlugin.InternetSearchPlugin;

namespace Evderen.PExplorer.Tests {
    // The search web service is the local stand-in (stubs/SearchService) over pages written here;
    // it also serves the pages of its own address.
    public class InternetSearchTests : IDisposable {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string host;
        private readonly SearchServer server;
        private readonly ProjectGraph graph = new ProjectGraph("test");

        public InternetSearchTests() {
            // Binding port 0 lets the system choose a free port; the listener is stopped at once
            // so SearchServer can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            host = "127.0.0.1:" + port;
            Page(host + "/alpha.html", "Alpha and Beta",
                 "<p>alpha beta gamma</p><a href=\"http://" + host + "/beta.html\">b</a> <a href=\"http://example.org/both.html\">o</a>");
            Page(host + "/beta.html", "Beta only", "beta delta");
            Page("example.org/both.html", "Both elsewhere", "beta, and alpha");
            Page("example.org/none.html", "None", "gamma");
            server = new SearchServer(port, folder);
            server.Start();
            InternetSearchSettings.Default.SearchServiceUrl = "http://" + host + "/";
            graph.AddPlugin(new InternetSearch());
            ((FetcherFacade)graph.MyCache).StartRetrieval();
        }

        public void Dispose() {
            graph.Dispose();
            server.Stop();
            Directory.Delete(folder, true);
        }

        private void Page(string path, string title, string body) {
            string file = Path.Combine(folder, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "<html><head><title>" + title + "</title><meta name=\"description\" content=\"About " + title +
                                    "\"></head><body>" + body + "</body></html>");
        }

        private Artifact Search(string query) {
            // The query text becomes the search artifact's name; a null parent in AddNode makes it
            // a top-level node.
            Artifact search = graph.Create(query, InternetSearch.ArtifactTypeSearchFolder, null, null, null, null);
            graph.AddNode(search, null);
            return search;
        }

        private Artifact[] Children(Artifact item) {
            // Children are read only after a refresh of connections for that item.
            graph.Refresh(item, ElementUpdateKind.Connections, 0, true);
            IArtifactEnumerable children = item.Children;
            var result = new Artifact[children.Count];
            for (int i = 0; i < result.Length; i++) {
                result[i] = children.GetArtifact(i);
            }
            return result;
        }

        private static string[] Uris(Artifact[] items) {
            return Array.ConvertAll(items, a => a.Uri);
        }

        [Fact]
        public void SearchForTwoWordsGivesTheMatchingPages() {
            Artifact[] pages = Children(Search("alpha beta"));

            // Only pages holding both words match: alpha.html and both.html. beta.html has only
            // "beta", and none.html has only "gamma".
            Assert.Equal(new[] { "http://" + host + "/alpha.html", "http://example.org/both.html" }, Uris(pages));
            Assert.Equal(new[] { "Alpha and Beta", "Both elsewhere" }, Array.ConvertAll(pages, a => a.Name));
            Assert.All(pages, a => Assert.Same(InternetSearch.ArtifactTypePage, a.Type));
        }

        [Fact]
        public void PageTextAndOutboundLinksComeFromTheServedPage() {
            // Only alpha.html has both "gamma" and "alpha"; none.html has gamma alone.
            Artifact page = Assert.Single(Children(Search("gamma alpha")));

            graph.Refresh(page, ElementUpdateKind.Attributes, 0, true);
            // The text and meta description come from the served page, where Page wrote "About "
            // plus the title.
            Assert.Contains("alpha beta gamma", (string)page[AttributeTypesRegistry.Instance.ForName("PlainText")].Value);
            Assert.Equal("About Alpha and Beta", page[AttributeTypesRegistry.Instance.ForName("MetaDescription")].Value);
            // Among the page's children is a node named "Outbound links" whose own children are
            // the link targets.
            Artifact outbound = Array.Find(Children(page), a => a.Name == "Outbound links");
            Assert.Equal(new[] { "http://" + host + "/beta.html", "http://example.org/both.html" }, Uris(Children(outbound)));
        }

        [Fact]
        public void SiteRestrictionKeepsOnlyThatServersPages() {
            // "beta" alone matches alpha.html, beta.html and both.html; site:example.org keeps
            // only both.html.
            Assert.Equal(new[] { "http://example.org/both.html" }, Uris(Children(Search("beta site:example.org"))));
        }
    }
}
