/*
 * Empty abstract base of Configuration and CustomContentSection.
 */
using System;

namespace JalneTro.DocumentParameter.Designer.Models
{
    [Serializable]
    public abstract class ConfigurationBase
    {
    }
}
