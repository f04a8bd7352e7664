using Microsoft.Win32;

namespace JalneTro.Controls.Helper
{
    /// <summary>
    /// Registers the URI scheme of the OIDC login redirect (e.g. "jalnetro-oidc://callback") for the
    /// current user, so that the browser starts the given program with the URI as its argument.
    /// </summary>
    public class OidcProtocolRegistryHandler
    {
        private readonly string protocol;
        private readonly string executablePath;

        public OidcProtocolRegistryHandler(string protocol, string executablePath)
        {
            this.protocol = protocol;
            this.executablePath = executablePath;
        }

        /// <summary>
        /// Writes HKCU\Software\Classes\&lt;protocol&gt;; an existing registration is overwritten.
        /// </summary>
        public void Configure()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + protocol))
            {
                key.SetValue(string.Empty, "URL:" + protocol);
                key.SetValue("URL Protocol", string.Empty);
                using (var command = key.CreateSubKey(@"shell\open\command"))
                {
                    command.SetValue(string.Empty, "\"" + executablePath + "\" \"%1\"");
                }
            }
        }
    }
}
