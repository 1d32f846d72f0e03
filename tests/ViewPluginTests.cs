using System.Runtime.CompilerServices;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Impl;
using Evderen.PExplorer.OfficePlugin;
using Xunit;

namespace Evderen.PExplorer.Tests
{
    /// <summary>
    /// Which views a tab offers for an artifact: the web browser view and the two document views
    /// (plain text, preview) decide it in AppliesTo.
    /// </summary>
    public class ViewPluginTests
    {
        private const string PageType = "EVDEREN::P-Navigator::Page";
        private const string FileType = "EVDEREN::P-Navigator::Desktop::File";
        private const string QueryType = "EVDEREN::P-Navigator::Query";
        private const string Docx = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";

        /// <summary>
        /// The web browser and document preview plugin ctors start preload threads (an STA thread,
        /// WinForms types) that cannot run on Linux; AppliesTo uses nothing the ctor sets up, so
        /// these plugins are made without running it.
        /// </summary>
        private static T WithoutCtor<T>()
        {
            return (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
        }

        private static Artifact Node(ProjectGraph graph, string type, string uri, string mimeType)
        {
            Artifact a = new Artifact(type, uri, uri);
            graph.AddNode(a, null);
            if (mimeType != null)
            {
                AttributeType mime = graph.AttributeRegistry.GetOrCreate("MimeType", "string");
                a[mime] = new AttributeValue(mime, mimeType);
            }
            return a;
        }

        private static void SetOfficeFlag(ProjectGraph graph, Artifact a, bool value)
        {
            AttributeType flag = graph.AttributeRegistry.GetOrCreate("officeDocumentFlag", "bool");
            a[flag] = new AttributeValue(flag, value);
        }

        [Fact]
        public void WebBrowserViewShowsPagesAndFilesButNotOfficeDocumentsOrOtherArtifacts()
        {
            ProjectGraph graph = new ProjectGraph("view-test.pex");
            WebBrowserFrontendPlugin.WebBrowserFrontendPlugin web = WithoutCtor<WebBrowserFrontendPlugin.WebBrowserFrontendPlugin>();

            // no mime type (and, run alone, no "MimeType" attribute registered yet): the extension decides
            Assert.True(web.AppliesTo(Node(graph, PageType, "http://a.example/index.html", null)));
            Assert.True(web.AppliesTo(Node(graph, FileType, "file:///c:/notes/todo.txt", null)));
            Assert.False(web.AppliesTo(Node(graph, PageType, "http://a.example/report.pdf", null)));
            Assert.False(web.AppliesTo(Node(graph, QueryType, "pex://query/apples", null)));

            // a known mime type decides over the extension
            Assert.False(web.AppliesTo(Node(graph, PageType, "http://a.example/get?id=1", "application/msword")));
            Assert.True(web.AppliesTo(Node(graph, PageType, "http://a.example/report-as-html.pdf", "text/html")));
            Assert.False(web.AppliesTo(Node(graph, PageType, "http://a.example/get?id=3", Docx)));

            // a known office flag decides over both
            Artifact flagged = Node(graph, PageType, "http://a.example/flagged.pdf", null);
            SetOfficeFlag(graph, flagged, false);
            Assert.True(web.AppliesTo(flagged));
            graph.Dispose();
        }

        [Fact]
        public void DocumentViewsShowDocumentsByMimeTypeOrByExtensionWhenTheTypeIsUnknown()
        {
            ProjectGraph graph = new ProjectGraph("view-test.pex");
            DocumentViewPluginBase[] plugins = { new PlainTextPlugin(), WithoutCtor<DocumentPreviewPlugin>() };
            foreach (DocumentViewPluginBase office in plugins)
            {
                Assert.True(office.AppliesTo(Node(graph, PageType, "http://a.example/report.pdf", null)));
                Assert.True(office.AppliesTo(Node(graph, FileType, "file:///c:/docs/letter.docx", null)));
                Assert.True(office.AppliesTo(Node(graph, PageType, "http://a.example/slides.ppt", "unknown")));
                Assert.True(office.AppliesTo(Node(graph, PageType, "http://a.example/get?id=2", "application/vnd.ms-excel")));
                Assert.True(office.AppliesTo(Node(graph, PageType, "http://a.example/get?id=3", Docx)));
                Assert.False(office.AppliesTo(Node(graph, PageType, "http://a.example/index.html", null)));
                Assert.False(office.AppliesTo(Node(graph, PageType, "http://a.example/report-as-html.pdf", "text/html")));
                Assert.False(office.AppliesTo(Node(graph, QueryType, "http://a.example/query.pdf", null)));

                Artifact flagged = Node(graph, PageType, "http://a.example/flagged-document", null);
                SetOfficeFlag(graph, flagged, true);
                Assert.True(office.AppliesTo(flagged));
            }
            graph.Dispose();
        }
    }
}
