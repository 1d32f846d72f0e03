/*
 * Carries a mapper's output to MapAsyncCompleted handlers: merged words, the source artifact, and
 * frequency and date bounds.
 */
using System.Collections.Generic;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.HTMLParser;

namespace Evderen.PExplorer.CloudPluginBase
{
    public class ProcessingResult
    {
        public readonly List<WordIndexDate> words;
        public readonly Artifact art;
        public readonly int MaxFreq;
        public readonly int MinFreq;
        public readonly long MaxDate;
        public readonly long MinDate;

        /// <summary>
        /// Used when the strategy yields no mapping items: words stays null and every bound is
        /// zero, unlike the empty-list result for no merged tags.
        /// </summary>
        public ProcessingResult(Artifact a)
        {
            this.art = a;
        }

        public ProcessingResult(List<WordIndexDate> Words, Artifact a, int maxf, int minf, long maxd, long mind)
        {
            this.words = Words;
            this.art = a;
            this.MaxFreq = maxf;
            this.MinFreq = minf;
            this.MaxDate = maxd;
            this.MinDate = mind;
        }
    }
}
