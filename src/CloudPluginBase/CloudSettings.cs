/*
 * Holds tag cloud display bounds and a list of exceptional words that are kept out of the cloud.
 * The ExceptionalWords setter normalises the list through SetExWords. IsExceptionalWord matches
 * against it through IsExWord, which the data mappers also call directly with the searched words
 * of a request.
 */
using System.Collections.Generic;
namespace Evderen.PExplorer.CloudPluginBase
{
    /// <summary>
    /// Represents tag cloud settings. 
    /// </summary>
    public class CloudSettings
    {
        /// <summary>
        /// Stored already normalised by SetExWords, or null.
        /// </summary>
        private string[] exWords;
        public virtual int MinTagSize { get; set; }
        public virtual int MaxTagSize { get; set; }
        public virtual int MinFrequency { get; set; }
        public virtual int MaxFrequency { get; set; }
        public virtual long MinDate { get; set; }
        public virtual long MaxDate { get; set; }
        public virtual int TagsUpperBound { get; set; }
        public virtual string[] ExceptionalWords
        {
            get { return exWords; }
            set { exWords = SetExWords(value); }
        }
        public virtual bool IsExceptionalWord(string word)
        {
            return IsExWord(exWords, word);
        }
        /// <summary>
        /// Trims down the list from empty values and removes all leading and trailing symbols.
        /// </summary>
        public static string[] SetExWords(string[] what)
        {
            // Null in gives null out, which IsExWord treats as matching nothing.
            if (what == null)
            {
                return null;
            }

            List<string> res = new List<string>();
            string t;
            foreach (string s in what)
            {
                // Lone "or" entries are dropped. Each kept entry is lowercased, trimmed of the
                // trims characters and added once, in first-seen order; for example {"  Apple-",
                // "apple", "OR"} gives {"apple"}.
                if (!string.IsNullOrEmpty(s) && s.ToLower().Trim() != "or")
                {
                    t = s.ToLower().Trim(trims);
                    if (!res.Contains(t))
                    {
                        res.Add(t);
                    }
                }
            }
            return res.ToArray();
        }
        /// <summary>
        /// Checks if the word is among exceptional one but only with
        /// accordance to quoting rules.
        /// </summary>
        public static bool IsExWord(string[] xs, string word)
        {
            try
            {
                if (xs == null)
                {
                    return false;
                }
                if (word == null)
                {
                    return false;
                }
                // A bare "or" or "and" never counts as exceptional.
                if (word.ToLower().Trim() == "or" || word.ToLower().Trim() == "and")
                {
                    return false;
                }
                // Only the word is lowercased here; entries match case-insensitively only when
                // they are already lowercase, as SetExWords leaves them.
                word = word.ToLower();
                if (word.Contains(" "))
                {
                    // Splits on single spaces, and every part other than "or" must equal some
                    // entry or the phrase does not match. For example, with {"red", "apple"}, "Red
                    // apple" matches and "red pear" does not.
                    string[] ws = word.Split(" ".ToCharArray());
                    foreach (string w in ws)
                    {
                        if (w != "OR" && w != "or")
                        {
                            bool found = false;
                            foreach (string x in xs)
                            {
                                if (w == x)
                                {
                                    found = true;
                                }
                                // An entry that is itself a phrase matches as soon as it occurs
                                // anywhere in the word; with {"new york"}, "New York City"
                                // matches.
                                if (x.Contains(" ") && word.Contains(x))
                                {
                                    return true;
                                }
                            }
                            if (!found)
                            {
                                return false;
                            }
                        }
                    }
                    return true;
                }
                else
                {
                    if (word == "OR" || word == "or")
                    {
                        return false;
                    }
                    else
                    {
                        // A single word must equal an entry exactly; it is not trimmed first.
                        foreach (var x in xs)
                        {
                            if (word == x)
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception is logged and counted as no match.
                Evderen.PExplorer.Core.Util.Logging.Error(ex, "Error in IsExceptionalWord method");
                return false;
            }
        }
        #region -- Trim symbols --
        /// <summary>
        /// Characters SetExWords strips from both ends of each entry.
        /// </summary>
        private static char[] trims = new[] { ' ', '-', '\"', '\\', '/' };
        #endregion
    }
}
