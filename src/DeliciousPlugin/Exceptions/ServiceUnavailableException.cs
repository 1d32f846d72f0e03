/*
 * Signals that the service refused further requests; being a WebException, handlers catching
 * WebException also catch it.
 */
using System.Net;

namespace Evderen.PExplorer.DeliciousPlugin.Exceptions
{
    public class ServiceUnavailableException: WebException
    {
        /// <summary>
        /// Create new ServiceUnavailableException
        /// </summary>
        public ServiceUnavailableException()
            : base("Service throttled all requests. Try number exceeded.")
        { }
    }
}
