using System;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.StructuralElements
{
    [Serializable]
    public abstract class BaseStructuralElement : BaseElement
    {
        /// <summary>
        /// Structural elements hold no ID or value, so they never report errors.
        /// </summary>
        public override void Validate(ExecutionResult executionResult)
        {
            // There is nothing to validate at this point.
        }
    }
}
