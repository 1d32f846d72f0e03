/*
 * Typed access to the embedded Properties/Resources.resx: the notification-area icon.
 */
namespace Evderen.PExplorer.UI.Properties
{
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Evderen.PExplorer.UI.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Icon tray_icon
        {
            get { return (global::System.Drawing.Icon)ResourceManager.GetObject("tray_icon"); }
        }
    }
}
