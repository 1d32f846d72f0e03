/*
 * Callback signature for mapping completion; it receives one ProcessingResult and returns nothing.
 */
namespace Evderen.PExplorer.CloudPluginBase
{
    public delegate void MapAsyncCompletedEventHandler(ProcessingResult res);   
}
