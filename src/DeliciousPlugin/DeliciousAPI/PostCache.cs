/*
 * The posts the wrapper has loaded, by href. Pages of several tags are fetched at once on the
 * graph's pool (the plugin caches in parallel), so every call takes the lock.
 */
using System.Collections.Generic;
using Evderen.PExplorer.DeliciousPlugin.DeliciousAPI.ResultSets;

namespace Evderen.PExplorer.DeliciousPlugin.DeliciousAPI
{
    class PostCache
    {
        private readonly Dictionary<string, Post> _posts = new Dictionary<string, Post>();

        public bool Contains(string url)
        {
            lock (_posts)
            {
                return _posts.ContainsKey(url);
            }
        }

        public bool Contains(Post post)
        {
            return Contains(post.href);
        }

        public void Add(Post post)
        {
            lock (_posts)
            {
                _posts[post.href] = post;
            }
        }

        /// <summary>Replaces the post of the same href, if there is one.</summary>
        public void Edit(Post post)
        {
            lock (_posts)
            {
                if (_posts.ContainsKey(post.href))
                {
                    _posts[post.href] = post;
                }
            }
        }

        /// <returns>the post, or null when there is none of that href</returns>
        public Post Get(string url)
        {
            lock (_posts)
            {
                Post post;
                _posts.TryGetValue(url, out post);
                return post;
            }
        }

        /// <returns>the posts of the hrefs in their order; hrefs without a post are skipped</returns>
        public Post[] Get(List<string> urls)
        {
            lock (_posts)
            {
                List<Post> result = new List<Post>();
                foreach (string url in urls)
                {
                    Post post;
                    if (_posts.TryGetValue(url, out post))
                    {
                        result.Add(post);
                    }
                }
                return result.ToArray();
            }
        }

        public void Delete(string url)
        {
            lock (_posts)
            {
                _posts.Remove(url);
            }
        }
    }
}
