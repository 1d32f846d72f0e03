/*
 * Control surface of the data retrieval that feeds the cache. Retrieval can be started and
 * stopped, low-priority requests discarded, prefetching switched on or off, and the thread count
 * read or set.
 */
using Evderen.PExplorer.Core.Graph;


namespace Evderen.PExplorer.Core.BackendInterfaces
{
    /// <summary>
    /// Controls retrieval of data for the cache system
    /// </summary>
    public interface FetcherFacade
    {
        /// <summary>
        /// Start retrieval of data
        /// </summary>
        void StartRetrieval();


        /// <summary>
        /// Stop retrieval of data
        /// </summary>
        void StopRetrieval();

        [System.Obsolete("Please don't use, deprioritizing is not implemented now. Maybe will create DiscardAll()")]
        void DeprioritizeLowPriority();

        void DiscardLowPriority();

        bool EnablePrefetch
        {
            get;
            set;
        }

        int ThreadsCount
        {
            get;
            set;
        }
    }
}
