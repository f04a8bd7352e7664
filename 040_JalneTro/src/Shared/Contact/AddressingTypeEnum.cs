using System;

namespace JalneTro.Shared.Contact
{
    #region AddressingTypeEnum
    /// <summary>
    /// AddressType
    /// </summary>
    [Serializable]
    public enum AddressingTypeEnum
    {
        /// <summary>
        /// Recipient(An)
        /// </summary>
#pragma warning disable CA1720 // Identifier contains type name
        An = 0,
#pragma warning restore CA1720 // Identifier contains type name

        /// <summary>
        /// CC(Cc)
        /// </summary>

#pragma warning disable CA1707 // Identifiers should not contain underscores
        Cc = 1,
#pragma warning restore CA1707 // Identifiers should not contain underscores

        /// <summary>
        /// BCC(Bcc)
        /// </summary>
#pragma warning disable CA1707 // Identifiers should not contain underscores
        Bcc = 2
#pragma warning restore CA1707 // Identifiers should not contain underscores
    }
    #endregion
}
