/*
 * Common data for a search hit; only subclasses set Type, from their constructors.
 */
using System;

namespace Evderen.PExplorer.DesktopSearchPlugin.WDSWrapper
{
    internal class SearchItem
    {
        public string Name { get; set; }

        public string Path { get; set;}

        public DateTime UpdateTime { get;  set; }

        public string Type { get; protected set; }
    }
}
