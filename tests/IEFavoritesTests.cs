/*
 * Tests the Internet Explorer favorites plugin end to end over a temporary folder of .url files.
 * IEFavoritesFixture writes a small tree of folders and shortcuts, loads the plugin through
 * PluginManager and removes the folder at the end. xUnit shares one fixture instance across all
 * IEFavoritesTests, so the tests change the same folder: one adds a file under Work, another
 * deletes under Archive. Each test opens a bookmark graph over the plugin, acts, and calls
 * MyCache.Join before reading children that changed on disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Impl;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.IEFavoritesPlugin.Properties;
using Evderen.PExplorer.Types;
using Xunit;

namespace Evderen.PExplorer.Tests
{
    /// <summary>
    /// A temp favorites folder of .url files; the plugin is loaded by PluginManager from the built dll.
    /// </summary>
    public class IEFavoritesFixture : IDisposable
    {
        /// <summary>
        /// A fresh GUID per run keeps this folder apart from other runs and from leftovers.
        /// </summary>
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "iefavorites-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The plugin reads the folder setting once, in its type initialiser, and other tests load every
        /// plugin of the program folder: so the setting is set before any test runs.
        /// </summary>
        [ModuleInitializer]
        internal static void PointTheSettingAtTheFolder()
        {
            IEFavoritesSettings.Default.FavoritesFolder = Folder;
        }

        public readonly Plugin Plugin;

        public IEFavoritesFixture()
        {
            Directory.CreateDirectory(Path.Combine(Folder, "News"));
            Directory.CreateDirectory(Path.Combine(Folder, "Work"));
            // Archive/Old holds a favorite and an empty Inner folder, so deleting Gone leaves
            // Inner, and deleting Old must remove a folder that is not empty.
            Directory.CreateDirectory(Path.Combine(Folder, "Archive", "Old", "Inner"));
            // Besides [InternetShortcut], this file has a property section whose Prop21 line the
            // listing test expects back as the description "An example page".
            File.WriteAllText(Path.Combine(Folder, "Example site.url"),
                "[{000214A0-0000-0000-C000-000000000046}]\r\nProp3=19,2\r\n[InternetShortcut]\r\nURL=http://example.org/start?x=1\r\nIDList=\r\n" +
                "[{5CBF2787-48CF-4208-B90E-EE5E5D420294}]\r\nProp21=31,An example page\r\n");
            File.WriteAllText(Path.Combine(Folder, "Plain.url"), "[InternetShortcut]\r\nURL=http://plain.example.net/\r\n");
            // Broken.url has no [InternetShortcut] section, yet it is expected to be listed as a
            // web page whose Uri is the file's own file: URI. notes.txt is expected not to be
            // listed, since only three pages are.
            File.WriteAllText(Path.Combine(Folder, "Broken.url"), "[Other]\r\nkey=value\r\n");
            File.WriteAllText(Path.Combine(Folder, "notes.txt"), "not a favorite");
            File.WriteAllText(Path.Combine(Folder, "News", "Weather.url"), "[InternetShortcut]\r\nURL=http://weather.example.com/\r\n");
            File.WriteAllText(Path.Combine(Folder, "Archive", "Old", "Gone.url"), "[InternetShortcut]\r\nURL=http://gone.example.com/\r\n");

            // in the program the search plugins register it before the bookmarks are asked for
            AttributeTypesRegistry.Instance.GetOrCreate("Description", "string");
            PluginManager manager = new PluginManager();
            manager.ScanAssembly(typeof(IEFavoritesSettings).Assembly.Location);
            // The same plugin object is later cast to ArtifactProviderNatural and ArtifactCreator,
            // so it serves both as provider and as creator.
            Plugin = manager.GetPlugin("EVDEREN Internet Explorer Favorites Plugin");
        }

        public void Dispose()
        {
            // The delete is recursive, so it also removes the files the tests add.
            Directory.Delete(Folder, true);
        }
    }

    public class IEFavoritesTests : IClassFixture<IEFavoritesFixture>
    {
        private readonly IEFavoritesFixture fx;

        public IEFavoritesTests(IEFavoritesFixture fx)
        {
            this.fx = fx;
        }

        private ProjectGraph OpenGraph(out Artifact root)
        {
            // The root is the single artifact the plugin connects to its start artifact; Single
            // makes the open fail if there is not exactly one.
            return BookmarkGraph.Open(fx.Plugin, b => ((ArtifactProviderNatural) fx.Plugin).GetConnected(b).Single(), 2, out root);
        }

        private static string Description(ProjectGraph g, Artifact page)
        {
            // The attribute type is looked up by name in the graph's registry, and its value is
            // cast to string.
            return (string) page[g.AttributeRegistry.ForName("Description")].Value;
        }

        [Fact]
        public void ListsTheRootsFoldersAndFavoritesThroughTheGraph()
        {
            Artifact root;
            ProjectGraph g = OpenGraph(out root);

            Assert.Equal("Internet Explorer Favorites", root.Name);
            Assert.Equal(IEFavoritesFixture.Folder, root.Uri);
            Artifact[] children = root.Children.ToArray();
            // folders first, each group in file-system order
            Assert.Equal(new[] { "Archive", "News", "Work" }, children.Take(3).Select(x => x.Name).OrderBy(x => x).ToArray());
            Assert.All(children.Take(3), x => Assert.Equal(ArtifactTypes.IEFavoritesFolder, x.Type.Name));
            Artifact[] pages = children.Skip(3).OrderBy(x => x.Name).ToArray();
            Assert.Equal(new[] { "Broken", "Example site", "Plain" }, pages.Select(x => x.Name).ToArray());
            Assert.All(pages, x => Assert.Equal(ArtifactTypes.WebPage, x.Type.Name));
            // After sorting by name, the pages are Broken, Example site and Plain, at indices 0, 1
            // and 2.
            Assert.Equal("http://example.org/start?x=1", pages[1].Uri);
            Assert.Equal("An example page", Description(g, pages[1]));
            Assert.Equal("http://plain.example.net/", pages[2].Uri);
            // Plain.url has no description property, and the expected value is the empty string,
            // not null.
            Assert.Equal("", Description(g, pages[2]));
            Assert.Equal(new Uri(Path.Combine(IEFavoritesFixture.Folder, "Broken.url")).AbsoluteUri, pages[0].Uri);

            Artifact news = children.Single(x => x.Name == "News");
            Assert.Equal("http://weather.example.com/", news.Children.Single().Uri);
            g.Dispose();
        }

        [Fact]
        public void AddingAFavoriteWritesAUrlFileThatIsThenListed()
        {
            Artifact root;
            ProjectGraph g = OpenGraph(out root);
            Artifact work = root.Children.Single(x => x.Name == "Work");

            // as the Post Bookmark dialog does; '/' cannot be in a file name and becomes '-'
            ((ArtifactCreator) fx.Plugin).Create("Today/tomorrow", ArtifactType.ForName(ArtifactTypes.WebPage),
                "http://added.example.org/a?b=c", work, null, new System.Collections.Generic.Dictionary<string, object> { { "Description", "Added now" } });

            // The plugin adds the .url extension and writes into the folder of the parent
            // artifact, here Work.
            string file = Path.Combine(IEFavoritesFixture.Folder, "Work", "Today-tomorrow.url");
            string[] lines = File.ReadAllLines(file);
            Assert.Contains("[InternetShortcut]", lines);
            Assert.Contains("URL=http://added.example.org/a?b=c", lines);
            Assert.Contains("Prop21=31,Added now", lines);

            // Join waits for the cache's pending work; without it, Work's children may not yet
            // include the new file.
            g.MyCache.Join();
            Artifact page = work.Children.Single();
            Assert.Equal("Today-tomorrow", page.Name);
            Assert.Equal("http://added.example.org/a?b=c", page.Uri);
            Assert.Equal("Added now", Description(g, page));
            g.Dispose();
        }

        /// <summary>As the menus do: the command the plugin offers and enables for the item, then run.</summary>
        private void Delete(Artifact item)
        {
            // Exactly one command must be enabled for the item, and it must be Delete.
            Command delete = fx.Plugin.GetAvailableCommands(item).Single(c => c.IsEnabledFor(item));
            Assert.Equal("Delete", delete.Text);
            delete.ExecuteOn(item);
        }

        [Fact]
        public void DeletingAFavoriteAndAFolderRemovesThem()
        {
            Artifact root;
            ProjectGraph g = OpenGraph(out root);
            Artifact archive = root.Children.Single(x => x.Name == "Archive");
            Artifact old = archive.Children.Single(x => x.Name == "Old");
            Artifact gone = old.Children.Single(x => x.Name == "Gone");

            Delete(gone);
            // The file is already gone when the command returns; the graph reflects it only after
            // Join.
            Assert.False(File.Exists(Path.Combine(IEFavoritesFixture.Folder, "Archive", "Old", "Gone.url")));
            g.MyCache.Join();
            Assert.Equal(new[] { "Inner" }, old.Children.Select(x => x.Name).ToArray());

            Delete(old);
            // The folder is removed together with its contents, including the empty Inner folder.
            Assert.False(Directory.Exists(Path.Combine(IEFavoritesFixture.Folder, "Archive", "Old")));
            g.MyCache.Join();
            Assert.Empty(archive.Children);
            g.Dispose();
        }
    }
}
