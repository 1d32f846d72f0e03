using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Evderen.PExplorer.FrontendPlugin.FrontendInterfaces
{
    /// <summary>
    /// interface to allow access from the plugins to the main window
    /// </summary>
    public interface IMainWindow
    {
        string ArtifactTitle { get; set; }
        string StatusText { get; set; }

        void RegisterRoutedCommand(CommandBinding command);

        Dispatcher Dispatcher { get; }

    }
}
