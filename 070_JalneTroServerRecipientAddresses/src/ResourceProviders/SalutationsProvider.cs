using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;

namespace JalneTro.Server.RecipientAddresses.ResourceProviders {
    /// <summary>
    /// Salutations from the given configuration, or from the shared resource file when none is
    /// given.
    /// </summary>
    public class SalutationsProvider : ResourceProvider<Salutation> {
        /// <summary>
        /// Instantiate SalutationList with configuration that is given, calls AddAll(configuration)
        /// </summary>
        /// <param name="configuration">XMLElement in the configuration, containing the Salutations</param>
        public SalutationsProvider(XElement configuration) {
            IEnumerable<Salutation> salutations = GetSalutations(configuration);
            AddAll(salutations);
            SetDefault();
        }

        /// <summary> Returns the salutations configured in the configuration or from the shared resources.xaml file. </summary>
        /// <param name="configuration">The configuration.</param>
        private static IEnumerable<Salutation> GetSalutations(XElement configuration) {
            IEnumerable<Salutation> salutations = null;

            if (configuration != null) {
                salutations = CreateResources.Get<Salutation>(configuration);
            }

            // Only a null result falls back; an empty configured list stays empty.
            return salutations ?? CreateResources.Get<Salutation>(CreateResources.FileName.Salutation);
        }

        public override Salutation GetDefault => Resource.FirstOrDefault(e => e.IsDefault);

        /// <summary>
        /// Sealed because the constructor calls it; an override in a subclass would run before that
        /// subclass is constructed.
        /// </summary>
        public sealed override void SetDefault() {
        }
    }
}
