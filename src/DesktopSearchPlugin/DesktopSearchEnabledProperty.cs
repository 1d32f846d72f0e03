/*
 * Boolean PropertyBase named DesktopSearchEnabled for the given owner, passing true and
 * PropertyScope.Inherited to the base constructor.
 */
using Evderen.PExplorer.Core.Plugins;

namespace Evderen.PExplorer.DesktopSearchPlugin
{
    class DesktopSearchEnabledProperty: PropertyBase<bool>
    {
        public DesktopSearchEnabledProperty(IPropertyProvider owner)
            : base("DesktopSearchEnabled", owner, true, PropertyScope.Inherited)
        {

        }
    }
}
