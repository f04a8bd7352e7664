/*
 * Supplies the Exchange version, credentials and a cached Autodiscover endpoint that Service uses
 * to build connections.
 */
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Security;

namespace AddressProvider.ExchangeAddressProvider.EWS
{
    public interface IUserData
    {
        ExchangeVersion Version { get; }
        string EmailAddress { get; }
        SecureString Password { get; }
        Uri AutodiscoverUrl { get; set; }
    }
}
