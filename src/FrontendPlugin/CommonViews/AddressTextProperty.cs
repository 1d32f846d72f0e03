/*
 * The tab property "Address bar text" by which other views put text into the address bar; it
 * starts as empty text.
 */
using Evderen.PExplorer.Core.Plugins;

namespace Evderen.PExplorer.FrontendPlugin.CommonViews
{
    public class AddressTextProperty : PropertyBase<AddressText>
    {
        public AddressTextProperty(string name, bool readOnly, IPropertyProvider owner)
            : base(name, owner, readOnly, PropertyScope.Tab)
        {
            this._value = new AddressText { text = "" };
        }
    }
}
