/*
 * Extracts servers from a page artifact: among the page's fetched children, each one named
 * "Outbound links" yields one mapping item from ExtractServer, limited to ServerFetchDepth.
 */
using System.Collections.Generic;
using Evderen.PExplorer.CloudPluginBase;

namespace Evderen.PExplorer.ServerCloudPlugin
{
    class PageServerExtractionStrategy : ExtractionStrategy
    {
        private readonly ServerCloudSettings settings;

        public PageServerExtractionStrategy(ServerCloudSettings settings)
        {
            this.settings = settings;
        }

        public List<MappingItem> GetMappingItems(Core.Graph.Artifact a)
        {
            List<MappingItem> mitems = new List<MappingItem>(5);
            // A page without children gives an empty list rather than null.
            if (a.Children == null)
                return mitems;

            IEnumerator<Core.Graph.Artifact> enu = a.Children.GetEnumerator();
            // The loop ends at FetchedCount or at the end of the enumerator, whichever comes
            // first, so only fetched children are examined; e.g. FetchedCount 3 with 10 children
            // checks the first 3.
            if(enu != null) 
                for (int i = 0; i < a.Children.FetchedCount && enu.MoveNext(); i++)
                {

                if (enu.Current.Name == "Outbound links")
                    mitems.Add(ArtifactProcessor.ExtractServer(enu.Current.Children, settings.ServerFetchDepth));
                }
            return mitems;
        }
    }
}
