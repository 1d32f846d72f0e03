/*
 * The tab property "Address bar search type": the kind of search the address bar runs next.
 * DEFAULT stands for the search type the user last chose in the address bar (DefaultSearchType).
 */
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.FrontendPlugin.Properties;

namespace Evderen.PExplorer.FrontendPlugin.CommonViews
{
    public class SearchTypeProperty : PropertyBase<SearchType>
    {
        public SearchTypeProperty(string name, bool readOnly, IPropertyProvider owner)
            : base(name, owner, readOnly, PropertyScope.Tab)
        {
        }

        public override object GetValue()
        {
            object value = base.GetValue();
            if (value is SearchType && (SearchType)value == SearchType.DEFAULT)
                return Settings.Default.DefaultSearchType == "Desktop search" ? SearchType.DESKTOP : SearchType.WEB;
            return value;
        }
    }
}
