/*
 * Adds a custom SOAP header to every outgoing request on a client endpoint that uses this
 * behavior. TargetedServiceBehavior is both the configuration extension element and the endpoint
 * behavior: the configuration system calls CreateBehavior to get an instance. On the client side,
 * that instance registers TargetedServiceVersionMessageInspector, which stamps a fixed version
 * string into a header before each request is sent. Binding parameters, service-side dispatch and
 * validation are left empty.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace JalneTro.Core.JalneTroService
{
    public class TargetedServiceBehavior : BehaviorExtensionElement, IEndpointBehavior
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(new TargetedServiceVersionMessageInspector());
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        /// <summary>
        /// Reports its own type, so configuration builds this same class through CreateBehavior.
        /// </summary>
        public override Type BehaviorType
        {
            get { return typeof(TargetedServiceBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new TargetedServiceBehavior();
        }
    }

    public class TargetedServiceVersionMessageInspector : IClientMessageInspector
    {
        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            const string headerName = "TargetedServiceVersion";
            const string ns = "http://www.jalnetro.com";
            // Sent as the header's string value on every request, whatever operation is called.
            const string targetedServiceVersion = "4";

            var targetedServiceVersionHeader =
                new MessageHeader<string>(targetedServiceVersion)
                    .GetUntypedHeader(headerName, ns);
            request.Headers.Add(targetedServiceVersionHeader);

            // No correlation state is returned because AfterReceiveReply ignores the reply.
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }
    }
}
