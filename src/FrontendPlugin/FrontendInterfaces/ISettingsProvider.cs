/*
 * Lets an implementer expose a Control for its settings.
 */
using System.Windows.Controls;

namespace Evderen.PExplorer.FrontendPlugin.FrontendInterfaces
{
    public interface ISettingsProvider
    {
        Control SettingsControl { get; }
    }
}
