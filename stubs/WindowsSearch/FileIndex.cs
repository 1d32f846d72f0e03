/*
 * Part of the plain stand-in for Windows Search: answers the SQL that CSearchQueryHelper writes,
 * SELECT columns FROM SystemIndex WHERE conditions joined by AND [ORDER BY column [ASC|DESC]], over
 * every file under a folder. A CONTAINS(*,'word') condition holds when the file name or the file's
 * text holds the word (any case); SCOPE = 'file:dir' holds for the files under dir, at any depth;
 * column = 'value' compares a column's text, any case. Columns:
 * System.ItemFolderPathDisplay, System.FileName, System.Author (an HTML file's
 * <meta name="author" content="...">, else DBNull), System.Search.AutoSummary (the start of the
 * file's text, an HTML file's without markup; DBNull for a binary file), System.Search.Rank (how
 * often the words occur, at most 1000), System.DateModified (last write, compared as its short
 * date) and System.Search.Store ("FILE"). Rows of equal sort key keep path order, so the same query
 * always gives the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace ADODB
{
    internal static class FileIndex
    {
        private static readonly Regex Select = new Regex(
            @"^\s*SELECT\s+(?<columns>.+?)\s+FROM\s+\S+(?:\s+WHERE\s+(?<where>.*?))?(?:\s+ORDER\s+BY\s+(?<order>\S+)(?:\s+(?<direction>ASC|DESC))?)?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static readonly Regex Condition = new Regex(
            @"\G\s*(?:AND\s+)?(?:CONTAINS\(\*,\s*'(?<word>(?:[^']|'')*)'\)|(?<column>[\w.]+)\s*=\s*'(?<value>(?:[^']|'')*)')\s*",
            RegexOptions.IgnoreCase);

        private static readonly Regex MetaAuthor = new Regex(
            @"<meta\s(?=[^>]*\bname\s*=\s*[""']author[""'])[^>]*\bcontent\s*=\s*(?:""(?<author>[^""]*)""|'(?<author>[^']*)')",
            RegexOptions.IgnoreCase);

        private static readonly Regex Markup = new Regex(@"<!--.*?-->|<(script|style)\b.*?</\1\s*>|<[^>]*>",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private const int SummaryLength = 256;

        internal static List<object[]> Query(string folder, string sql)
        {
            Match select = Select.Match(sql);
            if (!select.Success)
            {
                throw new COMException("Incorrect syntax: " + sql);
            }
            string[] columns = select.Groups["columns"].Value.Split(',');
            var words = new List<string>();
            var equals = new List<KeyValuePair<string, string>>();
            string where = select.Groups["where"].Value;
            for (int pos = 0; pos < where.Length; )
            {
                // Conditions may only be joined by AND; an OR, NOT or parenthesised group, which
                // Windows Search SQL accepts, stops the match here and throws the syntax
                // COMException.
                Match m = Condition.Match(where, pos);
                if (!m.Success || m.Length == 0)
                {
                    throw new COMException("Incorrect syntax near: " + where.Substring(pos));
                }
                if (m.Groups["word"].Success)
                {
                    words.Add(m.Groups["word"].Value.Replace("''", "'"));
                }
                else
                {
                    equals.Add(new KeyValuePair<string, string>(m.Groups["column"].Value, m.Groups["value"].Value.Replace("''", "'")));
                }
                pos += m.Length;
            }

            var files = new List<IndexedFile>();
            foreach (string path in Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories))
            {
                var file = new IndexedFile(path, words);
                if (file.Matches(equals))
                {
                    files.Add(file);
                }
            }
            files.Sort((a, b) => string.CompareOrdinal(a.Path, b.Path));
            if (select.Groups["order"].Success)
            {
                string order = select.Groups["order"].Value;
                int sign = select.Groups["direction"].Value.Equals("DESC", StringComparison.OrdinalIgnoreCase) ? -1 : 1;
                var keyed = new List<KeyValuePair<int, IndexedFile>>();
                for (int i = 0; i < files.Count; i++)
                {
                    keyed.Add(new KeyValuePair<int, IndexedFile>(i, files[i]));
                }
                keyed.Sort((a, b) =>
                {
                    int c = sign * Comparer<object>.Default.Compare(a.Value.Value(order), b.Value.Value(order));
                    return c != 0 ? c : a.Key.CompareTo(b.Key);
                });
                files = keyed.ConvertAll(k => k.Value);
            }

            var rows = new List<object[]>();
            foreach (IndexedFile file in files)
            {
                var row = new object[columns.Length];
                for (int i = 0; i < columns.Length; i++)
                {
                    row[i] = file.Value(columns[i].Trim());
                }
                rows.Add(row);
            }
            return rows;
        }

        private class IndexedFile
        {
            internal readonly string Path;
            private readonly string name;
            private readonly List<string> words;
            private string text;
            private int rank;

            internal IndexedFile(string path, List<string> words)
            {
                Path = path;
                name = System.IO.Path.GetFileName(path);
                this.words = words;
            }

            private string Text
            {
                get
                {
                    if (text == null)
                    {
                        try
                        {
                            // A file's raw contents are searched as decoded text, and one that
                            // cannot be read counts as empty; Windows Search extracts text through
                            // per-type filters, so documents such as Office or PDF files match
                            // differently here.
                            text = File.ReadAllText(Path);
                        }
                        catch (IOException)
                        {
                            text = "";
                        }
                        catch (UnauthorizedAccessException)
                        {
                            text = "";
                        }
                    }
                    return text;
                }
            }

            internal bool Matches(List<KeyValuePair<string, string>> equals)
            {
                foreach (var condition in equals)
                {
                    if (condition.Key.Equals("SCOPE", StringComparison.OrdinalIgnoreCase))
                    {
                        char separator = System.IO.Path.DirectorySeparatorChar;
                        string dir = condition.Value.Substring("file:".Length).TrimEnd(separator) + separator;
                        if (!(System.IO.Path.GetDirectoryName(Path) + separator).StartsWith(dir, StringComparison.OrdinalIgnoreCase))
                        {
                            return false;
                        }
                        continue;
                    }
                    object value = Value(condition.Key);
                    string s = value is DateTime ? ((DateTime)value).ToShortDateString() : Convert.ToString(value);
                    if (!string.Equals(s, condition.Value, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
                foreach (string word in words)
                {
                    int n = Count(name, word) + Count(Text, word);
                    if (n == 0)
                    {
                        return false;
                    }
                    rank += n;
                }
                // Rank is the summed hit count over all words, capped at 1000, e.g. two words with
                // 3 and 5 hits give 8; Windows Search computes its own relevance on that same 0 to
                // 1000 scale.
                rank = Math.Min(rank, 1000);
                return true;
            }

            private static int Count(string s, string word)
            {
                int n = 0;
                // Counts non-overlapping, case-insensitive substring hits, so a word also matches
                // inside longer words ('cat' twice in "concatenate category"), where Windows
                // Search's CONTAINS matches whole words; an empty word counts zero, so the file is
                // then rejected.
                for (int i = s.IndexOf(word, StringComparison.OrdinalIgnoreCase); i >= 0 && word.Length > 0;
                     i = s.IndexOf(word, i + word.Length, StringComparison.OrdinalIgnoreCase))
                {
                    n++;
                }
                return n;
            }

            internal object Value(string column)
            {
                switch (column)
                {
                    case "System.ItemFolderPathDisplay":
                        return System.IO.Path.GetDirectoryName(Path);
                    case "System.FileName":
                        return name;
                    case "System.Author":
                        Match author = IsHtml ? MetaAuthor.Match(Text) : Match.Empty;
                        return author.Success ? (object)WebUtility.HtmlDecode(author.Groups["author"].Value) : DBNull.Value;
                    case "System.Search.AutoSummary":
                        return Summary();
                    case "System.Search.Rank":
                        return rank;
                    case "System.DateModified":
                        return File.GetLastWriteTime(Path);
                    case "System.Search.Store":
                        return "FILE";
                }
                throw new COMException("Column does not exist: " + column);
            }

            private bool IsHtml
            {
                get
                {
                    string extension = System.IO.Path.GetExtension(Path);
                    return extension.Equals(".html", StringComparison.OrdinalIgnoreCase) || extension.Equals(".htm", StringComparison.OrdinalIgnoreCase);
                }
            }

            private object Summary()
            {
                if (Text.IndexOf('\0') >= 0)
                {
                    return DBNull.Value;
                }
                string s = IsHtml ? WebUtility.HtmlDecode(Markup.Replace(Text, " ")) : Text;
                s = Regex.Replace(s, @"\s+", " ").Trim();
                return s.Length > SummaryLength ? s.Substring(0, SummaryLength) : s;
            }
        }
    }
}
