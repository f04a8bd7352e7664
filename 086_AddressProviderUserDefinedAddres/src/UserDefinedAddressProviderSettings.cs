using System.Collections.Generic;
using System.ComponentModel;

namespace AddressProvider.UserDefinedAddressProvider
{
    /// <summary>
    /// Settings for the user defined address provider
    /// </summary>
    public class UserDefinedAddressProviderSettings
    {
        private List<string> userDefinedAddressProviderConfiguration = new List<string>();

        /// <summary>
        /// Index of the selected data source; 0 is the blank entry
        /// </summary>
        [Description("Selected data source")]
        [DefaultValue(0)]
        public int SelectedConfiguration { get; set; }

        /// <summary>
        /// The saved data sources, each a serialized DataSourceConfiguration. Without stored ones the list is empty.
        /// </summary>
        [Description("User defined data sources")]
        public List<string> UserDefinedAddressProviderConfiguration
        {
            get { return userDefinedAddressProviderConfiguration; }
            set { userDefinedAddressProviderConfiguration = value ?? new List<string>(); }
        }
    }
}
