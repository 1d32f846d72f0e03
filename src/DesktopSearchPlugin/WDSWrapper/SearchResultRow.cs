/*
 * One row read from the search index, with the folder and file name joined into Path.
 */
namespace Evderen.PExplorer.DesktopSearchPlugin.WDSWrapper
{
    internal class SearchResultRow
    {
        public string ItemFolderPathDisplay { get; set; }
        public string FileName { get; set; }
        public string Path { get; set; }
        public string Author { get; set; }
        public string AutoSummary { get; set; }
        public int Rank { get; set; }
    }
}
