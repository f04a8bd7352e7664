/*
 * Loads letter salutations from the configuration element, or from the shared resource file when
 * there is no configuration or it yields null. It then fills each salutation's ParsedDisplayName
 * through GenderUtil. The constructor stores the element and runs Initialize. UpdateNames can
 * later re-parse the names for a given person and country code, and CreateNewWithSameConfiguration
 * builds a separate provider from the same stored element.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;
using JalneTro.Shared.Utilities;

namespace JalneTro.Server.RecipientAddresses.ResourceProviders {
    /// <summary>
    /// Loads the letter salutations provided by the Shared and inserts the letter salutations from the configuration.
    /// </summary>
    public class LetterSalutationsProvider : ResourceProvider<Salutation> {
        /// <summary>
        /// Kept after construction so CreateNewWithSameConfiguration can rebuild from it.
        /// </summary>
        private readonly XElement configuration;

        public LetterSalutationsProvider(XElement configuration) {
            this.configuration = configuration;
            Initialize();
        }

        public override Salutation GetDefault => Resource.FirstOrDefault(e => e.IsDefault);

        public override void SetDefault() {
        }

        private void Initialize() {
            IEnumerable<Salutation> salutations = GetSalutations(configuration);

            Resource.Clear();
            AddAll(salutations);
            // Parses with no person and no country, so every loaded salutation has a
            // ParsedDisplayName before any person is known.
            UpdateNames(null, null);
        }

        /// <summary>
        /// Overwrites ParsedDisplayName in place on every salutation in the collection that Get
        /// returns, so holders of that collection see the new text.
        /// </summary>
        public void UpdateNames(Person person, string countryCode = null) {
            foreach (Salutation salutation in Resource) {
                salutation.ParsedDisplayName = GenderUtil.ParseLetterSalutation(salutation.DisplayName, person, countryCode);
            }
        }

        public LetterSalutationsProvider CreateNewWithSameConfiguration() {
            return new LetterSalutationsProvider(configuration);
        }

        /// <summary> Returns the salutations configured in the configuration or from the shared resources.xaml file. </summary>
        /// <param name="configuration">The configuration.</param>
        /// <returns>The salutations.</returns>
        private static IEnumerable<Salutation> GetSalutations(XElement configuration) {
            IEnumerable<Salutation> salutations = null;

            if (configuration != null) {
                salutations = CreateResources.Get<Salutation>(configuration);
            }

            // A null result from the configuration also falls back to the shared file, not only a
            // missing configuration.
            return salutations ?? CreateResources.Get<Salutation>(CreateResources.FileName.LetterSalutation);
        }

        /// <summary>
        /// Returns six values in this fixed order: Title, FirstName, SecondName, LastName,
        /// Profession, Position.
        /// </summary>
        public static string[] GetLettersalutationRelevantPropertiesContent(Person person) {
            return new[]
                   {
                       person.Title, person.FirstName, person.SecondName,
                       person.LastName, person.Profession, person.Position
                   };
        }
    }
}
