/*
 * Creates ExchangeService instances either under the current Windows user's default credentials or
 * with explicit credentials and impersonation of another mailbox. The static constructor runs
 * CertificateCallback.Initialize once, before any member is first used. Only the impersonating
 * path resolves an endpoint. It runs Autodiscover on first use and stores the result on the
 * IUserData, so later connections with the same user data skip Autodiscover. The other path leaves
 * Url unset for the caller to fill in.
 */
using System;
using System.Net;

using Microsoft.Exchange.WebServices.Data;

namespace AddressProvider.ExchangeAddressProvider.EWS
{
    public static class Service
    {
        static Service()
        {
            CertificateCallback.Initialize();
        }

        //this callback is only executed if during autodiscover process are redirections needed, eg; added by Exchange 2010
        private static bool RedirectionUrlValidationCallback(string redirectionUrl)
        {
            bool result = false;
            // A malformed URL throws here; any scheme other than https, such as http, is refused.
            Uri redirectionUri = new Uri(redirectionUrl);

            //check if redirection url scheme is HTTPS
            if (redirectionUri.Scheme == "https")
            {
                result = true;
            }

            return result;
        }

        public static ExchangeService ConnectToService(IUserData userData)
        {
            return ConnectToService(userData, null);
        }

        public static ExchangeService ConnectToService(IUserData userData, ITraceListener listener)
        {
            // userData supplies only the version here; its email, password and Autodiscover URL
            // are not read.
            ExchangeService service = new ExchangeService(userData.Version);
            if (listener != null)
            {
                service.TraceListener = listener;
                service.TraceFlags = TraceFlags.All;
                service.TraceEnabled = true;
            }            
            service.Credentials = CredentialCache.DefaultNetworkCredentials;

            return service;
        }

        public static ExchangeService ConnectToServiceWithImpersonation(IUserData userData, string impersonatedUserSMTPAddress)
        {
            return ConnectToServiceWithImpersonation(userData, impersonatedUserSMTPAddress, null);
        }

        public static ExchangeService ConnectToServiceWithImpersonation(IUserData userData, string impersonatedUserSMTPAddress, ITraceListener listener)
        {
            ExchangeService service = new ExchangeService(userData.Version);
            if (listener != null)
            {
                service.TraceListener = listener;
                service.TraceFlags = TraceFlags.All;
                service.TraceEnabled = true;
            }            
            // Credentials must be set before Autodiscover below, which uses them to contact the
            // server.
            service.Credentials = new NetworkCredential(userData.EmailAddress, userData.Password);

            ImpersonatedUserId impersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, impersonatedUserSMTPAddress);
            // Every request on this service then runs as the mailbox with this SMTP address.
            service.ImpersonatedUserId = impersonatedUserId;

            if (userData.AutodiscoverUrl == null)
            {
                service.AutodiscoverUrl(userData.EmailAddress, RedirectionUrlValidationCallback);
                userData.AutodiscoverUrl = service.Url; //save for further requests
            }
            else
            {
                service.Url = userData.AutodiscoverUrl;
            }
            return service;
        }
    }
}
