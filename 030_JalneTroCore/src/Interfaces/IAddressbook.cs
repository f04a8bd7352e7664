using System.Collections.Generic;
using NetOffice.OutlookApi;

namespace JalneTro.Core.Interfaces
{
    /// <summary>
    /// An address book: a contact folder, or a read-only address list.
    /// </summary>
    public interface IAddressbook
    {
        string Name { get; }

        bool IsWritable { get; }

        bool IsLocal { get; }

        /// <summary>
        /// True for a contact folder; false for an address list, which <see cref="AddressList"/> gives.
        /// </summary>
        bool IsMapiFolder { get; }

        AddressList AddressList { get; }

        IDistributionList CreateDistributionList(string name);

        IEnumerable<IDistributionList> GetDistributionList();
    }
}
