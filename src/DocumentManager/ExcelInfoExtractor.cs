/*
 * Stands in for reading a workbook through Excel automation (Excel is a host program): the text
 * comes through the IFilter of the file instead.
 */
namespace Evderen.PExplorer.DocumentManager
{
    class ExcelInfoExtractor
    {
        public DocumentInfo GetDocumentInfo( string file )
        {
            return new DocumentInfo( IFilter.FilterThread.Process( file ) ?? "" );
        }
    }
}
