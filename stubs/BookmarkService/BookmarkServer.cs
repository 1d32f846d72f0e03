// Stands in for the bookmark web service (its v1 REST API) that DeliciousPlugin calls: it keeps each
// user's posts in memory and answers posts/update, tags/get, posts/recent, posts/get, posts/all,
// posts/add and posts/delete in the service's XML, behind HTTP Basic authentication (a request
// without the right user and password gets 401 with a Basic challenge). Only the last two parts of
// the path count, so the plugin's service address may be http://127.0.0.1:<port>/v1/ or any prefix.
// Start: BookmarkService <port> <user:password>[,<user:password>...], or set BOOKMARK_SERVICE_PORT
// and BOOKMARK_SERVICE_USERS.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace BookmarkService {
    public class BookmarkServer {
        public class Post {
            public string Url, Description, Extended, Tags;
            public DateTime Time;
        }

        private const string Declaration = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, string> passwords = new Dictionary<string, string>();
        private readonly Dictionary<string, List<Post>> posts = new Dictionary<string, List<Post>>();

        /// <param name="users">user:password pairs, comma separated</param>
        public BookmarkServer(int port, string users) {
            foreach (string pair in users.Split(',')) {
                int colon = pair.IndexOf(':');
                passwords[pair.Substring(0, colon)] = pair.Substring(colon + 1);
                posts[pair.Substring(0, colon)] = new List<Post>();
            }
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public static void Main(string[] args) {
            string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("BOOKMARK_SERVICE_PORT");
            string users = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("BOOKMARK_SERVICE_USERS");
            new BookmarkServer(int.Parse(port), users).Start();
            Console.WriteLine("Bookmark service stand-in at http://127.0.0.1:" + port + "/v1/");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start() {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop() {
            listener.Close();
        }

        /// <summary>Adds the post, or replaces the user's post of the same URL (as posts/add does).</summary>
        public void AddPost(string user, Post post) {
            lock (posts) {
                posts[user].RemoveAll(p => p.Url == post.Url);
                posts[user].Add(post);
            }
        }

        /// <summary>The user's posts, newest first.</summary>
        public List<Post> PostsOf(string user) {
            lock (posts) {
                return posts[user].OrderByDescending(p => p.Time).ToList();
            }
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

        private string User(HttpListenerRequest request) {
            string header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic ")) {
                return null;
            }
            string pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6)));
            int colon = pair.IndexOf(':');
            string user = colon < 0 ? pair : pair.Substring(0, colon);
            string password;
            return colon >= 0 && passwords.TryGetValue(user, out password) && password == pair.Substring(colon + 1) ? user : null;
        }

        private void Answer(HttpListenerContext context) {
            string user = User(context.Request);
            if (user == null) {
                context.Response.StatusCode = 401;
                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"del.icio.us API\"");
                return;
            }
            string[] parts = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            string call = parts.Length < 2 ? "" : parts[parts.Length - 2] + "/" + parts[parts.Length - 1];
            NameValueCollection args = HttpUtility.ParseQueryString(context.Request.Url.Query);
            XElement result = Call(user, call, args);
            if (result == null) {
                context.Response.StatusCode = 404;
                return;
            }
            byte[] body = Encoding.UTF8.GetBytes(Declaration + "\n" + result.ToString(SaveOptions.DisableFormatting));
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        private XElement Call(string user, string call, NameValueCollection args) {
            List<Post> all = PostsOf(user);
            string tag = args["tag"] ?? "";
            List<Post> tagged = tag == "" ? all : all.Where(p => Tags(p).Contains(tag)).ToList();
            switch (call) {
                case "posts/update":
                    return new XElement("update", new XAttribute("time", Time(all.Count > 0 ? all[0].Time : new DateTime(2006, 1, 1, 0, 0, 0, DateTimeKind.Utc))));
                case "tags/get":
                    return new XElement("tags", all.SelectMany(Tags).GroupBy(t => t).OrderBy(g => g.Key, StringComparer.Ordinal)
                        .Select(g => new XElement("tag", new XAttribute("count", g.Count()), new XAttribute("tag", g.Key))));
                case "posts/recent":
                    int count = Math.Min(int.Parse(args["count"] ?? "15"), 100);
                    return Posts(user, tag, tagged.Take(count));
                case "posts/get":
                    string dt = args["dt"];
                    string date = dt != null && dt.Length >= 10 ? dt.Substring(0, 10) : tagged.Count > 0 ? Time(tagged[0].Time).Substring(0, 10) : "";
                    return Posts(user, tag, tagged.Where(p => Time(p.Time).StartsWith(date)));
                case "posts/all":
                    return Posts(user, tag, tagged);
                case "posts/add":
                    if (string.IsNullOrEmpty(args["url"]) || string.IsNullOrEmpty(args["description"])) {
                        return Code("something went wrong");
                    }
                    // The service's optional dt, replace and shared arguments are ignored here:
                    // the post always gets the current time and always replaces an earlier post of
                    // the same URL.
                    AddPost(user, new Post {
                        Url = args["url"], Description = args["description"], Extended = args["extended"] ?? "",
                        Tags = args["tags"] ?? "", Time = DateTime.UtcNow
                    });
                    return Code("done");
                case "posts/delete":
                    lock (posts) {
                        return Code(posts[user].RemoveAll(p => p.Url == args["url"]) > 0 ? "done" : "item not found");
                    }
            }
            return null;
        }

        private static XElement Posts(string user, string tag, IEnumerable<Post> list) {
            // The others attribute is always 0 here, whereas the service gives the number of other
            // users who saved the URL.
            return new XElement("posts", new XAttribute("user", user), new XAttribute("tag", tag),
                list.Select(p => new XElement("post",
                    new XAttribute("href", p.Url), new XAttribute("description", p.Description),
                    new XAttribute("extended", p.Extended), new XAttribute("hash", Hash(p.Url)),
                    new XAttribute("others", 0), new XAttribute("tag", p.Tags), new XAttribute("time", Time(p.Time)))));
        }

        private static XElement Code(string code) {
            return new XElement("result", new XAttribute("code", code));
        }

        private static string[] Tags(Post p) {
            return p.Tags.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static string Time(DateTime time) {
            return time.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", System.Globalization.CultureInfo.InvariantCulture);
        }

        private static string Hash(string url) {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(url))).ToLowerInvariant();
        }
    }
}
