using System.Collections.Generic;
using JalneTro.Shared.Contact;

namespace JalneTro.Core.Interfaces
{
    /// <summary>
    /// A named list of contacts kept in an address book.
    /// </summary>
    public interface IDistributionList
    {
        string Name { get; }

        void Rename(string name);

        void Delete();

        IEnumerable<ContactItem> GetContactList();

        /// <summary>
        /// Makes sure the list still exists before it is overwritten.
        /// </summary>
        void Validate();

        IEnumerable<ContactConflict> ResolveContacts(IEnumerable<ContactItem> contactList);

        void Save(IEnumerable<ContactItem> contactList, IEnumerable<ContactConflict> conflictList);
    }
}
