/*
 * Holds a fixed set of English stop words and answers, for one word at a time, whether it is among
 * them. The set is built once, when the class is first used, and nothing here changes it
 * afterwards. Matching is exact, so a word counts as a stop word only in the same spelling and
 * case as listed.
 */
using System.Collections.Generic;

namespace Evderen.PExplorer.HTMLParser {
    /// <summary>
    /// English stop words that TextProcessor leaves out of the indexed words. TextProcessor asks
    /// only about lower-case words of three letters or more, so shorter words are not listed.
    /// </summary>
    internal static class Dictionary {
        /// <summary>
        /// The set uses the default string comparer, which is ordinal and case-sensitive. So "the"
        /// matches, but "The" and "THE" do not, and neither does a word with punctuation attached,
        /// such as "the,".
        /// </summary>
        static readonly HashSet<string> englishStopWords = new HashSet<string>(new string[] {
            "about", "above", "across", "after", "afterwards", "again", "against", "all", "almost",
            "alone", "along", "already", "also", "although", "always", "among", "amongst", "and",
            "another", "any", "anyhow", "anyone", "anything", "anyway", "anywhere", "are", "around",
            "because", "been", "before", "beforehand", "behind", "being", "below", "beside",
            "besides", "between", "beyond", "both", "but", "can", "cannot", "could", "did", "does",
            "doing", "done", "down", "during", "each", "either", "else", "elsewhere", "enough",
            "etc", "even", "ever", "every", "everyone", "everything", "everywhere", "except",
            "few", "for", "from", "further", "had", "has", "have", "having", "hence", "her",
            "here", "hereafter", "hereby", "herein", "hers", "herself", "him", "himself", "his",
            "how", "however", "inside", "into", "its", "itself", "just", "least", "less", "many",
            "may", "maybe", "might", "mine", "more", "moreover", "most", "mostly", "much", "must",
            "myself", "neither", "never", "nevertheless", "next", "nobody", "none", "nor", "not",
            "nothing", "now", "nowhere", "off", "often", "once", "one", "only", "onto", "other",
            "others", "otherwise", "our", "ours", "ourselves", "out", "over", "own", "per",
            "perhaps", "quite", "rather", "same", "several", "she", "should", "since", "some",
            "somehow", "someone", "something", "sometimes", "somewhere", "still", "such", "than",
            "that", "the", "their", "theirs", "them", "themselves", "then", "thence", "there",
            "thereafter", "thereby", "therefore", "therein", "these", "they", "this", "those",
            "though", "through", "throughout", "thru", "thus", "together", "too", "toward",
            "towards", "under", "until", "upon", "very", "via", "was", "were", "what", "whatever",
            "when", "whence", "whenever", "where", "whereas", "whereby", "wherever", "whether",
            "which", "while", "who", "whoever", "whole", "whom", "whose", "why", "will", "with",
            "within", "without", "would", "yet", "you", "your", "yours", "yourself", "yourselves"
        });

        /// <summary>
        /// This is a hash lookup, so its cost does not grow with the length of the list. A null
        /// word returns false rather than throwing.
        /// </summary>
        public static bool IsEnglishStopWord(string word) {
            return englishStopWords.Contains(word);
        }
    }
}
