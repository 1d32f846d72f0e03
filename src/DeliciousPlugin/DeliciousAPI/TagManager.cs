/*
 * Fetches the account's tag list, repeating the request while the service answers with no tags
 * even though posts exist.
 */
using System;
using System.Collections.Generic;
using Evderen.PExplorer.DeliciousPlugin.DeliciousAPI.ResultSets;

namespace Evderen.PExplorer.DeliciousPlugin.DeliciousAPI
{
    /// <summary>
    /// Treats tags with the same name as equal whatever their counts.
    /// </summary>
    class TagEqualityComparer : IEqualityComparer<Tag>
    {
        #region IEqualityComparer<Tag> Members

        public bool Equals(Tag x, Tag y)
        {
            return x.tag == y.tag;
        }

        public int GetHashCode(Tag obj)
        {
            return obj.tag.GetHashCode();
        }

        #endregion
    }
    static class TagManager
    {
        private static readonly int _tryNum = 10;

        public static Tag[] GetTagsUnchecked()
        {
            String query = DeliciousSettings.Default.ServiceAddress + "tags/get";
            ResultSetTag result = WebRequestManager.MakeRequest<ResultSetTag>(query);
            return result.tags;
        }

        public static Tag[] GetTags()
        {

            Tag[] tags = null;
            for (int i = 0; i < _tryNum; ++i)
            {
                tags = TagManager.GetTagsUnchecked();
                // An empty list is accepted only when PostExists reports no posts, and that check
                // runs only after an empty reply. After ten empty replies with posts present, the
                // last empty array is returned.
                if (tags.Length != 0 || !PostManager.PostExists())
                {
                    break;
                }
            }
            return tags;
        }
    }
}
