/*
 * Connects to the Dynamics CRM Web API in one of two modes that InterpretConfiguration chooses
 * from the configuration. In Cloud mode each request first gets a bearer token from
 * CloudAuthentication. In OnPremises mode the shared HttpClientHandler carries Windows or network
 * credentials and no token is sent. Every request gets a new HttpClient over that shared handler
 * with the configured timeout. GetContactsAsync returns the "value" array of the JSON reply, and
 * IsConnectionPossibleAsync asks for one row and checks the status code.
 */
using Newtonsoft.Json.Linq;
using JalneTro.Security.Cryptography;
using JalneTro.Shared;
using JalneTro.Shared.Helper;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace AddressProvider.DynamicsCRMAddressProvider
{
    public class WebApiClient
    {
        public enum AuthenticationModes
        {
            Cloud,
            OnPremises
        }

        private AuthenticationModes AuthenticationMode { get; set; }
        private CloudAuthentication CloudAuthentication { get; set; }
        /// <summary>
        /// Shared by every HttpClient this class creates; GetHttpClient passes disposeHandler false
        /// so disposing a client leaves the handler usable.
        /// </summary>
        private HttpClientHandler HttpClientHandler { get; set; }
        /// <summary>
        /// In milliseconds, as GetHttpClient turns it into a TimeSpan.
        /// </summary>
        private int Timeout { get; set; }
        private Action<string, object[]> Debug { get; set; }

        public WebApiClient(XElement configuration, int timeout, Action<string, object[]> debugMethod)
        {
            Debug = debugMethod;

            (AuthenticationMode, HttpClientHandler, CloudAuthentication) = InterpretConfiguration(configuration, Debug);
            
            Timeout = timeout;
        }

        /// <summary>
        /// Chooses the settings source in a fixed order. With neither section present, the root
        /// element is read as cloud settings. An active OnPremises section wins over an active
        /// Cloud section. When both sections exist but neither is active, the result is Cloud mode
        /// with a null handler and null CloudAuthentication.
        /// </summary>
        public static (AuthenticationModes AuthenticationMode, HttpClientHandler HttpClientHandler, CloudAuthentication CloudAuthentication) InterpretConfiguration(XElement configuration, Action<string, object[]> debugMethod)
        {
            var authenticationMode = AuthenticationModes.Cloud;
            HttpClientHandler httpClientHandler = null;

            CloudAuthentication cloudAuth = null;

            var elemCloudCon = configuration.Element("CloudConnectionSettings");
            // A missing or unparsable active attribute gives null, which the == true tests below
            // count as inactive.
            var cloudConActive = TryParseBool(elemCloudCon?.Attribute("active")?.Value);

            var elemOnPremCon = configuration.Element("OnPremisesConnectionSettings");
            var onPremConActive = TryParseBool(elemOnPremCon?.Attribute("active")?.Value);

            // if both doesnt exist, just use the old configuration layout (everything includes in one root element)
            if (elemCloudCon == null && elemOnPremCon == null)
            {
                debugMethod("Configuration: get connection settings from root since no elements \"CloudConnectionSettings\" or \"OnPremisesConnectionSettings\" are configured", new object[0]);
                authenticationMode = AuthenticationModes.Cloud;
                (httpClientHandler, cloudAuth) = SetCloudAuthentication(configuration, debugMethod);
            }
            else if (onPremConActive == true)
            {
                debugMethod("Configuration: get connection settings from element \"OnPremisesConnectionSettings\"", new object[0]);
                authenticationMode = AuthenticationModes.OnPremises;
                httpClientHandler = SetOnPremisesAuthentication(elemOnPremCon, debugMethod);
            }
            else if (cloudConActive == true)
            {
                debugMethod("Configuration: get connection settings from element \"CloudConnectionSettings\"", new object[0]);
                authenticationMode = AuthenticationModes.Cloud;
                (httpClientHandler, cloudAuth) = SetCloudAuthentication(elemCloudCon, debugMethod);
            }

            return (authenticationMode, httpClientHandler, cloudAuth);
        }

        private static bool? TryParseBool(string value)
        {
            // bool.TryParse ignores case and surrounding whitespace, so " TRUE " parses; anything
            // else, or null, gives null.
            if (!bool.TryParse(value, out bool parsed))
                return null;

            return parsed;
        }

        /// <summary>
        /// In OnPremises mode the token stays null, so no Authorization header is set and the
        /// handler supplies the credentials. It returns null when the reply's "value" property is
        /// not a JSON array.
        /// </summary>
        public async Task<JArray> GetContactsAsync(string uriWithFilter)
        {
            string accessToken = null;
            if (AuthenticationMode == AuthenticationModes.Cloud)
            {
                accessToken = await CloudAuthentication.AcquireAccessTokenAsync();
                // AcquireAccessTokenAsync returns null only when it caught an exception; an empty
                // token still goes ahead with the request.
                if (accessToken == null)
                {
                    throw new InvalidOperationException("Can not get contacts since acquiring an access token failed.");
                }
            }

            Uri uri = new Uri(uriWithFilter);

            using (var httpClient = GetHttpClient(accessToken, Timeout, HttpClientHandler))
            {
                string responseString = null;
                try
                {
                    var response = await httpClient.GetAsync(uriWithFilter);
                    responseString = await response.Content.ReadAsStringAsync();
                }
                catch (Exception exc)
                {
                    throw exc;
                }

                Debug("HTTP Response Message:\r\n{0}", new object[] { responseString });
                // JObject.Parse throws if the response body is not a JSON object.
                return JObject.Parse(responseString)["value"] as JArray;
            }
        }

        /// <summary>
        /// Formats each contact's first name, last name and mobile number as a row with
        /// right-aligned columns of 17, 17 and 20 characters.
        /// </summary>
        public static void PrintToDebuggingOutput(JArray resultContacts)
        {
            StringBuilder builder = new StringBuilder();
            foreach (var c in resultContacts.Children())
            {
                var firstname = c["firstname"].ToString();
                var lastname = c["lastname"].ToString();
                var mobile = c["mobilephone"].ToString();
                var infoLine = string.Format("|{0,17}|{1,17}|{2,20}|", firstname, lastname, mobile);
                builder.AppendLine(infoLine);
            }
        }

        public async Task<bool> IsConnectionPossibleAsync(string serviceUri)
        {
            string accessToken = null;
            if (AuthenticationMode == AuthenticationModes.Cloud)
            {
                accessToken = await CloudAuthentication.AcquireAccessTokenAsync();
                if (accessToken == null)
                {
                    return false;
                }
            }

            // Asks for a single row, because only the status code decides the answer.
            var uri = new Uri(serviceUri + "?$top=1");
            return GetResponse(accessToken, Timeout, uri).IsSuccessStatusCode;
        }

        /// <summary>
        /// Requests a web request. The asynchronous method is called synchronously using a special logic
        /// (we need to attach a message handler on our own).
        /// </summary>
        /// <param name="accessToken"></param>
        /// <param name="timeout"></param>
        /// <param name="uri"></param>
        /// <returns></returns>
        private HttpResponseMessage GetResponse(string accessToken, int timeout, Uri uri)
        {
            // Inits the HttpClient
            using (var httpClient = GetHttpClient(accessToken, timeout, HttpClientHandler))
            {
                // Runs the async method GetAsync synchronously using an own message loop
                var task = httpClient.GetAsync(uri);
                // The request task starts before RunSyncWithMessageLoop waits on it, and the
                // client is disposed only after the response has arrived.
                return AsyncHelpers.RunSyncWithMessageLoop(() => task);
            }
        }

        private static HttpClient GetHttpClient(string accessToken, int timeout, HttpClientHandler httpClientHandler)
        {
            // false keeps the shared handler alive when this client is disposed.
            var httpClient = new HttpClient(httpClientHandler, false);
            // The TimeSpan arguments are days, hours, minutes, seconds and milliseconds, so a
            // timeout of 30000 gives 30 seconds. HttpClient rejects a timeout of zero or less.
            httpClient.Timeout = new TimeSpan(0, 0, 0, 0, timeout);
            if (accessToken != null)
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            return httpClient;
        }

        /// <summary>
        /// Always uses a default HttpClientHandler, since in this mode authentication comes from
        /// the bearer token. Missing elements arrive as null and are decrypted as empty strings by
        /// CloudAuthentication.
        /// </summary>
        private static (HttpClientHandler HttpClientHandler, CloudAuthentication CoudAuthentication) SetCloudAuthentication(XElement configurationElement, Action<string, object[]> debugMethod)
        {
            debugMethod("Running in cloud mode", new object[0]);

            HttpClientHandler httpClientHandler = new HttpClientHandler();
            CloudAuthentication cloudAuthentication;

            var authorityUri = configurationElement.Element("AuthorityUri")?.Value;
            var resource = configurationElement.Element("Resource")?.Value;
            var clientId = configurationElement.Element("ClientId")?.Value;
            var username = configurationElement.Element("Username")?.Value;
            var password = configurationElement.Element("Password")?.Value;
            var redirectUri = configurationElement.Element("RedirecUri")?.Value;

            // A missing or invalid ManualLogin counts as false, which selects the user-name and
            // password flow.
            if (bool.TryParse(configurationElement.Element("ManualLogin")?.Value, out bool manualLogin) ? manualLogin : false)
            {
                cloudAuthentication = new CloudAuthentication(authorityUri, resource, clientId, redirectUri);
            }
            else
            {
                cloudAuthentication = new CloudAuthentication(authorityUri, resource, clientId, username, password);
            }

            return (httpClientHandler, cloudAuthentication);
        }

        /// <summary>
        /// UseDefaultCredentials set to true sends the logged-on Windows user's credentials.
        /// Otherwise a NetworkCredential element with UserName, Password and Domain children must
        /// exist, or reading .Value throws. Those values are decrypted with the symmetric key.
        /// </summary>
        private static HttpClientHandler SetOnPremisesAuthentication(XElement configurationElement, Action<string, object[]> debugMethod)
        {
            debugMethod("Running in on premises mode", new object[0]);

            HttpClientHandler httpClientHandler;
            if (TryParseBool(configurationElement.Element("UseDefaultCredentials")?.Value) == true)
            {
                debugMethod("Authenticating with default credentials", new object[0]);
                httpClientHandler = new HttpClientHandler()
                {
                    UseDefaultCredentials = true
                };
            }
            else
            {
                debugMethod("Authenticating with credentials defined in configuration", new object[0]);
                var networkCredentialElement = configurationElement.Element("NetworkCredential");
                var userName = networkCredentialElement.Element("UserName").Value;
                var password = networkCredentialElement.Element("Password").Value;
                var domain = networkCredentialElement.Element("Domain").Value;

                System.Net.NetworkCredential networkCredential;
                // The clear key is disposed right after the three values are decrypted; the
                // handler keeps only the resulting NetworkCredential.
                using (var clearSymmKey = KeyContainerEx.SymmetricKey.GetUnprotected())
                {
                    networkCredential = new System.Net.NetworkCredential()
                    {
                        UserName = Secure.DecryptSecretString(clearSymmKey, userName ?? string.Empty),
                        Password = Secure.DecryptSecretString(clearSymmKey, password ?? string.Empty),
                        Domain = Secure.DecryptSecretString(clearSymmKey, domain ?? string.Empty)
                    };
                }
                httpClientHandler = new HttpClientHandler()
                {
                    Credentials = networkCredential
                };
            }

            return httpClientHandler;
        }
    }
}
