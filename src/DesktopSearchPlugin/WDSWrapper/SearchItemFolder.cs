/*
 * A search hit for a directory, marked with the folder type name.
 */
using System;

namespace Evderen.PExplorer.DesktopSearchPlugin.WDSWrapper
{
    internal class SearchItemFolder : SearchItem
    {
        public SearchItemFolder()
        {
            Type = "EVDEREN::P-Navigator::Desktop::Folder";
        }
    }
}
