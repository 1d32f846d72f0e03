/*
 * The global property "Highlight": whether the views highlight the words of the query.
 */
using Evderen.PExplorer.Core.Plugins;

namespace Evderen.PExplorer.FrontendPlugin.CommonViews
{
    internal class HighlightProperty : PropertyBase<bool>
    {
        public HighlightProperty(IPropertyProvider owner)
            : base("Highlight", owner, false, PropertyScope.Global)
        {
        }
    }
}
