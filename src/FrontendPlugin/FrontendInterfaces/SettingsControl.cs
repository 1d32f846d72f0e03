/*
 * A settings page that is named, saved, reloaded or reset, asked whether it may close, and raises
 * an event when options change.
 */
using System.ComponentModel;

namespace Evderen.PExplorer.FrontendPlugin.FrontendInterfaces
{
    public interface SettingsControl
    {
        string DisplayedName { get; }
        void Save();
        void Reload();
        void Reset();
        bool CanExit(out string message);

        event PropertyChangedEventHandler OptionsValueChanged;
    }
}
