/*
 * Tests desktop search end to end: each test writes HTML and Markdown files into a fresh temp
 * folder, points the search manager at that folder through an environment variable, then creates
 * desktop-search artifacts under a searches root in a ProjectGraph and walks their children. The
 * constructor must write the files, set the variable, add the plugin and the root node, and start
 * the cache's retrieval before any test runs a search. Children refreshes an item's connections
 * and then reads every child, joining the cache whenever a page has not been fetched yet, so
 * assertions always see complete lists. Dispose tears down the graph before deleting the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Impl;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.Types;
using Microsoft.Search.Interop;
using Xunit;

namespace Evderen.PExplorer.Tests
{
    /// <summary>
    /// A desktop search through DesktopSearchPlugin over the Windows Search stand-in (stubs/WindowsSearch),
    /// which searches the files of the folder written here.
    /// </summary>
    public class DesktopSearchTests : IDisposable
    {
        /// <summary>The plugin's jobs without its options page (WPF, which does not load here).</summary>
        private class DesktopSearchJobs : DesktopSearchPlugin.DesktopSearchPlugin
        {
        }

        /// <summary>
        /// A GUID-named folder for each test instance, so repeated or parallel runs never share
        /// files; it comes into being on the first Write, which creates every parent directory.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "desktopsearch-" + Guid.NewGuid().ToString("N"));
        private readonly ProjectGraph graph = new ProjectGraph("test");
        /// <summary>
        /// Parent of every search the tests create; the constructor adds it to the graph before any
        /// search exists.
        /// </summary>
        private readonly Artifact searchesRoot = new Artifact("EVDEREN::P-Navigator::Searches", "Searches", "pex://Searches");
        /// <summary>
        /// The search backend added to the graph; one test also casts it to
        /// ArtifactProviderNaturalPaged to ask a count directly.
        /// </summary>
        private readonly DesktopSearchJobs plugin = new DesktopSearchJobs();

        public DesktopSearchTests()
        {
            Write("docs/alpha report.html", "<html><head><meta name=\"author\" content=\"Ann Lee\"></head><body>quarterly numbers</body></html>");
            Write("docs/notes.html", "<html><body>The annual REPORT is late.</body></html>");
            Write("docs/other.html", "<html><head><meta content='Ann Lee' name='author'></head><body>nothing here</body></html>");
            Write("docs/sub/report draft.md", "draft");
            // Set only after the files exist; WithoutTheFolderDesktopSearchIsDisabled shows that
            // this variable decides which folder is searched.
            Environment.SetEnvironmentVariable(CSearchManagerClass.FolderVariable, folder);

            graph.AddPlugin(plugin);
            // The root is added with no parent, before retrieval starts.
            graph.AddNode(searchesRoot, null);
            ((FetcherFacade) graph.MyCache).StartRetrieval();
        }

        public void Dispose()
        {
            // The graph is disposed before the recursive delete removes every file the test wrote.
            graph.Dispose();
            Directory.Delete(folder, true);
        }

        private string Write(string name, string text)
        {
            string path = Path.Combine(folder, name);
            // Creates nested parents such as docs/sub for "docs/sub/report draft.md", and the test
            // folder itself on the first write.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>MainApplicationFrontendCallback.RunDesktopSearch: created under the searches root.</summary>
        private Artifact RunDesktopSearch(string words)
        {
            // The searched words become the artifact's name, and searchesRoot is its parent; no
            // URI is given.
            Artifact search = graph.Create(words, ArtifactType.ForName(ArtifactTypes.DesktopSearch), null, searchesRoot, null, null);
            graph.AddNodeFromHead(search, searchesRoot);
            return search;
        }

        private Artifact[] Children(Artifact item)
        {
            // Refreshes connections first, so the child count read next matches the current
            // results.
            graph.Refresh(item, ElementUpdateKind.Connections, 0, true);
            IArtifactEnumerable children = item.Children;
            Artifact[] result = new Artifact[children.Count];
            for (int i = 0; i < result.Length; i++)
            {
                // as the navigator: an item of a page not fetched yet comes as null, the page is fetched on the pool
                result[i] = children.GetArtifact(i);
                if (result[i] == null)
                {
                    // Waits for the pool to fetch the missing page, then reads the same index
                    // again, which is now filled.
                    graph.MyCache.Join();
                    result[i] = children.GetArtifact(i);
                }
            }
            return result;
        }

        private static string[] Sorted(IEnumerable<string> uris)
        {
            // Ordinal sort, so comparisons ignore result order and culture.
            return uris.OrderBy(u => u, StringComparer.Ordinal).ToArray();
        }

        private string[] Paths(params string[] names)
        {
            // Expected full paths, sorted the same way as the actual URIs so the arrays line up.
            return Sorted(names.Select(n => Path.Combine(folder, n)));
        }

        [Fact]
        public void DesktopSearchListsTheFilesWhoseNameOrTextHoldTheWords()
        {
            // "report" matches by name (alpha report, and report draft in the subfolder) and by
            // text (notes.html says REPORT, so case is ignored); other.html has neither and is
            // left out.
            Artifact[] files = Children(RunDesktopSearch("report"));
            Assert.Equal(Paths("docs/alpha report.html", "docs/notes.html", "docs/sub/report draft.md"), Sorted(files.Select(f => f.Uri)));
            Assert.All(files, f => Assert.Equal(ArtifactTypes.DesktopFile, f.Type.Name));
            Assert.Contains(files, f => f.Name == "notes.html");

            // Both words must match: only notes.html holds "annual" and "report".
            Assert.Equal(Paths("docs/notes.html"), Sorted(Children(RunDesktopSearch("annual report")).Select(f => f.Uri)));
        }

        [Fact]
        public void SameFolderOfAFileListsItsNeighbours()
        {
            // Fixes the file date so the name of the Same date entry is predictable.
            File.SetLastWriteTime(Path.Combine(folder, "docs", "notes.html"), new DateTime(2009, 7, 2, 10, 0, 0));
            Artifact notes = Children(RunDesktopSearch("annual")).Single();
            Artifact[] related = Children(notes);
            Assert.Equal(new[] { "Outbound links", "Same folder: " + Path.Combine(folder, "docs"), "Same date: " + new DateTime(2009, 7, 2).ToShortDateString() },
                         related.Select(a => a.Name).ToArray());

            // the count asked before any page is fetched leaves out the subfolder's file, as the page does
            Assert.Equal(3, ((ArtifactProviderNaturalPaged) plugin).GetConnectedCount(related[1]));
            // The listed files match that count: the three files directly in docs, without
            // docs/sub.
            Assert.Equal(Paths("docs/alpha report.html", "docs/notes.html", "docs/other.html"), Sorted(Children(related[1]).Select(f => f.Uri)));
        }

        [Fact]
        public void MoreThanAHundredMatchesPageWithoutLosingARow()
        {
            // 250 files, more than two pages of 100, each holding "paged"; three-digit numbers
            // keep every name distinct.
            string[] written = Enumerable.Range(0, 250).Select(i => Write("many/file " + i.ToString("000") + ".md", "paged " + i)).ToArray();
            // Every written path must come back exactly once across all pages.
            Assert.Equal(Sorted(written), Sorted(Children(RunDesktopSearch("paged")).Select(f => f.Uri)));
        }

        [Fact]
        public void AFileByAnAuthorLeadsToThatAuthorsFilesOnly()
        {
            // A second author whose text also holds "quarterly", so files by both authors are
            // among the results.
            Write("docs/minutes.html", "<html><head><meta name=\"author\" content=\"Bob Ray\"></head><body>quarterly <b>minutes</b></body></html>");
            Artifact[] files = Children(RunDesktopSearch("quarterly"));
            Artifact alpha = files.Single(f => f.Name == "alpha report.html");
            // The description is the body text with the markup stripped.
            Assert.Equal("quarterly numbers", alpha[graph.AttributeRegistry.ForName("Description")].Value);

            Artifact sameAuthor = Children(alpha).Single(a => a.Name == "Same author: Ann Lee");
            // other.html names the same author with its attributes in the other order and single
            // quotes, yet it is found; minutes.html, by another author, is not.
            Assert.Equal(Paths("docs/alpha report.html", "docs/other.html"), Sorted(Children(sameAuthor).Select(f => f.Uri)));
            Assert.Contains(Children(files.Single(f => f.Name == "minutes.html")), a => a.Name == "Same author: Bob Ray");

            // The Markdown file has no author meta, so its description is its whole text and it
            // offers no Same author entry.
            Artifact draft = Children(RunDesktopSearch("draft")).Single();
            Assert.Equal("draft", draft[graph.AttributeRegistry.ForName("Description")].Value);
            Assert.DoesNotContain(Children(draft), a => a.Name.StartsWith("Same author"));
        }

        /// <summary>A file reached by a link has no author; its "Same date" still carries its date.</summary>
        [Fact]
        public void LinkedFileKeepsItsDate()
        {
            string notes = Path.Combine(folder, "docs", "notes.html");
            // links.html points at notes.html through the file URI built from its path.
            Write("docs/links.html", "<html><body>linkpage <a href=\"" + new Uri(notes).AbsoluteUri + "\">notes</a></body></html>");
            File.SetLastWriteTime(notes, new DateTime(2008, 5, 1, 10, 0, 0));

            Artifact links = Children(RunDesktopSearch("linkpage")).Single();
            // Follows the Outbound links entry to its single target.
            Artifact linked = Children(Children(links).First(a => a.Name == "Outbound links")).Single();
            // The linked target's Uri is the plain path, not the file URI written in the link.
            Assert.Equal(notes, linked.Uri);
            Assert.Contains(Children(linked), a => a.Name == "Same date: " + new DateTime(2008, 5, 1).ToShortDateString());
        }

        /// <summary>MainApplicationFrontendCallback checks this property before it runs a desktop search.</summary>
        [Fact]
        public void WithoutTheFolderDesktopSearchIsDisabled()
        {
            // Points the variable at a folder that does not exist.
            Environment.SetEnvironmentVariable(CSearchManagerClass.FolderVariable, Path.Combine(folder, "missing"));
            // A new plugin instance, rather than the shared one, so its properties load under the
            // changed variable.
            DesktopSearchJobs plugin = new DesktopSearchJobs();
            PropertyManager properties = new PropertyManager();
            properties.LoadProperties(new[] { plugin });
            Assert.False((bool) properties.GetProperty(PluginProperties.DesktopSearchEnabled).GetValue());
            // With no folder, the system info reports the version as "Not found".
            Assert.Equal("Not found", ((ISystemInfoProvider) plugin).GetProperty("Windows Desktop Search Version"));
        }
    }
}
