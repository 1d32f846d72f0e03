using System;

namespace Evderen.PExplorer.InternetSearchPlugin
{
    /// <summary>
    /// OUTDATED - JUST IN THE PROJECT FOR THE ARTIFACT DIURAM
    /// USE ElementType for defining artifact types!
    /// </summary>
    [Obsolete("Used just for diagramming, use AttributeType objects instead")]
    enum InternetAttributeTypes
    {
        PageRank, PageTags, PageVisitedDate
    }
}
