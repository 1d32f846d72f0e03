/*
 * The value of the "Address bar text" property: the text for the address bar, whether the bar
 * takes the focus and whether the text is searched at once.
 */
namespace Evderen.PExplorer.FrontendPlugin.CommonViews
{
    public class AddressText
    {
        public string text;
        public bool setFocus;
        public bool startSearch;
    }
}
