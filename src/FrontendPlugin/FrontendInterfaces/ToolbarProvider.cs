/*
 * Lists toolbar names and returns a ToolbarWrapper for one name and a parent element.
 */
using System.Windows;

namespace Evderen.PExplorer.FrontendPlugin.FrontendInterfaces
{
    public interface ToolbarProvider
    {
        string[] GetToolbarNames();

        ToolbarWrapper GetToolbar(string name, FrameworkElement parent);
    }
}
