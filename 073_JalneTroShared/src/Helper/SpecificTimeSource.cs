/*
 * Settable clock kept in UTC: Now converts to and from local time on each access, and AddSeconds
 * moves the stored instant forward, or back for a negative value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using JalneTro.Shared.Resources;

namespace JalneTro.Shared.Helper
{
    public class SpecificTimeSource : ITimeSource
    {
        public DateTime UtcNow { get; set; }
        public DateTime Now
        {
            get => UtcNow.ToLocalTime();
            set => UtcNow = value.ToUniversalTime();
        }

        public SpecificTimeSource()
        {
            UtcNow = DateTime.UtcNow;
        }

        public void AddSeconds(double seconds)
        {
            UtcNow = UtcNow.AddSeconds(seconds);
        }
    }
}
