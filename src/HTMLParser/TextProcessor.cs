/*
 * Turns raw text into index terms and extracts link-like substrings. ProcessText first deletes
 * every RegexUrl match, then splits the rest into single words or multiword runs according to
 * TextIndexer's static mode flags; GetLinks and GetLinksSplit are separate entry points that
 * return links instead of removing them.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Evderen.PExplorer.HTMLParser {
    public class TextProcessor {
        readonly static string delimeters = "";
        readonly static string delimeters_multiword = "";
        readonly static string trimSymbols = " ()':;[]!@#$%&*`?\".,-";
        /// <summary>
        /// Matches an optional scheme, ~/ or /, optional user:password@, a dotted host starting
        /// with a letter, an optional port, path, file name and simple query string; IgnoreCase
        /// applies to the whole pattern.
        /// </summary>
        static Regex RegexUrl = new Regex(@"^?((ht|f)tp(s?)\:\/\/|~/|/)?([\w]+:\w+@)?([a-zA-Z]{1}([\w\-]+\.)+([\w]{2,5}))(:[\d]{1,5})?((/?\w+/)+|/?)(\w+\.[\w]{3,4})?((\?\w+=\w+)?(&\w+=\w+)*)?", RegexOptions.IgnoreCase);
        static public List<string> ProcessText(string text) {
            text = UrlClean(text);

            List<string> res = new List<string>();
            // With neither flag set the result is an empty list.
            if (TextIndexer.enabledTags)
                res = SplitText(text);
            else if (TextIndexer.enabledPhrases)
                res = SplitTextMultiword(text);

            return res;
        }

        static List<string> SplitTextMultiword(string text) {
            var splitted = text.Split(delimeters_multiword.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            var result = new List<string>(splitted.Length);
            for (int i = 0; i < splitted.Length; i++) {
                var tmp = splitted[i].Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                var final_str = "";
                if (tmp.Length > 1) {
                    for (int j = 0; j < tmp.Length; j++) {
                        bool correct = false;
                        string str = tmp[j];

                        str = str.ToLowerInvariant();
                        str = Regex.Replace(str, "[^a-z0-9йцукенгшщзхъфывапролджэячсмитьбюё&]", "");

                        // Tokens are lowercased and stripped to Latin letters, digits, the listed
                        // Cyrillic letters and &; a token is valid if longer than two characters
                        // or one of the single-character exceptions, and not made only of digits
                        // and hyphens.
                        if (str.Length > 2 || str.Length == 1 && (str == "i" || str == "a" || str == "&" || str == "$")) {
                            if (str.Trim("0123456789-".ToCharArray()) != "") {
                                correct = true;
                            }
                        }

                        // An invalid token ends the current run, and a run is kept only if it
                        // holds at least two tokens, e.g. "big red 12 car" gives "big red" while
                        // "car" alone is dropped.
                        if (!correct) {
                            if (final_str.Contains(" ")) {
                                result.Add(final_str);
                            }

                            final_str = "";
                        }
                        else if (final_str == "") {
                            final_str += (str);
                        }
                        else {
                            final_str += " " + str;
                        }
                    }

                    if (final_str.Contains(" ")) {
                        result.Add(final_str);
                    }
                }
            }
            return result;
        }


        static List<string> SplitText(string text) {
            var splitted = text.Split(delimeters.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            var result = new List<string>(splitted.Length);
            for (int i = 0; i < splitted.Length; i++) {
                var str = splitted[i];
                str = str.ToLowerInvariant();
                str = Regex.Replace(str, "[^a-z0-9йцукенгшщзхъфывапролджэячсмитьбюё]", "");
                // Keeps cleaned words of at least three characters that are not English stop words
                // and not only digits and hyphens, so "123" and "2-4" are dropped.
                if (str.Length >= 3 && !Dictionary.IsEnglishStopWord(str) && str.Trim("0123456789-".ToCharArray()) != "") {
                    result.Add(str);
                }
            }
            return result;
        }

        static public List<string> GetLinksSplit(string text) {
            var splitted = text.Split(delimeters.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            var result = new List<string>(splitted.Length);
            for (int i = 0; i < splitted.Length; i++) {
                var str = splitted[i].TrimEnd(trimSymbols.ToCharArray()).TrimStart(trimSymbols.ToCharArray());
                if (IsUrl(str))
                    result.Add(str);
            }

            return result;
        }

        static public List<string> GetLinks(string text) {
            var matches = RegexUrl.Matches(text);
            var result = new List<string>();

            if (matches != null) {
                for (int i = 0; i < matches.Count; ++i) {
                    string url = matches[i].Value;
                    result.Add(url);
                }
            }
            return result;
        }



        static bool IsUrl(string input) {
            if (input.StartsWith("http://") || input.StartsWith("ftp://") || input.StartsWith("www.") || input.StartsWith("https://") || input.EndsWith(".com") || input.EndsWith(".org") || input.EndsWith(".gov") || input.EndsWith(".us") || input.EndsWith(".biz") || input.EndsWith(".net"))
                return true;
            return false;
        }

        static public string UrlClean(string input) {
            return RegexUrl.Replace(input, "");
        }
    }
}
