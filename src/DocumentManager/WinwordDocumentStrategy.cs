/*
 * Sets FilterDocumentStrategy up for Word documents with the "Doc" name, the WordDocument type and
 * three icons read lazily.
 */
namespace Evderen.PExplorer.DocumentManager
{
    class WinwordDocumentStrategy : FilterDocumentStrategy
    {
        public WinwordDocumentStrategy()
            : base( "Doc", DocumentType.WordDocument, () => Core.Resources.word16,
                    () => Core.Resources.doc_internet, () => Core.Resources.doc_desktop )
        {
        }
    }
}
