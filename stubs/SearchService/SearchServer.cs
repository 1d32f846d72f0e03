// Stands in for the search web service that InternetSearchPlugin calls (YahooSearchService): it
// answers web searches, site pages and in-links in the service's ResultSet XML, searching a folder
// of local HTML pages. The folder's first level names the server, the rest the path:
// <folder>/127.0.0.1:8080/a/b.html is the page http://127.0.0.1:8080/a/b.html. A query's words
// must all be in a page's title or text; site: (and &site=) keeps pages of that host or its
// subdomains, link: keeps pages that link to that URL. Any other request gets the page of the
// folder named by the request's own host and path, so pages of the stand-in's address are served
// too (as UTF-8).
// Start: SearchService <port> <folder>, or set SEARCH_SERVICE_PORT and SEARCH_SERVICE_PAGES.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace SearchService {
    public class SearchServer {
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;

        public SearchServer(int port, string folder) {
            this.folder = folder;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public static void Main(string[] args) {
            string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SEARCH_SERVICE_PORT");
            string folder = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("SEARCH_SERVICE_PAGES");
            new SearchServer(int.Parse(port), folder).Start();
            Console.WriteLine("Search service stand-in at http://127.0.0.1:" + port + "/ over " + folder);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start() {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop() {
            listener.Close();
        }

        private void Serve() {
            while (true) {
                HttpListenerContext context;
                try {
                    context = listener.GetContext();
                } catch (Exception) {
                    return; // stopped
                }
                try {
                    Answer(context);
                } catch (Exception e) {
                    Console.Error.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private void Answer(HttpListenerContext context) {
            Uri url = context.Request.Url;
            string kind = url.AbsolutePath.Substring(url.AbsolutePath.LastIndexOf('/') + 1);
            byte[] body;
            if (kind == "webSearch" || kind == "pageData" || kind == "inlinkData") {
                body = Encoding.UTF8.GetBytes(Search(kind, HttpUtility.ParseQueryString(url.Query)));
                context.Response.ContentType = "text/xml; charset=utf-8";
            } else {
                string file = Path.Combine(folder, url.Authority, url.AbsolutePath.TrimStart('/'));
                if (!File.Exists(file)) {
                    context.Response.StatusCode = 404;
                    return;
                }
                body = File.ReadAllBytes(file);
                context.Response.ContentType = "text/html; charset=utf-8";
            }
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        private string Search(string kind, NameValueCollection args) {
            // No appid argument is read, so a request without one is answered normally; the real
            // search service required an application ID on each call.
            string query = args["query"] ?? "";
            var sites = new List<string>(args.GetValues("site") ?? new string[0]);
            string link = null;
            if (kind == "pageData") {
                sites.Add(query);
                query = "";
            }
            if (kind == "inlinkData") {
                link = query;
                query = "";
            }
            var words = new List<string>();
            foreach (string token in query.Split(' ')) {
                if (token.StartsWith("site:")) {
                    sites.Add(token.Substring(5));
                } else if (token.StartsWith("link:")) {
                    link = token.Substring(5);
                } else {
                    words.AddRange(Words(token));
                }
            }
            string linkUrl = link == null ? null : new Uri(link).AbsoluteUri;

            var found = new List<XElement>();
            XNamespace ns = "urn:yahoo:srch";
            var files = Directory.GetFiles(folder, "*.htm*", SearchOption.AllDirectories);
            // Results come out in ordinal path order (a/x.html before b/a.html), not ranked by
            // relevance as the real search service ranks them; only the filters below decide which
            // pages appear.
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files) {
                var pageUrl = new Uri("http://" + Path.GetRelativePath(folder, file).Replace('\\', '/'));
                string html = File.ReadAllText(file);
                string title = WebUtility.HtmlDecode(Regex.Match(html, @"<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value).Trim();
                string text = Regex.Replace(html, @"<(script|style|title)[^>]*>.*?</\1>", " ", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                text = Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", " ")), @"\s+", " ").Trim();

                var pageWords = new HashSet<string>(Words(title + " " + text));
                if (!words.TrueForAll(pageWords.Contains)) {
                    continue;
                }
                if (sites.Count > 0 && !sites.Exists(s => pageUrl.Host == s || pageUrl.Host.EndsWith("." + s) || pageUrl.Authority == s)) {
                    continue;
                }
                if (linkUrl != null) {
                    var links = new List<string>();
                    foreach (Match m in Regex.Matches(html, @"href\s*=\s*[""']?([^""'\s>#]+)", RegexOptions.IgnoreCase)) {
                        Uri target;
                        if (Uri.TryCreate(pageUrl, m.Groups[1].Value, out target)) {
                            links.Add(target.AbsoluteUri);
                        }
                    }
                    // Of omit_inlinks only subdomain is acted on here, dropping pages on the exact
                    // host of the linked URL; any other value, domain included, drops nothing
                    // here, while the real service also honoured domain.
                    if (!links.Contains(linkUrl) || args["omit_inlinks"] == "subdomain" && pageUrl.Host == new Uri(linkUrl).Host) {
                        continue;
                    }
                }
                found.Add(new XElement(ns + "Result",
                    new XElement(ns + "Title", title),
                    new XElement(ns + "Summary", text.Length > 150 ? text.Substring(0, 150) : text),
                    new XElement(ns + "Url", pageUrl.AbsoluteUri),
                    new XElement(ns + "ClickUrl", pageUrl.AbsoluteUri),
                    new XElement(ns + "MimeType", "text/html"),
                    new XElement(ns + "ModificationDate", new DateTimeOffset(File.GetLastWriteTimeUtc(file)).ToUnixTimeSeconds())));
            }

            int start = int.Parse(args["start"] ?? "1");
            int results = int.Parse(args["results"] ?? "10");
            var returned = found.GetRange(Math.Min(start - 1, found.Count), Math.Max(0, Math.Min(results, found.Count - start + 1)));
            var set = new XElement(ns + "ResultSet",
                new XAttribute("totalResultsAvailable", found.Count),
                new XAttribute("totalResultsReturned", returned.Count),
                new XAttribute("firstResultPosition", start),
                returned);
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + set;
        }

        private static IEnumerable<string> Words(string text) {
            foreach (Match m in Regex.Matches(text.ToLowerInvariant(), @"\w+")) {
                yield return m.Value;
            }
        }
    }
}
