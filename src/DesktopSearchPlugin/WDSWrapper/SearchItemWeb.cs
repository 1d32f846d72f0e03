/*
 * A search hit for a web URL, marked with the page type.
 */
namespace Evderen.PExplorer.DesktopSearchPlugin.WDSWrapper
{
    internal class SearchItemWeb : SearchItem
    {
        public SearchItemWeb()
        {
            Type = "EVDEREN::P-Navigator::Page";
        }
    }
}
