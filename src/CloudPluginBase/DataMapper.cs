/*
 * Maps an artifact to tag cloud words on a background thread. MapAsync hands a ProcessingItem to a
 * lazily created BackgroundWorker. bgw_DoWork asks the item's strategy for mapping items and
 * merges their indexed tags with TextIndexer.MergeIndexLists. ProcessData then clamps counts and
 * finds frequency and date bounds. The searched words and tag bound are stored on the instance for
 * each run, so a mapper handles one mapping at a time. The result, or null on failure, goes to
 * MapAsyncCompleted subscribers.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.HTMLParser;

namespace Evderen.PExplorer.CloudPluginBase
{
    /// <summary>
    /// Maps the data of the artifacts. Basic mapper that encapsules manually 
    /// constructed logic which works nice in most of the circumstances
    /// </summary>
    public class DataMapper : IDataMapper
    {
        #region -- Private members --
        
        private BackgroundWorker bgw;
        private MapAsyncCompletedEventHandler mapAsyncCompleted;
        private String[] SearchedWords
        {
            get;
            set;
        }
        private int TagUpperBound
        {
            get;
            set;
        }
        #endregion

        #region -- IDataMapper methods --

        public void ProcessData(List<WordIndexDate> data, out int MaxFreq, out int MinFreq, out long MaxDate, out long MinDate)
        {
            // Sentinels. With empty data they are returned unchanged, so MinFreq exceeds MaxFreq
            // and MinDate exceeds MaxDate.
            MinFreq = Int32.MaxValue;
            MinDate = Int64.MaxValue;
            MaxDate = MaxFreq = Int32.MinValue;

            if (data.Count == 0)
            {
                return;
            }
            
            int i = 0;
            // Words matching the searched words are left out of the frequency range, so the query
            // terms do not set the top of the scale.
            foreach (WordIndexDate w in data)
            {
                if (CloudSettings.IsExWord(SearchedWords, w.Word))
                {
                    i++;
                }
                else
                {                
                    if (MinFreq > w.Count) MinFreq = w.Count;
                    if (MaxFreq < w.Count) MaxFreq = w.Count;
                }
            }

            // Every word is a searched word, so the bounds fall back to the first word's count and
            // date.
            if (i == data.Count)
            {
                MinDate = MaxDate = data[0].Date;
                MinFreq = MaxFreq = data[0].Count;
                return;
            }

            foreach (WordIndexDate w in data)
            {
                // Only searched words can exceed MaxFreq here, and they are clamped to it. For
                // example, counts 50 (searched), 7 and 3 give MaxFreq 7 and MinFreq 3, and the 50
                // becomes 7. Assigning w.Count inside foreach changes the list's items because
                // WordIndexDate is a class.
                if (w.Count > MaxFreq)
                {
                    w.Count = MaxFreq;
                }
                if (w.Count < 0)
                {
                    w.Count = 0;
                }
                // Dates of all words, searched ones included, set the date range.
                if (MinDate > w.Date) MinDate = w.Date;
                if (MaxDate < w.Date) MaxDate = w.Date;
            }
        }
        private BackgroundWorker BgWorker
        {
            get
            {
                // Created and wired once on first use; both handlers stay attached for the
                // mapper's life.
                if (bgw == null)
                {
                    bgw = new BackgroundWorker();
                    bgw.DoWork += bgw_DoWork;
                    bgw.RunWorkerCompleted += bgw_RunWorkerCompleted;
                }
                return bgw;
            }
        }
        /// <summary>
        /// Callers check this before MapAsync, since starting a BackgroundWorker that is still
        /// running throws.
        /// </summary>
        public bool WorkerBusy
        {
            get { return BgWorker.IsBusy; }
        }
        public void MapAsync(ProcessingItem item)
        {
            BgWorker.RunWorkerAsync(item);
        }
        void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            ProcessingItem i = e.Argument as ProcessingItem;
            // Stored on the instance so that ProcessData, running on the same worker thread, can
            // read SearchedWords.
            SearchedWords = i.exWords;
            TagUpperBound = i.tagBound;
            List<MappingItem> items = i.strat.GetMappingItems(i.art);
            // No mapping items: the result carries only the artifact, with words null and all
            // bounds zero.
            if (items == null)
            {
                e.Result = new ProcessingResult(i.art);
                return;
            }

            List<IEnumerable<WordIndexDate>> raw = new List<IEnumerable<WordIndexDate>>();
            foreach (MappingItem g in items)
            {
                if (null != g)
                {
                    raw.Add(g.GetIndexedTags());
                }
            }
            // merging all possible results
            List<WordIndexDate> data = TextIndexer.MergeIndexLists(raw, true, TagUpperBound);
            
            // No merged tags: an empty list with zero bounds, which skips ProcessData's sentinels.
            if (data.Count == 0)
            {
                e.Result = new ProcessingResult(new List<WordIndexDate>(), i.art, 0, 0, 0, 0);
                return;
            }

            int MaxFreq, MinFreq;
            long MaxDate, MinDate;
            ProcessData(data, out MaxFreq, out MinFreq, out MaxDate, out MinDate);
            
            // Helper structure
            e.Result = new ProcessingResult(data, i.art, MaxFreq, MinFreq, MaxDate, MinDate);
        }

        public event MapAsyncCompletedEventHandler MapAsyncCompleted
        {
            // Synchronized locks on the mapper instance, so concurrent subscribe and unsubscribe
            // calls do not lose handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { mapAsyncCompleted += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { mapAsyncCompleted -= value; }
        }
        void bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed mapping is logged and reported as no result (e.Result would rethrow the error).
            if (e.Error != null)
            {
                Logging.Error(e.Error, "Mapping the tags failed");
            }
            if (null != mapAsyncCompleted)
            {
                // Handlers receive null on failure, so they must check before use.
                mapAsyncCompleted(e.Error == null ? e.Result as ProcessingResult : null);
            }
        }

        #endregion
    }
}
