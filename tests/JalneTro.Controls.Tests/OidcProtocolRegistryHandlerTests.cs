using JalneTro.Controls.Helper;
using Microsoft.Win32;
using Xunit;

namespace JalneTro.Controls.Tests
{
    public class OidcProtocolRegistryHandlerTests
    {
        [Fact]
        public void ConfigureRegistersTheProtocolForTheProgram()
        {
            const string protocol = "jalnetro-oidc-test";
            try
            {
                new OidcProtocolRegistryHandler(protocol, @"C:\Program Files\JalneTro\JalneTro.exe").Configure();

                using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Classes\" + protocol))
                {
                    Assert.Equal("URL:" + protocol, key.GetValue(string.Empty));
                    Assert.Equal(string.Empty, key.GetValue("URL Protocol"));
                    Assert.Equal("\"C:\\Program Files\\JalneTro\\JalneTro.exe\" \"%1\"", key.OpenSubKey(@"shell\open\command").GetValue(string.Empty));
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\" + protocol, false);
            }
        }
    }
}
