/*
 * Maps each id to a nullable row version, with a hard-delete row version and a delta flag.
 */
using System.Collections.Generic;

namespace JalneTro.Core.JalneTroService
{
    public class DatabaseChanges<TId> where TId : struct
    {
        public IDictionary<TId, ulong?> Changes { get; set; }
        public ulong HardDeleteRowVersion { get; set; }
        public bool IsDelta { get; set; }
    }
}
