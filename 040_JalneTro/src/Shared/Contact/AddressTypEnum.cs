using System;

namespace JalneTro.Shared.Contact
{
    #region AddressTypEnum

    /// <summary>
    /// Enum AddressTypEnum
    /// </summary>
    [Serializable]
    public enum AddressTypEnum
    {
        /// <summary>
        /// Company and private data
        /// </summary>
        CompanyAndPersonData = 0,

        /// <summary>
        /// Company data
        /// </summary>
        CompanyData,

        /// <summary>
        /// Private data
        /// </summary>
        PersonData
    }

    #endregion
}
