/*
 * The toolbars of one tab (the views' and plugins' toolbars plus the tab's own) and their showing
 * in the window's shared toolbar tray, which holds the toolbars of the selected tab only.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;

namespace Evderen.PExplorer.UI.Util
{
    internal class ToolbarManager
    {
        private readonly List<ToolbarWrapper> localToolbars = new List<ToolbarWrapper>();
        private readonly List<ToolBar> tabToolbars = new List<ToolBar>();

        public ToolBarTray Toolbars { get; set; }

        public IList<ToolbarWrapper> LocalToolbars
        {
            get { return localToolbars; }
        }

        public void InitToolbars(ICollection<ArtifactView> views, ICollection<FrontendPlugin.FrontendInterfaces.FrontendPlugin> plugins)
        {
            foreach (ArtifactView view in views)
            {
                AddToolbars(view as ToolbarProvider);
            }
            foreach (FrontendPlugin.FrontendInterfaces.FrontendPlugin plugin in plugins)
            {
                AddToolbars(plugin as ToolbarProvider);
            }
            foreach (ToolbarWrapper wrapper in localToolbars)
            {
                tabToolbars.Add(wrapper.Toolbar);
            }
            UpdateToolbars();
        }

        private void AddToolbars(ToolbarProvider provider)
        {
            if (provider == null)
            {
                return;
            }
            foreach (string name in provider.GetToolbarNames())
            {
                tabToolbars.Add(provider.GetToolbar(name, Toolbars).Toolbar);
            }
        }

        /// <summary>
        /// The tray is filled only by the tabs' managers, so it is emptied and given this tab's set.
        /// </summary>
        public void UpdateToolbars()
        {
            Toolbars.ToolBars.Clear();
            foreach (ToolBar toolbar in tabToolbars)
            {
                Toolbars.ToolBars.Add(toolbar);
            }
        }
    }
}
