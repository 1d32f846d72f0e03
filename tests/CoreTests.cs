using System;
using System.Collections.Generic;
using System.Linq;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Impl;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.HTMLParser;
using Xunit;

namespace Evderen.PExplorer.Tests
{
    /// <summary>A backend that gives the root one folder, and the folder three documents two a page, while it counts four.</summary>
    public class PagedFoldersPlugin : Plugin, ArtifactProviderNaturalPaged
    {
        public string PluginName { get { return "test folders"; } }
        public bool AppliesTo(Element item) { return item.TypeName == "root" || item.TypeName == "test::folder"; }
        public Command[] GetAvailableCommands(Element item) { return ProjectGraph.EmptyCommands; }
        public int PageSize { get { return 2; } }
        public int GetConnectedCount(Artifact item) { return item.TypeName == "root" ? 1 : 4; }

        public Artifact[] GetConnected(Artifact item, int page)
        {
            if (item.TypeName == "root")
                return new[] { new Artifact("test::folder", "folder", "test://folder") };
            return Enumerable.Range(page * 2, Math.Min(2, 3 - page * 2))
                .Select(i => new Artifact("test::doc", "doc " + i, "test://folder/" + i)).ToArray();
        }
    }

    public class CoreTests
    {
        [Fact]
        public void ChildrenAreFetchedThroughTheCacheAndNotified()
        {
            ProjectGraph graph = new ProjectGraph("test.ixp");
            graph.AddPlugin(new PagedFoldersPlugin());
            List<Element> notified = new List<Element>();
            graph.Notifier.Subscribe(ElementNotifier.All, (s, e) => { lock (notified) notified.Add(e.Element); });

            Artifact folder = graph.Root.Children.Single();
            Assert.Null(folder.Children);
            ((FetcherFacade) graph.MyCache).StartRetrieval();
            graph.MyCache.Join();

            IArtifactEnumerable children = folder.Children;
            Assert.NotNull(children);
            Assert.Equal(new[] { "doc 0", "doc 1", "doc 2" }, children.Select(a => a.Name).ToArray());
            Assert.Same(folder, children[2].Parent);
            Assert.Contains(folder, notified);
            graph.Dispose();
        }

        [Fact]
        public void ArtifactsAreEqualByTypeAndUri()
        {
            Artifact a = new Artifact("t", "one name", "u://1");
            Assert.Equal(a, new Artifact("t", "other name", "u://1"));
            Assert.NotEqual(a, new Artifact("t2", "one name", "u://1"));
            Assert.Equal(a.GetHashCode(), new Artifact("t", "x", "u://1").GetHashCode());
        }

        [Fact]
        public void HtmlIsStrippedToTextTitleAndLinks()
        {
            string html = "<html><head><title>Page title</title><meta name=\"description\" content=\"About it\">" +
                          "<style>p{}</style></head><body><p>Hello <b>world</b></p>" +
                          "<a href=\"/docs/a.html\">A</a> <a href=\"http://other.org/b\">B</a></body></html>";
            StrippedHTML stripped = HTMLParser.HTMLParser.StripHTML(html);
            Assert.Equal("Page title", stripped.Title);
            Assert.Equal("About it", stripped.Description);
            Assert.Contains("Hello world", stripped.Text);
            Assert.DoesNotContain("<", stripped.ToString());

            string[] links = HTMLParser.HTMLParser.GetLinksDirty(html, "http://site.com/");
            Assert.Contains("http://site.com/docs/a.html", links);
            Assert.Contains("http://other.org/b", links);

            // two style blocks, a self-closing break, a surrogate reference, a meta value of blanks and a single-quoted link
            string page = "<html><head><meta name=\"keywords\" content= ></head><body><style>a{}</style>Between styles" +
                          "<style>b{}</style>line one<br/>line two &#xD800;<a href='/docs/c.html'>C</a></body></html>";
            stripped = HTMLParser.HTMLParser.StripHTML(page);
            Assert.Contains("Between styles", stripped.Text);
            Assert.Contains("line one\rline two", stripped.Text);
            Assert.Contains("http://site.com/docs/c.html", HTMLParser.HTMLParser.GetLinksDirty(page, "http://site.com/"));
        }

        [Fact]
        public void TextWordsAreIndexedByLemmaWithoutStopWords()
        {
            DateTime date = new DateTime(2008, 5, 1);
            List<WordIndexDate> index = TextIndexer.CreateIndexList(
                "The child plays. Children played with the children and the child.", date).ToList();
            WordIndexDate child = index.Single(w => w.Word == "child");
            Assert.Equal(4, child.Count);
            Assert.Equal(date.Ticks, child.Date);
            Assert.DoesNotContain(index, w => w.Word == "the" || w.Word == "with");
        }

        [Fact]
        public void HostIsFoundWithAndWithoutScheme()
        {
            Assert.Equal("httpbin.org", UriUtility.GetHost("httpbin.org/x"));
            Assert.Equal("a.com", UriUtility.GetHost("https://www.a.com/p?q=1"));
            Assert.False(UriUtility.Equal("http://a.com/x", "http://b.org/y"));
            Assert.True(UriUtility.Equal("http://a.com/x", "ftp://www.a.com/x", true));
        }
    }
}
