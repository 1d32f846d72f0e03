using System;

namespace Evderen.PExplorer.HTMLParser {
    /// <summary>
    /// A word of an index list with its count and date (DateTime ticks). A class, because
    /// TextIndexer changes the entries in place.
    /// </summary>
    public class WordIndexDate {
        public WordIndexDate(string word, int count, long date) {
            Word = word;
            Count = count;
            Date = date;
        }

        public WordIndexDate(string word, int count, DateTime date)
            : this(word, count, date.Ticks) {
        }

        public string Word {
            get; private set;
        }

        public int Count {
            get; set;
        }

        public long Date {
            get; set;
        }
    }

    /// <summary>
    /// A word seen while indexing; its first sighting counts once.
    /// </summary>
    internal class WordIndex {
        public WordIndex(string word) {
            Word = word;
            Count = 1;
        }

        public string Word {
            get; private set;
        }

        public int Count {
            get; set;
        }
    }
}
