/*
 * A .url file without an [InternetShortcut] section. It is shown as a page whose address is the
 * file itself (so two broken files stay two artifacts) and keeps its path so it can be deleted.
 */
using System;

namespace Evderen.PExplorer.IEFavoritesPlugin.FavoritesAPI
{
    class BookmarkBroken : Bookmark
    {
        public BookmarkBroken(string name, string path)
            : base(new Uri(path).AbsoluteUri, name, path)
        {
        }
    }
}
