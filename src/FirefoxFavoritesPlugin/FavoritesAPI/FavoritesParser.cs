using System;
using System.IO;
using System.Text;
using System.Web;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Data;
using Evderen.PExplorer.Collections;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.FrontendPlugin.FirefoxFavoritesPlugin;

namespace Evderen.PExplorer.FirefoxFavoritesPlugin.FavoritesAPI
{
    class FavoritesParser
    {
        #region Utilities
        #region HTML parsers
        /// <summary>
        /// Turns entities such as &amp;amp; back into characters; WriteFolder and WriteBookmark
        /// HTML-encode the same fields on the way out.
        /// </summary>
        private static string htmlEnt(string strString)
        {
            return HttpUtility.HtmlDecode(strString);
        }
        private static string GetURLFromHref(string StrLine)
        {
            // Matches either a double-quoted href value or an unquoted one that runs up to a
            // space. Both fill the named group, which is group 1 because the other groups do not
            // capture.
            Regex r = new Regex(@"href\s*=\s*(?:(?:\""(?<url>[^\""]*)\"")|(?<url>[^\s]* ))", RegexOptions.IgnoreCase);
            MatchCollection mc = r.Matches(StrLine);
            try
            {
                // With no match, mc[0] throws, the error is logged and an empty string is
                // returned; Parse then leaves out that bookmark because its URL is empty.
                return mc[0].Groups[1].Value;
            }
            catch (Exception x)
            {
                Logging.Error(x);
                return string.Empty;
            }
        }

        private static string StripHTMLTags(string StrText)
        {
            string StrToStrip = StrText;
            // The lazy pattern removes each tag on its own, so "<DT><A HREF="x">Site</A>" becomes
            // "Site"; Singleline lets a tag span line breaks.
            string RetVal = Regex.Replace(StrToStrip, @"<.*?>", string.Empty, RegexOptions.Singleline);
            return RetVal;
        }

        /// <summary>
        /// Reads the input as Base64 and the bytes as UTF-8; any failure surfaces as
        /// Base64DecodeException carrying the inner message.
        /// </summary>
        private static string utfDecode(string data)
        {
            try
            {
                UTF8Encoding encoder = new UTF8Encoding();
                Decoder utf8Decode = encoder.GetDecoder();
                Byte[] todecode_byte = Convert.FromBase64String(data);
                int charCount = utf8Decode.GetCharCount(todecode_byte, 0, todecode_byte.Length);
                char[] decoded_char = new char[charCount];
                utf8Decode.GetChars(todecode_byte, 0, todecode_byte.Length, decoded_char, 0);
                string result = new String(decoded_char);
                return result;
            }
            catch (Exception x)
            {
                throw new Base64DecodeException(x.Message);
            }
        }

        /// <summary>
        /// Gives the lowercased first charcount characters, or the whole string if it is shorter,
        /// e.g. First("&lt;DT&gt;&lt;H3&gt;News", 7) is "&lt;dt&gt;&lt;h3"; null gives an empty
        /// string.
        /// </summary>
        private static string First(string s, int charcount)
        {
            if (s == null)
            {
                return string.Empty;
            }
            return s.Substring(0, Math.Min(s.Length, charcount)).ToLower();
        }

        #endregion

        private static bool IsPersonalFolder(string strLine)
        {
            return strLine.Contains("PERSONAL_TOOLBAR_FOLDER=\"true\"");
        }

        /// <summary>
        /// Returns at once if any columns exist, so repeat calls add no duplicates; AddRow and the
        /// writers look these columns up by name.
        /// </summary>
        public static void InitTable(System.Data.DataTable table)
        {
            if (table.Columns.Count != 0)
            {
                return;
            }
            table.Columns.Add(new System.Data.DataColumn("Title", typeof(System.String)));
            table.Columns.Add(new System.Data.DataColumn("Link", typeof(System.String)));
            table.Columns.Add(new System.Data.DataColumn("Des", typeof(System.String)));
            table.Columns.Add(new System.Data.DataColumn("Type", typeof(System.String)));
            table.Columns.Add(new System.Data.DataColumn("Path", typeof(System.String)));

        }

        private static IEnumerable<DataRow> AsEnumerable(DataTable dt)
        {
            foreach (DataRow dr in dt.Rows)
            {
                yield return dr;
            }
        }

        private static string GetPath(int id, DataTable dt)
        {
            DataRow row = PLinq.FirstOrDefault(AsEnumerable(dt), x=>(int)x["id"] == id);
            return row["Path"].ToString();
        }

        #endregion

        /// <summary>
        /// Clears dt first, so afterwards the table holds only this file's rows.
        /// </summary>
        public static void Parse(string BookmarkFile, System.Data.DataTable dt)
        {
            dt.Clear();
            string StrLine = null;

            bool bfirstchar = true;
            // Set when a bookmark's description loop has already read the following line, so the
            // next pass handles that line instead of reading past it.
            bool currentNodeProccessed = false;
            bool IsUtf8 = false;
            // Only the first folder met is tested for the personal toolbar flag; every later
            // folder becomes a plain folder.
            bool IsRootProcessed = false;

            Stack<string> containers = new Stack<string>();
            containers.Push("pex://FirefoxBookmarks");

            using (StreamReader reader = new StreamReader(BookmarkFile))
            {
                while (!reader.EndOfStream)
                {
                    if (!currentNodeProccessed)
                    {
                        StrLine = reader.ReadLine();
                    }
                    else
                    {
                        currentNodeProccessed = false;
                    }
                    StrLine = StrLine.Replace("\t", "").Trim();

                    if (bfirstchar)
                    {
                        if (First(StrLine, 7) == "<dt><h3" /*folder node*/)
                        {
                            String Descr = "";
                            String title = htmlEnt(StripHTMLTags(StrLine)); //folder name
                            bool isPTF = false;
                            if (!IsRootProcessed)
                            {
                                isPTF = IsPersonalFolder(StrLine);
                                IsRootProcessed = true;
                            }
                            if (IsUtf8)
                            {
                                title = utfDecode(title);
                            }
                            // The lines after the heading, up to the folder's own <dl>, form its
                            // description, with <dd> removed and <br> turned into newlines.
                            StrLine = reader.ReadLine();                             
                            StrLine = StrLine.Replace("\t", "").Trim();

                            while ((First(StrLine, 4) != "<dl>") && !reader.EndOfStream)
                            {
                                StrLine = Regex.Replace(StrLine, "<dd>", string.Empty, RegexOptions.IgnoreCase);
                                StrLine = Regex.Replace(StrLine, "<br>", "\n", RegexOptions.IgnoreCase);
                                if (IsUtf8)
                                {
                                    Descr += htmlEnt(utfDecode(StrLine));
                                }
                                else
                                {
                                    Descr += htmlEnt(StrLine);
                                }
                                StrLine = reader.ReadLine();
                                StrLine = StrLine.Replace("\t", "").Trim();
                            }
                            string path = containers.Peek() + '/' + title;
                            AddRow(dt, "", (isPTF) ? "PTF" : "folder", title, Descr, path);
                            containers.Push(path);
                        }
                        else if (First(StrLine, 6) == "<dt><a")/*bookmark node*/
                        {
                            String title = htmlEnt(StripHTMLTags(StrLine)); //bookmark title
                            if (IsUtf8)
                            {
                                title = utfDecode(title);
                            }

                            String url = htmlEnt(GetURLFromHref(StrLine)); //bookmark url

                            StrLine = reader.ReadLine();
                            StrLine = StrLine.Replace("\t", "").Trim();

                        	String Descr = "";

                            // Description lines end at the next entry, the end of the list, an
                            // <HR> line or the end of file, and the line that stops the loop stays
                            // in StrLine.
                            while ((First(StrLine, 4) != "<dt>") && (First(StrLine, 5) != "</dl>") && !reader.EndOfStream && (StrLine != "<HR>"))
                            {
                                StrLine = Regex.Replace(StrLine, "<dd>", string.Empty, RegexOptions.IgnoreCase);
                                StrLine = Regex.Replace(StrLine, "<br>", "\n", RegexOptions.IgnoreCase);
                                if (IsUtf8)
                                {
                                    Descr += htmlEnt(utfDecode(StrLine));
                                }
                                else
                                {
                                    Descr += htmlEnt(StrLine);
                                }
                                StrLine = reader.ReadLine();
                                StrLine = StrLine.Replace("\t", "").Trim();
                        	}

                            // The stopping line still has to be examined, e.g. a following </dl>
                            // that must pop the stack.
                            currentNodeProccessed = true;

                            // The row's path ends in the URL rather than the title.
                            if (!string.IsNullOrEmpty(url))
                            {
                                AddRow(dt, url, "url", title, Descr, containers.Peek() + '/' + url);
                            }
                        }
                        else if (First(StrLine, 5) == "</dl>")
                        {
                            // Each </dl> pops one path, so the current container goes back to the
                            // enclosing folder.
                            containers.Pop();
                        }
                        else if (First(StrLine, "<META HTTP-EQUIV".Length).ToLower() == "<meta http-equiv")
                        {   // a charset of utf-8 is the one the reader reads: titles and descriptions
                            // stay plain text, they are not Base64-coded
                        }
                    }
                }
            }
        }

        public static void AddRow(System.Data.DataTable dt, string bookmarkUrl, string type, string title, string description, string path)
        {
            // Rows are unique by Path, so the same URL twice in one folder is stored once.
            DataRow exist = PLinq.FirstOrDefault(PLinq.AsEnumerable(dt), x => x["Path"].ToString() == path);
            if (exist != null)
            {
                return;
            }

            DataRow row = dt.NewRow();
            row["Link"] = bookmarkUrl;
            row["Type"] = type;
            row["Title"] = title;
            row["Des"] = description;
            row["Path"] = path;
            dt.Rows.Add(row);
        }

        public static IEnumerable<DataRow> GetChildrenRows(DataTable dt, string parentPath)
        {
            IEnumerable<DataRow> allRows = PLinq.AsEnumerable(dt);
            int parentPathLength = (parentPath + '/').Length;            
            return PLinq.Where(allRows, x => x["Path"].ToString().Contains(parentPath + '/') && 
                (x["Path"].ToString().Remove(0, parentPathLength) == x["Link"].ToString() || 
                 x["Link"].ToString() == "" && x["Path"].ToString().Remove(0, parentPathLength) == x["Title"].ToString()));
        }

        /// <summary>
        /// Overwrites bookmarkFile with the header from resources followed by the tree under
        /// rootPath; any error comes out as BookmarkSaveException wrapping the cause.
        /// </summary>
        public static void Save(DataTable dt, string rootPath, string bookmarkFile)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(bookmarkFile, false))
                {
                    sw.Write(FirefoxFavoritesResources.BookmarkFileHeader);
                    WriteBookmarks(dt, rootPath, sw, "");
                }
            }
            catch (Exception e)
            {
                throw new BookmarkSaveException(e);
            }
        }

        /// <summary>
        /// Writes every child folder, each with its nested list, before every child bookmark, so
        /// entries are grouped by kind rather than kept in table order, and each level is indented
        /// by one more tab.
        /// </summary>
        private static void WriteBookmarks(DataTable dt, string parentPath, StreamWriter sw, string tabs)
        {
            sw.Write(tabs);
            sw.WriteLine("<DL><p>");         

            foreach (DataRow folderRow in PLinq.Where(GetChildrenRows(dt, parentPath), x => x["Type"].ToString() == "folder" || x["Type"].ToString() == "PTF"))
            {
                WriteFolder(dt, folderRow, sw, tabs + '\t');
            }

            foreach (DataRow bookmarkRow in PLinq.Where(GetChildrenRows(dt, parentPath), x => x["Type"].ToString() == "url"))
            {
                WriteBookmark(dt, bookmarkRow, sw, tabs + '\t');
            }

            sw.Write(tabs);
            sw.WriteLine("</DL><p>");
        }

        private static void WriteFolder(DataTable dt, DataRow row, StreamWriter sw, string tabs)
        {
            sw.Write(tabs);
            if (row["Type"].ToString() == "PTF")
            {
                // IsPersonalFolder looks for exactly this attribute when the file is parsed again.
                sw.WriteLine(@"<DT><H3 PERSONAL_TOOLBAR_FOLDER=""true"">" + HttpUtility.HtmlEncode(row["Title"].ToString()) + "</H3>");
            }
            else
            {
                sw.WriteLine(@"<DT><H3>" + HttpUtility.HtmlEncode(row["Title"].ToString()) + "</H3>");                
            }
            
            WriteBookmarks(dt, row["Path"].ToString(), sw, tabs);
        }

        private static void WriteBookmark(DataTable dt, DataRow row, StreamWriter sw, string tabs)
        {
            sw.Write(tabs);
            sw.WriteLine(string.Format(@"<DT><A HREF=""{0}"">{1}</A>", HttpUtility.HtmlEncode(row["Link"].ToString()), HttpUtility.HtmlEncode(row["Title"].ToString())));
            // The <DD> line is written only when there is a description, and Parse reads it back
            // as one.
            if (row["Des"].ToString() != "")
                sw.WriteLine("<DD>" + HttpUtility.HtmlEncode(row["Des"].ToString()));
        }

        #region Exceptions
        /// <summary>
        /// The original message follows the fixed prefix directly, with no separator.
        /// </summary>
        public class Base64DecodeException : Exception
        {
            public Base64DecodeException(string message)
                : base("Error in base64Decode" + message)
            {

            }
        }

        public class BookmarkSaveException : Exception
        {
            public BookmarkSaveException(Exception inner)
                : base("Error while saving firefox bookmark file", inner)
            {

            }
        }
        #endregion
    }
}
