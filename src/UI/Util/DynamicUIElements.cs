/*
 * The parts of the main window that tabs fill at run time: the toolbar tray, the View > Views menu
 * and the names of views the user switched off, one list shared by every tab.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Evderen.PExplorer.UI.Util
{
    internal class DynamicUIElements
    {
        public ToolBarTray MainToolBarTray { get; set; }
        public MenuItem ViewsMenuItem { get; set; }
        public List<string> disabledViews = new List<string>();
    }
}
