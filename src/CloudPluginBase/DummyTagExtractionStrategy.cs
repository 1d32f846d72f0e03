using System.Collections.Generic;
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.CloudPluginBase
{
    /// <summary>
    /// The strategy for artifacts no other strategy fits: no mapping items, so the cloud is empty.
    /// </summary>
    public class DummyTagExtractionStrategy : ExtractionStrategy
    {
        public List<MappingItem> GetMappingItems(Artifact a)
        {
            return new List<MappingItem>();
        }
    }
}
