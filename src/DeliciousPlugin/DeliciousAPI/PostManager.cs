/*
 * Builds query URLs for the bookmark service's posts endpoints and turns the deserialized XML
 * replies into plain results. Each public method fills placeholders such as %TAG% or %URL% in a
 * template built from the configured service address. It hands the URL to
 * WebRequestManager.MakeRequest with the expected result-set type and returns posts, a flag or a
 * timestamp. Add and delete check the reply code and throw on a failure reply. The recent-posts
 * call retries authorization refusals, and the update-time call retries once after a timeout; no
 * state is kept between calls.
 */
using System;
using System.Net;
using System.Web;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.DeliciousPlugin.DeliciousAPI.ResultSets;
using Evderen.PExplorer.DeliciousPlugin.Exceptions;
using System.Threading;

namespace Evderen.PExplorer.DeliciousPlugin.DeliciousAPI
{
    class PostManager
    {

        // the service address is a setting (DeliciousSettings.ServiceAddress), read at each call
        private static String QueryRecentPosts => DeliciousSettings.Default.ServiceAddress + "posts/recent?tag=%TAG%&count=100";
        /// <summary>
        /// AllPosts fills %TAG% with an empty string, leaving "tag=" with no value.
        /// </summary>
        private static String QueryAllPosts => DeliciousSettings.Default.ServiceAddress + "posts/all?tag=%TAG%";
        private static String QueryPost => DeliciousSettings.Default.ServiceAddress + "posts/add?url=%URL%&description=%DESC%&extended=%NOTES%&tags=%TAGS%";
        private static String QueryDelete => DeliciousSettings.Default.ServiceAddress + "posts/delete?url=%URL%";
        private static String QueryGetDate => DeliciousSettings.Default.ServiceAddress + "posts/get?tag=%TAG%&dt=%DATE%";
        /// <summary>
        /// The tag is left empty and count=1, so the reply holds at most one post, which is enough
        /// to tell whether any post exists.
        /// </summary>
        private static String QueryPostExists => DeliciousSettings.Default.ServiceAddress + "posts/recent?tag=&count=1";
        private static String QueryUpdateTime => DeliciousSettings.Default.ServiceAddress + "posts/update";


        /// <summary>
        /// RecentPosts makes up to this many attempts when the service refuses authorization.
        /// </summary>
        static readonly int getRecentPostTryNum = 3;

        /// <summary>
        /// Recent post, calls:
        /// https://api.del.icio.us/v1/posts/recent
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static Post[] RecentPosts(Tag tag)
        {
            // Only the tag's name is used; its count plays no part in the query.
            return RecentPosts(tag.tag);
        }

        /// <summary>
        /// Calls MakeRequest up to maxTryNum times, retrying only on AuthorizationException; any
        /// other exception leaves at once. After each refusal it logs the attempt number, keeps the
        /// exception and waits 500 ms. With maxTryNum 3, a caller refused every time waits about
        /// 1.5 s in total before the last refusal is rethrown.
        /// </summary>
        static T MakeRequestTryNum<T>(String query, int maxTryNum)
        {
            Exception ex=null;
            int tryNum = 1;
            while(tryNum <= maxTryNum)
            {
                try
                {
                    return WebRequestManager.MakeRequest<T>(query);
                }catch(AuthorizationException e)
                {
                    Logging.Warning(e,String.Format("After {0} try:",tryNum));
                    ex = e;
                    ++tryNum;
                    System.Threading.Thread.Sleep(500);
                }
            }
            throw ex;
        
        }

        /// <summary>
        /// Recent post, calls:
        /// https://api.del.icio.us/v1/posts/recent
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static Post[] RecentPosts(String tag)
        {

            // The tag is URL-encoded, so a name like "a b" is sent as "a+b"; the template caps the
            // reply at 100 posts.
            String query = QueryRecentPosts.Replace("%TAG%", HttpUtility.UrlEncode(tag));
            ResultSetPost result = MakeRequestTryNum<ResultSetPost>(query,getRecentPostTryNum);
            return result.posts;
        }

        /// <summary>
        /// Post by data, calls:
        /// https://api.del.icio.us/v1/posts/get
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static Post[] GetPostByDate(String tag, String dt)
        {
            // Tag and date are inserted exactly as given, and the request is made a single time
            // with no retry.
            String query = QueryGetDate.Replace("%TAG%", tag).Replace("%DATE%", dt);
            ResultSetPost result = WebRequestManager.MakeRequest<ResultSetPost>(query);
            return result.posts;
        }

        /// <summary>
        /// Gets all posts, calls  
        /// https://api.del.icio.us/v1/posts/all
        /// </summary>
        /// <returns></returns>
        public static Post[] AllPosts()
        {
            String query = QueryAllPosts.Replace("%TAG%", "");
            ResultSetPost result = WebRequestManager.MakeRequest<ResultSetPost>(query);
            return result.posts;
        }

        /// <summary>
        /// Add post, calls:
        /// https://api.del.icio.us/v1/posts/add
        /// </summary>
        /// <param name="post"></param>
        public static void AddPost(Post post)
        {
            // Maps href to url, extended to notes and tag to tags; the hash, others and time
            // fields are not sent.
            AddPost(post.href, post.description, post.extended, post.tag);
        }

        /// <summary>
        /// Add Post, calls:
        /// https://api.del.icio.us/v1/posts/add
        /// </summary>
        /// <param name="url"></param>
        /// <param name="descrition"></param>
        /// <param name="notes"></param>
        /// <param name="tags"></param>
        public static void AddPost(String url, String descrition, String notes, String tags)
        {
            // Each of the four values is URL-encoded before substitution, so spaces, '&' or '=' in
            // a description or note stay inside their own parameter.
            String query = QueryPost.Replace("%URL%", HttpUtility.UrlEncode(url));
            query = query.Replace("%DESC%", HttpUtility.UrlEncode(descrition));
            query = query.Replace("%NOTES%", HttpUtility.UrlEncode(notes));
            query = query.Replace("%TAGS%", HttpUtility.UrlEncode(tags));
            ResultSetSimple ret = WebRequestManager.MakeRequest<ResultSetSimple>(query);
            // Only a "something went wrong" reply throws; "done" and "item not found" both return
            // normally, and an unrecognised code already throws inside Result.
            if (ret.Result == ResultType.SOMETHING_WENT_WRONG)
                throw new SomethingWentWrongException();
        }

        /// <summary>
        /// Delete Post, calls:
        /// https://api.del.icio.us/v1/posts/delete
        /// </summary>
        /// <param name="url"></param>
        public static void Delete(String url)
        {
            String query = QueryDelete.Replace("%URL%", HttpUtility.UrlEncode(url));
            ResultSetSimple ret = WebRequestManager.MakeRequest<ResultSetSimple>(query);
            // As in AddPost, an "item not found" reply, for a URL with no post, returns without
            // error.
            if (ret.Result == ResultType.SOMETHING_WENT_WRONG)
                throw new SomethingWentWrongException();
        }

        /// <summary>
        /// PostExists, calls:
        /// https://api.del.icio.us/v1/posts/recent?tag=&count=1
        /// Check for the existence of any posts. 
        /// </summary>
        /// <returns></returns>
        public static bool PostExists()
        {

            ResultSetPost res = WebRequestManager.MakeRequest<ResultSetPost>(QueryPostExists);
            // True when the reply lists at least one post; TagManager.GetTags uses this to tell an
            // account with no posts from a bad empty tag reply.
            return (res.posts.Length != 0);
        }

        /// <summary>
        /// GetLastUpdateTime, calls:
        /// https://api.del.icio.us/v1/posts/update
        /// </summary>
        /// <returns></returns>
        public static String GetLastUpdateTime()
        {
            ResultSetUpdateTime res;
            try
            {
                res = WebRequestManager.MakeRequest<ResultSetUpdateTime>(QueryUpdateTime);
                
                return res.updateTime.time;
            }catch(BackendException e)
            {
                // A timeout is recognised by the message text of the WebException wrapped in the
                // BackendException. Only that case gets one more request, whose own failure
                // propagates; every other backend error is rethrown unchanged.
                if (e.InnerException is WebException && e.InnerException.Message=="The operation has timed out" )
                {
                    res = WebRequestManager.MakeRequest<ResultSetUpdateTime>(QueryUpdateTime);
                    return res.updateTime.time;
                }
                throw;
            }
        }
    }
}
