/*
 * Saves the raw Creativ response attached to a contact as an XML part of the document. Store picks
 * the provider data entry whose name matches UniqueName and parses it as XML. It wraps the result
 * in a CreativAddressPart, serializes that as UTF-8 into a memory stream, and hands the stream to
 * the caller's update function, keyed by the part namespace. The contacts list is not read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using JalneTro.Core.Interfaces;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using web.selvenix.com.creativDataWebService;

namespace AddressProvider.CreativAddressProvider
{
    [Export(typeof(IAddressSearchProviderStorage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CreativeAddressProviderStorage : IAddressSearchProviderStorage
    {
        /// <summary>
        /// Must equal the Name under which provider data is recorded on the contact, or Store finds
        /// nothing to save.
        /// </summary>
        public string UniqueName
        {
            get { return "OM Creativ"; }
        }

        public Guid Id
        {
            get { return new Guid(CreativeAddressProvider.ID); }
        }

        public void Store(ContactItem currentContact, List<ContactItem> contacts, Func<string, MemoryStream, bool> updatePartFunction)
        {
            if (currentContact == null)
            {
                return;
            }

            // Only the first matching entry is used. A missing or empty response returns without
            // calling updatePartFunction.
            var data = currentContact.AddressProviderData
                .Where(x => x.Name == UniqueName).Select(x => x.ProviderResponse).FirstOrDefault();
            if (string.IsNullOrEmpty(data))
            {
                return;
            }

            // XElement.Parse throws on text that is not well-formed XML, so such data stops Store
            // before the callback runs.
            var addresspart = new CreativAddressPart
            {
                Content = XElement.Parse(data)
            };

            using (var stream = new MemoryStream())
            {
                using (var writer = new XmlTextWriter(stream, Encoding.UTF8))
                {
                    XmlHelper.Serialize(writer, addresspart);
                    updatePartFunction.Invoke(addresspart.GetNamespace(), stream);
                }
            }
        }
    }
}
