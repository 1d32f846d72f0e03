/*
 * Describes a cloud view's surface: its visibility, CloudSettings, a refresh DispatcherTimer, a
 * loading state per Artifact, and setting or clearing its CTag list.
 */
using System.Collections.Generic;
using System.Windows;
using Evderen.PExplorer.Core.Graph;
using System.Windows.Threading;

namespace Evderen.PExplorer.CloudPluginBase
{
    public interface ICloudControl
    {       
        bool IsControlVisible { get; }
        CloudSettings CloudSettings { get; }
        DispatcherTimer RefreshTimer { get; }
        void SetState(Artifact a, bool loading);
        void SetTag(List<CTag> tags);
        void ClearTags();
    }
}
