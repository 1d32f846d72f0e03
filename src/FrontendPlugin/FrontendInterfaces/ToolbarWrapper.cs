/*
 * A named toolbar that a view or tab gives to the main window's toolbar tray.
 */
using System.Windows.Controls;

namespace Evderen.PExplorer.FrontendPlugin.FrontendInterfaces
{
    public class ToolbarWrapper
    {
        public string Name { get; set; }

        public ToolBar Toolbar { get; set; }
    }
}
