/*
 * Client side of the named-pipe link. A duplex channel factory is built once from the client
 * binding, the pipe address and the callback context, and a channel is created from it at
 * construction. When that channel faults, the handler closes it and creates a replacement from the
 * same factory, so Service always returns the current channel. Close aborts a faulted channel or
 * closes a healthy one and unhooks the handler; Dispose also closes the factory.
 */
using System;
using System.ServiceModel;

namespace JalneTro.Core.IPC
{
    /// <summary>
    /// Wrapper für die IPC-"NetNamedpipe"-Verbindung.
    /// </summary>
    /// <typeparam name="T">Host-Service-Contract.</typeparam>
    public class IPCServiceProxy<T> : IPCService<T>, IDisposable where T : class
    {
        private readonly DuplexChannelFactory<T> factory;
        private IClientChannel service;

        public IPCServiceProxy(InstanceContext context)
        {
            Context = context;
            factory = new DuplexChannelFactory<T>(context, BindingClient, new EndpointAddress(Address));

            service = factory.CreateChannel() as IClientChannel;

            if (service != null)
                service.Faulted += ServiceFaulted;
        }

        void ServiceFaulted(object sender, EventArgs e)
        {
            Close(); // closes service and disposes events

            // create new service
            service = factory.CreateChannel() as IClientChannel;

            if (service != null)
                service.Faulted += ServiceFaulted;
        }

        public T Service
        {
            get { return (T)service; }
        }

        public InstanceContext Context
        {
            get;
            private set;
        }

        protected void FireEvent(Delegate del, params object[] args)
        {
            // The delegate is invoked by late binding, so the argument count and types are only
            // checked when the call runs.
            del.DynamicInvoke(args);
        }

        public void Close()
        {
            if (service != null)
            {
                if (service.State == CommunicationState.Faulted)
                {
                    service.Abort();
                }
                else
                {
                    service.Close();
                }

                service.Faulted -= ServiceFaulted;
            }
        }

        public void Dispose()
        {
            Close();

            if (factory != null)
                factory.Close();
        }
    }
}
