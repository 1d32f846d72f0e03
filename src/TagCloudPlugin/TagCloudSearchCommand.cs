/*
 * A Command that also carries a settable Search string.
 */
using System;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.TagCloudPlugin
{
    public interface TagCloudSearchCommand : Command
    {
        String Search { get; set; }
    }
}
