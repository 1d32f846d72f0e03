using System;

namespace Evderen.PExplorer.InternetSearchPlugin
{
    /// <summary>
    /// OUTDATED - JUST IN THE PROJECT FOR THE ARTIFACT DIURAM
    /// USE ElementType for defining artifact types and the constants InternetTypeID.* for all classes of this plugin
    /// </summary>
    [Obsolete("Used just for diagramming, use ElementType (ArtifactType) objects instead")]
    enum InternetArtifactType
    {
        InternetRoot, LocalBookmarksRoot, SearchFolder, Page, OutgoingLinksConnection, IncomingLinksConnection, SimilarPageConnection, TagCloud, Document
    }
}
