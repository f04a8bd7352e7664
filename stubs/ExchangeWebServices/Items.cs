// Stand-in for the EWS Managed API (Microsoft.Exchange.WebServices.Data), which no registry serves:
// items and contacts with their names, addresses, numbers and extended properties, held by the
// ExchangeService they were saved to.

using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum EmailAddressKey { EmailAddress1, EmailAddress2, EmailAddress3 }

    public enum ImAddressKey { ImAddress1, ImAddress2, ImAddress3 }

    public enum PhysicalAddressKey { Business, Home, Other }

    public enum PhoneNumberKey
    {
        AssistantPhone, BusinessFax, BusinessPhone, BusinessPhone2, Callback, CarPhone, CompanyMainPhone, HomeFax, HomePhone,
        HomePhone2, Isdn, MobilePhone, OtherFax, OtherTelephone, Pager, PrimaryPhone, RadioPhone, Telex, TtyTddPhone
    }

    public sealed class ItemId
    {
        internal ItemId(string uniqueId) { UniqueId = uniqueId; }

        public string UniqueId { get; }

        public override string ToString() => UniqueId;
    }

    public class EmailAddress
    {
        public string Address { get; set; }
    }

    public class PhysicalAddressEntry
    {
        public string Street { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string CountryOrRegion { get; set; }

        public string PostalCode { get; set; }
    }

    public class CompleteName
    {
        public string FullName { get; set; }

        public string Title { get; set; }

        public string Suffix { get; set; }
    }

    public abstract class DictionaryProperty<TKey, TEntry>
    {
        internal readonly Dictionary<TKey, TEntry> Entries = new Dictionary<TKey, TEntry>();

        public TEntry this[TKey key]
        {
            get => Entries[key];
            set => Entries[key] = value;
        }

        public bool TryGetValue(TKey key, out TEntry entry) => Entries.TryGetValue(key, out entry);
    }

    public sealed class EmailAddressDictionary : DictionaryProperty<EmailAddressKey, EmailAddress> { }

    public sealed class ImAddressDictionary : DictionaryProperty<ImAddressKey, string> { }

    public sealed class PhoneNumberDictionary : DictionaryProperty<PhoneNumberKey, string> { }

    public sealed class PhysicalAddressDictionary : DictionaryProperty<PhysicalAddressKey, PhysicalAddressEntry> { }

    public class ExtendedProperty
    {
        public ExtendedPropertyDefinition PropertyDefinition { get; }

        public object Value { get; }
    }

    public sealed class ExtendedPropertyCollection : IEnumerable<ExtendedProperty>
    {
        internal readonly List<ExtendedProperty> Properties = new List<ExtendedProperty>();

        public IEnumerator<ExtendedProperty> GetEnumerator() => Properties.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Item
    {
        public Item(ExchangeService service) { Service = service; }

        public ExchangeService Service { get; }

        public ItemId Id { get; private set; }

        internal FolderId ParentFolderId { get; private set; }

        public ExtendedPropertyCollection ExtendedProperties { get; } = new ExtendedPropertyCollection();

        /// <summary>Puts the item into the service's store, in the given folder.</summary>
        public void Save(FolderId parentFolderId)
        {
            Id = new ItemId(Guid.NewGuid().ToString("N"));
            ParentFolderId = parentFolderId;
            Service.Items.Add(this);
        }
    }

    public class Contact : Item
    {
        public Contact(ExchangeService service) : base(service) { }

        public string DisplayName { get; set; }

        public string GivenName { get; set; }

        public string MiddleName { get; set; }

        public string Surname { get; set; }

        public string NickName { get; set; }

        public string Initials { get; set; }

        public string CompanyName { get; set; }

        public string Department { get; set; }

        public string JobTitle { get; set; }

        public string Profession { get; set; }

        public CompleteName CompleteName { get; } = new CompleteName();

        public EmailAddressDictionary EmailAddresses { get; } = new EmailAddressDictionary();

        public ImAddressDictionary ImAddresses { get; } = new ImAddressDictionary();

        public PhoneNumberDictionary PhoneNumbers { get; } = new PhoneNumberDictionary();

        public PhysicalAddressDictionary PhysicalAddresses { get; } = new PhysicalAddressDictionary();
    }

    public class ContactSchema
    {
        public static readonly PropertyDefinition CompanyName = new PropertyDefinition(o => ((Contact)o).CompanyName);
        public static readonly PropertyDefinition GivenName = new PropertyDefinition(o => ((Contact)o).GivenName);
        public static readonly PropertyDefinition Surname = new PropertyDefinition(o => ((Contact)o).Surname);
        public static readonly PropertyDefinition HomeAddressStreet = Address(PhysicalAddressKey.Home, a => a.Street);
        public static readonly PropertyDefinition HomeAddressPostalCode = Address(PhysicalAddressKey.Home, a => a.PostalCode);
        public static readonly PropertyDefinition HomeAddressCity = Address(PhysicalAddressKey.Home, a => a.City);
        public static readonly PropertyDefinition HomeAddressCountryOrRegion = Address(PhysicalAddressKey.Home, a => a.CountryOrRegion);
        public static readonly PropertyDefinition BusinessAddressStreet = Address(PhysicalAddressKey.Business, a => a.Street);
        public static readonly PropertyDefinition BusinessAddressPostalCode = Address(PhysicalAddressKey.Business, a => a.PostalCode);
        public static readonly PropertyDefinition BusinessAddressCity = Address(PhysicalAddressKey.Business, a => a.City);
        public static readonly PropertyDefinition BusinessAddressCountryOrRegion = Address(PhysicalAddressKey.Business, a => a.CountryOrRegion);

        private static PropertyDefinition Address(PhysicalAddressKey key, Func<PhysicalAddressEntry, string> part) =>
            new PropertyDefinition(o => ((Contact)o).PhysicalAddresses.TryGetValue(key, out var entry) ? part(entry) : null);
    }

    public class FindItemsResults<TItem> : IEnumerable<TItem>
    {
        private readonly List<TItem> items;

        internal FindItemsResults(IEnumerable<TItem> items) { this.items = items.ToList(); }

        public IEnumerator<TItem> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
