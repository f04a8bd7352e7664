using System.ComponentModel;

namespace AddressProvider.UserDefinedAddressProvider
{
    /// <summary>
    /// Settings for vertec address provider
    /// </summary>
    public class VertecAddressProviderSettings
    {
        /// <summary>
        /// Get or set vertec user
        /// </summary>
        [Description("Vertec user")]
        [DefaultValue("")]
        public string User { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        [Description("Vertec password")]
        [DefaultValue("")]
        public string Password { get; set; }
    }
}
