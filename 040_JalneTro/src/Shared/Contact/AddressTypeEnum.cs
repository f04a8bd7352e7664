using System;

namespace JalneTro.Shared.Contact
{
    #region AddressTypeEnum

    /// <summary>
    /// This element specifies whether the address has a business [business] or private [private] context.
    /// </summary>
    [Serializable]
    public enum AddressTypeEnum : int
    {
        /// <summary>
        /// Business
        /// </summary>
#pragma warning disable CA1720 // Identifier contains type name
        Business = 0,
#pragma warning restore CA1720 // Identifier contains type name

        /// <summary>
        /// Private
        /// </summary>
#pragma warning disable CA1720 // Identifier contains type name
        Private = 1,
#pragma warning restore CA1720 // Identifier contains type name
    }

    #endregion
}
