/*
 * Tests of the project graph and its fetch cache, and of the URI, HTML and text-indexing helpers.
 * The two plugins serve a root with one folder and a folder with three documents in pages of two.
 * TroubledFoldersPlugin can also return null for one page, throw once for listed addresses, or
 * block the folder's fetch until the test releases it. The graph tests add a plugin, start
 * retrieval by casting MyCache to FetcherFacade, and call Join so that queued fetches finish
 * before they read Children. Before retrieval starts, a folder's Children is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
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
        /// <summary>
        /// The test that expects three documents shows that the listing stops at what the pages
        /// return, not at this count of four.
        /// </summary>
        public int GetConnectedCount(Artifact item) { return item.TypeName == "root" ? 1 : 4; }

        public Artifact[] GetConnected(Artifact item, int page)
        {
            if (item.TypeName == "root")
                return new[] { new Artifact("test::folder", "folder", "test://folder") };
            // Page 0 gives Range(0, 2) = doc 0, doc 1; page 1 gives Range(2, min(2, 1)) = doc 2; a
            // page 2 would pass a count of -1, which Enumerable.Range rejects with
            // ArgumentOutOfRangeException.
            return Enumerable.Range(page * 2, Math.Min(2, 3 - page * 2))
                .Select(i => new Artifact("test::doc", "doc " + i, "test://folder/" + i)).ToArray();
        }
    }

    /// <summary>A backend that gives the root one folder and the folder three documents two a page; it can lose a page,
    /// fail once for chosen addresses, and hold the folder's pages until it is let go.</summary>
    public class TroubledFoldersPlugin : Plugin, ArtifactProviderNaturalPaged
    {
        /// <summary>
        /// Pages are numbered from 0, so -1 loses no page.
        /// </summary>
        public int LostPage = -1;
        /// <summary>
        /// Holds the addresses whose next GetConnected call throws a BackendException; each address
        /// is removed as it fails, so it fails only once.
        /// </summary>
        public readonly HashSet<string> FailOnce = new HashSet<string>();
        /// <summary>
        /// Both stay null unless a test sets them, and only a folder fetch waits on them.
        /// </summary>
        public ManualResetEventSlim FolderAsked, FolderLetGo;

        public string PluginName { get { return "troubled folders"; } }
        public bool AppliesTo(Element item) { return true; }
        public Command[] GetAvailableCommands(Element item) { return ProjectGraph.EmptyCommands; }
        public int PageSize { get { return 2; } }
        /// <summary>
        /// Documents report no children.
        /// </summary>
        public int GetConnectedCount(Artifact item) { return item.TypeName == "root" ? 1 : item.TypeName == "test::folder" ? 3 : 0; }

        public Artifact[] GetConnected(Artifact item, int page)
        {
            lock (FailOnce)
                if (FailOnce.Remove(item.Uri))
                    throw new BackendException("backend down: " + item.Uri);
            if (item.TypeName == "root")
                return new[] { new Artifact("test::folder", "folder", "test://folder") };
            // Documents and the lost page give null instead of an array.
            if (item.TypeName != "test::folder" || page == LostPage)
                return null;
            if (FolderAsked != null)
            {
                // Tells the test that the folder fetch is under way, then blocks the fetching
                // thread for up to 10 seconds until the test sets FolderLetGo.
                FolderAsked.Set();
                FolderLetGo.Wait(10000);
            }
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
            // The handler locks the list because notifications may be raised on a cache thread
            // while the test thread reads the list.
            graph.Notifier.Subscribe(ElementNotifier.All, (s, e) => { lock (notified) notified.Add(e.Element); });

            Artifact folder = graph.Root.Children.Single();
            Assert.Null(folder.Children);
            ((FetcherFacade) graph.MyCache).StartRetrieval();
            // Join waits for the fetches queued since retrieval began, including the fetch of the
            // folder's children.
            graph.MyCache.Join();

            IArtifactEnumerable children = folder.Children;
            Assert.NotNull(children);
            Assert.Equal(new[] { "doc 0", "doc 1", "doc 2" }, children.Select(a => a.Name).ToArray());
            // Each fetched child gets the folder as its Parent.
            Assert.Same(folder, children[2].Parent);
            Assert.Contains(folder, notified);
            graph.Dispose();
        }

        [Fact]
        public void PagedChildrenAreCopiedWholeAndAJoinedListTakesAnAddOnce()
        {
            Artifact folder = new Artifact("test::folder", "folder", "test://folder");
            // The List constructor enumerates every page of the listing: page 0 gives doc 0 and
            // doc 1, and page 1 gives doc 2.
            List<Artifact> copied = new List<Artifact>(new ArtifactEnumerable(new TroubledFoldersPlugin(), folder));
            Assert.Equal(new[] { "doc 0", "doc 1", "doc 2" }, copied.Select(a => a.Name).ToArray());

            IArtifactEnumerable joined = new ArtifactEnumerableComposite(new List<IArtifactEnumerable> {
                new ArtifactEnumerable(new[] { copied[0] }, folder), new ArtifactEnumerable(new[] { copied[1] }, folder) });
            // Adding to a composite of two single-item lists must append the document once, after
            // the other two, which gives three names in order.
            joined = PluginComposite.AddToArtifactEnumerable(joined, copied[2]);
            Assert.Equal(new[] { "doc 0", "doc 1", "doc 2" }, joined.Select(a => a.Name).ToArray());
        }

        [Fact]
        public void CachedChildrenStayEndedAtAPageTheBackendLost()
        {
            ProjectGraph graph = new ProjectGraph("test.ixp");
            // Page 0 gives doc 0 and doc 1 and page 1 comes back null, so the cached listing ends
            // after two documents.
            graph.AddPlugin(new TroubledFoldersPlugin { LostPage = 1 });
            Artifact folder = graph.Root.Children.Single();
            Assert.Null(folder.Children);
            ((FetcherFacade) graph.MyCache).StartRetrieval();
            graph.MyCache.Join();

            IEnumerator<Artifact> children = folder.Children.GetEnumerator();
            List<string> names = new List<string>();
            while (children.MoveNext())
                names.Add(children.Current.Name);
            Assert.Equal(new[] { "doc 0", "doc 1" }, names);
            // Once the listing has ended, the enumerator keeps returning false and does not ask
            // for the lost page again.
            Assert.False(children.MoveNext());
            graph.Dispose();
        }

        [Fact]
        public void ElementsAreFetchedAgainAfterARefreshTheBackendFailed()
        {
            TroubledFoldersPlugin backend = new TroubledFoldersPlugin();
            ProjectGraph graph = new ProjectGraph("test.ixp");
            graph.AddPlugin(backend);
            Artifact folder = graph.Root.Children.Single();
            ((FetcherFacade) graph.MyCache).StartRetrieval();

            // The next fetch of the folder throws, so this refresh leaves Children null; the
            // failure must not stop the queued fetch that follows from asking the backend again.
            backend.FailOnce.Add(folder.Uri);
            graph.Refresh(folder, ElementUpdateKind.Connections, 0, true);
            Assert.Null(folder.Children);
            graph.MyCache.Enqueue(folder, ElementUpdateKind.Connections, 0, true);
            graph.MyCache.Join();
            Assert.NotNull(folder.Children);

            Artifact doc = folder.Children.First();
            backend.FailOnce.Add(doc.Uri);
            // Depth 1 makes the refresh reach the documents, where the fetch of doc 0 can fail;
            // the enqueue after it must still give doc 0 its children.
            graph.Refresh(folder, ElementUpdateKind.Connections, 1, true);
            graph.MyCache.Enqueue(doc, ElementUpdateKind.Connections, 0, true);
            graph.MyCache.Join();
            Assert.NotNull(doc.Children);
            graph.Dispose();
        }

        [Fact]
        public void NodeIsAddedWhileItsParentsChildrenAreFetched()
        {
            TroubledFoldersPlugin backend = new TroubledFoldersPlugin();
            ProjectGraph graph = new ProjectGraph("test.ixp");
            graph.AddPlugin(backend);
            Artifact folder = graph.Root.Children.Single();
            // The events are set after the root already has its folder and before retrieval
            // starts, so the fetch of the folder's children is the one that blocks.
            backend.FolderAsked = new ManualResetEventSlim();
            backend.FolderLetGo = new ManualResetEventSlim();
            Assert.Null(folder.Children);
            ((FetcherFacade) graph.MyCache).StartRetrieval();
            // Returns once the fetching thread is inside GetConnected for the folder.
            Assert.True(backend.FolderAsked.Wait(10000));

            // Record.Exception keeps a throw from AddNode from ending the test at this line, so
            // FolderLetGo is still set and the blocked thread is released before the assertions
            // run.
            Exception thrown = Record.Exception(() => graph.AddNode(new Artifact("test::doc", "note", "test://folder/note"), folder));
            backend.FolderLetGo.Set();
            graph.MyCache.Join();
            Assert.Null(thrown);
            Assert.NotNull(folder.Children);
            graph.Dispose();
        }

        [Fact]
        public void SubdomainsAndTypedAddressesAreToldApart()
        {
            Assert.True(UriUtility.IsSubdomain("http://www.example.com/", "http://news.example.com/a"));
            // The second address has no scheme and still counts as a subdomain.
            Assert.True(UriUtility.IsSubdomain("http://example.com/", "www.example.com"));
            // A host that only ends with the same letters is not a subdomain.
            Assert.False(UriUtility.IsSubdomain("http://example.com/", "http://notexample.com/"));

            Assert.True(UriUtility.IsUri("en.wikipedia.org/wiki/Main_Page"));
            Assert.True(UriUtility.IsUri("http://example.com/docs/page.html?id=5"));
            // Text with words after a host name is not taken as an address.
            Assert.False(UriUtility.IsUri("example.com is a good site"));
        }

        [Fact]
        public void ArtifactsAreEqualByTypeAndUri()
        {
            Artifact a = new Artifact("t", "one name", "u://1");
            // Equality ignores the name, and hash codes follow the same rule.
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

            // A relative href is resolved against the base address, and an absolute one is kept as
            // it is.
            string[] links = HTMLParser.HTMLParser.GetLinksDirty(html, "http://site.com/");
            Assert.Contains("http://site.com/docs/a.html", links);
            Assert.Contains("http://other.org/b", links);

            // two style blocks, a self-closing break, a surrogate reference, a meta value of blanks and a single-quoted link
            string page = "<html><head><meta name=\"keywords\" content= ></head><body><style>a{}</style>Between styles" +
                          "<style>b{}</style>line one<br/>line two &#xD800;<a href='/docs/c.html'>C</a></body></html>";
            stripped = HTMLParser.HTMLParser.StripHTML(page);
            Assert.Contains("Between styles", stripped.Text);
            // The self-closing break becomes a carriage return between the two lines.
            Assert.Contains("line one\rline two", stripped.Text);
            // A link in single quotes is still found and resolved.
            Assert.Contains("http://site.com/docs/c.html", HTMLParser.HTMLParser.GetLinksDirty(page, "http://site.com/"));
        }

        [Fact]
        public void TextWordsAreIndexedByLemmaWithoutStopWords()
        {
            DateTime date = new DateTime(2008, 5, 1);
            List<WordIndexDate> index = TextIndexer.CreateIndexList(
                "The child plays. Children played with the children and the child.", date).ToList();
            WordIndexDate child = index.Single(w => w.Word == "child");
            // child, Children, children and child fold to one lemma, which gives 4.
            Assert.Equal(4, child.Count);
            // Each entry carries the date that was passed in, as ticks.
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
