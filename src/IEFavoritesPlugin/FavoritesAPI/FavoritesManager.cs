/*
 * Reads and writes a folder tree of .url shortcut files, treating each one as an INI file.
 * PostBookmark creates the target folder if needed, turns the bookmark name into a usable file
 * path and writes an [InternetShortcut] URL section plus a description section. GetBookmarks reads
 * one directory level back: subdirectories become Folder entries, and .url files become Bookmark
 * entries, or BookmarkBroken entries when they lack the shortcut section. Delete, CreateDirectory
 * and FolderExist use an artifact's Uri directly as a file-system path. All members are static,
 * and the only shared data is the read-only constants at the bottom.
 */
using Evderen.PExplorer.IEFavoritesPlugin;
using System;
using System.Collections.Generic;
using System.IO;
using Evderen.PExplorer.Collections;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Util;

namespace Evderen.PExplorer.IEFavoritesPlugin.FavoritesAPI
{
    internal class FavoritesManager
    {
        private static string DescriptionSectionName
        {
            get
            {
                return _descriptionGUID;
            }
        }

        /// <summary>
        /// Any file at the final path is replaced, so posting the same name twice leaves a single
        /// file holding the latest URL and description.
        /// </summary>
        public static void PostBookmark(Folder folder, Bookmark bookmark) //e.g. Folder: C:\Users\<user>\Favorites\thirdLayer_1; Bookmark: lucidchart.com          
        {
            if (!Directory.Exists(folder.Path))
            {
                Directory.CreateDirectory(folder.Path);
            }

            // The extension is appended before the name is filtered, so the whole file name goes
            // through the replacement below.
            string fileName = bookmark.Name + ".url";

            // Example: on Windows ':' and '/' are invalid, so "Docs: a/b" becomes "Docs- a-b.url".
            foreach (var c in Path.GetInvalidFileNameChars()) //Filters the input for invalid file-name characters by replacing them with a '-' sign
            {
                fileName = fileName.Replace(c, '-');
            }

            fileName = Path.Combine(folder.Path, fileName);

            if (File.Exists(fileName)) //Delete the file if it is currently existing.
            {
                File.Delete(fileName);
            }

            // The check measures the whole combined path, not just the file name. Example: a
            // 260-character path is cut to 248 - 1 - 4 = 243 characters and then ".url" is
            // appended, giving 247, which is below the limit.
            if (fileName.Length >= _maxFileNameLength) //Check if the path is too long; cut if necessary.
            {
                fileName = fileName.Substring(0, _maxFileNameLength - 1 - ".url".Length) + ".url";
            }

            // Closing the returned writer at once releases the file handle, so the Save call below
            // can write to the same path.
            File.CreateText(fileName).Close(); //Create the IE-URL.

            { 
            // The INI content is built in memory and written in one Save. GetDescription reads
            // back the same section name, key and prefix, so a description round-trips.
            var iniFile = new Gajatko.IniFiles.Light.IniFileLight();
            iniFile.Sections.Add("InternetShortcut",
                new Dictionary<string, string>());
            iniFile.Sections["InternetShortcut"].Add("URL", bookmark.URL);

            // The section name is the GUID string constant, and the stored value carries
            // _descriptionPrefix in front of the description.
            iniFile.Sections.Add(DescriptionSectionName,
                new Dictionary<string, string>());
            iniFile.Sections[DescriptionSectionName].Add(_descriptionKey,
                _descriptionPrefix + bookmark.Description);

                iniFile.Save(fileName);
            }
        }

        /// <summary>
        /// Only the immediate children of dirPath are read, with no recursion. All folders come
        /// before all bookmarks in the result. Directory.GetDirectories throws if dirPath does not
        /// exist.
        /// </summary>
        public static List<BookmarkObject> GetBookmarks(string dirPath)
        {
            var directories = Directory.GetDirectories(dirPath);
            var files = Directory.GetFiles(dirPath, "*.url");
            var result = new List<BookmarkObject>();

            result.AddRange(DirectoriesToFolders(directories));
            result.AddRange(FilesToBookmarks(files));

            return result;
        }

        /// <summary>
        /// parentFolder.Uri is treated as a directory path. Directory.CreateDirectory does nothing
        /// when the directory already exists.
        /// </summary>
        static internal void CreateDirectory(string directoryName, Artifact parentFolder)
        {
            Directory.CreateDirectory(Path.Combine(parentFolder.Uri, directoryName));
        }

        /// <summary>
        /// Folder artifacts of either type name are deleted recursively together with their
        /// contents. A page is deleted through the file path kept in its fileNameAttribute.
        /// Artifacts of any other type are left untouched and nothing is logged.
        /// </summary>
        internal static void Delete(Artifact bookmarkArtifact)
        {
            if (bookmarkArtifact.Type.Name == @"EVDEREN::P-Navigator::Favorites::InternetExplorer::Folder" ||
                bookmarkArtifact.Type.Name == @"EVDEREN::P-Navigator::Favorites::Firefox::Folder")
            {
                Directory.Delete(bookmarkArtifact.Uri, true);
                Logging.Info(string.Format("IE Folder deleted. Name: {0}. Path: {1}", bookmarkArtifact.Name, bookmarkArtifact.Uri));
            }
            else if (bookmarkArtifact.Type.Name == @"EVDEREN::P-Navigator::Page")
            {
                var filePath = bookmarkArtifact[IEFavoritesPlugin.fileNameAttribute].Value;
                // A page artifact whose file-name attribute value is null is rejected before any
                // file operation.
                if (filePath == null) throw new ArgumentException("Wrong artifact provided");
                File.Delete(filePath.ToString());
                Logging.Info(string.Format("IE bookmark deleted. Name: {0}. Path: {1}", bookmarkArtifact.Name, filePath));
            }
        }

        /// <summary>
        /// Combines the parent's Uri with the name exactly as FavoritesManager.CreateDirectory
        /// does, so it reports whether that call would find the folder already there.
        /// </summary>
        internal static bool FolderExist(Artifact parent, string folderName)
        {
            return Directory.Exists(Path.Combine(parent.Uri, folderName));
        }

        /// <summary>
        /// Each folder keeps its full path and takes its last path segment as its display name.
        /// </summary>
        private static Folder[] DirectoriesToFolders(string[] directories)
        {
            var result = new Folder[directories.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new Folder { Name = Path.GetFileName(directories[i]), Path = directories[i] };
            }
            return result;
        }

        /// <summary>
        /// The output array has the same length and order as the input, and each file is parsed by
        /// FileToBookmark.
        /// </summary>
        private static Bookmark[] FilesToBookmarks(string[] files)
        {
            var result = new Bookmark[files.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = FileToBookmark(files[i]);
            }
            return result;
        }

        /// <summary>
        /// The display name is the file name without ".url". A file with no [InternetShortcut]
        /// section becomes a BookmarkBroken instead of failing.
        /// </summary>
        private static Bookmark FileToBookmark(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            var iniFile = new Gajatko.IniFiles.Light.IniFileLight(file);
            if (iniFile.Sections.ContainsKey("InternetShortcut"))
            {
                var shotcutSection = iniFile.Sections["InternetShortcut"];
                string url = shotcutSection["URL"];
                string descr = GetDescription(iniFile);
                return new Bookmark(url, name, path: file) { Description = descr};
            }
            else
            {
                return new BookmarkBroken(name, file);
            }
        }

        /// <summary>
        /// Returns "" when the section or the key is missing. The prefix is stripped only when it
        /// is present, compared ordinally. Example: "31,My notes" gives "My notes", and "notes" is
        /// returned unchanged.
        /// </summary>
        private static string GetDescription(Gajatko.IniFiles.Light.IniFileLight iniFile)
        {
            if (iniFile.Sections.ContainsKey(DescriptionSectionName))
            {
                var propSection = iniFile.Sections[DescriptionSectionName];
                if (propSection.ContainsKey(_descriptionKey))
                {
                    string value = propSection[_descriptionKey];
                    return value.StartsWith(_descriptionPrefix, StringComparison.Ordinal) ? value.Substring(_descriptionPrefix.Length) : value;
                }
            }
            return "";
        }

        /// <summary>
        /// Returns the first element of the section that is an IniFileValue with exactly this key,
        /// or null if there is none.
        /// </summary>
        private static Gajatko.IniFiles.IniFileValue GetValue(List<Gajatko.IniFiles.IniFileElement> section, string key)
        {
            return PLinq.FirstOrDefault(section, x => x is Gajatko.IniFiles.IniFileValue && (x as Gajatko.IniFiles.IniFileValue).Key == key) as Gajatko.IniFiles.IniFileValue;
        }

        /// <summary>
        /// Compared against the full combined path in PostBookmark, not against the file name
        /// alone.
        /// </summary>
        private static readonly int _maxFileNameLength = 248;
        /// <summary>
        /// Used as an INI section name for the description, both when writing and when reading.
        /// </summary>
        private static readonly string _descriptionGUID = "{5CBF2787-48CF-4208-B90E-EE5E5D420294}";
        /// <summary>
        /// Key within the description section. The prefix below is added on write and removed on
        /// read.
        /// </summary>
        private static readonly string _descriptionKey = "Prop21";
        private static readonly string _descriptionPrefix = "31,";
    }
}
