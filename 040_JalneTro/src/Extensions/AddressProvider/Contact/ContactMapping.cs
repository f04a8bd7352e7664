/*
 * Applies one named property value to a ContactItem, working as a setter that a caller invokes
 * once per property. ContactMapFunction splits the property with MappingHelper.GetProperty and
 * uses the first part to pick a section: address-provider data, extended fields, person,
 * additional person, company, address type or a view option. The remaining part goes to a private
 * mapper for that section. Person and company mappers try their own fields first, then the
 * address, then communication entries, and throw ArgumentException if nothing matches. Every call
 * mutates the passed target in place; only the AddressProviderData, ExtendentFields and Label
 * members are created here when null, and all other nested objects are used as they are.
 */
using JalneTro.Shared.Contact;
using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Scripting.Mapping;

namespace JalneTro.Extensions.AddressProvider.Contact
{
    public static class ContactMapping
    {
        /// <summary>
        /// Entry point. The first part of the split property decides which member of target is
        /// written, and the second part names the field inside it; unknown first parts fall through
        /// to the person mapper using the whole property string.
        /// </summary>
        public static void ContactMapFunction(string property, object value, ContactItem target)
        {
            var (main, sub) = MappingHelper.GetProperty(property);
            switch (main)
            {
                // Creates the AddressProviderData list on first use, so the first provider
                // property works on a fresh ContactItem. Later calls reuse the same list, and
                // MapAddressProviderData always writes into its first element.
                case "AddressProviderData":  
                    if(target.AddressProviderData == null)
                    {
                        target.AddressProviderData = new List<AddressProviderData>();
                    }
                    MapAddressProviderData(sub, value, target.AddressProviderData);
                    break;
                // AdditionalPerson shares the person mapper with Person, so it accepts the same
                // field, address and communication names; only the target object differs.
                case "AdditionalPerson":
                    MapPerson(sub, value, target.AdditionalPerson);
                    break;
                // Both names set ContactItem.AddressType (AddressTypEnum, company/person data),
                // which is a different field and enum from the AddressTypeOption case below.
                case "AddressType":
                case "SelectedAddress":
                    target.AddressType = MappingHelper.GetValueFromEnum<AddressTypEnum>(value);
                    break;
                case "Company":
                    MapCompany(sub, value, target.Company);
                    break;
                // Each call appends a new entry keyed by the sub part, so mapping the same
                // extended field twice leaves two entries with the same key rather than
                // overwriting.
                case "ExtendedField":
                    if(target.ExtendentFields == null)
                    {
                        target.ExtendentFields = new List<ExtendentFieldItem>();
                    }
                    MapExtendedField(sub, value, target.ExtendentFields);
                    break;
                case "Person":
                    MapPerson(sub, value, target.Person);
                    break;
                // Sets the view option's AddressType, which uses AddressTypeEnum
                // (business/private), not the AddressTypEnum used by the AddressType case above.
                case "AddressTypeOption":
                    target.ContactViewOptions.AddressType = MappingHelper.GetValueFromEnum<AddressTypeEnum>(value);
                    break;
                case "AddressingType":
                    target.ContactViewOptions.AddressingType = MappingHelper.GetValueFromEnum<AddressingTypeEnum>(value);
                    break;
                // A top-level AddressLabel is rejected; label data can only be set through the
                // AddressProviderData path, whose Label branch handles it.
                case "AddressLabel":
                    throw new NotSupportedException("AddressLabel mapping is not supported");
                // The view flags in this block are each converted through
                // MappingHelper.GetValueAs<bool> and written straight onto the existing
                // ContactViewOptions object.
                case "PersonOverFirm":
                    target.ContactViewOptions.PersonOverFirm = MappingHelper.GetValueAs<bool>(value);
                    break;
                case "CountryView":
                    target.ContactViewOptions.CountryView = MappingHelper.GetValueAs<bool>(value);
                    break;
                case "CountryCodeView":
                    target.ContactViewOptions.CountryCodeView = MappingHelper.GetValueAs<bool>(value);
                    break;
                case "CapitalizedCity":
                    target.ContactViewOptions.CapitalizedCity = MappingHelper.GetValueAs<bool>(value);
                    break;
                case "CompanyView":
                    target.ContactViewOptions.CompanyView = MappingHelper.GetValueAs<bool>(value);
                    break;
                case "SalutationView":
                    target.ContactViewOptions.SalutationView = MappingHelper.GetValueAs<bool>(value);
                    break;
                // Both spellings are accepted and write the same SalutationSeparatetLine flag.
                case "SalutationSeparatetLine":
                case "SalutationSeparateLine":
                    target.ContactViewOptions.SalutationSeparatetLine = MappingHelper.GetValueAs<bool>(value);
                    break;
                case "SecondNameView":
                    target.ContactViewOptions.SecondNameView = MappingHelper.GetValueAs<bool>(value);
                    break;
                case "PositionView":
                    target.ContactViewOptions.PositionView = MappingHelper.GetValueAs<bool>(value);
                    break;
                case "InterneAddress":
                    target.ContactViewOptions.InterneAddress = MappingHelper.GetValueAs<bool>(value);
                    break;
                // Unrecognized first parts are treated as person fields, and the full property is
                // passed rather than sub. For example, "LastName" sets Person.LastName and "City"
                // reaches the person's address. Any name that is not a person, address or
                // communication field ends in MapPerson's ArgumentException.
                default:
                    MapPerson(property, value, target.Person);
                    return;
            }
        }

        /// <summary>
        /// Adds a key/value pair with no lookup for an existing key. A null value produces an entry
        /// whose Value is null, because of the null-conditional ToString.
        /// </summary>
        private static void MapExtendedField(string property, object value, List<ExtendentFieldItem> extendentFields)
        {
            extendentFields.Add(new ExtendentFieldItem()
            {
                Key = property,
                Value = value?.ToString()
            });
        }

        /// <summary>
        /// Writes one company field; names it does not own are offered to the company address and
        /// then to company communication before failing.
        /// </summary>
        private static void MapCompany(string property, object value, Company company)
        {
            switch (property)
            {
                // The name is stored as lines. The value is split on CR and LF with empty pieces
                // dropped, so "Acme\r\nLtd" becomes ["Acme", "Ltd"] and blank lines vanish.
                case "Name":
                case "CompanyName":
                    company.CompanyName = new MultiLineText()
                    {
                        Lines = MappingHelper.GetValueAs<string>(value).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList()
                    };
                    break;
                case "Supplement":
                    company.Supplement = MappingHelper.GetValueAs<string>(value);
                    break;
                case "Department":
                    company.Department = MappingHelper.GetValueAs<string>(value);
                    break;
                case "Picture":
                    company.Picture = MappingHelper.GetValueAs<byte[]>(value);
                    break;
                // Fallback order matters: address names are checked first, and only if MapAddress
                // returns false is communication tried; an unknown name throws with the property
                // in the message.
                default:
                    var isAddress = MapAddress(property, value, company.Address);
                    if (!isAddress)
                    {
                        var isCommunicationData = MapCompanyCommunication(property, value, company.Communication);
                        if (!isCommunicationData)
                        {
                            throw new ArgumentException($"Property {property} cannot be mapped on a company.");
                        }
                    }
                    break;

            }
        }

        /// <summary>
        /// Writes one person field; the default branch uses the same address-then-communication
        /// fallback as MapCompany but with person communication types.
        /// </summary>
        private static void MapPerson(string property, object value, Person person)
        {
            switch (property)
            {
                // Both names set the nullable Birthday, converted with GetValueAs<DateTime?>.
                case "BirthDate":
                case "Birthday":
                    person.Birthday = MappingHelper.GetValueAs<DateTime?>(value);
                    break;
                case "Greeting":
                    person.Greeting = MappingHelper.GetValueAs<string>(value);
                    break;
                case "Initials":
                    person.Initials = MappingHelper.GetValueAs<string>(value);
                    break;
                case "LastName":
                    person.LastName = MappingHelper.GetValueAs<string>(value);
                    break;
                case "FirstName":
                    person.FirstName = MappingHelper.GetValueAs<string>(value);
                    break;
                case "NickName":
                    person.NickName = MappingHelper.GetValueAs<string>(value);
                    break;
                case "Picture":
                    person.Picture = MappingHelper.GetValueAs<byte[]>(value);
                    break;
                case "Position":
                    person.Position = MappingHelper.GetValueAs<string>(value);
                    break;
                case "Profession":
                    person.Profession = MappingHelper.GetValueAs<string>(value);
                    break;
                case "Salutation":
                    person.Salutation = MappingHelper.GetValueAs<string>(value);
                    break;
                case "SalutationShort":
                    person.SalutationShort = MappingHelper.GetValueAs<string>(value);
                    break;
                case "SecondName":
                    person.SecondName = MappingHelper.GetValueAs<string>(value);
                    break;
                case "Title":
                    person.Title = MappingHelper.GetValueAs<string>(value);
                    break;
                // Same chain as for a company: a name neither MapAddress nor
                // MapPersonCommunication accepts leads to an ArgumentException naming the person.
                default:
                    var isAddress = MapAddress(property, value, person.Address);
                    if (!isAddress)
                    {
                        var isCommunicationData = MapPersonCommunication(property, value, person.Communication);
                        if (!isCommunicationData)
                        {
                            throw new ArgumentException($"Property {property} cannot be mapped on a person.");
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns false without touching the list for names it does not know, so the caller can
        /// fall through to its error. On a match it appends a new entry, so mapping "Mobile" twice
        /// yields two Mobile entries. Central variants such as EmailCentral are not accepted here.
        /// </summary>
        private static bool MapPersonCommunication(string property, object value, List<PersonCommunication> communication)
        {
            PersonCommunicationTypeEnum type;
            switch (property)
            {
                case "EmailDirect":
                    type = PersonCommunicationTypeEnum.Email_direct;
                    break;
                case "FaxDirect":
                    type = PersonCommunicationTypeEnum.Fax_direct;
                    break;
                case "Homepage":
                    type = PersonCommunicationTypeEnum.Homepage;
                    break;
                case "Language":
                    type = PersonCommunicationTypeEnum.Language;
                    break;
                case "Mobile":
                    type = PersonCommunicationTypeEnum.Mobile;
                    break;
                case "PhoneDirect":
                    type = PersonCommunicationTypeEnum.Phone_direct;
                    break;
                default:
                    return false;

            }
            communication.Add(new PersonCommunication()
            {
                Type = type,
                Value = MappingHelper.GetValueAs<string>(value)
            });
            return true;
        }

        /// <summary>
        /// Company counterpart of MapPersonCommunication. It additionally maps EmailCentral,
        /// FaxCentral and PhoneCentral, and likewise appends a new entry per call and returns false
        /// for unknown names.
        /// </summary>
        private static bool MapCompanyCommunication(string property, object value, List<CompanyCommunication> communication)
        {
            CompanyCommunicationTypeEnum type;
            switch (property)
            {
                case "EmailCentral":
                    type = CompanyCommunicationTypeEnum.Email_central;
                    break;
                case "EmailDirect":
                    type = CompanyCommunicationTypeEnum.Email_direct;
                    break;
                case "FaxCentral":
                    type = CompanyCommunicationTypeEnum.Fax_central;
                    break;
                case "FaxDirect":
                    type = CompanyCommunicationTypeEnum.Fax_direct;
                    break;
                case "Homepage":
                    type = CompanyCommunicationTypeEnum.Homepage;
                    break;
                case "Language":
                    type = CompanyCommunicationTypeEnum.Language;
                    break;
                case "Mobile":
                    type = CompanyCommunicationTypeEnum.Mobile;
                    break;
                case "PhoneCentral":
                    type = CompanyCommunicationTypeEnum.Phone_central;
                    break;
                case "PhoneDirect":
                    type = CompanyCommunicationTypeEnum.Phone_direct;
                    break;
                default:
                    return false;

            }
            communication.Add(new CompanyCommunication()
            {
                Type = type,
                Value = MappingHelper.GetValueAs<string>(value)
            });
            return true;
        }

        /// <summary>
        /// Returns true when the name is an address field and has been written, false otherwise,
        /// letting callers chain it before communication mapping. City, Country and
        /// PostOfficeBoxCity are written through their existing nested objects, which are not
        /// created here.
        /// </summary>
        private static bool MapAddress(string property, object value, Address address)
        {
            switch (property)
            {
                case "Apartment":
                    address.Apartment = MappingHelper.GetValueAs<string>(value);
                    break;
                case "CareOf":
                    address.CareOf = MappingHelper.GetValueAs<string>(value);
                    break;
                case "City":
                    address.City.Name = MappingHelper.GetValueAs<string>(value);
                    break;
                // "City_ZipCode" and "ZipCode" both set the main city's ZipCode; the
                // post-office-box zip code has its own name below.
                case "City_ZipCode":
                case "ZipCode":
                    address.City.ZipCode = MappingHelper.GetValueAs<string>(value);
                    break;
                case "Country":
                    address.Country.Name = MappingHelper.GetValueAs<string>(value);
                    break;
                case "CountryShortCode":
                    address.Country.ShortCode = MappingHelper.GetValueAs<string>(value);
                    break;
                case "Floor":
                    address.Floor = MappingHelper.GetValueAs<string>(value);
                    break;
                case "PostOfficeBox":
                    address.PostOfficeBox = MappingHelper.GetValueAs<string>(value);
                    break;
                case "PostOfficeBoxCity":
                    address.PostOfficeBoxCity.Name = MappingHelper.GetValueAs<string>(value);
                    break;
                case "PostOfficeBoxCity_ZipCode":
                    address.PostOfficeBoxCity.ZipCode = MappingHelper.GetValueAs<string>(value);
                    break;
                case "Street":
                    address.Street = MappingHelper.GetValueAs<string>(value);
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Every provider property targets a single entry: if the list is empty one is added, and
        /// the first element is then used. Repeated mapping therefore never creates a second
        /// AddressProviderData.
        /// </summary>
        private static void MapAddressProviderData(string property, object value, List<AddressProviderData> addressProviderDatas)
        {
            if (!addressProviderDatas.Any())
            {
                addressProviderDatas.Add(new AddressProviderData());
            }

            var addressProviderData = addressProviderDatas.First();

            // The sub part is split again, so a path like AddressProviderData, then Label, then
            // Type descends one level further into the label or link mappers.
            var (type, sub) = MappingHelper.GetProperty(property);

            switch (type)
            {
                case "Id":
                    addressProviderData.Id = MappingHelper.GetValueAs<string>(value);
                    break;
                case "Name":
                    addressProviderData.Name = MappingHelper.GetValueAs<string>(value);
                    break;
                case "Updated":
                    addressProviderData.Updated = MappingHelper.GetValueAs<DateTime?>(value);
                    break;
                case "Published":
                    addressProviderData.Published = MappingHelper.GetValueAs<DateTime?>(value);
                    break;
                // The label is created lazily so that setting any single label field works on a
                // fresh entry.
                case "Label":
                    if (addressProviderData.Label == null)
                    {
                        addressProviderData.Label = new AddressLabel();
                    }
                    MapAddressProviderDataAddressLabel(sub, value, addressProviderData.Label);
                    break;
                case "ProviderResponse":
                    addressProviderData.ProviderResponse = MappingHelper.GetValueAs<string>(value);
                    break;
                // Unlike Label, the Links list is passed on as it is and not created here.
                case "Link":
                    MapAddressProviderDataLink(sub, value, addressProviderData.Links);
                    break;
                // Unknown provider fields throw ArgumentException with the full property, not only
                // the first part.
                default:
                    throw new ArgumentException($"Cannot map '{property}' in '{nameof(AddressProviderData)}' (unknown target).");
            }
            
        }
        /// <summary>
        /// Writes one label field. Type passes the value through an "as string" cast, so a
        /// non-string value reaches the enum helper as null.
        /// </summary>
        private static void MapAddressProviderDataAddressLabel(string property, object value, AddressLabel addressLabel)
        {
            switch (property)
            {
                case "Type":
                    addressLabel.Type = MappingHelper.GetValueFromEnum<LabelTypeEnum>(value as string);
                    break;
                case "FormattedString":
                    addressLabel.FormattedString = MappingHelper.GetValueAs<string>(value);
                    break;
                case "ParseAddressData":
                    addressLabel.ParseAddressData = MappingHelper.GetValueAs<bool>(value);
                    break;
                default:
                    throw new ArgumentException($"Cannot map '{property}' in '{nameof(AddressLabel)}' (unknown target).");
            }
        }
        /// <summary>
        /// Uses the same first-element rule as MapAddressProviderData: an empty list gets one new
        /// Link, and every Type or Href call writes into that first Link. The local named
        /// addressLabel holds this Link.
        /// </summary>
        private static void MapAddressProviderDataLink(string property, object value, List<Link> links)
        {
            if (!links.Any())
            {
                links.Add(new Link());
            }

            var addressLabel = links.First();

            switch (property)
            {
                case "Type":
                    // As with the label type, a non-string value is cast to null before the enum
                    // conversion.
                    addressLabel.Type = MappingHelper.GetValueFromEnum<LinkTypeEnum>(value as string);
                    break;
                case "Href":
                    addressLabel.Href = MappingHelper.GetValueAs<string>(value);
                    break;
                default:
                    throw new ArgumentException($"Cannot map '{property}' in '{nameof(Link)}' (unknown target).");
            }
        }
    }
}
