using System.Collections.Generic;
using JalneTro.Shared.Contact;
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

        /// <summary>
        /// The conflicts of the contacts with those in the address book, as <see cref="Save"/> expects them.
        /// </summary>
        IEnumerable<ContactConflict> ResolveContacts(IEnumerable<ContactItem> contactList);

        void Save(IEnumerable<ContactItem> contactList, IEnumerable<ContactConflict> conflictList);
    }
}
