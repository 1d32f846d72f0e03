/*
 * Turns a page-holder artifact into exactly one server mapping item by passing its children to
 * ArtifactProcessor.ExtractServer; the root strategies in this plugin reuse it for each matching
 * child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evderen.PExplorer.CloudPluginBase;

namespace Evderen.PExplorer.ServerCloudPlugin
{
    class PageHolderServerExtractionStrategy : ExtractionStrategy
    {
        private readonly ServerCloudSettings settings;
    
        public PageHolderServerExtractionStrategy(ServerCloudSettings settings)
        {
            this.settings = settings;
        }

        public List<MappingItem> GetMappingItems(Core.Graph.Artifact a)
        {
            // The depth is the larger of the two settings, e.g. ServerFetchDepth 3 and
            // PagesFetchDepth 10 give 10.
            return new List<MappingItem>(5) { ArtifactProcessor.ExtractServer(a.Children, Math.Max(settings.ServerFetchDepth, settings.PagesFetchDepth))};
        }
    }
}
