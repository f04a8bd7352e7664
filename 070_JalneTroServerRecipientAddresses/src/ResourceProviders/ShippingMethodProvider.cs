/*
 * Reads shipping method entries from the configuration or from the shared resource file and turns
 * each named entry into a Transmission. The entry's DisplayName becomes the address text, and its
 * distribution type and preselection flag are copied over. GetDefault and GetPreselected each
 * return the first flagged Transmission, or null when none is flagged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;

namespace JalneTro.Server.RecipientAddresses.ResourceProviders {
    /// <summary> Provides shipping methods. </summary>
    public sealed class ShippingMethodProvider : ResourceProvider<Transmission> {
        public ShippingMethodProvider(XElement configuration) {
            foreach (var e in GetShippingMethods(configuration)) {
                // Only an exactly empty name is skipped, so a name made of spaces still passes.
                // Add then drops any entry equal to one already held.
                if (!e.DisplayName.Equals("")) {
                    Add(new Transmission {
                                             TypeOfDistribution = e.TypeOfDistribution,
                                             TypeOfDistributionAddressText = e.DisplayName,
                                             IsPreselected = e.IsPreselected
                                         });
                }
            }

            SetDefault();
        }

        public override Transmission GetDefault => Resource.FirstOrDefault(e => e.IsDefault);

        /// <summary>
        /// If several entries are preselected, the first in source order wins.
        /// </summary>
        public Transmission GetPreselected => Resource.FirstOrDefault(e => e.IsPreselected);

        public override void SetDefault() {
        }

        /// <summary> Returns the shipping methods configured in the configuration or from the shared resources.xaml file. </summary>
        /// <param name="configuration">The configuration.</param>
        private static IEnumerable<ShippingMethod> GetShippingMethods(XElement configuration) {
            IEnumerable<ShippingMethod> shippingMethods = null;

            // A null configuration, or one that yields null, falls back to the shared shipping
            // method file.
            if (configuration != null) {
                shippingMethods = CreateResources.Get<ShippingMethod>(configuration);
            }

            return shippingMethods ?? CreateResources.Get<ShippingMethod>(CreateResources.FileName.ShippingMethod);
        }
    }
}
