/*
 * A WCF endpoint behavior, registrable as a configuration extension, that installs a client
 * message inspector. The inspector stamps each outgoing request with a ClientHost header. Only the
 * client runtime is touched, and replies pass through untouched.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System;

namespace JalneTro.Core.JalneTroService
{
    public class ClientHostBehavior : BehaviorExtensionElement, IEndpointBehavior
    {
        #region Implementation of IEndpointBehavior

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(new ClientHostMessageInspector());
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }

        public void Validate(ServiceEndpoint endpoint) { }

        #endregion

        /// <summary>Gets the type of behavior.</summary>
        /// <returns>A <see cref="T:System.Type" /> representing the type of behavior.</returns>
        public override Type BehaviorType
        {
            get { return typeof(ClientHostBehavior); }
        }

        /// <summary>Creates a behavior extension based on the current configuration settings.</summary>
        /// <returns>The behavior extension.</returns>
        protected override object CreateBehavior()
        {
            // Configuration gets a fresh instance each time; the class has no settings to carry
            // over.
            return new ClientHostBehavior();
        }
    }

    public class ClientHostMessageInspector : IClientMessageInspector
    {
        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // A null host becomes an empty string, so the header is always added and its content
            // is never null.
            var hostHeader = new MessageHeader<string>(JalneTroEnvironment.GetHost()??"");
            var untypedHostHeader = hostHeader.GetUntypedHeader("ClientHost", "http://www.jalnetro.com");
            request.Headers.Add(untypedHostHeader);

            // The null returned here is the correlation state WCF hands back to AfterReceiveReply,
            // which ignores it.
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }
    }
}
