using System;
using System.Collections.Generic;
using System.IO;
using JalneTro.Shared.Contact;

namespace JalneTro.Core.Interfaces
{
    /// <summary>
    /// Stores the provider's own data of the chosen contacts in the document.
    /// </summary>
    public interface IAddressSearchProviderStorage
    {
        /// <summary>
        /// The name under which the provider's data stands in ContactItem.AddressProviderData.
        /// </summary>
        string UniqueName { get; }

        Guid Id { get; }

        /// <summary>
        /// Writes the data through <paramref name="updatePartFunction"/>, which takes the namespace
        /// of the custom XML part and its content.
        /// </summary>
        void Store(ContactItem currentContact, List<ContactItem> contacts, Func<string, MemoryStream, bool> updatePartFunction);
    }
}
