// Stand-in replacement for the JalneTro web service, which can't be had here: hosts the setting, template and
// organization services at the client's ServiceUrl (all three at one address, as WcfProxyFactory addresses them) with
// Mono's ServiceHost, over HTTP with the MTOM encoding of the client's WSHttpBinding and no security (the mode the
// client picks for http with an AuthClientId), and the Web API beside them. With a sign-in authority every call needs
// a bearer token of that authority.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using JalneTro.Core.JalneTroService;

namespace JalneTroService
{
    public class JalneTroServer : IDisposable
    {
        private readonly ServiceHost host;
        private readonly WebApiHost webApi;

        /// <summary>
        /// Starts serving the store at serviceUrl, e.g. http://127.0.0.1:8090/JalneTroService.svc; authority null
        /// serves without sign-in.
        /// </summary>
        public JalneTroServer(string serviceUrl, ServiceStore store, string authority = null)
        {
            host = new ServiceHost(new WebService(store), new Uri(serviceUrl));
            if (!string.IsNullOrEmpty(authority))
                host.Description.Behaviors.Add(new BearerTokenAuthorization(new BearerTokenValidator(authority)));
            var binding = new CustomBinding(new MtomServerEncodingBindingElement(), new HttpTransportBindingElement { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue, HostNameComparisonMode = HostNameComparisonMode.Exact });
            host.AddServiceEndpoint(typeof(ISettingWebService), binding, "");
            host.AddServiceEndpoint(typeof(ITemplateWebService), binding, "");
            host.AddServiceEndpoint(typeof(IOrganizationWebService), binding, "");
            host.Open();
            webApi = new WebApiHost(serviceUrl, store, authority);
        }

        public void Dispose()
        {
            webApi.Dispose();
            host.Close();
        }

        /// <summary>JalneTroService.exe [serviceUrl [authority]]: serves an empty store until Enter is pressed.</summary>
        public static void Main(string[] args)
        {
            var serviceUrl = args.Length > 0 ? args[0] : "http://127.0.0.1:8090/JalneTroService.svc";
            using (new JalneTroServer(serviceUrl, new ServiceStore(), args.Length > 1 ? args[1] : null))
            {
                Console.WriteLine("JalneTro service at " + serviceUrl + ", Enter ends it.");
                Console.ReadLine();
            }
        }
    }

    /// <summary>Refuses a call without a valid bearer token with the NotAuthenticatedFault of the contracts.</summary>
    internal class BearerTokenAuthorization : IServiceBehavior
    {
        private readonly BearerTokenValidator validator;

        public BearerTokenAuthorization(BearerTokenValidator validator)
        {
            this.validator = validator;
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (var operation in serviceHostBase.ChannelDispatchers.OfType<ChannelDispatcher>().SelectMany(c => c.Endpoints).SelectMany(e => e.DispatchRuntime.Operations))
                operation.Invoker = new Invoker(operation.Invoker, validator);
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        private class Invoker : IOperationInvoker
        {
            private readonly IOperationInvoker inner;
            private readonly BearerTokenValidator validator;

            public Invoker(IOperationInvoker inner, BearerTokenValidator validator)
            {
                this.inner = inner;
                this.validator = validator;
            }

            public bool IsSynchronous => true;

            public object[] AllocateInputs() => inner.AllocateInputs();

            public object Invoke(object instance, object[] inputs, out object[] outputs)
            {
                var http = OperationContext.Current.IncomingMessageProperties[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty;
                // Mono's dispatcher makes a fault reply only of an exception the operation threw, as reflection hands it on.
                if (!validator.IsValid(http?.Headers["Authorization"]))
                    throw new TargetInvocationException(new FaultException<NotAuthenticatedFault>(new NotAuthenticatedFault(), new FaultReason("Not authenticated"), FaultCode.CreateSenderFaultCode("NotAuthenticatedFault", ""), "NotAuthenticatedFault"));
                return inner.Invoke(instance, inputs, out outputs);
            }

            public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state) => throw new NotSupportedException();

            public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result) => throw new NotSupportedException();
        }
    }
}
