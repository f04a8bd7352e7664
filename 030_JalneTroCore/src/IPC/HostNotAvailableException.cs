/*
 * Exception thrown when the host application is not installed, cannot be started, or activation
 * was aborted.
 */
using System;

namespace JalneTro.Core.IPC
{
    public class HostNotAvailableException : Exception
    {
        public HostNotAvailableException(string message, Exception innerException)
            : base(message, innerException)
        { }

        public HostNotAvailableException(string message)
            : base(message)
        { }
    }
}
