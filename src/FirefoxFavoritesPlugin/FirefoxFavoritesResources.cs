/*
 * The Netscape bookmark file header FavoritesParser.Save writes before the bookmark list, which
 * declares the UTF-8 the file is written and read in.
 */
using System;

namespace Evderen.PExplorer.FrontendPlugin.FirefoxFavoritesPlugin
{
    static class FirefoxFavoritesResources
    {
        internal static readonly string BookmarkFileHeader =
            "<!DOCTYPE NETSCAPE-Bookmark-file-1>" + Environment.NewLine +
            "<META HTTP-EQUIV=\"Content-Type\" CONTENT=\"text/html; charset=UTF-8\">" + Environment.NewLine +
            "<TITLE>Bookmarks</TITLE>" + Environment.NewLine +
            "<H1>Bookmarks</H1>" + Environment.NewLine + Environment.NewLine;
    }
}
