/*
 * Names three search kinds: DESKTOP, WEB, and a DEFAULT choice.
 */
namespace Evderen.PExplorer.FrontendPlugin.CommonViews
{
    public enum SearchType
    {
        DESKTOP,
        WEB,
        DEFAULT
    }
}
