using System;
using System.Linq;
using JalneTro.Extensions.AddressProvider.Contact;
using JalneTro.Shared.Contact;
using Xunit;

namespace JalneTro.Extensions.Tests
{
    public class ContactMappingTests
    {
        [Fact]
        public void ContactMapFunctionFillsTheRecordValueByValue()
        {
            var item = new ContactItem();
            item.AddressProviderData = null;

            ContactMapping.ContactMapFunction("Person_FirstName", "Anna", item);
            ContactMapping.ContactMapFunction("LastName", "Muster", item);
            ContactMapping.ContactMapFunction("City_ZipCode", "3000", item);
            ContactMapping.ContactMapFunction("Mobile", "079 000 00 00", item);
            ContactMapping.ContactMapFunction("Company_Name", "Muster AG\r\n\r\nInformatik", item);
            ContactMapping.ContactMapFunction("Company_PhoneCentral", "031 000 00 00", item);
            ContactMapping.ContactMapFunction("SelectedAddress", "CompanyAndPersonData", item);
            ContactMapping.ContactMapFunction("AddressTypeOption", "Private", item);
            ContactMapping.ContactMapFunction("SalutationSeparateLine", false, item);
            ContactMapping.ContactMapFunction("ExtendedField_LegalSeat", "Bern", item);
            ContactMapping.ContactMapFunction("AddressProviderData_Id", "42", item);
            ContactMapping.ContactMapFunction("AddressProviderData_Label_Type", "html", item);
            ContactMapping.ContactMapFunction("AddressProviderData_Link_Href", "http://127.0.0.1/42", item);

            Assert.Equal("Anna", item.Person.FirstName);
            Assert.Equal("Muster", item.Person.LastName);
            Assert.Equal("3000", item.Person.Address.City.ZipCode);
            Assert.Equal(PersonCommunicationTypeEnum.Mobile, item.Person.Communication.Single().Type);
            Assert.Equal(new[] { "Muster AG", "Informatik" }, item.Company.CompanyName.Lines);
            Assert.Equal(CompanyCommunicationTypeEnum.Phone_central, item.Company.Communication.Single().Type);
            Assert.Equal(AddressTypEnum.CompanyAndPersonData, item.AddressType);
            Assert.Equal(AddressTypeEnum.Private, item.ContactViewOptions.AddressType);
            Assert.False(item.ContactViewOptions.SalutationSeparatetLine);
            Assert.Equal("Bern", item.ExtendentFields.Single(f => f.Key == "LegalSeat").Value);
            var data = item.AddressProviderData.Single();
            Assert.Equal("42", data.Id);
            Assert.Equal(LabelTypeEnum.html, data.Label.Type);
            Assert.Equal("http://127.0.0.1/42", data.Links.Single().Href);
        }

        [Theory]
        [InlineData("Nickname", typeof(ArgumentException))]
        [InlineData("Company_Nickname", typeof(ArgumentException))]
        [InlineData("AddressProviderData_Nickname", typeof(ArgumentException))]
        [InlineData("AddressProviderData_Label_Nickname", typeof(ArgumentException))]
        [InlineData("AddressLabel", typeof(NotSupportedException))]
        public void UnknownOrUnsupportedNamesAreRefused(string property, Type exception)
        {
            Assert.Throws(exception, () => ContactMapping.ContactMapFunction(property, "x", new ContactItem()));
        }
    }
}
