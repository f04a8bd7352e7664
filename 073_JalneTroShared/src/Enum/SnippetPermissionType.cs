/*
 * Flag bits with no zero member, where Use | Change is 3.
 */
using System;

namespace JalneTro.Shared.Enum
{
    [Flags]
    
    public enum SnippetPermissionType
    {
        Use = 1,
        Change = 2,
    }
}
