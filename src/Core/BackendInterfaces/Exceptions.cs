/*
 * Defines a small exception hierarchy for backend failures. The not-found case derives from the
 * general backend error, so callers can catch the specific case or every backend failure with one
 * handler.
 */
using System;

namespace Evderen.PExplorer.Core.BackendInterfaces
{
    /// <summary>
    /// Base backend exception
    /// </summary>
    public class BackendException : Exception
    {
        public BackendException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the cause as InnerException so its stack trace survives being rewrapped.
        /// </summary>
        public BackendException(string message, Exception cause)
            : base(message, cause)
        {
        }
    }

    /// <summary>
    /// Any searched items does not found
    /// </summary>
    public class BackendNotFoundException : BackendException
    {
        public BackendNotFoundException(string message, Exception cause)
            : base(message, cause)
        {
        }

        public BackendNotFoundException(string message)
            : base(message)
        {
        }
    }
}
