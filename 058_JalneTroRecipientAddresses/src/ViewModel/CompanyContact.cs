/*
 * Holds a recipient's editable address and communication fields as bindable properties and copies
 * each change into the contact of the RecipientDetailsViewModel it was built with. Each setter
 * raises PropertyChanged only when the value differs, and the object listens to its own event.
 * OnPropertyChanged picks the person or company side by the sender's exact type, writes the
 * changed field there, and then asks the details view model to refresh availability flags and
 * regenerate the address block. Communication fields go through two helpers that update or append
 * an entry of a given type. Dispose detaches the listener and ends the write-back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Core.Extensions;
using JalneTro.Shared.Contact;

namespace JalneTro.RecipientAddresses.ViewModel
{
  public class CompanyContact : NotificationObject, IDisposable
  {
    /// <summary>
    /// This owner's ContactItem receives every write-back, and its notification and address-block
    /// methods are called after each change. Only the constructor that takes it sets it.
    /// </summary>
    private readonly RecipientDetailsViewModel details;

    public CompanyContact()
    {
      // Subscribing to its own event means every setter that really changes a value triggers
      // OnPropertyChanged. Dispose removes this handler again.
      PropertyChanged += OnPropertyChanged;
    }

    public CompanyContact(RecipientDetailsViewModel d)
      : this()
    {
      details = d;
    }

    #region Control data

    private string company;
    public string Company
    {
      get { return company; }
      set
      {
        // A same-value assignment returns early, so neither an event nor a write-back to the
        // contact follows. Every setter below keeps the same guard.
        if (value == company)
          return;

        company = value;
        RaisePropertyChanged(() => Company);
      }
    }

    /// <summary>
    /// CompanyName, Country and Language have no case in OnPropertyChanged. A change to them only
    /// triggers the enable-state notification and the address block update.
    /// </summary>
    private string companyName;
    public string CompanyName
    {
      get { return companyName; }
      set
      {
        if (value == companyName)
          return;

        companyName = value;
        RaisePropertyChanged(() => CompanyName);
      }
    }

    private string department;
    public string Department
    {
      get { return department; }
      set
      {
        if (value == department)
          return;

        department = value;
        RaisePropertyChanged(() => Department);
      }
    }

    private string street;
    public string Street
    {
      get { return street; }
      set
      {
        if (value == street)
          return;

        street = value;
        RaisePropertyChanged(() => Street);
      }
    }

    private string co;
    public string Co
    {
      get { return co; }
      set
      {
        if (value == co)
          return;

        co = value;
        RaisePropertyChanged(() => Co);
      }
    }

    private string apartment;
    public string Apartment
    {
      get { return apartment; }
      set
      {
        if (value == apartment)
          return;

        apartment = value;
        RaisePropertyChanged(() => Apartment);
      }
    }

    private string floorname;
    public string Floorname
    {
      get { return floorname; }
      set
      {
        if (value == floorname)
          return;

        floorname = value;
        RaisePropertyChanged(() => Floorname);
      }
    }

    private string zip;
    public string Zip
    {
      get { return zip; }
      set
      {
        if (value == zip)
          return;

        zip = value;
        RaisePropertyChanged(() => Zip);
      }
    }

    private string city;
    public string City
    {
      get { return city; }
      set
      {
        if (value == city)
          return;

        city = value;
        RaisePropertyChanged(() => City);
      }
    }

    private string postbox;
    public string Postbox
    {
      get { return postbox; }
      set
      {
        if (value == postbox)
          return;

        postbox = value;
        RaisePropertyChanged(() => Postbox);
      }
    }

    private string pZip;
    public string PZip
    {
      get { return pZip; }
      set
      {
        if (value == pZip)
          return;

        pZip = value;
        RaisePropertyChanged(() => PZip);
      }
    }

    private string pCity;
    public string PCity
    {
      get { return pCity; }
      set
      {
        if (value == pCity)
          return;

        pCity = value;
        RaisePropertyChanged(() => PCity);
      }
    }

    private string country;
    public string Country
    {
      get { return country; }
      set
      {
        if (value == country)
          return;

        country = value;
        RaisePropertyChanged(() => Country);
      }
    }

    /// <summary>
    /// When set to a non-null value, OnPropertyChanged copies its Name into the address country's
    /// short code and its DisplayName into the country name.
    /// </summary>
    private CountryField selectedCountry;
    public CountryField SelectedCountry
    {
      get { return selectedCountry; }
      set
      {
        if (value == selectedCountry)
          return;

        selectedCountry = value;
        RaisePropertyChanged(() => SelectedCountry);
      }
    }

    /// <summary>
    /// This is also written to the country short code. Whichever of this and SelectedCountry
    /// changed last decides the stored value.
    /// </summary>
    private string countryShortCode;
    public string CountryShortCode
    {
      get { return countryShortCode; }
      set
      {
        if (value == countryShortCode)
          return;

        countryShortCode = value;
        RaisePropertyChanged(() => CountryShortCode);
      }
    }

    private string language;
    public string Language
    {
      get { return language; }
      set
      {
        if (value == language)
          return;

        language = value;
        RaisePropertyChanged(() => Language);
      }
    }

    private string telDirect;
    public string TelDirect
    {
      get { return telDirect; }
      set
      {
        if (value == telDirect)
          return;

        telDirect = value;
        RaisePropertyChanged(() => TelDirect);
      }
    }

    private string telMain;
    public string TelMain
    {
      get { return telMain; }
      set
      {
        if (value == telMain)
          return;

        telMain = value;
        RaisePropertyChanged(() => TelMain);
      }
    }

    private string mobile;
    public string Mobile
    {
      get { return mobile; }
      set
      {
        if (value == mobile)
          return;

        mobile = value;
        RaisePropertyChanged(() => Mobile);
      }
    }

    private string faxDirect;
    public string FaxDirect
    {
      get { return faxDirect; }
      set
      {
        if (value == faxDirect)
          return;

        faxDirect = value;
        RaisePropertyChanged(() => FaxDirect);
      }
    }

    private string faxMain;
    public string FaxMain
    {
      get { return faxMain; }
      set
      {
        if (value == faxMain)
          return;

        faxMain = value;
        RaisePropertyChanged(() => FaxMain);
      }
    }

    private string emailDirect;
    public string EmailDirect
    {
      get { return emailDirect; }
      set
      {
        if (value == emailDirect)
          return;

        emailDirect = value;
        RaisePropertyChanged(() => EmailDirect);
      }
    }

    private string emailMain;
    public string EmailMain
    {
      get { return emailMain; }
      set
      {
        if (value == emailMain)
          return;

        emailMain = value;
        RaisePropertyChanged(() => EmailMain);
      }
    }

    private string homepage;
    public string Homepage
    {
      get { return homepage; }
      set
      {
        if (value == homepage)
          return;

        homepage = value;
        RaisePropertyChanged(() => Homepage);
      }
    }
    #endregion

    #region IDisposable Support

    /// <summary>
    /// After this the setters still raise PropertyChanged for bindings, but nothing is written back
    /// to the contact any more.
    /// </summary>
    public void Dispose()
    {
      PropertyChanged -= OnPropertyChanged;
    }

    #endregion

    /// <summary>
    /// Fired when any of the above properties changed on the contactControl.
    /// Writes the values back to the contact.
    /// </summary>
    private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Without a contact there is nothing to write to. The handler returns here, before the
      // trailing notifications and the address block update as well.
      if (details.ContactItem == null)
        return;

      // determines whether the original object was person or company and writes its data back
      // to the contact using the correct type
      var isPerson = sender.GetType() == typeof(CompanyContactPrivate);

      // isPerson compares exact runtime types, so only an instance whose type is exactly
      // CompanyContactPrivate counts as a person. A null name from Refresh matches no case, so
      // only the code after the switch runs.
      switch (e.PropertyName)
      {
        // Company goes to the company side whatever isPerson is. A null value becomes an empty
        // list and empty lines are dropped, so "A\r\n\r\nB" with Windows line breaks yields the
        // two lines A and B.
        case "Company":
          // Split the company into lines otherwise each characer will be a separate row.
          details.ContactItem.Company.CompanyName = new MultiLineText { Lines = new List<string>((Company ?? string.Empty).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)) };
          details.SetAddressType();

          // inform the view to update the address type combo box
          details.RaisePropertyChangedPublic(() => details.CompanyAvailable);
          details.RaisePropertyChangedPublic(() => details.AddressBlockContainsCompany);
          break;
        // Like Company, Department always goes to the company side and is followed by
        // SetAddressType.
        case "Department":
          details.ContactItem.Company.Department = Department;
          details.SetAddressType();
          break;
        // From here on, each address field is written to the person's address when isPerson is
        // true and to the company's address otherwise.
        case "Street":
          if (isPerson)
            details.ContactItem.Person.Address.Street = Street;
          else
            details.ContactItem.Company.Address.Street = Street;
          break;
        case "Co":
          if (isPerson)
            details.ContactItem.Person.Address.CareOf = Co;
          else
            details.ContactItem.Company.Address.CareOf = Co;
          break;
        case "Apartment":
          if (isPerson)
            details.ContactItem.Person.Address.Apartment = Apartment;
          else
            details.ContactItem.Company.Address.Apartment = Apartment;
          break;
        case "Floorname":
          if (isPerson)
            details.ContactItem.Person.Address.Floor = Floorname;
          else
            details.ContactItem.Company.Address.Floor = Floorname;
          break;
        case "Zip":
          if (isPerson)
            details.ContactItem.Person.Address.City.ZipCode = Zip;
          else
            details.ContactItem.Company.Address.City.ZipCode = Zip;
          break;
        case "City":
          if (isPerson)
            details.ContactItem.Person.Address.City.Name = City;
          else
            details.ContactItem.Company.Address.City.Name = City;

          // inform the view to update the case sensitive checkbox
          details.RaisePropertyChangedPublic(() => details.CapitalizeCityAvailable);
          break;
        case "Postbox":
          if (isPerson)
            details.ContactItem.Person.Address.PostOfficeBox = Postbox;
          else
            details.ContactItem.Company.Address.PostOfficeBox = Postbox;
          break;
        // PZip and PCity go to the post office box city, while Zip and City go to the street
        // address city.
        case "PZip":
          if (isPerson)
            details.ContactItem.Person.Address.PostOfficeBoxCity.ZipCode = PZip;
          else
            details.ContactItem.Company.Address.PostOfficeBoxCity.ZipCode = PZip;
          break;
        case "PCity":
          if (isPerson)
            details.ContactItem.Person.Address.PostOfficeBoxCity.Name = PCity;
          else
            details.ContactItem.Company.Address.PostOfficeBoxCity.Name = PCity;

          // inform the view to update the case sensitive checkbox
          details.RaisePropertyChangedPublic(() => details.CapitalizeCityAvailable);
          break;
        case "CountryShortCode":
          if (isPerson)
            details.ContactItem.Person.Address.Country.ShortCode = CountryShortCode;
          else
            details.ContactItem.Company.Address.Country.ShortCode = CountryShortCode;
          break;
        case "SelectedCountry":
          // A cleared selection leaves the stored country unchanged. The break exits only the
          // switch, so the notifications after it still run.
          if (SelectedCountry == null)
            break;

          if (isPerson)
          {
            details.ContactItem.Person.Address.Country.ShortCode = SelectedCountry.Name;
            details.ContactItem.Person.Address.Country.Name = SelectedCountry.DisplayName;
          }
          else
          {
            details.ContactItem.Company.Address.Country.ShortCode = SelectedCountry.Name;
            details.ContactItem.Company.Address.Country.Name = SelectedCountry.DisplayName;
          }
          break;
        // Communication values are not assigned directly. Each goes through an Add helper with the
        // type chosen for that field, which updates or appends an entry of that type in the list.
        case "TelDirect":
          if (isPerson)
            AddPersonCommunication(details.ContactItem.Person.Communication, PersonCommunicationTypeEnum.Phone_direct, TelDirect);
          else
            AddCompanyCommunication(details.ContactItem.Company.Communication, CompanyCommunicationTypeEnum.Phone_direct, TelDirect);
          break;
        case "TelMain":
          if (isPerson)
            AddPersonCommunication(details.ContactItem.Person.Communication, PersonCommunicationTypeEnum.Phone_direct, TelMain);
          else
            AddCompanyCommunication(details.ContactItem.Company.Communication, CompanyCommunicationTypeEnum.Phone_central, TelMain);
          break;
        case "Mobile":
          if (isPerson)
            AddPersonCommunication(details.ContactItem.Person.Communication, PersonCommunicationTypeEnum.Mobile, Mobile);
          else
            AddCompanyCommunication(details.ContactItem.Company.Communication, CompanyCommunicationTypeEnum.Mobile, Mobile);
          break;
        case "FaxDirect":
          if (isPerson)
            AddPersonCommunication(details.ContactItem.Person.Communication, PersonCommunicationTypeEnum.Fax_direct, FaxDirect);
          else
            AddCompanyCommunication(details.ContactItem.Company.Communication, CompanyCommunicationTypeEnum.Fax_direct, FaxDirect);
          break;
        case "FaxMain":
          if (isPerson)
            AddPersonCommunication(details.ContactItem.Person.Communication, PersonCommunicationTypeEnum.Fax_direct, FaxMain);
          else
            AddCompanyCommunication(details.ContactItem.Company.Communication, CompanyCommunicationTypeEnum.Fax_central, FaxMain);
          break;
        case "EmailDirect":
          if (isPerson)
            AddPersonCommunication(details.ContactItem.Person.Communication, PersonCommunicationTypeEnum.Email_direct, EmailDirect);
          else
            AddCompanyCommunication(details.ContactItem.Company.Communication, CompanyCommunicationTypeEnum.Email_direct, EmailDirect);
          break;
        case "EmailMain":
          if (isPerson)
            AddPersonCommunication(details.ContactItem.Person.Communication, PersonCommunicationTypeEnum.Email_direct, EmailMain);
          else
            AddCompanyCommunication(details.ContactItem.Company.Communication, CompanyCommunicationTypeEnum.Email_central, EmailMain);
          break;
        case "Homepage":
          if (isPerson)
            AddPersonCommunication(details.ContactItem.Person.Communication, PersonCommunicationTypeEnum.Homepage, Homepage);
          else
            AddCompanyCommunication(details.ContactItem.Company.Communication, CompanyCommunicationTypeEnum.Homepage, Homepage);
          break;
      }

      // inform the view to change the enable state of the private or company address
      if (isPerson)
        details.RaisePropertyChangedPublic(() => details.PrivateAddressAvailable);
      else
        details.RaisePropertyChangedPublic(() => details.CompanyAddressAvailable);


      // update the address block
      details.UpdateAddressBlockWithGenerated();
    }

    /// <summary>
    /// Under the INotifyPropertyChanged convention, a null property name means all properties
    /// changed, so bindings re-read every field. OnPropertyChanged then writes no field but still
    /// runs its trailing notifications and the address block update.
    /// </summary>
    internal void Refresh()
    {
      RaisePropertyChanged((string)null);
    }

    /// <summary>
    /// Takes the entry FirstOrNew gives for the type, sets its value and type, removes all entries
    /// with that type and value, and adds it. For example, [Mobile "1", Phone_direct "2"] set to
    /// Phone_direct "3" ends as [Mobile "1", Phone_direct "3"] if the existing entry was returned.
    /// </summary>
    private static void AddPersonCommunication(List<PersonCommunication> pc, PersonCommunicationTypeEnum pct, string value)
    {
      // A missing list is rejected rather than created, so the contact must already carry its
      // communication list.
      if (pc == null) throw new ArgumentNullException("pc");
      var tel = pc.FirstOrNew(t => t.Type == pct);
      tel.Value = value;
      tel.Type = pct;
      // The removal matches the value just set. If FirstOrNew returned an entry already in the
      // list, that entry is removed too and Add puts it back once at the end. Entries of the same
      // type with a different value stay.
      if (pc.Any())
        pc.RemoveAll(e => e.Type == tel.Type && e.Value == tel.Value);
      pc.Add(tel);
    }

    /// <summary>
    /// This is the company counterpart of AddPersonCommunication, with the same steps and order on
    /// a CompanyCommunication list.
    /// </summary>
    private static void AddCompanyCommunication(List<CompanyCommunication> pc, CompanyCommunicationTypeEnum pct, string value)
    {
      if (pc == null) throw new ArgumentNullException("pc");
      var tel = pc.FirstOrNew(t => t.Type == pct);
      tel.Value = value;
      tel.Type = pct;
      if (pc.Any())
        pc.RemoveAll(e => e.Type == tel.Type && e.Value == tel.Value);
      pc.Add(tel);
    }
  }
}
