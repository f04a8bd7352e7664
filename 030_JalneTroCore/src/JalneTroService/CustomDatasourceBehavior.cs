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
    /// Client-only endpoint behavior that tells the service which datasource every request is
    /// meant for.
    /// </summary>
    public class CustomDatasourceBehavior : BehaviorExtensionElement, IEndpointBehavior
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(new CustomDatasourceMessageInspector());
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public override Type BehaviorType
        {
            get { return typeof(CustomDatasourceBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new CustomDatasourceBehavior();
        }
    }

    public class CustomDatasourceMessageInspector : IClientMessageInspector
    {
        /// <summary>
        /// Adds the CustomDatasource header with the current exact datasource id, the value the
        /// web API sends as X-OO-CustomDatasource.
        /// </summary>
        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            var datasourceHeader = new MessageHeader<string>(ConnectivityManager.GetCurrentExactDatasourceIdEvenForPrimaryDataSource().ToString());
            request.Headers.Add(datasourceHeader.GetUntypedHeader("CustomDatasource", "http://www.jalnetro.com"));
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }
    }
}
