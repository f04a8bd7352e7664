/*
 * Prepares recipient data for document templates. When a template is created, it reads the module
 * configuration and turns the contact list passed in the creation arguments into contacts with
 * salutations, greetings, country names and address types. It then writes them to the template's
 * custom XML parts. Execute drives the flow: it builds salutation and greeting providers from the
 * configuration, then calls GetContactListFromArguments to deserialize and complete the contacts,
 * UpdateConfiguration to apply settings, and UpdateDocumentPart to fill the "Contact" section
 * through FillCustomContentSection. UpdateConfiguration stores settings in instance properties
 * that later steps read, so it must run before those steps. Most format errors become warnings or
 * infos in the returned ExecutionResult instead of exceptions.
 */
namespace JalneTro.Server.RecipientAddresses
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Linq;
    using System.Xml.Linq;

    using Microsoft.Practices.Prism.MefExtensions.Modularity;

    using JalneTro.DocumentEngine.Documents.Excel;
    using JalneTro.DocumentEngine.Documents.Outlook;
    using JalneTro.DocumentEngine.Documents.PowerPoint;
    using JalneTro.DocumentEngine.Documents.Word;
    using JalneTro.DocumentEngine.Pipeline.Infrastructure;
    using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
    using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
    using JalneTro.Security.Cryptography;
    using JalneTro.Server.RecipientAddresses.AddressParser;
    using JalneTro.Server.RecipientAddresses.AddressParser.ML;
    using JalneTro.Server.RecipientAddresses.ResourceProviders;
    using JalneTro.Server.RecipientAddresses.Resources;
    using JalneTro.Shared;
    using JalneTro.Shared.Connect.Wizard;
    using JalneTro.Shared.Contact;
    using JalneTro.Shared.Converter;
    using JalneTro.Shared.Document;
    using JalneTro.Shared.DocumentFunction;
    using JalneTro.Shared.Helper;
    using JalneTro.Shared.NetStandard.Infrastructure;
    using JalneTro.Shared.Utilities;
    using System.Globalization;
    using System.Threading;
    using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
    using Configuration = JalneTro.Shared.DocumentFunction.Configuration;
    using Person = JalneTro.Shared.Contact.Person;
    using Address = JalneTro.Shared.Contact.Address;

    /// <summary>
    ///     Recipient Functions FunctionModule
    /// </summary>
    [ModuleExport("Server.RecipientAddresses", typeof(IServerFunctionModule))]
    [Export(typeof(IServerFunctionModule))]
    public class RecipientAddressesModule : BaseRecipientDocumentFunctionModule, IServerFunctionModule
    {
        /// <summary>
        ///     The module name
        /// </summary>
        public const string ModuleName = "RecipientAddresses";

        /// <summary>
        /// Serves both as the XML element name looked up in the connector arguments and as the key
        /// of the extended field stored on each contact, so renaming it changes the input format
        /// and the stored data at once.
        /// </summary>
        public const string DetailsColumnMappingKey = "DetailsColumnMapping";

        /// <summary>
        ///     Gets the configuration schema location.
        /// </summary>
        public override string ConfigurationSchema
        {
            // Loads the XSD embedded in this assembly by its full resource name; the name must
            // match the embedded file exactly, or the schema is not found.
            get { return GetDefaultConfigurationFromResource("JalneTro.Server.RecipientAddresses.Configuration.schema.xsd", false, typeof(RecipientAddressesModule)); }
        }

        /// <summary>
        ///     Gets the function module Id
        /// </summary>
        public override Guid Id => Guid.Parse("b9e8ec94-bec0-418a-b985-c565ac3bec23");

        /// <summary>
        ///     Gets the name of this function module.
        /// </summary>
        public override string Name
        {
            get { return ModuleName; }
        }

        /// <summary>
        ///     Gets the display name.
        /// </summary>
        public override string DisplayName
        {
            get { return Resources.Resources.DisplayName; }
        }

        /// <summary>
        ///     Gets the Font Awesome icon Code as integer
        /// </summary>
        public override int FontAwesomeIcon
        {
            // The icon is given as its numeric code point, not as a name.
            get { return 61912; }
        }

        /// <summary>
        ///     Gets the description.
        /// </summary>
        public override string Description
        {
            get { return Resources.Resources.Description; }
        }

        /// <summary>
        /// 	Gets the version.
        /// </summary>
        public override string Version {
            get { return "1.0"; }
        }

        /// <summary>
        ///     Gets the meta template ids on which this function module works.
        /// </summary>
        public override Guid[] MetaTemplateIds
        {
            get
            {
                // Lists ten template kinds across Word, Excel, PowerPoint and Outlook; adding or
                // removing an id here changes which meta templates this module declares support
                // for.
                return new[] { WordLayoutTemplate.ID, WordTemplate.ID, WordVirtualTemplate.ID, WordLabelTemplate.ID, WordCampaignTemplate.ID, WordAddressCoverTemplate.ID, ExcelTemplate.ID, PowerPointTemplate.ID, OutlookMessageTemplate.ID, OutlookSignatureTemplate.ID };
            }
        }

        /// <summary>
        ///     Gets the default configuration.
        /// </summary>
        public override string DefaultConfiguration
        {
            // Uses the same resource loading as ConfigurationSchema but for the default
            // configuration XML, and passes true where the schema passes false.
            get { return GetDefaultConfigurationFromResource("JalneTro.Server.RecipientAddresses.Configuration.defaultconfig.xml", true, typeof(RecipientAddressesModule)); }
        }

        /// <summary>
        /// Set on every UpdateConfiguration call and false unless the element parses as true. It
        /// decides which attribute gives the custom country display names and which country list
        /// SetCountryNameByCountryCode uses.
        /// </summary>
        protected bool UseEnglishCountryNames { get; private set; }

        /// <summary>
        /// Nullable, so null means no valid CapitalizedCities value has been read yet. A missing or
        /// unparsable element leaves the previous value in place.
        /// </summary>
        protected bool? CapitalizedCitiesDefault { get; private set; }

        /// <summary>
        /// Follows the same rule as CapitalizedCitiesDefault, but for the SalutationOnSeparateLine
        /// element.
        /// </summary>
        protected bool? SalutationOnSeparateLineDefault { get; private set; }

        /// <summary>
        /// Rebuilt as a new list on each UpdateConfiguration call and passed to the contact reader
        /// for country-name lookup; it is null until the first call.
        /// </summary>
        protected List<CountryField> CustomCountries { get; private set; }

        /// <summary>
        ///     Executes the specified command in this function module.
        /// </summary>
        public override ExecutionResult Execute(
                TemplatePipeline.CreationContext context, TemplatePipeline.ContentContainer content,
                string configuration)
        {
            var command = GetCommand(context);

            ExecutionResult result = ExecutionResult.OK();

            // A missing command is not treated as an error: the result stays OK and only a trace
            // warning is written.
            if (command == null)
            {
                Trace.TraceWarning(Name + ": Missing command");

                return result;
            }

            switch (command)
            {
                // All three commands share one path that reads the configuration and contacts and
                // rewrites the document and contacts parts.
                case "InitialData":
                case "SilentInitialData":
                case "DesignData":
                    {
                        // Both parts read from this store are edited as objects, written back into
                        // the same store, and the store is then handed back to content at the end
                        // of this case.
                        var customXmlStore = content.GetCurrentTemplateData<ICustomXmlStore>(true);
                        var documentPart = customXmlStore.GetCustomXmlPart<JalneTroDocumentPart>();
                        // Sections are created before UpdateDocumentPart looks up or adds the
                        // Contact section.
                        documentPart.CreateSections();

                        var contactsPart = customXmlStore.GetCustomXmlPart<JalneTroContactsPart>();

                        // Warnings from reading the configuration are merged into result, and the
                        // returned Configuration drives every later step in this case.
                        var readConfiguration =
                            result.MergeAndReturnValue(
                                this.CreateConfiguration(GetCurrentConfiguration(configuration), false), "");
                        // The three providers are built once and handed to
                        // GetContactListFromArguments, which reads their lists to fill in default
                        // salutations and greetings.
                        var salutationsProvider = new SalutationsProvider(GetSalutationsConfiguration(readConfiguration));
                        var letterSalutationsProvider =
                            new LetterSalutationsProvider(GetLetterSalutationsConfiguration(readConfiguration));
                        var greetingFormulaProvider =
                            new GreetingFormulaProvider(GetGreetingFormulasConfiguration(readConfiguration));

                        var defaultcountryElement =
                            readConfiguration.Xml.Descendants("DefaultCountryCode").FirstOrDefault();
                        // An empty string is passed to the parser when DefaultCountryCode is
                        // absent. The "CH" fallback in UpdateConfiguration does not affect parsing.
                        string countr = defaultcountryElement != null ? defaultcountryElement.Value : "";

                        // Country settings are read before the contacts, so they are localized
                        // with the current configuration. Warnings are merged by the later call.
                        this.UpdateConfiguration(readConfiguration, contactsPart);

                        // Arguments are looked up under a key made of "Arguments_" followed by
                        // this module's Id, so changing Id changes where the contact list is
                        // found.
                        var contactList =
                            result.MergeAndReturnValue(
                                GetContactListFromArguments(
                                        ((ServiceContainer)context).GetService<XElement>(
                                            $"Arguments_{this.Id}"), salutationsProvider, letterSalutationsProvider,
                                        greetingFormulaProvider, this.CustomCountries, this.UseEnglishCountryNames,
                                        documentPart.LCID, countr),
                                "");

                        // contactList is null when there are no arguments, no ContactList element,
                        // no contacts, or a failed deserialization; contactsPart then keeps only
                        // the contacts it already held.
                        if (contactList != null)
                        {
                            // Appends rather than replaces, so contacts already stored in the part
                            // stay ahead of the new ones.
                            contactsPart.Contacts.AddRange(contactList.ContactItems);
                        }

                        // UpdateConfiguration runs again after the contacts have been read, so the
                        // preferred selection applies to them. It also sets IsMultiLetter and
                        // the preferred selection that UpdateDocumentPart depends on, so it must
                        // stay before that call.
                        result += this.UpdateConfiguration(readConfiguration, contactsPart);
                        // Fills the Contact section from the selected contact alone or from all
                        // contacts, depending on IsMultiLetter.
                        UpdateDocumentPart(documentPart, contactsPart, readConfiguration);

                        documentPart.CreateContent();

                        // The edits above were made on the part objects; these calls store them in
                        // customXmlStore, and SetCurrentTemplateData then hands the store back to
                        // content.
                        customXmlStore.UpdateOrCreateCustomXmlPart(documentPart);
                        customXmlStore.UpdateOrCreateCustomXmlPart(contactsPart);

                        content.SetCurrentTemplateData(customXmlStore);

                        break;
                    }

                // Other commands return OK with only a trace line.
                default:
                    Trace.WriteLine(Name + ": Command '" + command + "' not handled");
                    break;
            }

            return result;
        }

        /// <summary>
        /// Adds the mapping only when the contact has no entry with this key yet, so a mapping
        /// already on the contact wins and repeated calls add no duplicate.
        /// </summary>
        public static void UpdateDetailsColumnMapping(ContactItem contact, string mapping)
        {
            if (contact.ExtendentFields.Any(y => y.Key == DetailsColumnMappingKey))
            {
                return;
            }

            contact.ExtendentFields.Add(new ExtendentFieldItem { Key = DetailsColumnMappingKey, Value = mapping });

        }
        /// <summary>
        /// Applies each setting in its own try block, so one malformed value adds a warning while
        /// the rest are still applied; it writes to contactsPart and to this module's properties.
        /// </summary>
        protected ExecutionResult UpdateConfiguration(Configuration configuration, JalneTroContactsPart contactsPart)
        {
            ExecutionResult result = ExecutionResult.OK();
            // Returns early before any property is touched, so values from an earlier call stay as
            // they were.
            if (configuration == null)
            {
                return result.AddWarning(
                        "Configuration is null", "Configuration is null");
            }

            XElement xml;

            /*IsMultiLetter*/
            try
            {

                xml = configuration.Xml.Descendants("IsMultiLetter").FirstOrDefault();

                if (xml != null)
                {
                    // bool.Parse accepts only "true" or "false", ignoring case and surrounding
                    // whitespace. A value such as "yes" throws and becomes the warning below,
                    // leaving IsMultiLetter unchanged.
                    contactsPart.IsMultiLetter = bool.Parse(xml.Value);
                }
            }
            catch (Exception)
            {
                const string message = "IsMultiLetter - Wrong configuration format";

                result.AddWarning(message, message);
            }

            /*MaxContacts*/
            try
            {
                xml = configuration.Xml.Descendants("MaxContacts").FirstOrDefault();

                if (xml != null)
                {
                    // int.Parse throws on text such as "abc" or on a number above int.MaxValue;
                    // the catch turns that into a warning and MaxContacts stays unchanged.
                    contactsPart.MaxContacts = int.Parse(xml.Value);
                }
            }
            catch (Exception)
            {
                const string message = "MaxContacts - Wrong configuration format";

                result.AddWarning(message, message);
            }

            /*UseEnglishCountryNames*/
            try
            {
                xml = configuration.Xml.Descendants("UseEnglishCountryNames").FirstOrDefault();

                var useEnglishCountryNamesEstimated = false;

                // Unlike IsMultiLetter, this uses TryParse, so a missing or unparsable value
                // quietly gives false instead of a warning; "yes" yields false.
                this.UseEnglishCountryNames = xml != null && bool.TryParse(xml.Value, out useEnglishCountryNamesEstimated) &&
                                        useEnglishCountryNamesEstimated;
            }
            catch (Exception)
            {
                const string message = "UseEnglishCountryNames - Wrong configuration format";

                result.AddWarning(message, message);
            }

            /*PreferredRecipientId*/
            try
            {
                XElement xmlElement = configuration.Xml.Descendants("PreferredRecipientId")
                        .FirstOrDefault();
                // Only a non-empty id changes the selection. Every contact is then reset: the one
                // with the matching id becomes selected and all others unselected. If no id
                // matches, none stays selected and UpdateDocumentPart falls back to the first
                // contact.
                if (xmlElement != null && !string.IsNullOrEmpty(xmlElement.Value))
                {
                    foreach (ContactItem ci in contactsPart.Contacts)
                    {
                        ci.Selected = ci.Id == xmlElement.Value;
                    }
                }
            }
            catch (Exception)
            {
                const string message = "PreferredRecipientId - Wrong configuration format";

                result.AddWarning(message, message);
            }

            /*CapitalizedCities*/
            try
            {
                xml = configuration.Xml.Descendants("CapitalizedCities").FirstOrDefault();

                var capitalizedCitiesEvaluated = false;

                // A missing or unparsable value keeps the previous CapitalizedCitiesDefault, so
                // once set it never goes back to null.
                if (xml != null && bool.TryParse(xml.Value, out capitalizedCitiesEvaluated))
                {
                    CapitalizedCitiesDefault = capitalizedCitiesEvaluated;
                }
            }
            catch (Exception)
            {
                const string message = "CapitalizedCities - Wrong configuration format";

                result.AddWarning(message, message);
                Trace.TraceInformation("Wrong configuration format CapitalizedCities");
            }

            /*Salutation*/
            try
            {
                xml = configuration.Xml.Descendants("SalutationOnSeparateLine").FirstOrDefault();

                bool salutationOnSeparateLine = false;

                // As with CapitalizedCities, an invalid or missing value keeps the earlier
                // default.
                if (xml != null && bool.TryParse(xml.Value, out salutationOnSeparateLine))
                {
                    SalutationOnSeparateLineDefault = salutationOnSeparateLine;
                }
            }
            catch (Exception)
            {
                const string message = "SalutationOnSeparateLine - Wrong configuration format";

                result.AddWarning(message, message);
                Trace.TraceInformation("Wrong configuration format SalutationOnSeparateLine");
            }

            // Unlike the blocks above, this one checks Xml for null and has no catch; with a null
            // Xml both codes keep their earlier values.
            if (configuration.Xml != null)
            {
                var defaultCountryXml = configuration.Xml.Descendants("DefaultCountryCode").FirstOrDefault();
                if (defaultCountryXml != null)
                {
                    // An empty element yields an empty code, not "CH"; the fallback applies only
                    // when the element is absent.
                    DefaultCountryCode = defaultCountryXml.Value;
                }
                else
                {
                    DefaultCountryCode = "CH";
                }

                var defaultLanguageXml = configuration.Xml.Descendants("DefaultLanguageCode").FirstOrDefault();
                if (defaultLanguageXml != null)
                {
                    DefaultLanguageCode = defaultLanguageXml.Value;
                }
                else
                {
                    // As with the country code, "DE" is used only when the element is absent.
                    DefaultLanguageCode = "DE";
                }
            }

            try
            {
                // Reset before reading so countries from an earlier call never remain; if the
                // CustomCountries element is missing, the list ends up empty.
                this.CustomCountries = new List<CountryField>();
                var customCountries = configuration.Xml.Descendants("CustomCountries").FirstOrDefault();

                if (customCountries != null)
                {
                    // Descendants finds CustomCountry elements at any depth below CustomCountries,
                    // not just direct children.
                    foreach (var customCountry in customCountries.Descendants("CustomCountry"))
                    {
                        // All three attributes are required even though only one of the two names
                        // is used; for example, an entry with ISO and Name but no EnglishName is
                        // skipped with a trace warning.
                        if (!customCountry.HasAttributes ||
                            customCountry.Attribute("EnglishName") == null ||
                            customCountry.Attribute("Name") == null ||
                            customCountry.Attribute("ISO") == null)
                        {
                            Trace.TraceWarning("Couldn't load customCountry, because one or more attributes are missing: " + customCountry.ToString());
                            continue;
                        }

                        CountryField parseCountry = new CountryField();
                        // Depends on UseEnglishCountryNames, which is set earlier in this same
                        // call, so the two blocks must keep this order. Id and Name both take the
                        // ISO code; only DisplayName differs.
                        if (this.UseEnglishCountryNames)
                        {
                            parseCountry.DisplayName = customCountry.Attribute("EnglishName").Value;
                            parseCountry.Id = customCountry.Attribute("ISO").Value;
                            parseCountry.Name = customCountry.Attribute("ISO").Value;
                        }
                        else
                        {
                            parseCountry.DisplayName = customCountry.Attribute("Name").Value;
                            parseCountry.Id = customCountry.Attribute("ISO").Value;
                            parseCountry.Name = customCountry.Attribute("ISO").Value;
                        }

                        this.CustomCountries.Add(parseCountry);
                    }
                }
            }
            catch (Exception)
            {
                const string message = "CustomCountries - Wrong configuration format";
                result.AddWarning(message, message);
            }

            return result;
        }

        public string DefaultLanguageCode { get; set; }

        public string DefaultCountryCode { get; set; }

        private static bool FemaleMaleIsConfigured(IEnumerable<Salutation> LetterSalutations,
                                                   IEnumerable<Salutation> Salutations)
        {
            return RecipientAddressesModule.EvaluateFemaleMaleIsConfigured(LetterSalutations, Salutations);
        }

        public static bool EvaluateFemaleMaleIsConfigured(IEnumerable<Salutation> LetterSalutations,
            IEnumerable<Salutation> Salutations)
        {
            // Both the letter salutations and the short salutations must contain an entry
            // qualified as MrsAndMr. For example, if only Salutations has one, the result is false
            // and the trace below is written.
            var letterSalutations = LetterSalutations.Any(e => (QualifId)e.Qualification.Id == QualifId.MrsAndMr);
            var salutations = Salutations.Any(e => (QualifId)e.Qualification.Id == QualifId.MrsAndMr);
            bool result = letterSalutations && salutations;
            if (!result)
            {
                System.Diagnostics.Trace.WriteLine(
                    "RecipientAddresses – Salutation configuration: 'MrsAndMr' not enabled – fallback to MrAndMrs instead. To enable MrsAndMr (women first, man second), both LetterSalutations and Salutations must contain a configuration for MrsAndMr.");
            }

            return result;
        }

        /// <summary>
        /// Gets the contact list from the arguments.
        /// </summary>
        /// <param name="connectArguments">The arguments.</param>
        /// <returns>The jalnetro contact list</returns>
        protected static ExecutionResult<ContactList> GetContactListFromArguments(XElement connectArguments, SalutationsProvider salutationsProvider, LetterSalutationsProvider letterSalutationsProvider, GreetingFormulaProvider greetingFormulaProvider, List<CountryField> customCountries, bool useEnglishCountryNames, int lcid, string defaultCountryIdForParser)
        {
            ExecutionResult result = ExecutionResult.OK();

            // Missing arguments or a missing ContactList element give a null value with no warning
            // or info, unlike the failures below.
            if (connectArguments == null || !connectArguments.Descendants("ContactList").Any())
            {
                return result.WithValue<ContactList>(null);
            }

            ContactList contactList;
            try
            {
                // Only the first ContactList element found anywhere under the arguments is
                // deserialized.
                contactList =
                    XmlHelper.DeserializeNotStrict<ContactList>(
                        connectArguments.Descendants("ContactList").First().ToString());
            }
            catch (Exception ex)
            {
                // The full exception text goes into both warning strings.
                string text = "Contact list in connector cannot be deserialized: " + ex;

                result.AddWarning(text, text);

                return result.WithValue<ContactList>(null);
            }

            // An empty list is reported as info rather than as a warning, and it also yields a
            // null value.
            if (contactList == null || !contactList.ContactItems.Any())
            {
                const string message = "Contactlist is null or contains no contacts";

                result.AddInfo(
                    message, message);

                return result.WithValue<ContactList>(null);
            }

            // handle contacts whose address data has to be parsed
            foreach (var contact in contactList.ContactItems.Where(x => x.AddressProviderData.Any(l => l.Label?.ParseAddressData == true)).ToList())
            {
                // The parsed contact is added at the end, so parsed contacts move behind the
                // others; for example, [A, B, C] where B needs parsing becomes [A, C, B'].
                contactList.ContactItems.Remove(contact);

                // Each label's FormattedString is split on '¦', and the pieces from all provider
                // entries are joined with newlines; null labels or strings add nothing. For
                // example, "Street 1¦1000 City" becomes two lines.
                var addressToParse = String.Join(Environment.NewLine, contact.AddressProviderData.SelectMany<AddressProviderData, string>((k) => k.Label?.FormattedString?.Split(new char[] { '¦' }) ?? new string[0]));

                // A new decision tree is trained from the resource file for every contact that
                // needs parsing, and the parser gets an empty country id when the configuration
                // has no DefaultCountryCode.
                var parser = new Parser(DecisionTreeTrainer.TrainFromResourceFile());
                // The parsed item fully replaces the original; nothing else from the original
                // contact is carried over here.
                var contactItem = parser.ParseContactItem(addressToParse, defaultCountryIdForParser);

                contactList.ContactItems.Add(contactItem);
            }


            // The lists are fetched once and shared by all contacts, and UpdateParsedDisplayNames
            // writes ParsedDisplayName onto these shared Salutation objects for each contact in
            // turn.
            var salutations = salutationsProvider.Get();
            var letterSalutations = letterSalutationsProvider.Get();
            var greetingFormulas = greetingFormulaProvider.Get();

            // Runs for every contact, including the ones produced by the parser above.
            contactList.ContactItems.ForEach(x => RecipientAddressesModule.SetDefaultTitleAndGreeting(x, salutations, greetingFormulas, letterSalutations));
            contactList.ContactItems.ForEach(RecipientAddressesModule.SetAddressTypeInContactViewOptionsIfNotAvailable);
            contactList.ContactItems.ForEach(cItem => SetCountryNameByCountryCode(cItem, customCountries, useEnglishCountryNames, lcid));

            // A mapping is applied only when it is non-blank, and UpdateDetailsColumnMapping keeps
            // any mapping a contact already has.
            if (connectArguments.Descendants(DetailsColumnMappingKey).Any())
            {
                var detailsColumnMapping = connectArguments.Descendants(DetailsColumnMappingKey).First().Value;

                if (!string.IsNullOrWhiteSpace(detailsColumnMapping))
                {
                    contactList.ContactItems.ForEach(x => UpdateDetailsColumnMapping(x, detailsColumnMapping));
                }
            }

            return result.WithValue(contactList);
        }

        /// <summary>
        /// Prefers the person's country code and uses the company's only when the person's is
        /// blank; the matched country then replaces the country in both addresses.
        /// </summary>
        private static void SetCountryNameByCountryCode(ContactItem contactItem, List<CountryField> customCountries, bool useEnglishCountryNames, int lcid)
        {
            string countryCode = contactItem?.Person?.Address?.Country?.ShortCode;

            if (string.IsNullOrWhiteSpace(countryCode))
            {
                countryCode = contactItem?.Company?.Address?.Country?.ShortCode;
            }

            if (string.IsNullOrWhiteSpace(countryCode))
            {
                return;
            }

            // With UseEnglishCountryNames, the list is requested without an LCID; otherwise it is
            // requested for the document LCID. Custom countries are passed in both cases.
            var countryList = useEnglishCountryNames ? CountryProvider.Get(customCountries) : CountryProvider.Get(lcid, customCountries);
            var theRightCountry = CountryProvider.GetCountryByCode(countryCode, countryList);

            // An unknown code leaves the contact's countries unchanged.
            if (theRightCountry == null)
            {
                return;
            }
            // ShortCode takes the matched entry's Name, which is the ISO code for custom
            // countries; both addresses receive this same Country instance.
            var country = new Country() { Name = theRightCountry.DisplayName, ShortCode = theRightCountry.Name };
            contactItem.Company.Address.Country = country;
            contactItem.Person.Address.Country = country;
        }

        /// <summary>
        ///     Update the document part.
        /// </summary>
        /// <param name="documentPart">The document part.</param>
        /// <param name="contactsPart">The contacts part.</param>
        protected static void UpdateDocumentPart(
                    JalneTroDocumentPart documentPart, JalneTroContactsPart contactsPart,
                    Configuration configuration)
        {
            var contactSection = CreateOrGetContactSection(documentPart);

            // Takes the first selected contact, or the first contact if none is selected; it is
            // null when the list is empty.
            var contact =
                contactsPart.Contacts.Any ()
                    ? contactsPart.Contacts.FirstOrDefault(x => x.Selected) ?? contactsPart.Contacts.First ()
                    : null;

            if (contact != null)
            {
                // Clearing all flags and then setting one leaves exactly one contact selected,
                // even if the configuration or earlier runs selected several.
                contactsPart.Contacts.ForEach(x => x.Selected = false);
                contact.Selected = true;
            }

            if (contactsPart.IsMultiLetter)
            {
                // In multi-letter mode only the chosen contact is written; for an empty list
                // contact is null, which produces a placeholder.
                FillCustomContentSection(contactSection, contact, documentPart.LCID, "GetInitialData", configuration);
            }
            else
            {
                if (contactsPart.Contacts.Count <= 0)
                {
                    // With no contacts, a null contact makes FillCustomContentSection build a
                    // placeholder with default texts.
                    FillCustomContentSection(contactSection, null, documentPart.LCID, "GetInitialData", configuration);
                }
                else
                {
                    for (int i = 0; i < contactsPart.Contacts.Count; i++)
                    {
                        var singleContact = contactsPart.Contacts[i];

                        // Each contact is passed with its index as count, so index 0 clears the
                        // section and later indices append. For example, three contacts with the
                        // second one chosen give calls with (false, 0), (true, 1), (false, 2).
                        FillCustomContentSection(contactSection, singleContact, documentPart.LCID, "GetInitialData", configuration, singleContact == contact, i);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the default title and greeting.
        /// </summary>
        /// <param name="contactItem">The contact item.</param>
        /// <param name="salutations">The salutations.</param>
        /// <param name="greetingFormulas">The greeting formulas.</param>
        /// <param name="letterSalutations">The letter salutations.</param>
        public static void SetDefaultTitleAndGreeting(ContactItem contactItem, ICollection <Salutation> salutations, ICollection <GreetingFormula> greetingFormulas, ICollection <Salutation> letterSalutations)
        {
            // Contacts without a Person are left untouched, including company contacts.
            if (contactItem == null || contactItem.Person == null)
            {
                return;
            }

            // Company contacts get the Company qualification, with default entries
            // ordered first. Only empty fields are filled, and the salutation view is turned off.
            if (contactItem.AddressType == AddressTypEnum.CompanyData)
            {
                // OrderBy is stable, so default entries come first in their configured order; for
                // example, [X non-default, Y default, Z default] is searched as Y, Z, X.
                if (string.IsNullOrEmpty(contactItem.Person.SalutationShort))
                {
                    // choose the custom salutation with id 5 (Ladies and Gentlemen), default entries first
                    Salutation salutation = salutations.OrderBy(x => x.Qualification.IsDefault ? 0 : 1).FirstOrDefault(e => (QualifId)e.Qualification.Id == QualifId.Company);
                    if (salutation != null)
                    {
                        contactItem.Person.SalutationShort = salutation.DisplayName;
                    }
                }

                if (string.IsNullOrEmpty(contactItem.Person.Greeting))
                {
                    // The greeting is simply the first formula, with defaults first; unlike the
                    // two salutation lookups, it is not filtered by qualification.
                    GreetingFormula formula = greetingFormulas.OrderBy(x => x.Qualification.IsDefault ? 0 : 1).FirstOrDefault();
                    if (formula != null)
                    {
                        contactItem.Person.Greeting = formula.DisplayName;
                    }
                }

                if (string.IsNullOrEmpty(contactItem.Person.Salutation))
                {
                    // choose the letter salutation with id 5 (Sehr geehrte Damen und Herren), default entries first
                    Salutation salutation = letterSalutations.OrderBy(x => x.Qualification.IsDefault ? 0 : 1).FirstOrDefault(e => (QualifId)e.Qualification.Id == QualifId.Company);
                    if (salutation == null)
                    {
                        // This fallback searches letterSalutations without the default-first
                        // ordering. It takes the first plural, unknown-gender MrAndMrs entry.
                        salutation =
                            letterSalutations.FirstOrDefault(e => e.Qualification.ObsoleteGender == Gender.Undefined && e.Qualification.Id == QualifId.MrAndMrs && e.Qualification.ObsoleteIsPlural);
                    }

                    if (salutation != null)
                    {
                        contactItem.Person.Salutation = salutation.ParsedDisplayName;
                    }
                }

                // The salutation view is turned off for every company contact, even when all three
                // fields already had values.
                contactItem.ContactViewOptions.SalutationView = false;
            }

            // Runs for company contacts too; the person overload stops when there is no first
            // name, so a company contact without one keeps the values set above.
            SetDefaultTitleAndGreeting(contactItem.Person, GetCountryCode(contactItem),  salutations, greetingFormulas, letterSalutations);
        }

        public static void SetDefaultTitleAndGreeting(Person person, string countryCode, ICollection<Salutation> salutations, ICollection<GreetingFormula> greetingFormulas, ICollection<Salutation> letterSalutations)
        {
            if (person == null)
            {
                return;
            }

            // Without a first name there is no gender lookup and the person is left unchanged.
            var FirstName = person.FirstName;
            if (string.IsNullOrEmpty(FirstName))
            {
                return;
            }

            // Must run before SetGenderByFirstName, which copies the chosen letter salutation's
            // ParsedDisplayName into person.Salutation; the text is parsed for this person and
            // country.
            UpdateParsedDisplayNames(person, countryCode, letterSalutations);

            SetGenderByFirstName(person, FirstName, salutations, greetingFormulas, letterSalutations, countryCode);
        }

        public static void UpdateParsedDisplayNames(Person person, string countryCode, ICollection<Salutation> salutations)
        {
            foreach (var salutation in salutations)
            {
                // Overwrites ParsedDisplayName on each Salutation object in place, so after the
                // loop the values belong to this person until the next call.
                salutation.ParsedDisplayName = GenderUtil.ParseLetterSalutation(salutation.DisplayName, person, countryCode);
            }
        }

        static public string GetCountryCode(ContactItem contactItem)
        {
            string countryCode = null;

            // PersonData and CompanyAndPersonData read the person's address; a null contact or any
            // other address type leaves the code null and falls through to the culture fallback.
            switch (contactItem?.AddressType)
            {
                case AddressTypEnum.PersonData:
                case AddressTypEnum.CompanyAndPersonData:
                    countryCode = contactItem.Person.Address.Country?.ShortCode;
                    break;
                case AddressTypEnum.CompanyData:
                    countryCode = contactItem.Company.Address.Country?.ShortCode;
                    break;
            }

            if (!string.IsNullOrEmpty(countryCode))
            {
                return countryCode;
            }

            // The fallback is the region of the current thread's UI culture; for example, a de-CH
            // UI culture gives "CH".
            countryCode = new RegionInfo(System.Threading.Thread.CurrentThread.CurrentUICulture.LCID).TwoLetterISORegionName;

            return countryCode;
        }

        protected static CustomContentSection CreateOrGetContactSection(JalneTroDocumentPart documentPart)
        {
            // Matches the exact name "Contact" and takes the first such section.
            var section =
                documentPart.Sections.FirstOrDefault(
                        s => s.Name == "Contact");

            if (section != null)
            {
                return section;
            }

            // The section is created once and reused on later runs, so new contact data replaces
            // its nodes instead of adding a second section.
            section = new CustomContentSection { Name = "Contact" };
            documentPart.Sections.Add(section);

            return section;
        }

        private static void SetGenderByFirstName(Person person, string firstName, IEnumerable<Salutation> salutations,
                                                 IEnumerable<GreetingFormula> greetingFormulas,
                                                 IEnumerable<Salutation> letterSalutations,
                                                 string countryCode, bool defaultOverride = false)
        {
            // A null person or any null list leaves the person unchanged.
            if (person == null || salutations == null || greetingFormulas == null || letterSalutations == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(countryCode))
            {
                return;
            }

            // This first guess comes from the first name and country; it is replaced below when
            // the existing short salutation maps to a known qualification.
            GenderUtil.GenderCombination gender = GenderUtil.ResolveGender(firstName, countryCode);

            // With defaultOverride true this check is skipped, so the name-based gender is used
            // and all three fields are overwritten; the only call in this file leaves it false.
            if (!defaultOverride && !string.IsNullOrWhiteSpace(person.SalutationShort))
            {
                GenderUtil.GenderCombination genderFromShortSalutation = RecipientAddressesModule.ResolveGenderFromSalutationShort(person.SalutationShort, salutations);
                // Unknown means the short salutation matches no configured entry or has an
                // unmapped qualification; the name-based gender then stays in use.
                if (genderFromShortSalutation == GenderUtil.GenderCombination.Unknown)
                {
                    //Setting person salutation to null will initialize it with the default value when the user switches to manual mode
                    if (string.IsNullOrWhiteSpace(person.SalutationShort))
                    {
                        person.SalutationShort = null;
                    }
                    if (string.IsNullOrWhiteSpace(person.Salutation))
                    {
                        person.Salutation = null;
                    }
                    if (string.IsNullOrWhiteSpace(person.Greeting))
                    {
                        person.Greeting = null;
                    }
                }
                else
                {
                    gender = genderFromShortSalutation;
                }
            }

            // Returns the short salutation, letter salutation and greeting for the gender, while
            // the FemaleMaleIsConfigured flag tells GenderUtil whether MrsAndMr entries may be
            // used.
            var configuration = GenderUtil.GetSalutationsAndGreetingByGender(gender, salutations, letterSalutations, greetingFormulas, RecipientAddressesModule.FemaleMaleIsConfigured(letterSalutations, salutations), true);

            var shortSalutation = configuration.Item1;
            var salutation = configuration.Item2;
            var greeting = configuration.Item3;

            // Each field is filled only when empty, so values from the contact source are kept;
            // for example, a contact that already has a Greeting but no SalutationShort gets only
            // the two salutation fields.
            if (defaultOverride || string.IsNullOrEmpty(person.SalutationShort))
            {
                if (shortSalutation != null)
                {
                    person.SalutationShort = shortSalutation.DisplayName;
                }
            }

            if (defaultOverride || string.IsNullOrEmpty(person.Salutation))
            {
                if (salutation != null)
                {
                    // Uses ParsedDisplayName, the letter salutation text that
                    // UpdateParsedDisplayNames already parsed for this person.
                    person.Salutation = salutation.ParsedDisplayName;
                }
            }

            if (defaultOverride || string.IsNullOrEmpty(person.Greeting))
            {
                if (greeting != null)
                {
                    person.Greeting = greeting.DisplayName;
                }
            }
        }


        #region ConnectWizard

        /// <summary>
        /// Tries to get the user interface for configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="profile">The current profile.</param>
        /// <param name="uiLcid">The UI LCID.</param>
        /// <param name="platform">The platform.</param>
        /// <param name="keyContainer"></param>
        /// <param name="errorList">The error list.</param>
        /// <param name="pages">The pages.</param>
        /// <returns>
        ///     true if a user interface exists, otherwise false
        /// </returns>
        public override bool TryGetWizardUI(string configuration, Profile profile, int uiLcid, ConnectWizardTargetPlatform platform,
                                            KeyContainer keyContainer, IList<ConnectWizardError> errorList, out IEnumerable<ConnectWizardPage> pages)
        {
            // The single page's Type is built from Name, giving
            // "RecipientAddresses:application/xml".
            pages = new List<ConnectWizardPage>
                        {
                            new ConnectWizardPage
                                {
                                    Type =
                                            $"{Name}:application/xml"
                                }
                        };

            // The UI is offered only for the Wpf platform (the Office client). The page list is never empty.
            return pages.Any() && platform == ConnectWizardTargetPlatform.Wpf;
        }

        private static GenderUtil.GenderCombination ResolveGenderFromSalutationShort(string salutationShort, IEnumerable<Salutation> salutations)
        {
            // Matches DisplayName exactly and case-sensitively; if names repeat, the first match
            // wins.
            var salutation = salutations.FirstOrDefault(x => x.DisplayName == salutationShort);
            GenderUtil.GenderCombination genderFromShortSalutation = GenderUtil.GenderCombination.Unknown;
            if (salutation != null && salutation.Qualification != null)
            {
                // Maps the qualification to a gender combination; for example, Mrs maps to
                // FemaleFancy while Ms maps to FemaleNeutral, and MrsAndMr maps to
                // FemaleMaleNeutral.
                switch ((QualifId)salutation.Qualification.Id)
                {
                    case QualifId.Company:
                        genderFromShortSalutation = GenderUtil.GenderCombination.CompanyNeutral;
                        break;
                    case QualifId.Mr:
                        genderFromShortSalutation = GenderUtil.GenderCombination.Male;
                        break;
                    case QualifId.Mrs:
                        genderFromShortSalutation = GenderUtil.GenderCombination.FemaleFancy;
                        break;
                    case QualifId.Ms:
                        genderFromShortSalutation = GenderUtil.GenderCombination.FemaleNeutral;
                        break;
                    case QualifId.MrAndMrs:
                        genderFromShortSalutation = GenderUtil.GenderCombination.MaleFemaleFancy;
                        break;
                    case QualifId.MrsAndMr:
                        genderFromShortSalutation = GenderUtil.GenderCombination.FemaleMaleNeutral;
                        break;
                    case QualifId.Family:
                        genderFromShortSalutation = GenderUtil.GenderCombination.Family;
                        break;
                    default:
                        genderFromShortSalutation = GenderUtil.GenderCombination.Unknown;
                        break;
                }
            }

            return genderFromShortSalutation;
        }

        /// <summary>
        /// Acts only when exactly one of the two addresses has data; when both or neither do,
        /// AddressType stays as it was. For example, an empty company address with a person street
        /// gives Private.
        /// </summary>
        public static void SetAddressTypeInContactViewOptionsIfNotAvailable(ContactItem contactItem)
        {
            var personAddressAvailable = RecipientAddressesModule.AddressIsAvailable(contactItem.Person.Address);
            var companyAddressAvailable = RecipientAddressesModule.AddressIsAvailable(contactItem.Company.Address);

            if (!companyAddressAvailable && personAddressAvailable)
            {
                contactItem.ContactViewOptions.AddressType = AddressTypeEnum.Private;
            }

            if (!personAddressAvailable && companyAddressAvailable)
            {
                contactItem.ContactViewOptions.AddressType = AddressTypeEnum.Business;
            }
        }

        private static bool AddressIsAvailable(Address address)
        {
            // A null address counts as unavailable. Country is not among the checked fields, so an
            // address holding only a country is treated as empty.
            if (string.IsNullOrEmpty(address?.Street) && string.IsNullOrEmpty(address?.CareOf) &&
                string.IsNullOrEmpty(address?.Apartment) && string.IsNullOrEmpty(address?.Floor) &&
                string.IsNullOrEmpty(address?.City?.ZipCode) && string.IsNullOrEmpty(address?.City?.Name) &&
                string.IsNullOrEmpty(address?.PostOfficeBoxCity?.ZipCode) && string.IsNullOrEmpty(address?.PostOfficeBoxCity?.Name))
            {
                return false;
            }

            return true;
        }

        protected static void FillCustomContentSection(CustomContentSection contactSection, ContactItem contact, int lcid, String command, Configuration configuration, Boolean isSelectedContact = true, int count = 0)
        {
            if (contactSection == null)
            {
                return;
            }

            // The converter is built fresh on each call from the configuration's salutation,
            // letter salutation and greeting lists.
            var converter =
                    new ContactListToCustomXmlPartConverter(GetSalutationsConfiguration(configuration), GetLetterSalutationsConfiguration(configuration), GetGreetingFormulasConfiguration(configuration));

            var contactList = new ContactList();
            bool contactNull = false;
            // The placeholder gets the default short salutation, letter salutation, greeting and
            // transmission, so the section carries default texts even without recipients.
            if (contact == null)
            {
                contactNull = true;
                var salutationsProvider = new SalutationsProvider(GetSalutationsConfiguration(configuration));
                var letterSalutationsProvider = new LetterSalutationsProvider(GetLetterSalutationsConfiguration(configuration));
                var greetingFormulaProvider = new GreetingFormulaProvider(GetGreetingFormulasConfiguration(configuration));
                var shippingMethodProvider = new ShippingMethodProvider(GetShippingMethodsConfiguration(configuration));
                contact = new ContactItem
                {
                    Selected = true,
                    Person = new Person
                    {
                        Salutation = letterSalutationsProvider.GetDefault?.DisplayName,
                        SalutationShort = salutationsProvider.GetDefault?.DisplayName,
                        Greeting = greetingFormulaProvider.GetDefault?.DisplayName
                    },
                    Transmission = shippingMethodProvider.GetDefault?.CreateNewWithSameTypeAndAddressText() ?? new Transmission()
                };
            }
            // The converter always receives a list holding exactly one contact.
            contactList.ContactItems.Add(contact);

            // Values are written with the "Contact." prefix together with the Selected and Count
            // flags; if the result is not a CustomContentSection, the cast gives null and no nodes
            // are added below.
            var contactPartTemp =
                converter.Convert(
                        contactList,
                        typeof(CustomContentSection),
                        new Dictionary<string, object>
                        {
                                { "Cmd", command },
                                { "LCID", lcid },
                                { "Prefix", $@"Contact." },
                                    { "Selected", isSelectedContact },
                                    { "Count", count }
                        },
                        null) as CustomContentSection;

            //If it's the first run of this function
            if (count <= 0)
            {
                // count is 0 for the first or only call, so the section is emptied before the
                // first contact's nodes, and later calls append after them.
                contactSection.DataNodes.Clear();
            }
            if (contactPartTemp != null)
            {
                contactSection.DataNodes.AddRange(contactPartTemp.DataNodes);
            }

            // Each call appends one "Person.Anschrift" node, so the loop in UpdateDocumentPart
            // leaves one after each contact's nodes. For the placeholder, an empty ContactItem is
            // used, so its default salutations do not enter the address block.
            var addressBlockGenerator = new AddressBlockGenerator();
            contactSection.DataNodes.Add(new TextNode()
            {
                Id = "Person.Anschrift",
                Label = "Anschrift",
                Text = addressBlockGenerator.GenerateAddressBlock(contactNull ? new ContactItem() : contact, new Dictionary<String, Object>() { { "LCID", lcid } })
            });

        }
    }

    #endregion
}
