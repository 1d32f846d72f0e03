/*
 * A file search hit that also carries the author and summary text from the index.
 */
using System;

namespace Evderen.PExplorer.DesktopSearchPlugin.WDSWrapper
{
    internal class SearchItemFile : SearchItem
    {
        public string Author { get; set; }
        public string AutoSummary { get; set; }
        public SearchItemFile()
        {
            Type = "EVDEREN::P-Navigator::Desktop::File";
        }

    }
}
