/*
 * Contracts for plugins and their settings. A plugin offers commands for elements it applies to.
 * An IPropertyProvider exposes properties and can be queried about a proposed value change, and
 * changes are reported through PropertyValueChangedDeleg.
 */
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.Core.Plugins
{
    /// <summary>
    /// Receives the property together with its value before and after the change.
    /// </summary>
    public delegate void PropertyValueChangedDeleg(Property property, object oldValue, object newValue);

    public enum PropertyScope
    {
        Global = 0,
        Tab = 1,
        Inherited = Global, LocalUser = Global, UserMachine = Global,
        Pane = Tab, TabGroup = Tab,
    }

    public interface IPropertyProvider
    {
        Property[] GetProperties();

        /// <summary>
        /// Returns a bool, so the provider answers yes or no to the proposed new value for that
        /// property.
        /// </summary>
        bool PropertyValueChangeQueried(Property property, object newValue);
    }

    /// <summary>
    /// Plugin is a general way to add any behaviour to the elements.
    /// </summary>
    public interface Plugin
    {
        /// <summary>
        /// Gets the set of commands acceptible for the given element.
        /// </summary>
        /// <param name="item">the element to get commands for.</param>
        Command[] GetAvailableCommands(Element item);
        
        /// <summary>
        /// Determines whether the plugin applies to the given element.
        /// </summary>
        /// <param name="item">element</param>
        bool AppliesTo(Element item);

        /// <summary>
        /// Plugin name
        /// </summary>
        string PluginName
        {
            get;
        }
    }
}
