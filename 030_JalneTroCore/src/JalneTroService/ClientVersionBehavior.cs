/*
 * A WCF endpoint behavior, registrable as a configuration extension, whose client inspector adds a
 * ClientVersion header to each outgoing request. The dispatch, validation and binding-parameter
 * hooks do nothing, and replies are not inspected.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System;

namespace JalneTro.Core.JalneTroService
{
    public class ClientVersionBehavior : BehaviorExtensionElement, IEndpointBehavior
    {
        #region Implementation of IEndpointBehavior

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // The inspector holds no state, so this one instance serves every call made through
            // this client runtime.
            clientRuntime.MessageInspectors.Add(new ClientVersionMessageInspector());
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }

        public void Validate(ServiceEndpoint endpoint) { }

        #endregion

        /// <summary>Gets the type of behavior.</summary>
        /// <returns>A <see cref="T:System.Type" /> representing the type of behavior.</returns>
        public override Type BehaviorType
        {
            get { return typeof(ClientVersionBehavior); }
        }

        /// <summary>Creates a behavior extension based on the current configuration settings.</summary>
        /// <returns>The behavior extension.</returns>
        protected override object CreateBehavior()
        {
            return new ClientVersionBehavior();
        }
    }

    public class ClientVersionMessageInspector : IClientMessageInspector
    {
        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // The version travels as its ToString text, in the same header namespace the host
            // header uses, so the receiver must parse it back from a string.
            var versionHeader = new MessageHeader<string>(JalneTroEnvironment.GetVersion().ToString());
            var untypedVersionHeader = versionHeader.GetUntypedHeader("ClientVersion", "http://www.jalnetro.com");
            request.Headers.Add(untypedVersionHeader);

            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }
    }
}
