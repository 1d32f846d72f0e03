/*
 * Sets FilterDocumentStrategy up for PowerPoint documents with the "Ppt" name, the PPointDocument
 * type and three icons read lazily.
 */
namespace Evderen.PExplorer.DocumentManager
{
    class PPointDocumentStrategy : FilterDocumentStrategy
    {
        public PPointDocumentStrategy()
            : base( "Ppt", DocumentType.PPointDocument, () => Core.Resources.ppt16,
                    () => Core.Resources.ppt_internet, () => Core.Resources.ppt_desktop )
        {
        }
    }
}
