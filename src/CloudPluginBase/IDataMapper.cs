/*
 * MapAsync accepts a ProcessingItem, the MapAsyncCompleted event delivers a ProcessingResult, and
 * WorkerBusy exposes the busy state.
 */
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.CloudPluginBase
{
    public interface IDataMapper
    {
        event MapAsyncCompletedEventHandler MapAsyncCompleted;

        void MapAsync(ProcessingItem item);
        bool WorkerBusy { get; }
    }
}
