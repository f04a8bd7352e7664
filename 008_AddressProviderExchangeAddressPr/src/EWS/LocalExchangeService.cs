/*
 * Holds one shared ExchangeService, built once in the static constructor by passing
 * UserDataFromConsole.GetUserData() to EWS.Service.ConnectToService; callers can only read it.
 */
namespace AddressProvider.ExchangeAddressProvider.EWS
{
    using Microsoft.Exchange.WebServices.Data;

    public static class LocalExchangeService
    {
        #region Constructors and Destructors

        static LocalExchangeService()
        {
            Service = EWS.Service.ConnectToService(UserDataFromConsole.GetUserData());
        }

        #endregion

        #region Public Properties

        public static ExchangeService Service
        {
            get;
            private set;
        }

        #endregion
    }
}
