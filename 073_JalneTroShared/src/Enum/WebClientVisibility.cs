/*
 * Web client visibility, either Never 0 or Always 1.
 */
using System;

namespace JalneTro.Shared.Enum
{
    
    [Serializable]
    public enum WebClientVisibility
    {
        Never = 0,
        Always = 1,
    }
}
