/*
 * Integration tests of the bookmark plugin against a local bookmark service. The fixture seeds
 * three accounts, starts the server on a free loopback port, and points the plugin's settings and
 * credential file at it. Each test logs in with DP.ChangeCredential and opens a graph whose root
 * is the plugin's item under My Bookmarks. Children are read as the UI reads them: a fetch is
 * queued on the cache, Join waits for it, and then every page is enumerated. After adds and
 * deletes, the tests compare the graph with the posts stored on the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using BookmarkService;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Impl;
using Evderen.PExplorer.DeliciousPlugin;
using Evderen.PExplorer.Types;
using Xunit;
using DP = Evderen.PExplorer.DeliciousPlugin.DeliciousPlugin;

namespace Evderen.PExplorer.Tests
{
    /// <summary>
    /// One stand-in of the bookmark service on 127.0.0.1 for the class, with the plugin's service
    /// address and saved-account file pointed at it and at a temp folder. The plugin keeps its
    /// account and what it loaded in static state, so each test logs in anew, which drops it.
    /// </summary>
    public class DeliciousFixture : IDisposable
    {
        /// <summary>The plugin's jobs without its options page (WPF, which does not load here).</summary>
        internal class DeliciousJobs : DP
        {
        }


        public readonly BookmarkServer Server;
        public readonly DP Plugin;
        /// <summary>
        /// A new name for each fixture keeps runs from sharing the credential file.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "delicious-" + Guid.NewGuid().ToString("N"));

        public DeliciousFixture()
        {
            Directory.CreateDirectory(folder);
            // Binding to port 0 lets the system pick a free port; the listener is stopped at once
            // so that the server can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new BookmarkServer(port, "alice:secret,bob:pw,carol:pw");
            Server.AddPost("alice", new BookmarkServer.Post { Url = "http://example.org/b", Description = "Page B", Extended = "", Tags = "wpf", Time = new DateTime(2024, 1, 10, 0, 0, 0, DateTimeKind.Utc) });
            // One post a day for 101 days, all tagged many, which is one more than the 100 posts
            // that the tests below find on a page.
            for (int i = 0; i < 101; i++)
                Server.AddPost("bob", new BookmarkServer.Post { Url = "http://example.net/" + i, Description = "Day " + i, Extended = "", Tags = "many", Time = new DateTime(2024, 1, 1, 12, 0, 0, DateTimeKind.Utc).AddDays(i) });
            // Post 0 moves from noon to the next midnight, which puts it on the same day as post
            // 1.
            for (int i = 0; i < 101; i++) // the two oldest on one day: posts/get of that day brings the 101st
                Server.AddPost("carol", new BookmarkServer.Post { Url = "http://example.com/" + i, Description = "Note " + i, Extended = "", Tags = "daily", Time = new DateTime(2024, 1, 1, 12, 0, 0, DateTimeKind.Utc).AddDays(i).AddHours(i == 0 ? 12 : 0) });
            Server.Start();
            // Set before the plugin is created, so that its calls go to the local server.
            DeliciousSettings.Default.ServiceAddress = "http://127.0.0.1:" + port + "/v1/";
            CredentialManager.FilePath = Path.Combine(folder, "delicious.credential");
            AttributeTypesRegistry.Instance.GetOrCreate("Description", "string"); // in the program the search plugin registers it
            Plugin = new DeliciousJobs();
        }

        public void Dispose()
        {
            Server.Stop();
            // Deletes the folder together with the saved credential file inside it.
            Directory.Delete(folder, true);
        }
    }

    public class DeliciousTests : IClassFixture<DeliciousFixture>
    {
        private readonly DeliciousFixture fx;

        public DeliciousTests(DeliciousFixture fx)
        {
            this.fx = fx;
        }

        private ProjectGraph OpenGraph(out Artifact root)
        {
            // The root is the single artifact that the plugin gives on page 1 for the My Bookmarks
            // node.
            return BookmarkGraph.Open(fx.Plugin, b => fx.Plugin.GetConnected(b, 1).Single(), 0, out root);
        }

        /// <summary>As the UI does for the artifact it shows: children not cached yet are fetched on the pool.</summary>
        private static Artifact[] Children(ProjectGraph g, Artifact a)
        {
            // Join waits until the queued fetch and any other cache work are done, so a.Children
            // is ready to read.
            g.MyCache.Enqueue(a, ElementUpdateKind.Children, 0, true);
            g.MyCache.Join();
            List<Artifact> children = new List<Artifact>();
            foreach (Artifact child in a.Children) // page by page, as far as the plugin gives
                children.Add(child);
            return children.ToArray();
        }

        private static string[] Names(ProjectGraph g, Artifact a)
        {
            return Children(g, a).Select(x => x.Name).ToArray();
        }

        [Fact]
        public void AWrongPasswordIsRefusedAndTheRightOneLogsIn()
        {
            DP.ChangeCredential("alice", "wrong");
            Assert.False(DP.IsLoggedIn);
            Artifact root;
            ProjectGraph g = OpenGraph(out root);
            // While logged out, the root carries a login prompt as its name and lists no tags.
            Assert.Equal("del.icio.us (Please Login)", root.Name);
            Assert.Empty(Children(g, root));

            DP.ChangeCredential("alice", "secret");
            Assert.True(DP.IsLoggedIn);
            CredentialManager.Credential saved = CredentialManager.GetUserCredential();
            Assert.Equal("alice", saved.Username);
            Assert.Equal("", saved.Password); // kept only when the user ticks Save password
            // The root is refreshed after login so that its name shows the account.
            g.Refresh(root, ElementUpdateKind.Children, 0, true);
            Assert.Equal("del.icio.us [alice]", root.Name);
            Assert.Contains("wpf", Names(g, root));
            g.Dispose();
        }

        [Fact]
        public void APostWithTwoTagsIsListedUnderBothUntilDeleted()
        {
            DP.ChangeCredential("alice", "secret");
            Artifact root;
            ProjectGraph g = OpenGraph(out root);
            Assert.Equal(new[] { "wpf" }, Names(g, root));

            ((ArtifactCreator) fx.Plugin).Create("Page A", ArtifactType.ForName(ArtifactTypes.WebPage), "http://example.com/a", null, null,
                new Dictionary<string, object> { { "Tags", "wpf xaml" }, { "Description", "notes on A" } });
            // Join waits for the cache work that Create started before the server and the graph
            // are checked.
            g.MyCache.Join();

            Assert.Contains(fx.Server.PostsOf("alice"), p => p.Url == "http://example.com/a" && p.Tags == "wpf xaml" && p.Extended == "notes on A");
            Artifact[] tags = Children(g, root);
            Assert.Equal(new[] { "wpf", "xaml" }, tags.Select(t => t.Name).ToArray());
            // wpf holds posts A and B and xaml holds only A, so the counts are 2 and 1.
            Assert.Equal(new object[] { 2, 1 }, tags.Select(t => t[DP.countAttrubute].Value).ToArray());
            // The new post A is listed before the older post B.
            Assert.Equal(new[] { "http://example.com/a", "http://example.org/b" }, Children(g, tags[0]).Select(p => p.Uri).ToArray());
            foreach (Artifact tag in tags)
            {
                Artifact page = Children(g, tag).First();
                Assert.Equal("Page A", page.Name);
                Assert.Equal(ArtifactTypes.WebPage, page.Type.Name);
                Assert.Equal("wpf xaml", page[DP.tagsAttribute].Value);
                Assert.Equal("notes on A", page[DP.descriptionAttribute].Value);
            }

            // as the menus do: the command offered and enabled for the post, then run
            Artifact post = Children(g, tags[1]).Single();
            // The post has exactly one enabled command, and the assertions after it show that
            // running it deletes the post on the server and in the graph.
            fx.Plugin.GetAvailableCommands(post).Single(c => c.IsEnabledFor(post)).ExecuteOn(post);
            g.MyCache.Join();

            Assert.DoesNotContain(fx.Server.PostsOf("alice"), p => p.Url == "http://example.com/a");
            Artifact wpf = Children(g, root).Single();
            Assert.Equal("wpf", wpf.Name);
            // The wpf count falls back to 1, and the xaml tag is gone.
            Assert.Equal(1, wpf[DP.countAttrubute].Value);
            Assert.Equal(new[] { "http://example.org/b" }, Children(g, wpf).Select(p => p.Uri).ToArray());
            g.Dispose();
        }

        [Fact]
        public async Task TheSecondPageOfATagEndsWhenTheServiceHasNoOlderPostForIt()
        {
            // 101 posts on 101 days: posts/get of the oldest loaded post's day brings no post not loaded yet
            DP.ChangeCredential("bob", "pw");
            Artifact root;
            ProjectGraph g = OpenGraph(out root);
            Artifact many = Children(g, root).Single();
            Assert.Equal(101, many[DP.countAttrubute].Value);

            Task<Artifact[]> listing = Task.Run(() => Children(g, many));
            // WhenAny with a 60-second delay bounds the paging: if the listing never ended, the
            // delay would win and the test would fail instead of hanging.
            Assert.Same(listing, await Task.WhenAny(listing, Task.Delay(TimeSpan.FromSeconds(60))));
            // Page 0 holds posts 100 down to 1; posts/get for the day of post 1 gives only post 1
            // again, so post 0 is never reached and the listing stops at 100.
            Assert.Equal(100, (await listing).Length);
            g.Dispose();
        }

        [Fact]
        public void APageOfATagHoldsOnlyItsOwnPostsOnceLaterPostsAreLoaded()
        {
            DP.ChangeCredential("carol", "pw");
            Artifact root;
            ProjectGraph g = OpenGraph(out root);
            Artifact daily = Children(g, root).Single();
            Assert.Equal(101, daily[DP.countAttrubute].Value);

            // Page 0 holds the 100 newest posts, 100 down to 1.
            Assert.Equal(100, fx.Plugin.GetConnected(daily, 0).Length);
            // The day of post 1 also holds post 0, so page 1 brings just that post.
            Assert.Equal(new[] { "http://example.com/0" }, fx.Plugin.GetConnected(daily, 1).Select(p => p.Uri).ToArray());
            Artifact[] first = fx.Plugin.GetConnected(daily, 0); // asked again, with all 101 loaded
            Assert.Equal(100, first.Length);
            // With all 101 posts loaded, page 0 still starts at post 100 and ends at post 1, which
            // leaves post 0 to page 1.
            Assert.Equal("http://example.com/100", first[0].Uri);
            Assert.Equal("http://example.com/1", first[99].Uri);
            g.Dispose();
        }

        [Fact]
        public void AnAddTheServiceFailsIsReportedAndNotShownAsDone()
        {
            DP.ChangeCredential("alice", "secret");
            Artifact root;
            ProjectGraph g = OpenGraph(out root);
            string address = DeliciousSettings.Default.ServiceAddress;
            DeliciousSettings.Default.ServiceAddress = address + "x"; // .../xposts/add: the service answers 404 Not Found
            try
            {
                // Create must throw BackendException when the add fails, and must not return as if
                // the add had worked.
                Assert.Throws<BackendException>(() => ((ArtifactCreator) fx.Plugin).Create("Page C", ArtifactType.ForName(ArtifactTypes.WebPage), "http://example.com/c", null, null,
                    new Dictionary<string, object> { { "Tags", "notes" }, { "Description", "" } }));
            }
            finally
            {
                // Restored in finally because the settings are static and shared with the other
                // tests of the class.
                DeliciousSettings.Default.ServiceAddress = address;
            }
            // The post never reached the server.
            Assert.DoesNotContain(fx.Server.PostsOf("alice"), p => p.Url == "http://example.com/c");
            g.Dispose();
        }
    }
}
