/*
 * Tests the document strategies that DocumentStrategy picks by file extension or MIME type. Each
 * test writes a small file into its own temp folder, asks for the matching strategy and checks the
 * plain text, links and linked HTML it extracts. The theories check only the strategy's type name
 * and whether the extension counts as supported.
 */
using System;
using System.IO;
using Evderen.PExplorer.DocumentManager;
using Xunit;

namespace Evderen.PExplorer.Tests
{
    public class DocumentManagerTests : IDisposable
    {
        /// <summary>
        /// A fresh folder for each test instance, which Dispose deletes recursively.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "dmtests-" + Guid.NewGuid().ToString("N"));

        public DocumentManagerTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private string Write(string name, string content)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void PlainTextFileGivesItsTextAndLinks()
        {
            // The same URL twice, each with a trailing slash.
            string path = Write("notes.txt", "see http://example.com/page/ twice: http://example.com/page/");

            DocumentInfo info = DocumentStrategy.DocumentStrategyFromUri(path).GetDocumentInfo(path);

            Assert.Equal("see http://example.com/page/ twice: http://example.com/page/", info.plainText);
            // Links come back once each, with the trailing slash removed.
            Assert.Equal(new[] { "http://example.com/page" }, info.links);
            // The HTML form wraps the link in an anchor that uses the normalised URL.
            Assert.Contains("<a href=\"http://example.com/page\">", info.htmlWithLinks);
        }

        [Fact]
        public void HtmlFileGivesItsTextAndAbsoluteLinks()
        {
            string path = Write("page.html",
                "<html><head><title>Title</title></head><body><p>Hello world</p>"
                + "<a href=\"http://example.org/a\">a</a> <a href=\"sub/b.html\">b</a></body></html>");

            DocumentInfo info = DocumentStrategy.DocumentStrategyFromUri(path).GetDocumentInfo(path);

            Assert.Contains("Hello world", info.plainText);
            Assert.Contains("http://example.org/a", info.links);
            // The relative href sub/b.html resolves against the file's own URI, giving an absolute
            // file URI.
            Assert.Contains(new Uri(new Uri(path), "sub/b.html").AbsoluteUri, info.links);
        }

        [Theory]
        [InlineData("a.TXT", "PlainTextStrategy")]
        [InlineData("a.htm", "HtmlDocumentStrategy")]
        [InlineData("a.pdf", "PdfStrategy")]
        [InlineData("a.xls", "ExcelStrategy")]
        [InlineData("a.xlsx", "ExcelStrategy")]
        [InlineData("a.doc", "WinwordDocumentStrategy")]
        [InlineData("a.rtf", "WinwordDocumentStrategy")]
        [InlineData("a.ppt", "PPointDocumentStrategy")]
        [InlineData("a.pptx", "PPointDocumentStrategy")]
        [InlineData("a.exe", "DummyStrategy")]
        public void StrategyIsChosenByExtension(string file, string strategy)
        {
            // "a.TXT" shows that extension matching ignores case; an unknown extension such as
            // .exe falls back to DummyStrategy.
            Assert.Equal(strategy, DocumentStrategy.DocumentStrategyFromUri("/docs/" + file).GetType().Name);
            // IsSupportedDocument is false exactly when the fallback strategy is chosen.
            Assert.Equal(strategy != "DummyStrategy", DocumentStrategy.IsSupportedDocument("/docs/" + file));
        }

        [Theory]
        [InlineData("text/plain", "PlainTextStrategy")]
        [InlineData("text/rtf", "WinwordDocumentStrategy")]
        [InlineData("application/vnd.ms-powerpoint", "PPointDocumentStrategy")]
        [InlineData("application/vnd.ms-excel", "ExcelStrategy")]
        [InlineData("image/png", "DummyStrategy")]
        public void StrategyIsChosenByMime(string mime, string strategy)
        {
            Assert.Equal(strategy, DocumentStrategy.DocumentStrategyFromMime(mime).GetType().Name);
        }

        [Fact]
        public void WithoutAnIFilterOfficeAndPdfFilesGiveNoTextAndPdfSaysSo()
        {
            foreach (string name in new[] { "a.doc", "a.xls", "a.ppt" })
            {
                // Content that is not a real Office file; without an IFilter the result is an
                // empty string rather than an error.
                string file = Write(name, "binary");
                Assert.Equal("", DocumentStrategy.DocumentStrategyFromUri(file).GetDocumentInfo(file).plainText);
            }
            string pdf = Write("a.pdf", "%PDF-1.4");
            DocumentStrategy pdfStrategy = DocumentStrategy.DocumentStrategyFromUri(pdf);

            Assert.Equal("", pdfStrategy.GetDocumentInfo(pdf).plainText);
            // Only the PDF strategy is checked for the message saying its IFilter is not
            // installed.
            Assert.Contains("not installed", pdfStrategy.GetIFilterInfo());
        }
    }
}
