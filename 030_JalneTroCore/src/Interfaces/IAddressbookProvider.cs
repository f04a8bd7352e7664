using System.Collections.Generic;

namespace JalneTro.Core.Interfaces
{
    /// <summary>
    /// Gives the address books in which contacts and distribution lists can be kept.
    /// </summary>
    public interface IAddressbookProvider
    {
        /// <summary>
        /// Null until <see cref="InitializeAddressbooks"/> has run.
        /// </summary>
        IEnumerable<IAddressbook> Addressbooks { get; }

        bool AllowPublicAddressBooks { get; set; }

        void InitializeAddressbooks();
    }
}
