/*
 * Contract that turns one Artifact into a list of MappingItem objects.
 */
using System.Collections.Generic;
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.CloudPluginBase
{
    public interface ExtractionStrategy
    {
        List<MappingItem> GetMappingItems(Artifact a);
    }
}
