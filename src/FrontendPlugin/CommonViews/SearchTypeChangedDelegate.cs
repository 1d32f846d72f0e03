/*
 * Internal handler signature that carries an old and a new string value.
 */
namespace Evderen.PExplorer.FrontendPlugin.CommonViews
{
    internal delegate void SearchTypeChangedDelegate(string oldValue, string newValue);
}
