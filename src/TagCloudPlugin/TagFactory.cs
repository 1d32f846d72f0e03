/*
 * Builds cloud tags as TagCloudTag instances, either from a name, frequency and date or from word
 * index records. The list overload passes each record through the single-record overload.
 */
using System;
using System.Collections.Generic;
using Evderen.PExplorer.CloudPluginBase;
using Evderen.PExplorer.HTMLParser;

namespace Evderen.PExplorer.TagCloudPlugin
{
    class TagFactory : ITagFactory
    {
        public TagFactory() { }

        public CTag CreateTag(string name, int frequency, long date)
        {
            return new TagCloudTag(name, frequency, date);
        }

        public CTag CreateTag(WordIndexDate wid)
        {
            return new TagCloudTag(wid.Word, wid.Count, wid.Date);
        }

        public List<CTag> CreateTag(List<WordIndexDate> wids)
        {
            // Capacity comes from the input count, so the list need not grow while filling, and
            // output order matches wids.
            List<CTag> tags = new List<CTag>(wids.Count + 5);
            foreach (WordIndexDate wid in wids)
            {
                tags.Add(CreateTag(wid));
            }
            return tags;
        }
    }
}
