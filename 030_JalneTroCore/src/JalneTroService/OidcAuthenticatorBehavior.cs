using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using JalneTro.Core.Network;

namespace JalneTro.Core.JalneTroService
{
    /// <summary>
    /// Client-only endpoint behavior that sends the identity server's access token with every
    /// request. With Windows login (no authenticator) nothing is added.
    /// </summary>
    public class OidcAuthenticatorBehavior : BehaviorExtensionElement, IEndpointBehavior
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(new OidcAuthenticatorMessageInspector());
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public override Type BehaviorType
        {
            get { return typeof(OidcAuthenticatorBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new OidcAuthenticatorBehavior();
        }
    }

    public class OidcAuthenticatorMessageInspector : IClientMessageInspector
    {
        /// <summary>
        /// Puts "Bearer token" into the HTTP Authorization header, renewing the token first when
        /// the login info asks for it, as the web API adapters do.
        /// </summary>
        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            if (ConnectivityManager.UsedAuthenticator == Authenticator.None)
            {
                return null;
            }

            var loginInfo = ConnectivityManager.IdentityServerLoginInfo;
            string accessToken;
            if (!loginInfo.ShouldRenewAccessToken())
            {
                accessToken = loginInfo.AccessToken;
            }
            else if (ConnectivityManager.UsedAuthenticator == Authenticator.ClientCredentials)
            {
                accessToken = ConnectivityManager.OidcTokenRefreshWithClientCredentialFlow(true).AccessToken;
            }
            else if (ConnectivityManager.UsedAuthenticator == Authenticator.Oidc)
            {
                accessToken = ConnectivityManager.OidcTokenSilentRefresh(loginInfo.RefreshToken, loginInfo.Claims, true).AccessToken;
            }
            else
            {
                throw new ArgumentException($"Unkown Authenticator '{ConnectivityManager.UsedAuthenticator}' used for Oidc/AccessToken handling.");
            }

            if (!request.Properties.TryGetValue(HttpRequestMessageProperty.Name, out var property) || !(property is HttpRequestMessageProperty httpRequest))
            {
                httpRequest = new HttpRequestMessageProperty();
                request.Properties[HttpRequestMessageProperty.Name] = httpRequest;
            }
            httpRequest.Headers["Authorization"] = "Bearer " + accessToken;
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }
    }
}
