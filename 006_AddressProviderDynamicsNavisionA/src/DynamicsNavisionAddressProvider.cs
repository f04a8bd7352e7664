/*
 * Searches an OData contacts feed for one configured company and turns the matching records into
 * ContactItem objects for the host's address search. Init reads the configuration and makes sure
 * at least one search parameter exists. The search mask's view model then calls CanSearch and
 * Search, and Search raises BeginSearchEvent and runs DoSearch on a background task. DoSearch
 * downloads the company's contacts and filters them in memory, either across many fields for a
 * single "Default" parameter or by each parameter's field list. It then caps the count, converts
 * the records and raises SearchResultEvent or ErrorResultEvent, followed by EndSearchEvent.
 * Credentials are stored encrypted and are decrypted for each connection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;
using AddressProvider.DynamicsNavisionAddressProvider.NavisionODataContactsService;
using Microsoft.Practices.Prism.Logging;
using JalneTro.Core.AddressProviders;
using JalneTro.Core.Helper;
using JalneTro.Core.Interfaces;
using JalneTro.Extensions.AddressProvider;
using JalneTro.Security.Cryptography;
using JalneTro.Shared.Contact;
using Company = JalneTro.Shared.Contact.Company;
using JalneTro.Shared.Helper;
using static JalneTro.Controls.Helper.GdiToWpfConverter;
namespace AddressProvider.DynamicsNavisionAddressProvider
{
    /// <summary>
    /// Export registers the class as an IAddressSearchProvider, and NonShared makes the container
    /// create a separate instance, with its own view model and configuration, for each import.
    /// </summary>
    [Export(typeof(IAddressSearchProvider))]
    [ExportMetadata("Id", ID)] // Use a new guid, don't use the ID of the class and don't copy this guid in your new provider
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DynamicsNavisionAddressProvider : BaseAddressSearchProvider, IAddressSearchProvider
    {
        #region Provider Metadata

        /// <summary>
        /// Id parses this constant on every read, so it must stay a valid GUID string; the same
        /// value is published as the "Id" export metadata.
        /// </summary>
        internal const string ID = "739DEC43-D4F0-47F6-ADDD-C6AC73A93B02"; //DynamicsNAV1

        /// <summary>
        /// The composition container sets this after construction, so the constructor cannot log;
        /// searches, availability checks and conversions all write through it.
        /// </summary>
        [Import]
        internal ILoggerFacade Logger { get; set; }

        #endregion Provider Metadata

        #region Provider Configuration

        /// <summary>
        /// Uri and MaxResults are read from the base class Properties on every access, while the
        /// four values below are copied from the configuration element in Init.
        /// </summary>
        internal string Uri => Properties.Uri; // uri of the OData feed

        internal string CompanyName { get; private set; }

        /// <summary>
        /// UserName, Password and Domain hold encrypted text that GetCredentials decrypts for each
        /// connection; an empty UserName means no explicit credentials are built.
        /// </summary>
        internal string UserName { get; private set; }

        internal string Password { get; private set; }

        internal string Domain { get; private set; }

        internal int MaxResults => Properties.MaxResults;

        #endregion Provider Configuration

        #region IAddressSearchProvider Members

        public Guid Id => new Guid(ID);

        private readonly GenericSearchMaskViewModel viewModel;

        /// <summary>
        /// Each access builds a new view, but every view shares the one view model, so values typed
        /// in any of them feed the same Search.
        /// </summary>
        public Control SearchMask => new GenericSearchMaskView() { DataContext = viewModel };

        public event SeachResultHandler SearchResultEvent;

        public event ErrorResultHandler ErrorResultEvent;

        public event EventHandler BeginSearchEvent;

        public event EventHandler EndSearchEvent;

        public string DisplayName { get; private set; }

        public XmlDocument AddressLayout => null;

        /// <summary>
        /// Reading this property runs a full contacts query through CheckServiceAvailability, so
        /// each read waits for a network round trip.
        /// </summary>
        public override bool IsAvailable => CheckServiceAvailability();

        #endregion IAddressSearchProvider Members

        #region Constructors

        public DynamicsNavisionAddressProvider()
        {
            // Search and CanSearch are passed in as delegates; this is how the search mask starts
            // a query and decides whether it may.
            viewModel = new GenericSearchMaskViewModel(this, Search, CanSearch);
            // Resource text until Init replaces it with the configured Title.
            DisplayName = Resource.DisplayName;
        }

        #endregion Constructors

        #region Overrides of BaseAddressSearchProvider

        public override void Init(XElement configuration)
        {
            // The base call runs first because the code below reads Properties, including
            // SearchParameters.
            base.Init(configuration);

            // if no search parameters are configured we have to make sure there is at least one default search parameter configured
            if (!Properties.SearchParameters.Any())
            {
                // DoSearch looks for this exact name to choose the all-field text search, so this
                // fallback and that check must keep the same spelling.
                Properties.SearchParameters.Add(new SearchParameter()
                {
                    Name = "Default",
                    Label = Resource.NameLabel,
                    Type = "String",
                    Length = 100,
                    Sort = 1
                });
            }

            // The view model gets the same collection, so values entered in the mask land directly
            // in the parameters that CanSearch and DoSearch read.
            viewModel.SearchParameters = Properties.SearchParameters;

            CompanyName = GetConfigurationValue<string>(configuration, "CompanyName", string.Empty);
            UserName = GetConfigurationValue<string>(configuration, "UserName", string.Empty);
            Password = GetConfigurationValue<string>(configuration, "Password", string.Empty);
            Domain = GetConfigurationValue<string>(configuration, "Domain", string.Empty);
            DisplayName = GetConfigurationValue(configuration, "Title", Resource.DisplayName);
            // An Icon that is already set is kept; only otherwise is the bundled logo converted
            // from GDI to WPF.
            Icon = Icon ?? Resource.navision_logo.ConvertGdiToWpf();
        }

        /// <summary>
        /// These raisers are also called from the background task started in Search, so subscribers
        /// can receive events off the calling thread.
        /// </summary>
        internal void RaiseBeginSearch()
        {
            BeginSearchEvent?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseEndSearch()
        {
            EndSearchEvent?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseSearchResult(List<ContactItem> items)
        {
            // Results are sent together with the configured DetailsColumnMapping.
            SearchResultEvent?.Invoke(this, SearchResultArgs.NewArgs(items, Properties.DetailsColumnMapping));
        }

        internal void RaiseErrorResult(string message)
        {
            ErrorResultEvent?.Invoke(this, ErrorResultArgs.NewArgs(message));
        }

        internal bool CanSearch()
        {
            // This check is looser than DoSearch. Any non-null Value counts here, but DoSearch
            // needs a non-empty string, so an empty string enables the search and then ends in the
            // configuration error.
            return Properties.SearchParameters.Any(x => x.Value != null && !string.IsNullOrEmpty(x.Name));
        }

        internal void Search()
        {
            if (!CanSearch())
            {
                return;
            }

            // BeginSearchEvent fires synchronously on the caller's thread before the task starts;
            // the matching EndSearchEvent comes later from the task.
            RaiseBeginSearch();
            // The returned task is not kept; DoSearch catches its own exceptions and reports them
            // only through events.
            Task.Factory.StartNew(DoSearch);
        }

        private void DoSearch()
        {
            try
            {
                Logger.Log($"{nameof(DynamicsNavisionAddressProvider)}: {"Start query..."}", Category.Info, Priority.Medium);

                // Parameters whose Value is empty or not a string are dropped here and take no
                // part in filtering, rather than rejecting contacts.
                var validParams = Properties.SearchParameters.Where(x => !string.IsNullOrEmpty(x.Value as string) && !string.IsNullOrEmpty(x.Name)).ToList();
                if (!validParams.Any())
                {
                    Logger.Log($"{nameof(DynamicsNavisionAddressProvider)}: {"No valid search parameter defined"}", Category.Warn, Priority.Medium);
                    // This early exit raises EndSearchEvent itself before returning, so Begin and
                    // End stay paired; the other paths reach the final RaiseEndSearch.
                    RaiseErrorResult(Resource.ConfigurationError);
                    RaiseEndSearch();
                    return;
                }

                // Logs the pairs as "Name=Value," strings, e.g. "City=Bonn,Name=Miller," including
                // the trailing comma.
                Logger.Log($"{nameof(DynamicsNavisionAddressProvider)} search parameters: {validParams.Aggregate("", (current, param) => current + (param.Name + "=" + param.Value + ","))}", Category.Info, Priority.Medium);

                // A new context with freshly decrypted credentials is built for each search, so no
                // connection state carries over between searches.
                var ctx = new NAV(new Uri(Uri))
                {
                    Credentials = GetCredentials()
                };
                // Only the company query option is sent to the service; all filtering below and
                // the MaxResults cap run in memory over the downloaded contacts.
                var results = ctx.CreateQuery<ContactsJalneTro>("ContactsJalneTro").AddQueryOption("company", CompanyName).Execute() as IEnumerable<ContactsJalneTro>;

                // simple handling of default search parameter
                if (Properties.SearchParameters.Count() == 1 && Properties.SearchParameters.First().Name == "Default")
                {
                    // This branch is taken only when the single parameter is named "Default".
                    // Because validParams was non-empty, this Value is a non-empty string here.
                    var sp_value = Properties.SearchParameters.First().Value as string;
                    // A case-insensitive substring hit in any of thirteen text fields keeps the
                    // contact, and null fields are skipped by ?.; for example "berg" keeps a
                    // contact whose City is "Heidelberg" even when no name matches.
                    results = results.Where(x => (sp_value != null && (x.Address?.IndexOf(sp_value, StringComparison.OrdinalIgnoreCase) >= 0 || x.Address_2?.IndexOf(sp_value, StringComparison.OrdinalIgnoreCase) >= 0 || x.City?.IndexOf(sp_value, StringComparison.OrdinalIgnoreCase) >= 0 || x.First_Name?.IndexOf(sp_value, StringComparison.OrdinalIgnoreCase) >= 0 || x.Middle_Name?.IndexOf(sp_value, StringComparison.OrdinalIgnoreCase) >= 0 || x.Name?.IndexOf(sp_value, StringComparison.OrdinalIgnoreCase) >= 0 || x.Name_2?.IndexOf(sp_value, StringComparison.OrdinalIgnoreCase) >= 0 || x.Search_Name?.IndexOf(sp_value, StringComparison.OrdinalIgnoreCase) >= 0 || x.Post_Code?.IndexOf(sp_value, StringComparison.OrdinalIgnoreCase) >= 0 || x.Surname?.IndexOf(sp_value, StringComparison.OrdinalIgnoreCase) >= 0 || x.E_Mail?.IndexOf(sp_value, StringComparison.OrdinalIgnoreCase) >= 0 || x.Phone_No?.IndexOf(sp_value, StringComparison.OrdinalIgnoreCase) >= 0 || x.Mobile_Phone_No?.IndexOf(sp_value, StringComparison.OrdinalIgnoreCase) >= 0)));
                }
                else
                {
                    // Every valid parameter must match (AND). Within one parameter, a hit in any
                    // one of its Fields is enough (OR). Field names are resolved by reflection
                    // against ContactsJalneTro. A name with no such property, or a field that is
                    // null or empty, simply counts as no hit. A parameter whose fields all miss
                    // rejects the contact.
                    results = results.Where(x => validParams.TrueForAll(y =>
                    {
                        // Example: one parameter has Fields {Name, Name_2} and value "mill", and
                        // another has Fields {City} and value "Bonn". A contact with Name_2
                        // "Miller" and City "Bonn" is kept; the same contact with City "Köln" is
                        // rejected.
                        foreach (var propertyName in y.Fields)
                        {
                            // GetProperty matches public property names exactly and
                            // case-sensitively, so "city" does not resolve to City; non-string
                            // properties become null through the as cast and never match.
                            var property = x.GetType().GetProperty(propertyName);
                            if (property != null)
                            {
                                var sp_value = property.GetValue(x, null) as string;
                                if (!string.IsNullOrEmpty(sp_value))
                                {
                                    var search_value = y.Value as string;
                                    if (!string.IsNullOrEmpty(search_value) && sp_value.IndexOf(search_value, StringComparison.OrdinalIgnoreCase) >= 0)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }

                        return false;
                    }));
                }

                // The cap applies after filtering, so MaxResults counts matches. Contacts of an
                // unknown type still use up slots here and are dropped during conversion, so fewer
                // items can come back; a MaxResults of 0 gives an empty result.
                results = results.Take(MaxResults);

                Logger.Log($"{nameof(DynamicsNavisionAddressProvider)}: {"Query successfull"}", Category.Info, Priority.Medium);
                // Where and Take are deferred and run only while ConvertToContactList enumerates
                // them, so errors raised while filtering are still caught below.
                RaiseSearchResult(ConvertToContactList(results));
            }
            catch (Exception ex)
            {
                Logger.Log($"{nameof(DynamicsNavisionAddressProvider)} search exception: {ex}", Category.Exception, Priority.Medium);
                // The full exception goes only to the log; subscribers receive a generic resource
                // message.
                RaiseErrorResult(Resource.SearchErrorNotKnown);
            }

            // Reached after both success and the catch, so each search that gets past the
            // parameter check ends with EndSearchEvent.
            RaiseEndSearch();
        }

        #endregion Overrides of BaseAddressSearchProvider

        #region Helper methods

        private bool CheckServiceAvailability()
        {
            Logger.Log($"{nameof(DynamicsNavisionAddressProvider)}: Checking service availability for company '{CompanyName}' ({Uri})...", Category.Info, Priority.Medium);
            try
            {
                // A string that fails this check returns false before any context is built or
                // request sent.
                if (!System.Uri.IsWellFormedUriString(Uri, UriKind.RelativeOrAbsolute))
                {
                    Logger.Log($"{nameof(DynamicsNavisionAddressProvider)}: Bad configuration values", Category.Info, Priority.Medium);
                    return false;
                }
                var ctx = new NAV(new Uri(Uri))
                {
                    Credentials = GetCredentials()
                };

                var results = ctx.CreateQuery<ContactsJalneTro>("ContactsJalneTro").AddQueryOption("company", CompanyName).Execute() as IEnumerable<ContactsJalneTro>;
                // Availability means the feed answered and returned at least one contact for the
                // company, so a company with no contacts reports false.
                var available = results.Any();
                Logger.Log($"{nameof(DynamicsNavisionAddressProvider)}: Successfully connected to OData source '{Uri}'", Category.Info, Priority.Medium);
                return available;
            }
            catch (Exception ex)
            {
                // Connection, authentication and parsing failures are logged as warnings and
                // reported as unavailable instead of being thrown.
                Logger.Log(ex.ToString(), Category.Warn, Priority.Medium);
                return false;
            }
        }

        private List<ContactItem> ConvertToContactList(IEnumerable<ContactsJalneTro> contacts)
        {
            var items = new List<ContactItem>();
            // A null sequence yields an empty list, which is then raised as an empty search
            // result.
            if (contacts == null)
            {
                return items;
            }

            foreach (var c in contacts)
            {
                // Dumps each contact at debug level before it is mapped.
                Logger.Log($"{nameof(DynamicsNavisionAddressProvider)}: Converting contact\n{c.ToDump()}", Category.Debug, Priority.Low);

                var contact = new ContactItem()
                {
                    Id = c.No,
                };

                // The type string is compared exactly and case-sensitively; only "Company" and
                // "Person" produce items.
                switch (c.Type)
                {
                    case "Company":
                        contact.AddressType = AddressTypEnum.CompanyData;
                        contact.ContactViewOptions.AddressType = AddressTypeEnum.Business;
                        contact.ContactViewOptions.SalutationView = false;
                        contact.ContactViewOptions.SalutationSeparatetLine = false;

                        // Name and Name_2 become two lines of the company name, and street, city,
                        // post code and country code map the same way as for persons below.
                        contact.Company = new Company()
                        {
                            CompanyName = new MultiLineText()
                            {
                                Lines = { c.Name, c.Name_2 }
                            },
                            Address = new Address()
                            {
                                City = new City()
                                {
                                    Name = c.City,
                                    ZipCode = c.Post_Code
                                },
                                Country = new Country()
                                {
                                    ShortCode = c.Country_Region_Code
                                },
                                Street = c.Address,
                            },
                            Communication = new List<CompanyCommunication>()
                        };

                        // Communication entries are added only for non-empty values, in the fixed
                        // order phone, mobile, e-mail, fax and home page, using the company-wide
                        // types.
                        if (!string.IsNullOrEmpty(c.Phone_No))
                        {
                            contact.Company.Communication.Add(new CompanyCommunication()
                            {
                                Type = CompanyCommunicationTypeEnum.Phone_central,
                                Value = c.Phone_No,
                            });
                        }

                        if (!string.IsNullOrEmpty(c.Mobile_Phone_No))
                        {
                            contact.Company.Communication.Add(new CompanyCommunication()
                            {
                                Type = CompanyCommunicationTypeEnum.Mobile,
                                Value = c.Mobile_Phone_No,
                            });
                        }

                        if (!string.IsNullOrEmpty(c.E_Mail))
                        {
                            contact.Company.Communication.Add(new CompanyCommunication()
                            {
                                Type = CompanyCommunicationTypeEnum.Email_central,
                                Value = c.E_Mail,
                            });
                        }

                        if (!string.IsNullOrEmpty(c.Fax_No))
                        {
                            contact.Company.Communication.Add(new CompanyCommunication()
                            {
                                Type = CompanyCommunicationTypeEnum.Fax_central,
                                Value = c.Fax_No,
                            });
                        }

                        if (!string.IsNullOrEmpty(c.Home_Page))
                        {
                            contact.Company.Communication.Add(new CompanyCommunication()
                            {
                                Type = CompanyCommunicationTypeEnum.Homepage,
                                Value = c.Home_Page,
                            });
                        }

                        break;

                    case "Person":
                        contact.AddressType = AddressTypEnum.PersonData;
                        contact.ContactViewOptions.AddressType = AddressTypeEnum.Private;

                        // For persons, Name becomes the last name and Name_2 the second name;
                        // Middle_Name and Surname are searched but not copied.
                        contact.Person = new Person()
                        {
                            FirstName = c.First_Name,
                            LastName = c.Name,
                            SecondName = c.Name_2,
                            Address = new Address()
                            {
                                City = new City()
                                {
                                    Name = c.City,
                                    ZipCode = c.Post_Code
                                },
                                Country = new Country()
                                {
                                    ShortCode = c.Country_Region_Code
                                },
                                Street = c.Address,
                            },
                            Communication = new List<PersonCommunication>()
                        };

                        // This is the same order and the same emptiness checks as for companies,
                        // but with the person communication types.
                        if (!string.IsNullOrEmpty(c.Phone_No))
                        {
                            contact.Person.Communication.Add(new PersonCommunication()
                            {
                                Type = PersonCommunicationTypeEnum.Phone_direct,
                                Value = c.Phone_No,
                            });
                        }

                        if (!string.IsNullOrEmpty(c.Mobile_Phone_No))
                        {
                            contact.Person.Communication.Add(new PersonCommunication()
                            {
                                Type = PersonCommunicationTypeEnum.Mobile,
                                Value = c.Mobile_Phone_No,
                            });
                        }

                        if (!string.IsNullOrEmpty(c.E_Mail))
                        {
                            contact.Person.Communication.Add(new PersonCommunication()
                            {
                                Type = PersonCommunicationTypeEnum.Email_direct,
                                Value = c.E_Mail,
                            });
                        }

                        if (!string.IsNullOrEmpty(c.Fax_No))
                        {
                            contact.Person.Communication.Add(new PersonCommunication()
                            {
                                Type = PersonCommunicationTypeEnum.Fax_direct,
                                Value = c.Fax_No,
                            });
                        }

                        if (!string.IsNullOrEmpty(c.Home_Page))
                        {
                            contact.Person.Communication.Add(new PersonCommunication()
                            {
                                Type = PersonCommunicationTypeEnum.Homepage,
                                Value = c.Home_Page,
                            });
                        }

                        break;

                    default:
                        Logger.Log($"{nameof(DynamicsNavisionAddressProvider)}: Unknown contact type '{c.Type}'", Category.Warn, Priority.Medium);
                        // This continue applies to the foreach, so items.Add is skipped and the
                        // contact is dropped after the warning.
                        continue; // invalid contact
                }

                items.Add(contact);
            }

            return items;
        }

        private ICredentials GetCredentials()
        {
            // The unprotected key lives only inside this using block. The conditional, including
            // all three decryptions, is evaluated before disposal, and the key is fetched even
            // when default credentials are returned.
            using (var symmetricKey = KeyContainerEx.SymmetricKey.GetUnprotected())
            {
                // An empty UserName returns the process's default credentials, and Password and
                // Domain are then not decrypted.
                return string.IsNullOrEmpty(UserName)
                    ? CredentialCache.DefaultCredentials
                    : new NetworkCredential
                    {
                        UserName = Secure.DecryptSecretString(symmetricKey, UserName),
                        Password = Secure.DecryptSecretString(symmetricKey, Password),
                        Domain = Secure.DecryptSecretString(symmetricKey, Domain),
                    };
            }
        }

        #endregion Helper methods
    }
}
