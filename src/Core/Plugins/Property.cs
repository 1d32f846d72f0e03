/*
 * A named plugin setting with a value, an owning provider, a global or per-tab scope, a read-only
 * flag and a change event.
 */
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.Core.Plugins
{
    /// <summary>
    /// Plugin's itemized property
    /// </summary>
    public interface Property
    {
        string Name
        {
            get;
        }
        object GetValue();
        bool SetValue(object sender, object newValue);

        IPropertyProvider Owner
        {
            get;
        }

        event PropertyValueChangedDeleg ValueChanged;

        PropertyScope Scope
        {
            get; set;
        }

        bool IsReadOnly
        {
            get;
        }
    }
}
