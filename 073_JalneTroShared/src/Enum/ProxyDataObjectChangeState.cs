/*
 * Change state stored as a short, in which new and updated objects share the value 0.
 */
using System;

namespace JalneTro.Shared.Enum
{
    
    [Serializable]
    
    public enum ProxyDataObjectChangeState: short
    {
        NewOrUpdated = 0,
        Deleted = 1
    }
}
