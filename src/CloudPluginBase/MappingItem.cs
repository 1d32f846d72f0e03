/*
 * Item contract: addValues takes text with a DateTime, GetText returns text, and GetIndexedTags
 * yields WordIndexDate values.
 */
using System;
using System.Collections.Generic;
using Evderen.PExplorer.HTMLParser;

namespace Evderen.PExplorer.CloudPluginBase
{
    /// <summary>
    /// abstracts MappingItems
    /// </summary>
    public interface MappingItem
    {
        IEnumerable<WordIndexDate> GetIndexedTags();

        void addValues(string txt, DateTime dt);

        string GetText();
    }
}
