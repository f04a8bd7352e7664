/*
 * Combinable flag bits in which None is zero, for example Outlook | Web = 5.
 */
using System;

namespace JalneTro.Shared.Enum
{
    [Flags]
    
    public enum ProfileDefault
    {
        None    = 0,
        Outlook = 1,
        Client  = 2,
        Web     = 4
    }
}
