/*
 * Runs each dispatched WCF service operation under one fixed culture. CultureInitializerBehavior,
 * when added to an endpoint, attaches a CultureInitializer to every operation of its dispatch
 * runtime. WCF then calls BeforeInvoke before the operation, which saves the thread's culture and
 * UI culture and switches both to the configured one. It calls AfterInvoke afterwards, which
 * restores the saved pair that was passed back as correlation state.
 */
using System.Globalization;
using System.Threading;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;

namespace JalneTro.Core.IPC
{
    public class CultureInitializer : ICallContextInitializer
    {
        private readonly CultureInfo _cultureInfoToUse;

        public CultureInitializer(CultureInfo cultureInfoToUse)
        {
            _cultureInfoToUse = cultureInfoToUse;
        }

        /// <summary>
        /// correlationState is the object BeforeInvoke returned for this same call, so the thread
        /// gets back exactly the cultures it had before the operation.
        /// </summary>
        public void AfterInvoke(object correlationState)
        {
            (correlationState as CulturesBefore).Apply(Thread.CurrentThread); //revert to uiculture and culture before invoke
        }

        public object BeforeInvoke(InstanceContext instanceContext, IClientChannel channel, Message message)
        {
            var state = new CulturesBefore(Thread.CurrentThread);

            Thread.CurrentThread.CurrentCulture = _cultureInfoToUse; //now that we saved the previous state, lets set the new culture
            Thread.CurrentThread.CurrentUICulture = _cultureInfoToUse;

            return state;
        }

        /// <summary>
        /// Snapshot of one thread's two culture settings; Apply writes them back, UI culture first
        /// and then culture.
        /// </summary>
        private class CulturesBefore
        {
            public readonly CultureInfo UICulture;
            public readonly CultureInfo Culture;

            public CulturesBefore(Thread currentThread)
            {
                UICulture = currentThread.CurrentUICulture;
                Culture = currentThread.CurrentCulture;
            }

            public void Apply(Thread currentThread)
            {
                currentThread.CurrentUICulture = UICulture;
                currentThread.CurrentCulture = Culture;
            }
        }
    }

    /// <summary>
    /// Only the dispatch side is changed; the client runtime, binding parameters and validation
    /// hooks are left empty.
    /// </summary>
    internal class CultureInitializerBehavior : IEndpointBehavior
    {
        private readonly CultureInfo _cultureInfoToUse;

        public CultureInitializerBehavior(CultureInfo cultureInfoToUse)
        {
            _cultureInfoToUse = cultureInfoToUse;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        { }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        { }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // Each operation gets its own initializer instance, and all of them use the same
            // culture.
            foreach (var op in endpointDispatcher.DispatchRuntime.Operations)
            {
                op.CallContextInitializers.Add(new CultureInitializer(_cultureInfoToUse));
            }
        }

        public void Validate(ServiceEndpoint endpoint)
        { }
    }
}
