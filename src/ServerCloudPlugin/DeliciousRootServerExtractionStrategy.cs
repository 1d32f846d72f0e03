/*
 * Collects server mapping items from a root artifact by scanning its direct children. Each child
 * that ArtifactProcessor.IsDeliciousTag accepts and that has children is passed to a new
 * page-holder strategy with the same settings, and that strategy's items are appended.
 */
using System.Collections.Generic;
using Evderen.PExplorer.CloudPluginBase;

namespace Evderen.PExplorer.ServerCloudPlugin
{
    class DeliciousRootServerExtractionStrategy : ExtractionStrategy
    {
        private readonly ServerCloudSettings settings;

        public DeliciousRootServerExtractionStrategy(ServerCloudSettings settings)
        {
            this.settings = settings;
        }

        
        public List<MappingItem> GetMappingItems(Core.Graph.Artifact a)
        {
            List<MappingItem> mitems = new List<MappingItem>();
            foreach(Core.Graph.Artifact ar in a.Children){
                if(ArtifactProcessor.IsDeliciousTag(ar) && ar.Children != null)
                    mitems.AddRange(new PageHolderServerExtractionStrategy(settings).GetMappingItems(ar));
            }
            return mitems;
        }
    }
}
