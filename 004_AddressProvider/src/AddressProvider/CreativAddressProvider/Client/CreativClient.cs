/*
 * Wraps the SOAP data-service client. The constructor builds an HTTP binding whose security
 * follows the endpoint scheme. Search turns a CreativQuery into a GetData call and wraps the
 * response in a CreativTable. User and Password are held encrypted and are decrypted only for each
 * call, each time with a freshly obtained symmetric key that is disposed right after.
 */
using System;
using System.ServiceModel;
using JalneTro.Shared.Helper;
using JalneTro.Security.Cryptography;
using web.selvenix.com.creativDataWebService;


namespace AddressProvider.CreativAddressProvider.Client
{
    internal class CreativClient : CreativDataSoapClient
    {
        public CreativClient(string dataType, string user, string password, string uri) :
            base(new BasicHttpBinding
            {
                MaxReceivedMessageSize = int.MaxValue,
                Security = new BasicHttpSecurity()
                {
                    Mode = uri.ToLower().StartsWith("https://") ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None
                }
            }, new EndpointAddress(uri))
        {
            DataType = dataType;
            User = user;
            Password = password;
        }

        public string DataType { get; private set; }
        public string User { get; private set; }
        public string Password { get; private set; }

        public bool IsAlive()
        {
            try
            {
                // Any non-empty HelloWorld reply counts as alive; an empty reply or any exception
                // yields false instead of throwing.
                return !string.IsNullOrEmpty(HelloWorld());
            }
            catch (Exception)
            {
                return false;
            }
        }

        public CreativTable Search(CreativQuery query)
        {
            // DataType is sent with every request as given at construction, and both credentials
            // are decrypted anew for each search.
            var response = GetData(GetUnprotectedUser(), GetUnprotectedPassword(), DataType, query.GetFilter());
            return new CreativTable(response);
        }

        private string GetUnprotectedPassword()
        {
            using (var key = KeyContainerEx.SymmetricKey.GetUnprotected())
            {
                return Secure.DecryptSecretString(key, Password);
            }
        }

        private string GetUnprotectedUser()
        {
            using (var key = KeyContainerEx.SymmetricKey.GetUnprotected())
            {
                return Secure.DecryptSecretString(key, User);
            }
        }
    }
}
