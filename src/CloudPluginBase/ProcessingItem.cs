using System;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.HTMLParser;

namespace Evderen.PExplorer.CloudPluginBase
{
    /// <summary>
    /// Encapsulates the parameters needed for mapper processing.
    /// </summary>
    public class ProcessingItem
    {
        public readonly ExtractionStrategy strat;
        public readonly Artifact art;
        /// <summary>
        /// Words that will not be inserted in the tag cloud
        /// </summary>
        public readonly string[] exWords;
        /// <summary>
        /// Tag cloud size.
        /// </summary>
        public readonly int tagBound;

        public ProcessingItem(ExtractionStrategy strategy, Artifact a, String[] exWords, int tagBound)
        {
            this.strat = strategy;
            this.art = a;
            this.exWords = exWords;
            this.tagBound = tagBound;
        }
    }
}
