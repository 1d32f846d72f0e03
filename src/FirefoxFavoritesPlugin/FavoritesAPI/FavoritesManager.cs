/*
 * Keeps Firefox bookmarks in one static DataTable, filled from a Netscape bookmarks file that the
 * static constructor locates once. GetBookmarks turns the child rows of a path into Folder,
 * Bookmark or PTF objects. AddBookmark, AddFolder and Delete change the table, then Save writes it
 * to the file and Reload has FavoritesParser parse the file back into the table. Rows are
 * identified by Path: the parent's path, '/' and the folder title or bookmark URL. The class takes
 * no lock itself; its callers in the plugin lock FavoritesTable around these calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using Evderen.PExplorer.Collections;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.FirefoxFavoritesPlugin.Properties;

namespace Evderen.PExplorer.FirefoxFavoritesPlugin.FavoritesAPI
{
    class FavoritesManager
    {
        /// <summary>
        /// Null when no file was found. Only the static constructor sets it, so it stays that way
        /// for the life of the process.
        /// </summary>
        private static string _bookmarksFilePath = null;

        /// <summary>
        /// One table is shared by every caller, and the plugin also uses it as its lock object.
        /// </summary>
        private static System.Data.DataTable _favoritesTable = new System.Data.DataTable();
        public static System.Data.DataTable FavoritesTable
        {
            get { return _favoritesTable; }
        }

        public static bool IsBookmarksFileFound
        {
            get
            {
                return _bookmarksFilePath != null;
            }
        }

        #region Ctor
        /// <summary>
        /// Runs once, on first use of the class. FindBookmarkFile catches its own errors, so a
        /// missing profile folder does not fail the type's initialization.
        /// </summary>
        static FavoritesManager()
        {
            InitTable();
            _bookmarksFilePath = FindBookmarkFile();
        }
        #endregion

        public static void Reload()
        {
            if (_bookmarksFilePath == null)
            {
                // Without a file there is nothing to parse, so the caller gets a
                // FavoritesManagerException instead of a null-path failure.
                throw new BookmarkFileNotFound();
            }
            try
            {
                FavoritesParser.Parse(_bookmarksFilePath, _favoritesTable);
            }
            catch (Exception x)
            {
                Logging.Error(x);
                // Any parse failure is logged and wrapped, so callers only need to catch
                // FavoritesManagerException.
                throw new ParseBookmarksError(x);
            }
        }

        private static IEnumerable<DataRow> GetChildrenRows(string parentPath)
        {
            return FavoritesParser.GetChildrenRows(_favoritesTable, parentPath);
        }

        /// <summary>
        /// Lists non-"url" rows (folders and "PTF") first, then bookmarks, each group in table
        /// order. For example, rows url, folder, url come out as folder, url, url.
        /// </summary>
        public static List<BookmarkObject> GetBookmarks(string parentPath)
        {
            List<BookmarkObject> retval = new List<BookmarkObject>();
            IEnumerable<DataRow> bookmarksRows = GetChildrenRows(parentPath);

            foreach (DataRow row in PLinq.Where(bookmarksRows, x=>x["Type"].ToString() != "url"))
            {
                retval.Add(RowToBookmarkObject(row));                
            }

            foreach (DataRow row in PLinq.Where(bookmarksRows, x => x["Type"].ToString() == "url"))
            {
                retval.Add(RowToBookmarkObject(row));                
            }

            return retval;
        }

        public static void AddBookmark(string url, string title, string description, string parentPath)
        {
            // The duplicate check is by path, so for a bookmark the URL decides. The same URL
            // twice in one folder throws, while two bookmarks with the same title and different
            // URLs are allowed. The check runs before the table is touched.
            if (IsDuplicate(url, parentPath))
            {
                throw new DuplicateException();
            }

            _favoritesTable.Rows.Add(CreateBookmarkRow(url, title, description, parentPath));
            // Reload after Save makes the table match the file as it was written and parsed.
            Save();
            Reload();
        }

        public static void AddFolder(string title, string parentPath)
        {
            // Folders and bookmarks share the Path column, so a folder titled like the URL of a
            // bookmark in the same parent also counts as a duplicate.
            if (IsDuplicate(title, parentPath))
            {
                throw new DuplicateException();
            }

            _favoritesTable.Rows.Add(CreateFolderRow(title, parentPath));
            Save();
            Reload();
        }

        private static bool IsDuplicate(string urlOrTitle, string parentPath)
        {
            DataRow foundedRows = PLinq.FirstOrDefault(PLinq.AsEnumerable(_favoritesTable), x=>x["Path"].ToString() == parentPath + '/' + urlOrTitle);

            return foundedRows != null;
        }

        private static DataRow CreateBookmarkRow(string url, string title, string description, string parentPath)
        {
            DataRow row = _favoritesTable.NewRow();
            row["Link"] = url;
            row["Title"] = title;
            row["Type"] = "url";
            row["Des"] = description;
            // The path ends in the URL, which may itself contain '/'; this is why
            // Util.GetParentPath cuts by length.
            row["Path"] = parentPath + '/' + url;
            return row;
        }

        private static DataRow CreateFolderRow(string title, string parentPath)
        {
            DataRow row = _favoritesTable.NewRow();
            row["Title"] = title;
            row["Type"] = "folder";
            row["Path"] = parentPath + '/' + title;
            return row;
        }

        public static void Delete(string path)
        {
            // Only the first row whose Path equals path is removed. An unknown path changes
            // nothing and writes nothing.
            DataRow row = PLinq.FirstOrDefault(PLinq.AsEnumerable(_favoritesTable), x => x["Path"].ToString() == path);
            if (row != null)
            {
                _favoritesTable.Rows.Remove(row);
                Save();
                Reload();
            }
        }

        public static void Save()
        {
            // Passes the root's Uri, the prefix every path starts with, along with the table and
            // the file path.
            FavoritesParser.Save(_favoritesTable, FirefoxFavoritesPlugin.FirefoxRoot.Uri, _bookmarksFilePath);
        }

        private static void InitTable()
        {
            FavoritesParser.InitTable(_favoritesTable);
        }

        private static string FindBookmarkFile()
        {
            try
            {
                // the BookmarksFile setting names the file; left empty, the profile folder's file is taken
                string settingFile = FirefoxFavoritesSettings.Default.BookmarksFile;
                if (!string.IsNullOrEmpty(settingFile))
                {
                    // A configured file that does not exist gives null, and the profile folder is
                    // not tried.
                    return File.Exists(settingFile) ? settingFile : null;
                }
                string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // Takes the first profile directory whose name ends in "default". If there is
                // none, profileDir is null, GetFiles throws, and the catch below returns null.
                string profileDir = PLinq.FirstOrDefault(Directory.GetDirectories(Path.Combine(path, "Mozilla", "Firefox", "Profiles")), x => x.EndsWith("default"));
                // Matching on the separator plus the name picks ...\bookmarks.html but not, for
                // example, ...\oldbookmarks.html.
                string bookmarkFile = PLinq.FirstOrDefault(Directory.GetFiles(profileDir), x => x.EndsWith(Path.DirectorySeparatorChar + "bookmarks.html"));
                return bookmarkFile;
            }
            catch (Exception x)
            {
                // The failure is only logged, and IsBookmarksFileFound then reports false.
                Logging.Error(new BookmarkFileNotFound(x));
                return null;
            }
        }

        private static BookmarkObject RowToBookmarkObject(DataRow row)
        {
            if (row["Type"].ToString() == "url")
            {
                return RowToBookmark(row);
            }
            
            if (row["Type"].ToString() == "folder")
            {
                return RowToFolder(row);
            }
            
            if (row["Type"].ToString() == "PTF")
            {
                return RowToPTF(row);
            }

            // NotSupportedException is not a FavoritesManagerException, so it passes through the
            // plugin's catch in GetConnected.
            throw new NotSupportedException("Unknown bookmark type");
        }

        private static BookmarkObject RowToFolder(DataRow row)
        {
            string title = row["Title"].ToString();
            string path = row["Path"].ToString();
            Folder retval = new Folder(title, path);
            return retval;
        }
        
        private static BookmarkObject RowToBookmark(DataRow row)
        {
            string title = row["Title"].ToString();
            string path = row["Path"].ToString();
            Bookmark retval = new Bookmark(title, row["Link"].ToString(), path);
            // A null Des column gives DBNull, whose ToString is an empty string.
            retval.Description = row["Des"].ToString();
            return retval;
        }
        
        private static BookmarkObject RowToPTF(DataRow row)
        {
            string title = row["Title"].ToString();
            string path = row["Path"].ToString();
            PTF retval = new PTF(title, path);
            return retval;
        }

        #region Exceptions
        /// <summary>
        /// The common base of this class's exceptions; GetConnected turns them into
        /// BackendException.
        /// </summary>
        public class FavoritesManagerException : Exception
        {
            public FavoritesManagerException(string message, Exception innerEx) : base(message, innerEx) { }
            public FavoritesManagerException(string message)
                : base(message)
            {

            }
        }
        public class BookmarkFileNotFound : FavoritesManagerException
        {
            public BookmarkFileNotFound(Exception innerEx)
                : base("Bookmarks file not found", innerEx)
            {

            }

            public BookmarkFileNotFound()
                : base("Bookmarks file not found")
            {

            }
        }

        public class ParseBookmarksError : FavoritesManagerException
        {
            public ParseBookmarksError(Exception innerEx)
                : base("Error while parsing bookmarks file", innerEx)
            {

            }
        }

        /// <summary>
        /// Thrown by AddBookmark and AddFolder before the table or the file is changed.
        /// </summary>
        public class DuplicateException : FavoritesManagerException
        {
            public DuplicateException()
                : base("Current item is already exists")
            {

            }
        }
        #endregion
    }
}
