/*
 * Collects title and description mapping items from the search folders among an artifact's direct
 * children. Children are visited in order until HtmlFetchDepth of them have been looked at, and
 * each one that is a search folder with children is handed to the shared extractor.
 */
using System;
using System.Collections.Generic;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.CloudPluginBase;

namespace Evderen.PExplorer.TagCloudPlugin
{
    class SerchesExtractionStrategy: ExtractionStrategy
    {
        private readonly TagCloudSettings settings;
        public SerchesExtractionStrategy(TagCloudSettings settings) : base()
        {
            this.settings = settings;
        }
        public List<MappingItem> GetMappingItems(Artifact a)
        {
            List<MappingItem> results = new List<MappingItem>();

            IEnumerator<Artifact> enumerator = a.Children.GetEnumerator();
            int d = 0;
            // d counts every child examined, search folder or not, so HtmlFetchDepth caps how many
            // top-level children are checked; with a depth of 3 and children A, S1, B, S2, S2 is
            // never reached.
            while(d < settings.HtmlFetchDepth && enumerator.MoveNext())
            {
                d++;
                if (ArtifactProcessor.IsSearchFolder(enumerator.Current) && enumerator.Current.Children != null)
                {
                    // The extraction depth is the larger of the two settings, so settings of 2 and
                    // 5 give 5.
                    results.AddRange(ArtifactProcessor.ExtractFromCollection<MappingItem, TilteDescriptionMappingItem>(
                        enumerator.Current.Children,
                        Math.Max(settings.TitleSummaryFetchDepth, settings.HtmlFetchDepth),
                        ArtifactProcessor.ExtractTitleAndDescription));
                }
            }
            return results;
        }
    }
}
