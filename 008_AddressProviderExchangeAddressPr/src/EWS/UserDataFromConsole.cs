/*
 * Supplies IUserData through one lazily created shared instance that GetUserData returns on every
 * call. Service can fill in its Autodiscover URL after the first lookup.
 */
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Security;

namespace AddressProvider.ExchangeAddressProvider.EWS
{
    public class UserDataFromConsole : IUserData
    {
        #region Static
        private static UserDataFromConsole userData;

        public static IUserData GetUserData()
        {
            if (userData == null)
            {
                GetUserDataFromConsole();
            }
            return userData;
        }

        private static void GetUserDataFromConsole()
        {
            userData = new UserDataFromConsole();
        }
        #endregion

        public ExchangeVersion Version
        {
            // Fixed value that ExchangeService receives as its requested schema version.
            get { return ExchangeVersion.Exchange2007_SP1; }
        }
        public string EmailAddress { get; private set; }
        public SecureString Password { get; private set; }
        public Uri AutodiscoverUrl { get; set; }
    }
}
