/*
 * Static helpers that rewrite a search query string one token at a time. Each public edit splits
 * the query with SplitQuery, which keeps a quoted phrase as one token and folds a preceding minus
 * into it, then changes the token list. The text is rebuilt with AssembleQuery, which puts quotes
 * back around tokens holding spaces. Word edits skip site: and -site: tokens, while server edits
 * act only on them and gather positive site: tokens at the end joined by OR. Matching is
 * case-sensitive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace Evderen.PExplorer.ServerCloudPlugin
{
    static class QueryHelper
    {

        public static bool IsLogical(string s)
        {
            // Only these four exact spellings count, so Or or aNd returns false.
            return s == "or" || s == "OR" || s == "and" || s == "AND";
        }

        public static string NewServerSearch(string query, string server)
        {
            // Example: foo site:a.com OR site:b.com with server c.com keeps foo, blanks both site
            // tokens and the OR, and ends with site:c.com. Exclusions are dropped too, while
            // and/AND words stay.
            List<string> queryTokens = SplitQuery(query);
            RemoveDuplicatesFromTokens(ref queryTokens);
            // removing excess
            for (int i = 0; i < queryTokens.Count; i++)
            {
                if (IsSite(queryTokens[i]) || queryTokens[i] == "OR" || queryTokens[i] == "or")
                    queryTokens[i] = "";
            }
            queryTokens.Add("site:" + server);
            return AssembleQuery(queryTokens);
        }

        public static string NewExactSearch(string query, string word)
        {
            // This keeps only the site: and -site: tokens and puts word first. For example, foo
            // bar site:a.com with word baz becomes baz followed by site:a.com.
            List<string> queryTokens = SplitQuery(query);
            RemoveDuplicatesFromTokens(ref queryTokens);
            // removing excess
            for (int i = 0; i < queryTokens.Count; i++)
            {
                if (IsSite(queryTokens[i]))
                    continue;
                queryTokens[i] = "";
            }
            queryTokens.Insert(0, word);
            return AssembleQuery(queryTokens);
        }

        public static string AddWord(string query, string word)
        {
            // Only the first match is acted on. If word is already present nothing changes; if its
            // exclusion -word is present, that token is blanked, which lifts the exclusion without
            // adding word. Quoted phrases leave SplitQuery without quotes, so a word like new york
            // matches them.
            List<string> queryTokens = SplitQuery(query);
            RemoveDuplicatesFromTokens(ref queryTokens);
            bool logUsed = false;
            for (int i = 0; i < queryTokens.Count; i++)
            {
                if (IsSite(queryTokens[i]))
                    continue;
                if (queryTokens[i] == word)
                {
                    logUsed = true;
                    break;
                }
                if (queryTokens[i] == "-" + word)
                {
                    logUsed = true;
                    queryTokens[i] = "";
                    break;
                }
            }
            if (!logUsed)
            {
                if (word.Contains(" "))
                    queryTokens.Add("\"" + word + "\"");
                else
                    queryTokens.Add(word);
            }
            return AssembleQuery(queryTokens);
        }

        public static string ExcludeWord(string query, string word)
        {
            // This mirrors AddWord. An existing -word leaves the query as it is, and an existing
            // plain word is only blanked. Only when neither is present is -word appended, with the
            // phrase quoted when word holds a space.
            List<string> queryTokens = SplitQuery(query);
            RemoveDuplicatesFromTokens(ref queryTokens);
            bool logUsed = false;

            for (int i = 0; i < queryTokens.Count; i++)
            {
                if (IsSite(queryTokens[i]))
                    continue;
                if (queryTokens[i] == "-" + word)
                {
                    logUsed = true;
                    break;
                }
                if (queryTokens[i] == word)
                {
                    logUsed = true;
                    queryTokens[i] = "";
                    break;
                }
            }
            if (!logUsed)
            {
                if (word.Contains(" "))
                    queryTokens.Add("-\"" + word + "\"");
                else
                    queryTokens.Add("-" + word);
            }
            return AssembleQuery(queryTokens);
        }

        public static string ExcludeServer(string query, string server)
        {
            // No duplicate removal is done here. Only site tokens whose host equals server exactly
            // take part; a -site: match means the server is already excluded, so nothing changes.
            List<string> queryTokens = SplitQuery(query);
            bool logUsed = false;
            for (int i = 0; i < queryTokens.Count; i++)
            {
                if (ExtractSite(queryTokens[i]) != server)
                    continue;
                if (queryTokens[i].StartsWith("-site:"))
                {
                    logUsed = true;
                    break;
                }
                // A positive site:server is removed rather than negated. The query is rebuilt from
                // its other tokens, followed by the remaining site: tokens. For example, foo
                // site:a.com OR site:b.com minus a.com gives foo site:b.com.
                if (queryTokens[i].StartsWith("site:"))
                {
                    logUsed = true;
                    List<string> cleaned = new List<string>();
                    List<string> tmp = new List<string>();
                    List<string> sites = new List<string>();
                    for (int j = 0; j < queryTokens.Count; j++)
                    {
                        string s = queryTokens[j];
                        if (s.StartsWith("site:"))
                        {
                            if (ExtractSite(s) != server)
                            {
                                sites.Add(s);
                            }
                        }
                        else
                        {
                            // An OR followed by a token starting with site is dropped, because the
                            // site tokens are regrouped at the end with their own ORs. -site:
                            // tokens fail both checks, so they and any OR before them stay in
                            // place.
                            if ((s == "OR" || s == "or") && j + 1 < queryTokens.Count && queryTokens[j + 1].StartsWith("site")) continue;
                            tmp.Add(s);
                        }
                    }
                    for (int j = 0; j < tmp.Count; j++)
                    {
                        cleaned.Add(tmp[j]);
                    }
                    if (sites.Count > 0)
                    {
                        // Every remaining site but the last gets an OR suffix. AssembleQuery
                        // leaves these spaced tokens unquoted because they contain site:.
                        for (int j = 0; j < sites.Count - 1; j++)
                            cleaned.Add(sites[j] + " OR");
                        cleaned.Add(sites[sites.Count - 1]);
                    }
                    return AssembleQuery(cleaned);
                }
            }
            if (!logUsed)
            {
                queryTokens.Add("-site:" + server);
            }
            return AssembleQuery(queryTokens);
        }

        public static string AddServer(string query, string server)
        {
            // Like ExcludeServer, this skips duplicate removal and matches hosts exactly. An
            // existing site:server leaves the query unchanged.
            List<string> queryTokens = SplitQuery(query);
            bool logUsed = false;
            for (int i = 0; i < queryTokens.Count; i++)
            {
                if (ExtractSite(queryTokens[i]) != server)
                    continue;

                if (queryTokens[i].StartsWith("site:"))
                {
                    logUsed = true;
                    break;
                }
                // An existing -site:server is blanked, which lifts the exclusion without adding a
                // positive site token. One neighbouring OR is blanked along with it.
                if (queryTokens[i].StartsWith("-site:"))
                {
                    logUsed = true;
                    queryTokens[i] = "";
                    // leftIsOR tests the token after the match and rightIsOR the one before. A
                    // following OR is always the one removed, and the preceding OR is removed only
                    // when none follows. Example: site:a OR -site:b OR site:c with b blanks
                    // -site:b and the second OR.
                    bool leftIsOR;
                    bool rightIsOR;
                    if (i + 1 < queryTokens.Count)
                        leftIsOR = queryTokens[i + 1] == "OR" || queryTokens[i + 1] == "or";
                    else
                        leftIsOR = false;
                    if (i - 1 >= 0)
                        rightIsOR = queryTokens[i - 1] == "OR" || queryTokens[i - 1] == "or";
                    else
                        rightIsOR = false;
                    if (leftIsOR && rightIsOR)
                        queryTokens[i + 1] = "";
                    if (!leftIsOR && rightIsOR)
                        queryTokens[i - 1] = "";
                    if (leftIsOR && !rightIsOR)
                        queryTokens[i + 1] = "";
                    break;
                }
            }
            // When the server is absent, the query is rebuilt with non-site tokens first, then
            // each existing site: token with an OR suffix, then the new one. For example, foo
            // site:a.com plus b.com gives foo site:a.com OR site:b.com.
            if (!logUsed)
            {
                List<string> cleaned = new List<string>();
                List<string> tmp = new List<string>();
                List<string> sites = new List<string>();
                for (int i = 0; i < queryTokens.Count; i++)
                {
                    string s = queryTokens[i];
                    if (s.StartsWith("site:"))
                    {
                        sites.Add(s);
                    }
                    else
                    {
                        if ((s == "or" || s == "OR") && i + 1 < queryTokens.Count && queryTokens[i + 1].StartsWith("site")) continue;
                        tmp.Add(s);
                    }
                }
                for (int i = 0; i < tmp.Count; i++)
                {
                    cleaned.Add(tmp[i]);
                }
                for (int i = 0; i < sites.Count; i++)
                {
                    cleaned.Add(sites[i] + " OR");
                }
                cleaned.Add("site:" + server);
                return AssembleQuery(cleaned);
            }
            return AssembleQuery(queryTokens);
        }

        public static bool IsSite(string s)
        {
            return s.StartsWith("site:") || s.StartsWith("-site:");
        }

        private static string ExtractSite(string token)
        {
            // This returns the host after either prefix, or an empty string for any other token.
            if (token.StartsWith("site:"))
                return token.Substring("site:".Length);
            if (token.StartsWith("-site:"))
                return token.Substring("-site:".Length);
            return "";
        }

        private static char[] delimeters = { ' ' };
        private static void RemoveDuplicatesFromTokens(ref List<string> tokens)
        {
            // Later copies of a token are blanked rather than removed, so indexes and list length
            // stay the same. Comparison is exact, so foo and Foo both stay.
            Dictionary<string, int> tokensCache = new Dictionary<string, int>(tokens.Count);
            for (int i = 0; i < tokens.Count; i++)
            {
                if (tokensCache.ContainsKey(tokens[i]))
                    tokens[i] = "";
                else
                    tokensCache.Add(tokens[i], 0);
            }
        }
        /// <summary>
        /// Tokens are joined with single spaces, but a blanked token still adds its separator, so
        /// it leaves an extra space inside the result; only the trailing space is trimmed.
        /// </summary>
        private static string AssembleQuery(List<string> tokens)
        {
            StringBuilder sb = new StringBuilder(50);
            for (int i = 0; i < tokens.Count; i++)
            {
                // Spaced tokens without site: are phrases and get requoted, with any minus kept
                // outside the quotes. For example, -bar baz and -"bar baz" both give -"bar baz".
                if (tokens[i].Contains(" ") && !tokens[i].Contains("site:"))
                {
                    if (tokens[i].Contains("-\""))
                    {
                        sb.Append("-\"" + tokens[i].Replace("\"", "").TrimStart("-".ToCharArray()) + "\"");
                    }
                    else if (tokens[i].Contains('"'))
                    {
                        sb.Append("\"" + tokens[i].Replace("\"", "") + "\"");
                    }
                    else if (tokens[i].StartsWith("-"))
                    {
                        sb.Append("-\"" + tokens[i].TrimStart("-".ToCharArray()) + "\"");
                    }
                    else
                    {
                        sb.Append("\"" + tokens[i] + "\"");
                    }
                }
                else
                    sb.Append(tokens[i].Trim());
                sb.Append(' ');
            }
            return sb.ToString().TrimEnd();
        }
        /// <summary>
        /// This walks the text one character at a time, and each double quote ends the current run.
        /// A run inside quotes becomes one token, while a run outside is split on spaces, and a
        /// lone minus just before a quote marks that phrase as excluded. Example: foo -"bar baz"
        /// site:x.com gives foo, -bar baz and site:x.com.
        /// </summary>
        private static List<string> SplitQuery(string query)
        {
            int start = 0;
            int tokenLength = 0;
            int firstCharIndex = 0;
            bool insideQuotes = false;
            string token = "";
            char quote = '"';
            bool isExclude = false;
            List<string> rt = new List<string>();

            for (int i = 0; i < query.Length; i++)
            {
                if (query[i].Equals(quote) == true)
                {
                    // start stays 0, so this branch runs whenever characters are pending. A quote
                    // with nothing pending, as at position 0, only opens a quoted block.
                    if (start != 0 || tokenLength != 0)
                    {
                        token = query.Substring(firstCharIndex, tokenLength);
                        if (insideQuotes)
                        {
                            if (token != "")
                            {
                                if (isExclude)
                                {
                                    rt.Add("-" + token);
                                    isExclude = false;
                                }
                                else
                                    rt.Add(token);
                            }
                        }
                        else
                        {
                            string[] items = token.Split(" ".ToCharArray());
                            foreach (string x in items)
                                if (x != "")
                                    if (x == "-")
                                        isExclude = true;
                                    else rt.Add(x);
                        }
                        tokenLength = 0;
                        insideQuotes = !insideQuotes;
                        token = "";
                    }
                    else
                        insideQuotes = true;
                    firstCharIndex = i + 1;
                }
                else
                    tokenLength++;
            }
            // Text after the last quote is flushed here. An unclosed quote keeps the rest as one
            // phrase; outside quotes, a lone minus is kept as its own token instead of setting the
            // exclusion flag.
            token = query.Substring(firstCharIndex, tokenLength);
            if (insideQuotes)
            {
                if (token != "")
                {
                    if (isExclude)
                        rt.Add("-" + token);
                    else
                        rt.Add(token);
                }
            }
            else
            {
                string[] items = token.Split(" ".ToCharArray());
                foreach (string x in items)
                    if (x != "")
                        rt.Add(x);
            }
            return rt;
        }

        /// <summary>
        /// Begin and End are the indexes of a block's opening and closing quote characters, both
        /// inclusive, as ExtractQuoteRanges fills them.
        /// </summary>
        internal class TRange
        {
            public TRange(int begin, int end)
            {
                Begin = begin;
                End = end;
            }
            public int Begin
            {
                get;
                set;
            }
            public int End
            {
                get;
                set;
            }
        }

        /// <summary>
        /// This records quoted blocks whose opening quote starts the text or follows a space and
        /// whose closing quote ends the text or precedes a space. Other quotes are ignored, and an
        /// unclosed block is not recorded. For example, a "b c" d gives the range 2 to 6.
        /// </summary>
        private static List<TRange> ExtractQuoteRanges(string query)
        {
            List<TRange> result = new List<TRange>();
            bool inBlock = false;
            int startIndex = 0;
            for (int i = 0; i < query.Length; i++)
            {
                if (query[i] == '"')
                {
                    if (!inBlock)
                    {
                        if (i == 0 || query[i - 1] == ' ')
                        {
                            startIndex = i;
                            inBlock = true;
                        }
                    }
                    else
                    {
                        if (i == query.Length - 1 || query[i + 1] == ' ')
                        {
                            result.Add(new TRange(startIndex, i));
                            inBlock = false;
                        }
                    }
                }
            }
            return result;
        }
    }
}
