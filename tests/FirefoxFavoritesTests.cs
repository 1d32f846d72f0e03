/*
 * Tests the Firefox bookmarks plugin against a Netscape-format bookmarks file. The class fixture
 * writes a sample file once, points the plugin's settings at it and loads the plugin through
 * PluginManager. Each test's constructor rewrites the sample, so edits made by one test do not
 * reach the next. Graph tests open a BookmarkGraph on the plugin's first connected item and check
 * listing, concurrent refresh, delete and add. Parser tests read, save and reread the file through
 * FavoritesParser and compare the resulting rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Impl;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.FirefoxFavoritesPlugin.FavoritesAPI;
using Evderen.PExplorer.FirefoxFavoritesPlugin.Properties;
using Evderen.PExplorer.Types;
using Xunit;

namespace Evderen.PExplorer.Tests
{
    /// <summary>
    /// The plugin reads its file setting once per process, so the setting names one temp file that
    /// every test writes anew; the plugin is loaded by PluginManager from the built dll.
    /// </summary>
    public class FirefoxFavoritesFixture : IDisposable
    {
        /// <summary>
        /// Holds a toolbar folder, a News folder with one described and one undescribed bookmark,
        /// and one top-level bookmark; the DD line describes the entry before it, and &amp;amp;
        /// decodes to &amp;.
        /// </summary>
        public const string Sample =
@"<!DOCTYPE NETSCAPE-Bookmark-file-1>
<META HTTP-EQUIV=""Content-Type"" CONTENT=""text/html; charset=UTF-8"">
<TITLE>Bookmarks</TITLE>
<H1>Bookmarks Menu</H1>

<DL><p>
    <DT><H3 ADD_DATE=""1"" PERSONAL_TOOLBAR_FOLDER=""true"">Bookmarks Toolbar</H3>
    <DL><p>
        <DT><A HREF=""http://toolbar.example.com/"" ADD_DATE=""1"">Toolbar link</A>
    </DL><p>
    <DT><H3 ADD_DATE=""1"">News</H3>
    <DL><p>
        <DT><A HREF=""http://news.example.org/world/today"" ADD_DATE=""1"">World news</A>
        <DD>Every morning &amp; night
        <DT><A HREF=""http://weather.example.net/"">Weather</A>
    </DL><p>
    <DT><A HREF=""http://top.example.com/"">Top level</A>
</DL><p>
";

        public readonly string Folder = Path.Combine(Path.GetTempPath(), "ffbookmarks-" + Guid.NewGuid().ToString("N"));
        public readonly string BookmarksFile;
        public readonly Plugin Plugin;

        public FirefoxFavoritesFixture()
        {
            Directory.CreateDirectory(Folder);
            BookmarksFile = Path.Combine(Folder, "bookmarks.html");
            File.WriteAllText(BookmarksFile, Sample);
            // Must be set before ScanAssembly loads the plugin.
            FirefoxFavoritesSettings.Default.BookmarksFile = BookmarksFile;
            PluginManager manager = new PluginManager();
            // Loads the plugin from the built assembly, located through the settings type.
            manager.ScanAssembly(typeof(FirefoxFavoritesSettings).Assembly.Location);
            // The plugin is looked up by its plugin name.
            Plugin = manager.GetPlugin("EVDEREN Firefox Bookmarks Plugin");
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }

    public class FirefoxFavoritesTests : IClassFixture<FirefoxFavoritesFixture>
    {
        private readonly FirefoxFavoritesFixture fx;

        public FirefoxFavoritesTests(FirefoxFavoritesFixture fx)
        {
            this.fx = fx;
            // Restores the sample before every test, because the delete and add tests rewrite the
            // shared file.
            File.WriteAllText(fx.BookmarksFile, FirefoxFavoritesFixture.Sample);
        }

        private ProjectGraph OpenGraph(out Artifact root)
        {
            // The root is the first item the plugin connects to the start item it is given.
            return BookmarkGraph.Open(fx.Plugin, b => ((ArtifactProviderNatural) fx.Plugin).GetConnected(b).First(), 1, out root);
        }

        private static string[] Names(Artifact a)
        {
            return a.Children.Select(x => x.Name).ToArray();
        }

        [Fact]
        public void ListsRootFoldersAndBookmarksThroughTheGraph()
        {
            Artifact root;
            ProjectGraph g = OpenGraph(out root);

            Assert.Equal("Firefox Bookmarks", root.Name);
            Assert.Equal("pex://FirefoxBookmarks", root.Uri);
            // Root children follow file order, with folders and bookmarks mixed as they appear.
            Assert.Equal(new[] { "Bookmarks Toolbar", "News", "Top level" }, Names(root));
            Artifact news = root.Children.Single(x => x.Name == "News");
            Assert.Equal(ArtifactTypes.FFFavoritesFolder, news.Type.Name);
            Artifact[] pages = news.Children.ToArray();
            Assert.Equal(new[] { "World news", "Weather" }, pages.Select(x => x.Name).ToArray());
            Assert.Equal(new[] { "http://news.example.org/world/today", "http://weather.example.net/" }, pages.Select(x => x.Uri).ToArray());
            Assert.All(pages, x => Assert.Equal(ArtifactTypes.WebPage, x.Type.Name));
            // The description arrives with its entity decoded.
            Assert.Equal("Every morning & night", pages[0][g.AttributeRegistry.ForName("Description")].Value);
            g.Dispose();
        }

        [Fact]
        public void FoldersRefreshedTogetherEachListTheirOwnBookmarks()
        {
            Artifact root;
            ProjectGraph g = OpenGraph(out root);
            // Waits for the fetches started by opening, so the children listed next are present.
            g.MyCache.Join();
            Artifact[] listed = { root, root.Children.Single(x => x.Name == "Bookmarks Toolbar"), root.Children.Single(x => x.Name == "News") };

            // A hundred rounds give overlapping fetches many chances to put one folder's bookmarks
            // into another.
            for (int round = 0; round < 100; round++)
            {
                // each refresh is a work item of its own, so the pool fetches them on several threads
                foreach (Artifact a in listed)
                    g.Refresh(a, ElementUpdateKind.Children);
                g.MyCache.Join();
                Assert.Equal(new[] { "Bookmarks Toolbar", "News", "Top level" }, Names(root));
                Assert.Equal(new[] { "Toolbar link" }, Names(listed[1]));
                Assert.Equal(new[] { "World news", "Weather" }, Names(listed[2]));
            }
            g.Dispose();
        }

        [Fact]
        public void DeletingABookmarkRewritesTheFileAndTheListing()
        {
            Artifact root;
            ProjectGraph g = OpenGraph(out root);
            Artifact news = root.Children.Single(x => x.Name == "News");
            Artifact page = news.Children.Single(x => x.Name == "World news");
            List<Element> deletedFrom = new List<Element>();
            // Records every element reported as deleted; the lock covers notifications that arrive
            // on pool threads.
            g.Notifier.Subscribe(ElementNotifier.All, (s, e) => { if (e.Way == ElementUpdateWay.Deleted) lock (deletedFrom) deletedFrom.Add(e.Element); });

            // The plugin offers exactly one command on a bookmark, the delete.
            Command delete = fx.Plugin.GetAvailableCommands(page).Single();
            Assert.True(delete.IsEnabledFor(page));
            delete.ExecuteOn(page);

            string file = File.ReadAllText(fx.BookmarksFile);
            Assert.DoesNotContain("news.example.org", file);
            Assert.Contains("http://weather.example.net/", file);
            // The deletion is reported once, on the folder that held the bookmark, not on the
            // bookmark.
            Assert.Equal(news, deletedFrom.Single());
            // This refresh reloads the folder from the rewritten file before the listing is
            // checked.
            g.Refresh(news, ElementUpdateKind.Children, 0, true);
            Assert.Equal(new[] { "Weather" }, Names(news));
            g.Dispose();
        }

        [Fact]
        public void AddingABookmarkAndAFolderRewritesTheFileAndTheListing()
        {
            Artifact root;
            ProjectGraph g = OpenGraph(out root);
            Artifact news = root.Children.Single(x => x.Name == "News");
            ArtifactCreator creator = (ArtifactCreator) fx.Plugin;

            // Adds a described bookmark to News.
            creator.Create("Docs", ArtifactType.ForName(ArtifactTypes.WebPage), "http://docs.example.com/a/b", news, null,
                           new Dictionary<string, object> { { "Description", "manual" } });
            // Waits for this create to finish before the next one, so both rewrites reach the file
            // in order.
            g.MyCache.Join();
            creator.Create("Later", ArtifactType.ForName(ArtifactTypes.FFFavoritesFolder), null, root, null, null);
            g.MyCache.Join();

            string file = File.ReadAllText(fx.BookmarksFile);
            // The new bookmark is written with no ADD_DATE attribute.
            Assert.Contains(@"<A HREF=""http://docs.example.com/a/b"">Docs</A>", file);
            Assert.Contains("<H3>Later</H3>", file);
            // The new bookmark is listed last.
            Assert.Equal(new[] { "World news", "Weather", "Docs" }, Names(news));
            Assert.Equal("http://docs.example.com/a/b", news.Children.Last().Uri);
            Assert.Contains("Later", Names(root));
            g.Dispose();
        }

        [Fact]
        public void AddingAUrlAlreadyInTheFolderFailsAndLeavesTheFile()
        {
            Artifact root;
            ProjectGraph g = OpenGraph(out root);
            Artifact news = root.Children.Single(x => x.Name == "News");

            // A URL already in the same folder throws DuplicateException.
            Assert.Throws<FavoritesManager.DuplicateException>(() => ((ArtifactCreator) fx.Plugin).Create(
                "Again", ArtifactType.ForName(ArtifactTypes.WebPage), "http://weather.example.net/", news, null,
                new Dictionary<string, object> { { "Description", "" } }));
            // The file stays exactly as written.
            Assert.Equal(FirefoxFavoritesFixture.Sample, File.ReadAllText(fx.BookmarksFile));
            g.Dispose();
        }

        [Fact]
        public void SavedFileParsesBackToTheSameBookmarks()
        {
            DataTable read = new DataTable();
            FavoritesParser.InitTable(read);
            FavoritesParser.Parse(fx.BookmarksFile, read);
            // a folder name, title and link with characters that HTML marks up
            FavoritesParser.AddRow(read, "", "folder", "R&D <lab>", "", "pex://FirefoxBookmarks/R&D <lab>");
            // The URL row's path is its folder's path plus its link, which places it inside the
            // new folder.
            FavoritesParser.AddRow(read, "http://q.example.com/?a=1&b=\"2\"", "url", "Q&A <today>", "", "pex://FirefoxBookmarks/R&D <lab>/http://q.example.com/?a=1&b=\"2\"");
            string saved = Path.Combine(fx.Folder, "saved.html");
            FavoritesParser.Save(read, "pex://FirefoxBookmarks", saved);
            DataTable reread = new DataTable();
            FavoritesParser.InitTable(reread);
            FavoritesParser.Parse(saved, reread);

            // Each row becomes one joined string, and the strings are sorted so row order does not
            // count; Des is compared only for url rows.
            Func<DataTable, string[]> rows = t => t.Rows.Cast<DataRow>()
                .Select(r => string.Join("|", r["Type"], r["Title"], r["Link"], r["Path"], r["Type"].ToString() == "url" ? r["Des"] : ""))
                .OrderBy(x => x).ToArray();
            // Six rows from the sample (two folders, four bookmarks) plus the two added rows give
            // 8.
            Assert.Equal(8, read.Rows.Count);
            Assert.Equal(rows(read), rows(reread));
        }

        [Fact]
        public void AFileDeclaringItsCharsetInLowerCaseReadsAsPlainText()
        {
            string lower = Path.Combine(fx.Folder, "lower.html");
            // Only the casing of the charset differs from the sample.
            File.WriteAllText(lower, FirefoxFavoritesFixture.Sample.Replace("charset=UTF-8", "charset=utf-8"));
            DataTable read = new DataTable();
            FavoritesParser.InitTable(read);
            FavoritesParser.Parse(lower, read);

            // Rows come in file order, each folder before its bookmarks.
            Assert.Equal(new[] { "Bookmarks Toolbar", "Toolbar link", "News", "World news", "Weather", "Top level" },
                read.Rows.Cast<DataRow>().Select(r => r["Title"].ToString()).ToArray());
            // The decoded description shows that the lower-case charset file still reads as text.
            Assert.Equal("Every morning & night", read.Rows.Cast<DataRow>().Single(r => r["Title"].ToString() == "World news")["Des"]);
        }
    }
}
