using System;
using System.Collections.Generic;
using System.Linq;
using Evderen.PExplorer.DeliciousPlugin.DeliciousAPI.ResultSets;
using Evderen.PExplorer.DeliciousPlugin.DeliciousAPI;
using Evderen.PExplorer.DeliciousPlugin.Exceptions;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.Core.BackendInterfaces;


namespace Evderen.PExplorer.DeliciousPlugin
{
   
    class DeliciousWrapper
    {
        public string Username { get; private set; }
        public string Password { get; private set; }
        public bool Loaded { get; private set; }

        private DeliciousAPI.PostCache _postCache = new DeliciousAPI.PostCache();
        private DeliciousAPI.TagToPostMapper _tagPosts = new TagToPostMapper();



        public DeliciousWrapper(string username, string password)
        {
            this.Username = username;
            this.Password = password;
            DeliciousAPI.WebRequestManager.ChangeCredentials(Username, Password);
        }

        /// <summary>
        /// Check if the username & password are valid
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns>true if username &amp; password are valid, otherwise false</returns>
        public static bool CheckCredential(string username, string password)
        {
            var prevUsername = DeliciousAPI.WebRequestManager.Credential.UserName;
            var prevPassword = DeliciousAPI.WebRequestManager.Credential.Password;
            try
            {   
                DeliciousAPI.WebRequestManager.ChangeCredentials(username, password);
                DeliciousAPI.WebRequestManager.WebRequestTimeOut = 10 * 1000;   // 10 seconds
                DeliciousAPI.PostManager.GetLastUpdateTime();
                Evderen.PExplorer.Core.Util.Logging.Info("BOOKMARKING: User logged IN. username: " + username);
                return true;
            }
            catch(AuthorizationException)
            {
                Evderen.PExplorer.Core.Util.Logging.Info("BOOKMARKING: User logged IN FAILED. username: " + username);
                DeliciousAPI.WebRequestManager.ChangeCredentials(prevUsername, prevPassword);   // back to previous credentials
                return false;
            }
            finally
            {
                DeliciousAPI.WebRequestManager.WebRequestTimeOut = DeliciousAPI.WebRequestManager.DefaultWebRequestTimeOut;
            }
        }

        public bool CheckCredential()
        {
            if (string.IsNullOrEmpty(Username) && string.IsNullOrEmpty(Password))
            {   // if username and password are not filled, then returns false
                return false;
            }
            return CheckCredential(this.Username, this.Password);
        }

        public bool Contains(string url)
        {
            return _postCache.Contains(url);
        }


        public void LoadAll()
        {
            if (!LoadAllAlt())
            {
                Evderen.PExplorer.Core.Util.Logging.Info("del.icio.us Service Unavailable");
            }
            Loaded = true;
        }
        /// <summary>
        /// fetch all bookmarks from del.icio.us server
        /// store locally into the panel
        /// </summary>
        private bool LoadAllMain()
        {
            try
            {     
                Logging.Info("BOOKMARKING: del.icio.us: try to fetch all bookmarks");
                Post[] posts = PostManager.AllPosts();
                foreach (Post post in posts)
                {
                    AddToCollection(post, false, true, false);
                }
                Logging.Info("BOOKMARKING: del.icio.us: fetching complete");
                return true;
            }
            catch (ServiceUnavailableException ex)
            {
                Logging.Info(ex);
                return false;
            }
        }

        /// <summary>
        /// fetch all bookmarks from del.icio.us server (alternative mode)
        /// </summary>
        private bool LoadAllAlt()
        {
            try
            {
                Logging.Info("BOOKMARKING: del.icio.us: switch to alternative mode");
                LoadTags();
                return true;
            }
            catch (ServiceUnavailableException ex)
            {
                Logging.Info(ex);
                return false;
            }
        }

        public void LoadTags()
        {
            Tag[] tags = TagManager.GetTags();

            foreach (Tag tag in tags)
            {
                _tagPosts.AddTag(tag);
            }
        }

        public void LoadPostsToTag(string tag)
        {
            Post[] posts = PostManager.RecentPosts(tag);
            foreach (Post post in posts)
            {
                _postCache.Add(post);
                _tagPosts.AddPost(post.href, tag, false, false, false);
            }
        }

        public void LoadNextPosts(string tag, Post after)
        {
            Post[] posts = PostManager.GetPostByDate(tag, after.time);
            foreach (Post post in posts)
            {
                AddToCollection(post, false, false, true);
            }
        }

        /// <summary>
        /// add post to the collection
        /// </summary>
        /// <param name="post"></param>
        private void AddToCollection(Post post)
        {
            AddToCollection(post, false, false, false);
        }

        private void AddToCollection(Post post, bool pushForward, bool increment, bool checkDup)
        {
            if (!_postCache.Contains(post))
            {
                _postCache.Add(post);
            }
            _tagPosts.AddPost(post, pushForward, increment, checkDup);
        }

        /// <summary>
        /// post or update this bookmark to the remote del.icio.us server
        /// and put this into the bookmarking panel
        /// </summary>
        /// <param name="url">target url of this bookmark</param>
        /// <param name="description">description for bookmark</param>
        /// <param name="notes">notes for bookmark</param>
        /// <param name="tags">list of tags</param>
        public void AddChecked(string url, string description, string notes, string tags)
        {
            AddChecked(new Post(url, description, notes, tags));
        }

        public void AddChecked(Post post)
        {
            LoadPostsToTagsIfNeeded(post.tag);
            if (_postCache.Contains(post))
            {
                Edit(post);
            }
            else
            {
                post.time = Util.ToDeliciousFormatDate(DateTime.Now);
                Add(post);
            }
        }

        private void LoadPostsToTagsIfNeeded(string tagsStr)
        {
            List<string> tags = Util.ParseTags(tagsStr);
            foreach (string tag in tags)
            {
                if (_tagPosts.Contains(tag) && _tagPosts.GetPostCollection(tag).Count == 0)
                {   // The tag already exists but GetPosts() has not been called yet
                    // then loads posts to the tag now
                    LoadPostsToTag(tag);
                }
            }
        }


        private void Add(Post post)
        {
             PostManager.AddPost(post);
            AddToCollection(post, true, true, false);
        }

        public void Add(string url, string descrition, string notes, string tags)
        {
            Post post = new Post(url, descrition, notes, tags);
            Add(post);
        }

        public void Edit(string url, string description, string notes, string tags)
        {
            if (_postCache.Contains(url))
            {
                _postCache.Edit(new Post(url, description, notes, tags));
            }
        }

        private void Edit(Post post)
        {
            PostManager.AddPost( post); //   del.icio.us doesn't have a separate "edit" method
            //remove post in old tags
            Post oldPost = _postCache.Get(post.href);
            List<string> oldTags = Util.ParseTags(oldPost.tag);
            List<string> newTags = Util.ParseTags(post.tag);
            foreach (string tag in newTags)
            {
                oldTags.Remove(tag);
            }
            var oldTagsStr = Util.TagsToString(oldTags);
            _tagPosts.Delete(oldTagsStr, post.href);
            _tagPosts.AddPost(post, true, true, true);
            _postCache.Edit(post);
        }

        public int GetPostCount(string tag)
        {
            Tag _tag = _tagPosts.GetTag(tag);
            if (_tag == null)
                return 0;
            else
                return _tag.count;
        }

        public Tag[] GetTags()
        {
            if (this._tagPosts.TagPosts.Count == 0)
            {   // tags have not yet loaded
                this.LoadTags();
            }
            return _tagPosts.GetTags();
        }

        public Post GetPost(string url)
        {
            return _postCache.Get(url);
        }

        /// <summary>
        /// returns all posts of specified tag 
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public Post[] GetPosts(string tag)
        {
            if (this._tagPosts.Contains(tag))
            {
                if (_tagPosts.GetPostCollection(tag).Count == 0)
                {   // posts of the tag have not been loaded yet
                    this.LoadPostsToTag(tag);
                }
                List<string> postURLs = _tagPosts.GetPostCollection(tag);
                return _postCache.Get(postURLs);
            }
            else
            {
                return new Post[0];
            }
        }

        /// <summary>
        /// returns specified sequence of posts of specified tag
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="countFrom">zero-based start index</param>
        /// <param name="countTo">end index (exclusive)</param>
        /// <remarks>
        /// It is designed to support pagination
        /// </remarks>
        /// <returns></returns>
        public Post[] GetPosts(string tag, int countFrom, int countTo)
        {
            Tag _tag = _tagPosts.GetTag(tag);
            if (_tag == null || _tag.count < countFrom)
            {   // there is no such a tag or the posts within the range
                return new Post[0];
            }

            int remoteCount = _tag.count;
            if (countTo <= 100)
            {   // 100 is number of recent posts to load at one time
                int localCount = _tagPosts.GetPostCollection(tag).Count;
                if ((localCount < 100 && localCount == remoteCount) || localCount >= 100)
                {   // the posts within the range have been loaded (or the tag has none yet),
                    // so we give them from the posts of the tag
                    return GetPosts(tag).Skip(countFrom).Take(countTo - countFrom).ToArray();
                }
            }

            lock (_tagPosts)
            {
                // if the posts that we want are not the recent,
                //     or there is no posts (the tag is new),
                // then load the first 100 posts to the tag first
                if (!_tagPosts.Contains(tag) || _tagPosts.GetPostCollection(tag).Count == 0)
                {
                    LoadPostsToTag(tag);
                }
            }

            int toPos = Math.Min(countTo, _tagPosts.GetTag(tag).count);
            while (_tagPosts.GetPostCollection(tag).Count < toPos)
            {   // if the posts within the range haven't been loaded yet
                // then load them

                Post oldestPost = _postCache.Get(_tagPosts.GetLastPost(tag));
                if (oldestPost == null)
                {   // no post exists
                    return new Post[0];
                }
                int loadedCount = _tagPosts.GetPostCollection(tag).Count;
                LoadNextPosts(tag, oldestPost);
                if (_tagPosts.GetPostCollection(tag).Count == loadedCount)
                {   // posts/get brought no post not loaded yet, so no later call would either:
                    // give what is loaded
                    if (loadedCount <= countFrom)
                    {
                        return new Post[0];
                    }
                    toPos = loadedCount;
                    break;
                }
            }


            List<string> postList = _tagPosts.GetPostCollection(tag).GetRange(countFrom, toPos - countFrom);

            return _postCache.Get(postList);
        }
       
        /// <summary>
        /// delete bookmark from the bookmark panel
        /// and also delete from del.icio.us server
        /// </summary>
        /// <param name="url"></param>
        /// <param name="tag"></param>
        public void Delete(string url, string tag)
        {
            PostManager.Delete(url);
            _postCache.Delete(url);
            _tagPosts.Delete(tag, url);
        }

    }
}
