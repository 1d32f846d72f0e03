using System;
using System.Collections.Generic;
using Evderen.PExplorer.Core.HTMLParser;

namespace Evderen.PExplorer.HTMLParser {
    public static class TextIndexer {
        /// <summary>
        /// The live limits below start from these defaults; MaxWordsInPhraseLimiter caps how many
        /// words of a term build a phrase key, and FrequencyLimiterMinValue is the minimum total
        /// count for a phrase to be emitted.
        /// </summary>
        public static int defaultMaxWordsInPhraseLimiter = 4;
        public static int defaultFrequencyLimiterMinValue = 2;
        public static int MaxWordsInPhraseLimiter = defaultMaxWordsInPhraseLimiter;
        public static int FrequencyLimiterMinValue = defaultFrequencyLimiterMinValue;

        /// <summary>
        /// ProcessText produces single words whenever enabledTags is set, while CreateIndexList
        /// takes its phrase branch whenever enabledPhrases is set, so with both on, single words
        /// are counted as phrases.
        /// </summary>
        public static bool enabledTags = true;
        public static bool enabledPhrases = false;

        static public IEnumerable<WordIndexDate> CreateLinksIndexList(List<string> links, List<long> dates, List<int> coefficients) {
            var links_http = new Dictionary<string, WordIndexDate>(links.Count);
            var links_www = new Dictionary<string, WordIndexDate>(links.Count);

            var enum_links = links.GetEnumerator();
            var enum_dates = dates.GetEnumerator();
            var enum_coefficients = coefficients.GetEnumerator();
            while (enum_links.MoveNext() && enum_dates.MoveNext() && enum_coefficients.MoveNext()) {
                // The three lists are read in lockstep and the loop stops at the shortest. Weight
                // per occurrence: coefficient 0 adds 1, coefficient 2 adds 21; checked arithmetic
                // throws OverflowException instead of wrapping.
                int coef = checked(enum_coefficients.Current * 10 + 1);
                var link = enum_links.Current;
                WordIndexDate wid;
                var linkName = link;
                Dictionary<string, WordIndexDate> linkContainer = links_http;

                if (link.StartsWith("www.")) {
                    linkName = link.Substring(4);
                    linkContainer = links_www;
                }
                if (linkContainer.TryGetValue(linkName, out wid)) {
                    wid.Count = checked(wid.Count + coef);
                }
                else
                    linkContainer.Add(linkName, new WordIndexDate(link, coef, enum_dates.Current));
            }

            return MergeLinkDictionaries(links_http, links_www, false);
        }

        /// <summary>
        /// Returns one entry per lemma group, per word outside the dictionary and per qualifying
        /// phrase, all stamped with the same date.
        /// </summary>
        static public IEnumerable<WordIndexDate> CreateIndexList(string text, DateTime date) {
            var terms = TextProcessor.ProcessText(text);

            var words = new Dictionary<string, WordIndex>(terms.Count);
            var forms = new Dictionary<string, WordFormCounter>();
            var phrases = new List<KeyValuePair<string, List<KeyValuePair<string, int>>>>();

            // Phrase mode: each term is reduced to a key built from the lemma first form of each
            // of its first MaxWordsInPhraseLimiter words (the word itself when not in the
            // dictionary), and the original terms sharing a key are counted separately under it.
            if (enabledPhrases) {
                foreach (string str in terms) {
                    var arr = str.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    string key = "";

                    for (int j = 0, len = Math.Min(arr.Length, MaxWordsInPhraseLimiter); j < len; j++) {
                        string word = arr[j];

                        int index = WordFormDictionary.GetWordId(word);
                        if (index == -1) {
                            key += word;
                        }
                        else {
                            WordForm wordForm = WordFormDictionary.GetWordFormByWordId(index);
                            string form = wordForm.GetFirstForm();
                            key += form;
                        }
                        if (j != len - 1)
                            key += " ";
                    }

                    bool contains_phrase = false;

                    // Linear search over all phrases; keys are unique because a new entry is only
                    // appended when no key matched.
                    for (int i = 0, last = phrases.Count; i < last; i++) {
                        var sentence = phrases[i];
                        if (sentence.Key == key) {
                            contains_phrase = true;
                            bool inc = false;

                            for (int j = 0, last_words = phrases[i].Value.Count; j < last_words; j++) {
                                var pair = phrases[i].Value[j];
                                if (pair.Key == str) {
                                    int value = checked(pair.Value + 1);
                                    // KeyValuePair is immutable, so the count is bumped by
                                    // removing the pair and appending a new one; this moves the
                                    // variant to the end of the list, which changes which variant
                                    // wins a tie later.
                                    phrases[i].Value.RemoveRange(j, 1);
                                    var mypair = new KeyValuePair<string, int>(str, value);
                                    phrases[i].Value.Add(mypair);
                                    inc = true;
                                    break;
                                }
                            }

                            if (!inc) {
                                var mypair = new KeyValuePair<string, int>(str, 1);
                                phrases[i].Value.Add(mypair);
                            }
                        }
                    }

                    if (!contains_phrase) {
                        var list = new List<KeyValuePair<string, int>>();
                        var pair = new KeyValuePair<string, int>(str, 1);
                        list.Add(pair);
                        var sentence = new KeyValuePair<string, List<KeyValuePair<string, int>>>(key, list);
                        phrases.Add(sentence);
                    }
                }
            }
            else if (enabledTags) {
                foreach (string str in terms) {
                    {
                        int index = WordFormDictionary.GetWordId(str);
                        if (index == -1) {
                            WordIndex wi = null;
                            if (words.TryGetValue(str, out wi)) {
                                wi.Count = checked(wi.Count + 1);
                            }
                            else {
                                words.Add(str, new WordIndex(str));
                            }
                        }
                        else {
                            WordForm wordForm = null;
                            WordFormCounter wfc = null;
                            wordForm = WordFormDictionary.GetWordFormByWordId(index);
                            string form = wordForm.GetFirstForm();

                            if (forms.TryGetValue(form, out wfc))
                                wfc.IncCounter(str);
                            else {
                                wfc = new WordFormCounter(wordForm);
                                wfc.IncCounter(str);
                                forms.Add(form, wfc);
                            }
                        }
                    }
                }
            }

            {
                var wids = new List<WordIndexDate>(words.Count);
                // Each lemma group yields its most frequent form with the group's total count,
                // e.g. form counts 2 and 5 give the second form with count 7; this runs regardless
                // of enabledTags, but forms is only filled in tag mode.
                foreach (WordFormCounter w in forms.Values) {
                    string word = null;
                    int count = w.GetMostFrequentForm(out word);

                    wids.Add(new WordIndexDate(word, count, date));
                }

                if (enabledTags)
                    foreach (WordIndex w in words.Values) {
                        wids.Add(new WordIndexDate(w.Word, w.Count, date));
                    }
                if (enabledPhrases) {
                    // A phrase is kept when its variants' counts sum to at least
                    // FrequencyLimiterMinValue, but it is emitted as its single most frequent
                    // variant with that variant's own count; with variant counts 1 and 1 and limit
                    // 2, the first-listed variant is emitted with count 1, since strict > keeps
                    // the earliest on ties.
                    foreach (var item in phrases) {
                        int max_count = 0;
                        string max_phrase = "";
                        int sum = 0;

                        for (int i = 0, last_words = item.Value.Count; i < last_words; i++) {
                            if (item.Value[i].Value > max_count) {
                                max_count = item.Value[i].Value;
                                max_phrase = item.Value[i].Key;
                            }
                            sum += item.Value[i].Value;
                        }

                        if (sum >= FrequencyLimiterMinValue)
                            wids.Add(new WordIndexDate(max_phrase, max_count, date));
                    }
                }

                return wids;
            }
        }

        static List<WordIndexDate> MergeLinkDictionaries(Dictionary<string, WordIndexDate> pureIndices, Dictionary<string, WordIndexDate> wwwIndices, bool addDates) {
            var result = new List<WordIndexDate>(wwwIndices.Count);
            WordIndexDate exisitngIndex;
            foreach (var wwwIndexPair in wwwIndices) {
                exisitngIndex = null;
                if (pureIndices.TryGetValue(wwwIndexPair.Key, out exisitngIndex)) {
                    int sumCount = checked(wwwIndexPair.Value.Count + exisitngIndex.Count);
                    long sumDate = -1;
                    if(addDates)
                        sumDate = checked(wwwIndexPair.Value.Date + exisitngIndex.Date);
                    exisitngIndex = wwwIndexPair.Value.Count >= exisitngIndex.Count ? wwwIndexPair.Value : exisitngIndex;
                    if(addDates)
                        exisitngIndex.Date = sumDate;
                    exisitngIndex.Count = sumCount;
                    result.Add(exisitngIndex);
                }
                else
                    result.Add(wwwIndexPair.Value);
            }

            foreach (var pureIndex in pureIndices) {
                if (!wwwIndices.ContainsKey(pureIndex.Key))
                    result.Add(pureIndex.Value);
            }
            return result;
        }

        /// <summary>
        /// Inputs are mutated: each item's Date is scaled down by 10^9 and multiplied by its Count,
        /// and the first item seen for a key becomes the accumulator for later ones.
        /// </summary>
        static public List<WordIndexDate> MergeServerLists(List<IEnumerable<WordIndexDate>> dlist, bool crop, int maxTags) {
            //DEV-3128
            //В отличие от других меток, у которых в качестве ключа словарного слова используется WordIndexDate.Word,
            //в ключе http-ссылок link_prefix01.com/link_sufix01 префикс "www." может быть отброшен или присутствовать.
            //Словарь links_http содержит комплектующие для ключей без префикса "www."
            //Словарь links_www содержит комплектующие для ключей с    префиксом "www."
            var links_http = new Dictionary<string, WordIndexDate>(); 
            var links_www  = new Dictionary<string, WordIndexDate>();

            foreach (var d in dlist) {
                foreach (var item in d) {
                    // Date becomes a count-weighted sum so that dividing by the total count later
                    // gives a weighted mean; the division truncates first, e.g. 5,999,999,999
                    // becomes 5.
                    item.Date /= 1000 * 1000 * 1000;
                    item.Date = checked(item.Date * item.Count);

                    var widLinkToMerge = item;
                    WordIndexDate existed;
                    var linkName = widLinkToMerge.Word;
                    var linkNameContainer = links_http;

                    if (item.Word.StartsWith("www.")) {
                        linkName = item.Word.Substring(4);
                        linkNameContainer = links_www;
                    }
                    if (linkNameContainer.TryGetValue(linkName, out existed)) {
                        existed.Count = checked(existed.Count + widLinkToMerge.Count);
                        existed.Date = checked(existed.Date + widLinkToMerge.Date);
                    }
                    else
                        linkNameContainer.Add(linkName, widLinkToMerge);
                }
            }

            var result = MergeLinkDictionaries(links_http, links_www, true);

            // Example: dates 5e9 with count 1 and 7e9 with count 3 sum to 5 + 21 = 26, divided by
            // count 4 gives 6, restored to 6e9. Entries with count 0 skip this and keep the scaled
            // sum.
            foreach (var widMergedLink in result) {
                if (widMergedLink.Count != 0) {
                    widMergedLink.Date /= widMergedLink.Count;
                    widMergedLink.Date = checked(widMergedLink.Date * 1000 * 1000 * 1000);
                }
            }

            // Cropping sorts by descending count, then by word; a negative maxTags makes GetRange
            // throw ArgumentOutOfRangeException.
            if (crop) {
                result.Sort(new WIDFreqComparer());
                return result.GetRange(0, Math.Min(maxTags, result.Count));
            }

            return result;
        }


        /// <summary>
        /// Uses the same weighted-date scheme as MergeServerLists and also mutates its inputs.
        /// Words outside the lemma dictionary are summed by exact text and dropped if their total
        /// count is 0; dictionary words are summed per lemma group with per-form counts, each group
        /// emitted as its most frequent form with the group's total count.
        /// </summary>
        static public List<WordIndexDate> MergeIndexLists(List<IEnumerable<WordIndexDate>> dlist, bool crop, int maxTags) {
            var hashResult = new Dictionary<string, WordIndexDate>();
            var formsResult = new Dictionary<string, WordFormDateCounter>();

            foreach (var d in dlist) {
                foreach (var item in d) {
                    item.Date /= 1000 * 1000 * 1000;
                    item.Date = checked(item.Date * item.Count);

                    int wordId = WordFormDictionary.GetWordId(item.Word);

                    if (wordId == -1) {
                        WordIndexDate wid = null;
                        if (hashResult.TryGetValue(item.Word, out wid)) {
                            wid.Date = checked(wid.Date + item.Date);
                            wid.Count = checked(wid.Count + item.Count);
                        }
                        else
                            hashResult.Add(item.Word, item);
                    }
                    else {
                        var wordForm = WordFormDictionary.GetWordFormByWordId(wordId);
                        string form = wordForm.GetFirstForm();

                        WordFormDateCounter wfc = null;
                        if (formsResult.TryGetValue(form, out wfc)) {
                            wfc.Date = checked(wfc.Date + item.Date);
                            wfc.SetCount(item.Word, checked(wfc.GetCount(item.Word) + item.Count));
                        }
                        else {
                            wfc = new WordFormDateCounter(wordForm, item.Date);
                            formsResult.Add(form, wfc);
                            wfc.SetCount(item.Word, item.Count);
                        }
                    }
                }
            }

            {
                var result = new List<WordIndexDate>();
                foreach (var item in hashResult.Values) {
                    if (item.Count != 0) {
                        item.Date /= item.Count;
                        item.Date = checked(item.Date * 1000 * 1000 * 1000);

                        result.Add(item);
                    }
                }

                foreach (WordFormDateCounter w in formsResult.Values) {
                    string form = null;
                    int count = w.GetMostFrequentForm(out form);
                    // A group whose counts total 0 throws DivideByZeroException here.
                    long date = w.Date / count;
                    date = checked(date * 1000 * 1000 * 1000);

                    result.Add(new WordIndexDate(form, count, date));
                }

                if (crop) {
                    result.Sort(new WIDFreqComparer());
                    return result.GetRange(0, Math.Min(maxTags, result.Count));
                }
                else
                    return result;
            }
        }

        static private int CountUpperLetters(string word) {
            int count = 0;
            foreach (char ch in word) {
                if (char.IsUpper(ch))
                    count = checked(count + 1);
            }
            return count;
        }
    }

    /// <summary>
    /// Orders by descending Count; equal counts fall back to string.CompareTo on Word, which is
    /// culture-sensitive, and a null Word on the left throws NullReferenceException.
    /// </summary>
    public class WIDFreqComparer: IComparer<WordIndexDate> {
        public int Compare(WordIndexDate lhs, WordIndexDate rhs) {
            if (lhs.Count < rhs.Count)
                return 1;
            if (lhs.Count == rhs.Count)
                return lhs.Word.CompareTo(rhs.Word);

            return -1;
        }
    }
}
