using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;

namespace JalneTro.Server.RecipientAddresses.ResourceProviders {
    /// <summary>
    /// Greeting formulas from the given configuration, or from the shared resource file when none
    /// is given.
    /// </summary>
    public sealed class GreetingFormulaProvider : ResourceProvider<GreetingFormula> {
        /// <summary> Instantiate GreetingFormula with configuration that is given, calls AddAll(configuration) </summary>
        /// <param name="configuration">XML element in the configuration, containing the Formulas</param>
        public GreetingFormulaProvider(XElement configuration) {
            IEnumerable<GreetingFormula> greetingFormulas = GetGreetingFormulas(configuration);
            AddAll(greetingFormulas);
            SetDefault();
        }

        /// <summary> Returns the formulas configured in the configuration or from the shared resources.xaml file. </summary>
        /// <param name="configuration">The configuration.</param>
        private static IEnumerable<GreetingFormula> GetGreetingFormulas(XElement configuration) {
            IEnumerable<GreetingFormula> greetingFormulas = null;

            if (configuration != null) {
                greetingFormulas = CreateResources.Get<GreetingFormula>(configuration);
            }

            // Only a null result falls back to the file; an empty sequence from the configuration
            // is kept, leaving the list empty.
            return greetingFormulas ?? CreateResources.Get<GreetingFormula>(CreateResources.FileName.GreetingFormula);
        }

        /// <summary>
        /// Null when no formula is marked default; the first one when several are.
        /// </summary>
        public override GreetingFormula GetDefault => Resource.FirstOrDefault(e => e.IsDefault);

        public override void SetDefault() {
        }
    }
}
