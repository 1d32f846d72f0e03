/*
 * Gathers server mapping items from a searches root by walking at most PagesFetchDepth of its
 * children; each child that IsSearchFolder accepts and that has children goes to a page-holder
 * strategy, and its items are appended.
 */
using System.Collections.Generic;
using Evderen.PExplorer.CloudPluginBase;

namespace Evderen.PExplorer.ServerCloudPlugin
{
    class SearchesRootServerExtractionStrategy : ExtractionStrategy
    {
        private readonly ServerCloudSettings settings;

        public SearchesRootServerExtractionStrategy(ServerCloudSettings settings)
        {
            this.settings = settings;
        }

        public List<MappingItem> GetMappingItems(Core.Graph.Artifact a)
        {
            List<MappingItem> mitems = new List<MappingItem>();

            IEnumerator<Core.Graph.Artifact> enu = a.Children.GetEnumerator();
            int i = 0;
            // i counts every child visited, matching or not, so PagesFetchDepth 5 considers only
            // the first five children, and a depth of 0 or less yields an empty list.
            while(i < settings.PagesFetchDepth && enu.MoveNext()){
                ++i;
                if(ArtifactProcessor.IsSearchFolder(enu.Current) &&  enu.Current.Children != null)
                    mitems.AddRange(new PageHolderServerExtractionStrategy(settings).GetMappingItems(enu.Current));
            }
            return mitems;
        }
    }
}
