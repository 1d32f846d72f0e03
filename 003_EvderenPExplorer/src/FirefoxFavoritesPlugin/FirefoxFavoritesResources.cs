/*
 * The Netscape bookmark file header FavoritesParser.Save writes before the bookmark list. The
 * charset is in upper case: Parse takes a lower-case "charset=utf-8" for Base64-coded titles.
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
