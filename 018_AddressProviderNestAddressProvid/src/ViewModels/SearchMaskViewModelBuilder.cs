/*
 * Runs the provider's searches: it creates the view model bound to Search and CanSearch, and turns
 * the entered parameters into a FindSubjektKontaktpersonRequest. The request is sent through a
 * NestClient built from decrypted settings. Each result entry becomes a ContactItem through the
 * configured mapping, or through the embedded DefaultMapping.xml when none is configured. Search
 * reports begin, then either results or the error message, and then end, all through the
 * provider's Raise methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using AddressProvider.NestAddressProvider.Client;
using Microsoft.Practices.Prism.Logging;
using JalneTro.Core.AddressProviders;
using JalneTro.Extensions.AddressProvider.Contact;
using JalneTro.Scripting.Mapping;
using JalneTro.Scripting.Mapping.Sources;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Helper;
using BasisService2018 = AddressProvider.NestAddressProvider.BasisService2018;

namespace AddressProvider.NestAddressProvider.ViewModels
{
    internal class SearchMaskViewModelBuilder
    {
        private NestAddressProvider _provider;

        /// <summary>
        /// Gets or sets the generic search mask view model.
        /// </summary>
        /// <value>
        /// The generic search mask view model.
        /// </value>
        public GenericSearchMaskViewModel GenericViewModel { get; set; }

        public SearchMaskViewModelBuilder(NestAddressProvider provider)
        {
            _provider = provider;
            // The view model gets Search and CanSearch as delegates, so the search is started from
            // the mask.
            GenericViewModel = new GenericSearchMaskViewModel(_provider, Search, CanSearch);
        }

        internal bool CanSearch()
        {
            // Any named parameter with a non-null value enables the search, even an empty string.
            // Search then drops values whose string form is empty.
            return GenericViewModel.SearchParameters.Any(x => x.Value != null && !string.IsNullOrEmpty(x.Name));
        }

        internal void Search()
        {
            if (!CanSearch())
            {
                return;
            }
            _provider.RaiseBeginSearch();

            // Keeps each named parameter whose value's string form is not empty. For example, an
            // unchecked boolean gives "False" and is kept.
            var searchedParameters =
                GenericViewModel.SearchParameters.Where(
                    searchParameter =>
                    !string.IsNullOrEmpty(searchParameter.Value?.ToString()) &
                    !string.IsNullOrEmpty(searchParameter.Name)).ToList();

            try
            {
                // The client is disposed when the call and the conversion have finished, whether
                // they succeed or throw.
                using (var client = GetClient())
                {
                    var searchParameter = new BasisService2018.FindSubjektKontaktpersonRequest();
                    // Each request field is looked up by name in the filtered list. A parameter
                    // that is missing or empty leaves its field null.
                    searchParameter.Vorname = GetStringFromParameter(searchedParameters, "Vorname");
                    searchParameter.Name = GetStringFromParameter(searchedParameters, "Name");
                    searchParameter.Geburtsdatum = GetDateTimeFromParameter(searchedParameters, "Geburtsdatum");
                    searchParameter.ID_Subjekt = GetIntFromParameter(searchedParameters, "ID_Subjekt");
                    searchParameter.StrasseHaus = GetStringFromParameter(searchedParameters, "StrasseHaus");

                    if (_provider.IsNestVersion2018)
                    {
                        searchParameter.PLZ = GetStringFromParameter(searchedParameters, "PLZ");
                        searchParameter.Ortsname = GetStringFromParameter(searchedParameters, "Ortsname");
                        // A missing or non-bool AlleAdressarten value falls back to the provider
                        // default. The result is sent as 1 for true and 0 for false.
                        searchParameter.AlleAdressarten = GetIntParameterFromBool(GetBoolFromParameter(searchedParameters, "AlleAdressarten") ?? _provider.AlleAdressartenDefault);
                    }

                    // In debug mode, the request and the response are logged as XML at Info level.
                    if (_provider.Properties.Debug)
                    {
                        var serializedSearchParameter = Serialize(searchParameter);
                        _provider.Logger.Log($"NestAddressProvider: Request (logged because NestAddressProvider is in debug mode):\r\n{serializedSearchParameter}", Category.Info, Priority.Low);
                    }

                    var searchResult = client.FindSubjektKontaktperson(searchParameter);

                    if (_provider.Properties.Debug)
                    {
                        var serializedSearchResult = Serialize(searchResult);
                        _provider.Logger.Log($"NestAddressProvider: Response (logged because NestAddressProvider is in debug mode):\r\n{serializedSearchResult}", Category.Info, Priority.Low);
                    }

                    var searchResultList = ConvertToContactList(searchResult);
                    _provider.RaiseSearchResult(searchResultList);
                }
            }
            catch (Exception ex)
            {
                // The log receives the whole message stack, but subscribers to the error event get
                // only ex.Message.
                _provider.Logger.Log($"NestAddressProvider: Error occurred while searching: {ex.ToMessageStack()}", Category.Exception, Priority.Medium);
                _provider.RaiseErrorResult(ex.Message);
            }

            // Reached after both success and a caught exception, so end follows begin on both
            // paths.
            _provider.RaiseEndSearch();
        }

        private NestClient GetClient()
        {
            // The symmetric key stays unprotected only inside this block, where all three settings
            // are decrypted and the client is built.
            using (var unprotected = KeyContainerEx.SymmetricKey.GetUnprotected())
            {
                return new NestClient(JalneTro.Security.Cryptography.Secure.DecryptSecretString(unprotected, _provider.Uri), JalneTro.Security.Cryptography.Secure.DecryptSecretString(unprotected, _provider.UserName), JalneTro.Security.Cryptography.Secure.DecryptSecretString(unprotected, _provider.Password));
            }
        }

        internal List<ContactItem> ConvertToContactList(BasisService2018.SubjektKontaktpersonListenEintrag[] searchResults)
        {
            var mapping = _provider.Properties.Mapping;

            // With no configured mapping, the embedded resource named after the provider's
            // namespace plus ".ViewModels.DefaultMapping.xml" is loaded and wrapped in a "wrapper"
            // element for GetMapping.
            if (mapping == null)
            {
                if (_provider.Properties.Debug)
                {
                    _provider.Logger.Log("NestAddressProvider: No mapping is provided in the configuration. Use hard-coded default mapping.", Category.Warn, Priority.Medium);
                }

                XElement defaultMapping;

                using (Stream defaultMappingData =
                       System.Reflection
                           .Assembly
                           .GetExecutingAssembly()
                           .GetManifestResourceStream(typeof(NestAddressProvider).Namespace + ".ViewModels.DefaultMapping.xml"))
                {
                    defaultMapping = XElement.Load(defaultMappingData);
                }

                mapping =
                    AddressSearchQueryEx
                        .GetMapping(
                            new XElement("wrapper", defaultMapping));
            }

            var result = new List<ContactItem>();

            // An empty array gives an empty list. A null array throws in foreach, and Search
            // catches that and reports it as an error.
            foreach (var searchResult in searchResults)
            {
                // Each entry is flattened into a dictionary source, and the parsed mapping fills a
                // new ContactItem that starts with an empty Labels list.
                var source = new DictionarySource(searchResult.ToDictionary<object>(x => x));
                var contactItem = new ContactItem {Labels = new List<int>()};

                Mapper.Map(Mapper.ToParsedMapping(mapping), source, contactItem, ContactMapping.ContactMapFunction);

                result.Add(contactItem);
            }

            return result;
        }

        /// <summary>
        /// Returns null when no single parameter matches or when the Value is not a string.
        /// Otherwise the text is trimmed, so " Meier " becomes "Meier".
        /// </summary>
        private string GetStringFromParameter(List<JalneTro.Extensions.AddressProvider.SearchParameter> searchParameters, string parameterName)
        {
            var searchParameter = FindSearchParameter(searchParameters, parameterName);

            if (searchParameter == null)
            {
                return null;
            }

            return (searchParameter?.Value as string)?.Trim();
        }

        /// <summary>
        /// Works on the trimmed string, so " 42 " gives 42. Text such as "12a", or a missing
        /// parameter, logs at Info and gives null.
        /// </summary>
        private int? GetIntFromParameter(List<JalneTro.Extensions.AddressProvider.SearchParameter> searchParameters, string parameterName)
        {
            int? result = null;

            var value = GetStringFromParameter(searchParameters, parameterName);

            if (int.TryParse(value, out int resultValue))
            {
                result = resultValue;
            }
            else
            {
                _provider.Logger.Log($"NestAddressProvider: Can not parse '{value}' to integer (parameter name: '{parameterName}'). Continuing without a value.", Category.Info, Priority.Medium);
            }

            return result;
        }

        private int GetIntParameterFromBool(bool boolValue)
        {
            return boolValue ? 1 : 0;
        }

        /// <summary>
        /// Only a Value that really is a bool is taken. The string "true" gives null and a log
        /// entry.
        /// </summary>
        private bool? GetBoolFromParameter(List<JalneTro.Extensions.AddressProvider.SearchParameter> searchParameters, string parameterName)
        {
            bool? result = null;

            var searchParameter = FindSearchParameter(searchParameters, parameterName);

            if (searchParameter == null)
            {
                return null;
            }

            var searchParameterValue = searchParameter?.Value;

            if (searchParameterValue is bool booleanValue)
            {
                result = booleanValue;
            }
            else
            {
                _provider.Logger.Log($"NestAddressProvider: Expected boolean but found '{searchParameter?.Value}' of type {searchParameter?.Value?.GetType()} (parameter name: '{parameterName}'). Continuing without a value.", Category.Info, Priority.Medium);
            }

            return result;
        }

        /// <summary>
        /// Only a Value that really is a DateTime is taken. Anything else gives null and a log
        /// entry.
        /// </summary>
        private DateTime? GetDateTimeFromParameter(List<JalneTro.Extensions.AddressProvider.SearchParameter> searchParameters, string parameterName)
        {
            DateTime? result = null;

            var searchParameter = FindSearchParameter(searchParameters, parameterName);

            if (searchParameter == null)
            {
                return null;
            }

            var searchParameterValue = searchParameter?.Value;

            if (searchParameterValue is DateTime dateTimeValue)
            {
                result = dateTimeValue;
            }
            else
            {
                _provider.Logger.Log($"NestAddressProvider: Expected DateTime but found '{searchParameter?.Value}' of type {searchParameter?.Value?.GetType()} (parameter name: '{parameterName}'). Continuing without a value.", Category.Info, Priority.Medium);
            }

            return result;
        }

        /// <summary>
        /// A parameter with Fields matches when any of its field names equals parameterName; one
        /// without Fields matches by Name. No match, or more than one, gives null.
        /// </summary>
        private JalneTro.Extensions.AddressProvider.SearchParameter FindSearchParameter(List<JalneTro.Extensions.AddressProvider.SearchParameter> searchParameters, string parameterName)
        {
            var searchParameterResult = searchParameters.Where(param =>
            {
                return !param.Fields.Any() ? param.Name == parameterName : param.Fields.Any(fieldname => fieldname == parameterName);
            });

            if (searchParameterResult.Count() > 1)
            {
                _provider.Logger.Log($"NestAddressProvider: Found multiple search parameter fields with the name '{parameterName}'. Continuing without a value.", Category.Info, Priority.Medium);
                return null;
            }

            if (searchParameterResult.Count() != 1)
            {
                _provider.Logger.Log($"NestAddressProvider: Can not find search parameter field with the name '{parameterName}'. The search parameter field is either empty or not configured. Continuing without a value.", Category.Info, Priority.Medium);
                return null;
            }

            return searchParameterResult.Single();
        }

        /// <summary>
        /// Returns the XmlSerializer output for type T as a string, for use in debug logging.
        /// </summary>
        private static string Serialize<T>(T objectToSerialize)
        {
            var xmlSerializer = new XmlSerializer(typeof(T));

            using (var stream = new StringWriter())
            using (var writer = XmlWriter.Create(stream))
            {
                xmlSerializer.Serialize(stream, objectToSerialize);

                return stream.ToString();
            }
        }
    }
}
