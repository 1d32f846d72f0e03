/*
 * Turns rows from the desktop search index, read through ADO or OleDb, into SearchResultRow
 * objects, and then into file or web SearchItems based on what the path is on disk or what it
 * starts with. Rows that fail to parse and paths that cannot be used give null, and callers drop
 * them. IncludeInResults then applies the documents-only setting.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.DesktopSearchPlugin.Properties;
using Evderen.PExplorer.DocumentManager;
using Microsoft.Search.Interop;
using ADODB;

namespace Evderen.PExplorer.DesktopSearchPlugin.WDSWrapper
{


internal class SearchItemFactory
{
    /// <summary>
    /// Field indexes 0 to 4 must match the column order set in SearchWrapper.InitQueryHelper:
    /// folder, file name, author, summary, rank. Any failure, such as a null field value or a rank
    /// that is not an int, is logged and gives null.
    /// </summary>
    internal static SearchResultRow CreateSearchResultRow(Recordset rs)
    {
        try
        {
            var sr = new SearchResultRow();

            sr.ItemFolderPathDisplay = rs.Fields[0].Value.ToString();
            sr.FileName = rs.Fields[1].Value.ToString();
            // A bare drive such as C: gets a separator, so that Path.Combine gives C:\a.txt and
            // not the drive-relative C:a.txt.
            if (sr.ItemFolderPathDisplay.EndsWith(":"))
            {
                sr.ItemFolderPathDisplay += Path.DirectorySeparatorChar;
            }
            sr.Path = Path.Combine(sr.ItemFolderPathDisplay, sr.FileName);
            object author = rs.Fields[2].Value;
            sr.Author = ExtractAuthor(author);
            sr.AutoSummary = rs.Fields[3].Value.ToString();
            sr.Rank = (int) rs.Fields[4].Value;
            return sr;
        }
        catch (Exception e)
        {
            Logging.Error(e, "[DesktopSearch] - cannot extract recordset row");
            return null;
        }
    }

    /// <summary>
    /// Fills only the path and author, so AutoSummary stays null and Rank stays 0.
    /// </summary>
    internal static SearchResultRow CreateSearchResultRow(OleDbDataReader WDSResults)
    {
        try
        {
            var sr = new SearchResultRow();

            sr.ItemFolderPathDisplay = WDSResults.GetValue(0).ToString();
            sr.FileName = WDSResults.GetValue(1).ToString();
            if(sr.ItemFolderPathDisplay.EndsWith(":"))
            {
                sr.ItemFolderPathDisplay += Path.DirectorySeparatorChar;
            }
            sr.Path = Path.Combine(sr.ItemFolderPathDisplay, sr.FileName);
            object author = WDSResults.GetValue(2);
            sr.Author = ExtractAuthor(author);
            return sr;
        }
        catch (Exception e)
        {
            Logging.Error(e, "[DesktopSearch] - cannot extract OleDb row");
            return null;
        }
    }

  /// <summary>
  /// A multi-valued author arrives as a string array, and only its first entry is kept; an empty
  /// array gives an empty string. A null author throws here, and the calling row method catches
  /// that.
  /// </summary>
  private static string ExtractAuthor(object author)
  {
      if (author is string[])
      {
          var a = (string[]) author;
          if (a.Length>0) return a[0];
          return "";
      }
      return author.ToString();
  }

    /// <summary>
    /// The name and last write time come from the file system, not from the index row.
    /// </summary>
    internal static SearchItem CreateFile(SearchResultRow sr)
    {
        string path=sr.Path;
        var si = new SearchItemFile();
        si.Path = path;
        var fi = new FileInfo(path);
        si.Name = fi.Name;
        si.UpdateTime = fi.LastWriteTime;
        si.Author = sr.Author;
        si.AutoSummary = sr.AutoSummary;
        return si;
    }

    internal static SearchItem CreateFolder(SearchResultRow sr)
    {
        string path = sr.Path;
        var si = new SearchItemFolder();
        si.Path = path;
        var di = new DirectoryInfo(path);
        si.Name = di.Name;
        si.UpdateTime = di.LastWriteTime;
        return si;
    }

    /// <summary>
    /// Uses the whole URL as the name and leaves UpdateTime at its default.
    /// </summary>
    private static SearchItem CreateWeb(SearchResultRow sr)
    {
        string path = sr.Path;
        var si = new SearchItemWeb();
        si.Path = path;
        si.Name = path;
        return si;
    }

    /// <summary>
    /// Builds a row that holds only the path, so a file item made this way has no author or
    /// summary.
    /// </summary>
    internal static SearchItem CreateSearchItem(string path)
    {
        SearchResultRow sr = new SearchResultRow();
        sr.Path = path;

        return CreateSearchItem(sr);
    }

    internal static SearchItem CreateSearchItem(SearchResultRow sr)
    {
        string path = sr.Path;
        try
        {
            if (File.Exists(path))
            {
                return CreateFile(sr);
            }
            else if (Directory.Exists(path))
            {
                return null; // skip uninteresting folders
            }
            else if (path.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
            {
                return CreateWeb(sr);
            }
            else if (path.StartsWith("file://", StringComparison.InvariantCultureIgnoreCase))
            {
                var uri = new Uri(path);
                string localPath = uri.LocalPath;
                return CreateSearchItem(localPath);
            }
            else
            {
                return null; // ignore result
            }
        }
        catch (Exception e)
        {
            Logging.Error(e, "[DesktopSearch] - Failed to create item from path: "+path);
            return null;
        }
    }

    /// <summary>
    /// Keeps the order of the links and drops those that give no item.
    /// </summary>
    internal static List<SearchItem>CreateFromLinks(string[] links)
    {
        var sis = new List<SearchItem>();
        for(int i=0;i<links.Length;i++)
        {
            var si = CreateSearchItem(links[i]);
            if(si != null)
            {
                sis.Add(si);
            }
        }

        return sis;
    }

    /// <summary>
    /// A null item is always left out; with DocumentsOnly set, only paths that DocumentStrategy
    /// supports are kept.
    /// </summary>
    internal static bool IncludeInResults(SearchItem si)
    {
        if(si == null) return false;
        if(DesktopSearchSettings.Default.DocumentsOnly)
        {
            return IsDocument(si);
        }
        else
        {
            return true;
        }
    }

    private static bool IsDocument(SearchItem si)
    {
        return DocumentStrategy.IsSupportedDocument(si.Path);
    }

}
}
