using System;

namespace JalneTro.Shared.Helper
{
    /// <summary>
    /// Contains methods to get actual time for the wcf client.
    /// </summary>
    public interface ITimeSource
    {
        /// <summary>
        /// Provided as an interface so callers can supply the time.
        /// </summary>
        System.DateTime UtcNow { get; }
        System.DateTime Now { get; }
    }
}
