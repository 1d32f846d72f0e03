/*
 * Keeps an index from each tag to the list of post URLs carrying it, built from posts whose tag
 * string is split into single tags. AddPost and Delete parse that string, create entries for new
 * tags, add or remove URLs and adjust each Tag's count. DecrementTagsCount drops an entry once its
 * count reaches zero. Name lookups go through GetTag, so the Tag objects stored as keys are the
 * ones whose counts change.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Evderen.PExplorer.DeliciousPlugin.DeliciousAPI.ResultSets;
using Evderen.PExplorer.Collections;

namespace Evderen.PExplorer.DeliciousPlugin.DeliciousAPI
{
    class TagToPostMapper
    {
        /// <summary>
        /// Keys are matched by TagEqualityComparer. Each tag owns one URL list, in insertion order
        /// except where pushForward puts URLs at the front.
        /// </summary>
        readonly Dictionary<Tag, List<string>> _tagsPosts = new Dictionary<Tag, List<string>>(new TagEqualityComparer());
        public Dictionary<Tag, List<string>> TagPosts { get { return _tagsPosts; } }

        public bool Contains(string tag)
        {
            // The count 0 only fills out a lookup key; the dictionary's comparer decides the
            // match.
            return _tagsPosts.ContainsKey(new Tag(tag, 0));
        }

        public Tag GetTag(string tag)
        {
            return _tagsPosts.Keys.FirstOrDefault(x =>
            {
                return x.tag == tag;
            });
        }

        public Tag[] GetTags()
        {
            var result = _tagsPosts.Keys.ToArray();
            // Sorts by Tag's own ordering, so the result does not depend on dictionary enumeration
            // order.
            Array.Sort(result);
            return result;
        }

        public void AddTag(Tag t)
        {
            // Dictionary.Add throws if an equal tag is already present, which is why AddPost
            // checks Contains first.
            _tagsPosts.Add(t, new List<string>());
        }

        public void AddTag(string tag)
        {
            this.AddTag(new Tag(tag, 0));
        }

        public void AddPost(Post p)
        {
            AddPost(p, false, false, false);
        }

        public void AddPost(Post post, bool pushForward, bool increment, bool checkDup)
        {
            AddPost(post.href, post.tag, pushForward, increment, checkDup);
        }

        /// <summary>
        /// For each parsed tag, the entry is created if missing. Then, unless checkDup finds href
        /// already listed, the tag's count is optionally raised and href is inserted at the front
        /// (pushForward) or appended.
        /// </summary>
        public void AddPost(string href, string tag, bool pushForward, bool increment, bool checkDup)
        {
            var tags = Util.ParseTags(tag);
            foreach (var singleTag in tags)
            {
                if (!Contains(singleTag))
                {
                    AddTag(singleTag);
                }
                if (!checkDup || !GetPostCollection(singleTag).Contains(href))
                {
                    if (increment)
                    {
                        IncrementTagsCount(singleTag, href);
                    }
                    if (pushForward)
                    {
                        GetPostCollection(singleTag).Insert(0, href);
                    }
                    else
                    {
                        GetPostCollection(singleTag).Add(href);
                    }
                }
            }
        }


        //Will throw
        public List<string> GetPostCollection(string tag)
        {
            Tag tagStruct = GetTag(tag);
            return _tagsPosts[tagStruct];
        }

        //Will throw
        public string GetLastPost(string tag)
        {
            List<string> postsForTag = GetPostCollection(tag);
            if (postsForTag.Count == 0)
            {
                return "";
            }
            else
            {
                // Because pushForward inserts at index 0, the last element is not always the most
                // recently added URL.
                return postsForTag[postsForTag.Count - 1];
            }
        }

        void IncrementTagsCount(string tag, string url)
        {
            var tmpTag = GetTag(tag);
            if (tmpTag != null)
            {
                // The Tag fetched here is the dictionary key object itself, so the count changes
                // in place.
                tmpTag.count += 1;
            }
        }

        public void DecrementTagsCount(string tag)
        {
            var tmpTag = GetTag(tag);
            tmpTag.count -= 1;
            // Example: a tag at count 1 drops to 0 and its entry and URL list are removed; a tag
            // at count 3 drops to 2 and stays.
            if (tmpTag.count == 0)
            {
                _tagsPosts.Remove(tmpTag);
            }

        }

        public void Delete(string tag, string url)
        {
            var tags = Util.ParseTags(tag);
            foreach (var singleTag in tags)
            {
                if (Contains(singleTag))
                {
                    // List.Remove drops only the first matching URL.
                    GetPostCollection(singleTag).Remove(url);
                    DecrementTagsCount(singleTag);
                }
            }
        }
    }
}
