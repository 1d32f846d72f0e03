/*
 * Facts about the running program: its version, the plugins that report system information, and
 * whether Firefox runs.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Evderen.PExplorer.Core.BackendInterfaces;

namespace Evderen.PExplorer.UI.Util
{
    internal static class SystemInfo
    {
        /// <summary>
        /// Set by the callback once the plugins are loaded.
        /// </summary>
        public static ICollection<ISystemInfoProvider> providers;

        public static string PNavigatorVersion
        {
            get { return typeof(SystemInfo).Assembly.GetName().Version.ToString(); }
        }

        public static bool IsFirefoxRunning()
        {
            return Process.GetProcessesByName("firefox").Length > 0;
        }
    }
}
