/*
 * Loads a lemma dictionary from a resource string and groups word forms for counting. Each
 * resource line lists the forms of one word, the first form acting as the group key; the static
 * constructor maps every form to an id, and GetWordFormByWordId turns the id back into the shared
 * WordForm. WordFormCounter and WordFormDateCounter keep per-form counts for one group, as
 * TextIndexer uses them.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Evderen.PExplorer.Core.HTMLParser;

namespace Evderen.PExplorer.HTMLParser {
    class WordForm : System.Collections.IEnumerable {
        int _id;

        string[] _forms;

        static int _lastId;

        /// <summary>
        /// Requires at least two forms; the array is kept as given and each instance takes the next
        /// value of a static counter as Id.
        /// </summary>
        public WordForm(string[] forms) {
            if (forms == null) {
                throw new ArgumentNullException();
            }

            if (forms.Length < 2) {
                throw new ArgumentException("To few word forms provided. Should be 2 or more word forms");
            }

            _forms = forms;
            _id = _lastId = checked(_lastId + 1);
        }

        public string GetFirstForm() {
            return _forms[0];
        }

        public string GetForm(int index) {
            return _forms[index];
        }

        public int GetNumberOfForms() {
            return _forms.Length;
        }

        /// <summary>
        /// Linear, exact (ordinal) comparison; -1 when the word is not one of this group's forms.
        /// </summary>
        public int GetFormIndex(string word) {
            for (int i = 0; i < _forms.Length; i = checked(i + 1)) {
                if (_forms[i] == word) {
                    return i;
                }
            }

            return -1;
        }

        public int Id {
            get {
                return _id;
            }
        }

        public System.Collections.IEnumerator GetEnumerator() {
            return _forms.GetEnumerator();
        }
    }



    class WordFormCounter {
        int[] _counter;

        private WordForm _wordForm;




        public WordFormCounter(WordForm wordForm) {
            _wordForm = wordForm;
            _counter = new int[wordForm.GetNumberOfForms()];
        }

        public WordForm GetWordForm() {
            return _wordForm;
        }

        /// <summary>
        /// Words not in the group are ignored by SetCount, IncCounter and DecCounter, and GetCount
        /// returns 0 for them.
        /// </summary>
        public void SetCount(string word, int count) {
            int i = _wordForm.GetFormIndex(word);

            if (i != -1) {
                _counter[i] = count;
            }
        }

        public int GetCount(string word) {
            int i = _wordForm.GetFormIndex(word);

            if (i != -1) {
                return _counter[i];
            }

            return 0;
        }

        public int GetCount(int index) {
            return _counter[index];
        }

        public void IncCounter(string word) {
            int i = _wordForm.GetFormIndex(word);

            if (i != -1) {
                ++_counter[i];
            }
        }

        public void DecCounter(string word) {
            int i = _wordForm.GetFormIndex(word);

            if (i != -1) {
                --_counter[i];
            }
        }

        /// <summary>
        /// Returns the total of all form counts and outputs the form with the highest count, the
        /// earlier form winning ties; counts 2, 5, 5 give the second form and 12.
        /// </summary>
        public int GetMostFrequentForm(out string word) {
            int max = _counter[0];
            int index = 0;
            int sum = max;

            for (int i = 1; i < _counter.Length; i = checked(i + 1)) {
                sum = checked(sum + _counter[i]);
                if (max < _counter[i]) {
                    max = _counter[i];
                    index = i;
                }
            }

            word = _wordForm.GetForm(index);
            return sum;
        }
    }

    class WordFormDateCounter : WordFormCounter {
        public WordFormDateCounter(WordForm wordForm, long date) : base(wordForm) {
            Date = date;
        }

        public long Date {
            get; set;
        }

    }

    class WordFormDictionary {
        static Dictionary<string, int> _wordLookupTable;
        static List<WordForm> _formsLookupTable;

        static WordFormDictionary() {
            _wordLookupTable = new Dictionary<string, int>();
            
            _formsLookupTable = new List<WordForm>();

            string lemmas = Evderen.PExplorer.Core.HTMLParser.HTMLParcerResources.LemmasDictionary;
            StringReader sr = new StringReader(lemmas);
            char[] splitChar = { ' ' };
            // Lines with fewer than two forms are skipped; a form seen twice anywhere, even on the
            // same line, throws, which fails the type initializer with TypeInitializationException
            // on first use.
            while (true) {
                string line = sr.ReadLine();
                if (line == null) {
                    break;
                }
                var forms = line.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
                if (forms.Length > 1) {
                    WordForm wf = new WordForm(forms);
                    foreach (var ln in forms) {
                        if (_wordLookupTable.ContainsKey(ln)) {
                            throw new Exception("Duplicate word is found, dictionary is corrupt");
                        }

                        // One slot is appended per form, each pointing at the same WordForm, so a
                        // form's id is its own slot index; a line of three forms added to an empty
                        // table yields ids 0, 1 and 2 for the same group.
                        _formsLookupTable.Add(wf);
                        _wordLookupTable[ln] = checked(_formsLookupTable.Count - 1);
                    }
                }
            }
        }

        /// <summary>
        /// Exact, case-sensitive lookup; -1 for words outside the dictionary, which callers treat
        /// as ungrouped words.
        /// </summary>
        public static int GetWordId(string word) {
            if (_wordLookupTable.ContainsKey(word)) {
                return _wordLookupTable[word];
            }

            return -1;
        }

        public static WordForm GetWordFormByWordId(int wordId) {
            return _formsLookupTable[wordId];
        }
    }
}
