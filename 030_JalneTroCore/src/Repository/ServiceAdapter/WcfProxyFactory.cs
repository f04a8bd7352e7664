/*
 * Builds a configured WCF client proxy for one of three service client types, all sharing one
 * WSHttp binding and one endpoint setup. It derives the endpoint from
 * ConnectivityManager.ServiceUrl and attaches an SPN or DNS identity unless the URL is loopback.
 * It then picks a security mode from the URL scheme and from whether an auth client id is
 * configured. The chosen client type is built with that binding and address. It gets the same five
 * endpoint behaviours and the largest object-graph size on every data-contract operation. Any
 * other type argument throws.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using JalneTro.Core.Network;
using JalneTro.Core.JalneTroService;

namespace JalneTro.Core.Repository.ServiceAdapter
{
    /// <summary>
    /// Factory for building Wcf proxies
    /// </summary>
    public class WcfProxyFactory
    {
        public static T CreateInstance<T>() where T:class
        {
            // The binding starts with security off, but every branch below overwrites the mode, so
            // this first value never survives. MaxReceivedMessageSize equals int.MaxValue, which
            // matches the unlimited string and array quotas.
            var binding = new WSHttpBinding(SecurityMode.None)
            {
                CloseTimeout = new TimeSpan(0, 0, 10, 0), //10 minutes
                OpenTimeout = new TimeSpan(0, 0, 5, 0), //5 minutes
                SendTimeout = new TimeSpan(0, 0, 10, 0), //10 minutes
                ReceiveTimeout = new TimeSpan(0, 0, 10, 0),
                MaxBufferPoolSize = 524288, MaxReceivedMessageSize = 2147483647,
                ReaderQuotas =
                {
                    MaxDepth = 32, MaxStringContentLength = int.MaxValue, MaxArrayLength = int.MaxValue,
                    MaxBytesPerRead = 4096, MaxNameTableCharCount = 16384
                },

                ReliableSession =
                {
                    Enabled = false
                },

                MessageEncoding = WSMessageEncoding.Mtom
            };

            var message = binding.Security.Message;
            // With the security context turned off, the message-security modes secure each message
            // on its own instead of first setting up a secure session.
            message.EstablishSecurityContext = false;
            var serviceUrl = new Uri(ConnectivityManager.ServiceUrl);
            EndpointAddress endpointAddress;
            if (serviceUrl.IsLoopback)
            {
                // If we are on the server, use the loopback address
                endpointAddress = new EndpointAddress(serviceUrl);
            }
            else
            {
                EndpointIdentity endpointIdentity;
                var servicePrincipalName = JalneTroEnvironment.ConfigValueForServiceSpn;
                // An SPN setting that is blank or only whitespace counts as absent.
                if (!string.IsNullOrWhiteSpace(servicePrincipalName))
                {
                    endpointIdentity = EndpointIdentity.CreateSpnIdentity(servicePrincipalName);
                }
                else
                {
                    endpointIdentity = EndpointIdentity.CreateDnsIdentity("");
                }

                endpointAddress = new EndpointAddress(serviceUrl, endpointIdentity);
            }




            // There are four outcomes: HTTPS with a client id gives Transport, HTTPS without one
            // gives TransportWithMessageCredential, HTTP with a client id gives None, and HTTP
            // without one gives Message.
            if (endpointAddress.Uri.Scheme == Uri.UriSchemeHttps)
            {
                if (!string.IsNullOrWhiteSpace(JalneTroEnvironment.ConfigValueForAuthClientId))
                {
                    binding.Security.Mode = System.ServiceModel.SecurityMode.Transport;
                    binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
                }
                else
                {
                    binding.Security.Mode = System.ServiceModel.SecurityMode.TransportWithMessageCredential;
                    binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(JalneTroEnvironment.ConfigValueForAuthClientId))
                {
                    binding.Security.Mode = System.ServiceModel.SecurityMode.None;
                }
                else
                {
                    // The default mode #IS# windows login
                    binding.Security.Mode = System.ServiceModel.SecurityMode.Message;
                }
            }



            T result = null;
            // int.MaxValue raises the serializer's object-count limit to its highest value for
            // every operation on the proxy.
            int objectGraphSize = int.MaxValue;
            if (typeof(T) == typeof(SettingWebServiceClient))
            {
                var proxy = new SettingWebServiceClient(binding, endpointAddress);
  
                // Behaviours must be added before the client is opened. Each proxy has its own
                // collection, so adding one instance per type does not clash with the by-type key.
                AddBehaviours(proxy.Endpoint.Behaviors);
                SetMaxItemsInObjectGraphTo(proxy.Endpoint.Contract.Operations, objectGraphSize);
                result = proxy as T;
            }
            else if (typeof(T) == typeof(TemplateWebServiceClient))
            {
                var proxy = new TemplateWebServiceClient(binding, endpointAddress);

                AddBehaviours(proxy.Endpoint.Behaviors);
                SetMaxItemsInObjectGraphTo(proxy.Endpoint.Contract.Operations, objectGraphSize);
                result = proxy as T;
            }
            else if (typeof(T) == typeof(OrganizationWebServiceClient))
            {
                var proxy = new OrganizationWebServiceClient(binding, endpointAddress);

                AddBehaviours(proxy.Endpoint.Behaviors);
                SetMaxItemsInObjectGraphTo(proxy.Endpoint.Contract.Operations, objectGraphSize);
                result = proxy as T;
            }

            // A type argument other than the three client types leaves result null and throws
            // here.
            if(result == null)
                throw new NullReferenceException($"Couldn't create WcfProxy instance for T {typeof(T)}");

            return result;
        }

        private static void AddBehaviours(KeyedByTypeCollection<IEndpointBehavior> behaviors)
        {
            // KeyedByTypeCollection rejects a second item of the same type, so this must run only
            // once per proxy.
            behaviors.Add(new OidcAuthenticatorBehavior());
            behaviors.Add(new TargetedServiceBehavior());
            behaviors.Add(new CustomDatasourceBehavior());
            behaviors.Add(new ClientVersionBehavior());
            behaviors.Add(new ClientHostBehavior());
        }

        /// <summary>
        /// Increases MaxItemsInObjectGraph to allow sending of large objectgraphs
        /// </summary>
        private static void SetMaxItemsInObjectGraphTo(OperationDescriptionCollection collection, int setToValue)
        {
            // Operations without a DataContractSerializerOperationBehavior are left unchanged.
            foreach (OperationDescription operationDescription in collection)
            {
                foreach (IOperationBehavior behavior in operationDescription.Behaviors)
                {
                    if (behavior is DataContractSerializerOperationBehavior behaviorInstance)
                    {
                        behaviorInstance.MaxItemsInObjectGraph = setToValue;
                    }
                }
            }
        }
    }
}
