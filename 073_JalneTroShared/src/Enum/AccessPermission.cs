/*
 * ReadWrite is 3, which is the Read bit 1 combined with bit 2.
 */
using System;

namespace JalneTro.Shared.Enum
{


    public enum AccessPermission
    {
        None = 0,
        Read = 1,
        ReadWrite = 3,
    }
}
