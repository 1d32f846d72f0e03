/*
 * The tab property "Address bar search type": the kind of search the address bar runs next.
 */
using Evderen.PExplorer.Core.Plugins;

namespace Evderen.PExplorer.FrontendPlugin.CommonViews
{
    public class SearchTypeProperty : PropertyBase<SearchType>
    {
        public SearchTypeProperty(string name, bool readOnly, IPropertyProvider owner)
            : base(name, owner, readOnly, PropertyScope.Tab)
        {
        }
    }
}
