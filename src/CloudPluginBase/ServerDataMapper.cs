/*
 * Internal counterpart of DataMapper for the server cloud; mapping items are merged with
 * TextIndexer.MergeServerLists instead. MapAsync starts one lazily built BackgroundWorker, and
 * bgw_DoWork extracts and merges the tags. ProcessData clamps counts and finds frequency and date
 * bounds, and MapAsyncCompleted delivers the result or null. SearchedWords and TagUpperBound are
 * per-run instance state, so a mapper runs one mapping at a time.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Evderen.PExplorer.HTMLParser;

namespace Evderen.PExplorer.CloudPluginBase
{
    class ServerDataMapper : IDataMapper
    {
        private BackgroundWorker bgw;
        private MapAsyncCompletedEventHandler mapAsyncCompleted;
        private string[] SearchedWords
        {
            get;
            set;
        }
        private int TagUpperBound
        {
            get;
            set;
        }
        #region IDataMapper
        public void ProcessData(List<WordIndexDate> data, out int MaxFreq, out int MinFreq, out long MaxDate, out long MinDate)
        {
            // With empty data these sentinels come back as they are, each minimum above its
            // maximum.
            MinFreq = int.MaxValue;
            MinDate = long.MaxValue;
            MaxDate = MaxFreq = int.MinValue;

            if (data.Count == 0)
            {
                return;
            }
            
            int i = 0;
            foreach (WordIndexDate w in data)
            {
                // Searched words stay out of the frequency range and are counted in i instead.
                if (CloudSettings.IsExWord(SearchedWords, w.Word))
                {
                    i++;
                }
                else
                {
                    if (MinFreq > w.Count)
                        MinFreq = w.Count;
                    if (MaxFreq < w.Count)
                        MaxFreq = w.Count;
                }
            }

            // All words are searched ones, so the first word alone sets both the frequency and the
            // date bounds.
            if (i == data.Count)
            {
                MinDate = MaxDate = data[0].Date;
                MinFreq = MaxFreq = data[0].Count;
                return;
            }

            foreach (WordIndexDate w in data)
            {
                // Clamps searched words to the largest other count and lifts negative counts to 0,
                // changing the list items in place. For example, counts 40 (searched), 12 and 5
                // give bounds 12 and 5, and the 40 becomes 12.
                if (w.Count > MaxFreq)
                {
                    w.Count = MaxFreq;
                }
                if (w.Count < 0)
                {
                    w.Count = 0;
                }
                // Date bounds span every word, searched ones included.
                if (MinDate > w.Date)
                    MinDate = w.Date;
                if (MaxDate < w.Date)
                    MaxDate = w.Date;
            }
        }
        private BackgroundWorker BgWorker
        {
            get
            {
                if (bgw == null)
                {
                    bgw = new BackgroundWorker();
                    bgw.DoWork += bgw_DoWork;
                    bgw.RunWorkerCompleted += bgw_RunWorkerCompleted;
                }
                return bgw;
            }
        }
        public bool WorkerBusy
        {
            get { return BgWorker.IsBusy; }
        }
        public void MapAsync(ProcessingItem item)
        {
            // Throws if a run is still in progress, as a BackgroundWorker allows one at a time;
            // check WorkerBusy first.
            BgWorker.RunWorkerAsync(item);
        }
        void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            ProcessingItem i = e.Argument as ProcessingItem;
            // Read later by ProcessData on the same worker thread.
            SearchedWords = i.exWords;
            TagUpperBound = i.tagBound;
            List<MappingItem> items = i.strat.GetMappingItems(i.art);
            // Null from the strategy yields a result carrying only the artifact, with words null.
            if (items == null)
            {
                e.Result = new ProcessingResult(i.art);
                return;
            }

            // data extraction
            List<IEnumerable<WordIndexDate>> raw = new List<IEnumerable<WordIndexDate>>();
            foreach (MappingItem g in items)
            {
                if (null != g)
                {
                    raw.Add(g.GetIndexedTags());
                }
            }
            List<WordIndexDate> data = TextIndexer.MergeServerLists(raw, true, TagUpperBound);
            
            // Empty merge result: an empty list with zero bounds, which handlers can tell apart
            // from the null-words case.
            if (data.Count == 0)
            {
                e.Result = new ProcessingResult(new List<WordIndexDate>(), i.art, 0, 0, 0, 0);
                return;
            }

            // inspection
            int MaxFreq, MinFreq;
            long MaxDate, MinDate;

            ProcessData(data, out MaxFreq, out MinFreq, out MaxDate, out MinDate);
            e.Result = new ProcessingResult(data, i.art, MaxFreq, MinFreq, MaxDate, MinDate);
        }

        public event MapAsyncCompletedEventHandler MapAsyncCompleted
        {
            // Synchronized accessors lock on the instance while changing the handler list.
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
                Evderen.PExplorer.Core.Util.Logging.Error(e.Error, "Mapping the servers failed");
            }
            if (null != mapAsyncCompleted)
            {
                // Handlers get null when the run failed.
                mapAsyncCompleted(e.Error == null ? e.Result as ProcessingResult : null);
            }
        }
        #endregion
    }
}
