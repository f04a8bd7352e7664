using System;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Configuration
{
    /// <summary>
    /// A (unique) element of a Forms wizard page.
    /// </summary>
    [Serializable]
    public abstract class BaseElement : BaseElementOrGroup
    {
    }
}
