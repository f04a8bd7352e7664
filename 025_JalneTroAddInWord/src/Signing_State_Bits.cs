using System;

namespace JalneTro.AddIn.Word
{
    /// <summary>
    /// The bits of the document's "Signing_State" custom property.
    /// </summary>
    [Flags]
    public enum Signing_State_Bits
    {
        /// <summary>The document shows its signatures as signed.</summary>
        Signing_State_Shows_Signed = 1
    }
}
