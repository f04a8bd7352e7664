/*
 * Hosts one given service object on a named-pipe endpoint built from the base class's server
 * binding and address. Construction creates the ServiceHost, adds the culture behavior, and
 * configures a single shared instance with reentrant dispatch and exception details included in
 * faults. Open must then be called to start listening, and Dispose closes the host. The host's
 * Opened and Closed events are forwarded as this object's own events.
 */
using System;
using System.Threading;
using System.ServiceModel;

namespace JalneTro.Core.IPC
{
    /// <summary>
    ///   Hier wird der Service für die Client-Host-Verbindung angelegt.
    /// </summary>
    /// <typeparam name="T">Host-Service-Contract</typeparam>
    public class IPCServiceHost<T> : IPCService<T>, IDisposable
    {
        private ServiceHost host;

        public event EventHandler Closed;
        public event EventHandler Opened;

        private T Instance { get; set; }

        public IPCServiceHost(T instance)
        {
            Instance = instance;
            Initalize();
        }

        private void Initalize()
        {
            host = new ServiceHost(Instance);

            var endpoint = host.AddServiceEndpoint(typeof(T), BindingServer, Address);
            // Captures the UI culture of the thread constructing the host; every incoming call is
            // then dispatched under that culture.
            endpoint.EndpointBehaviors.Add(new CultureInitializerBehavior(Thread.CurrentThread.CurrentUICulture));

            host.Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.Single;
            host.Description.Behaviors.Find<ServiceBehaviorAttribute>().ConcurrencyMode = ConcurrencyMode.Reentrant;
            host.Description.Behaviors.Find<ServiceBehaviorAttribute>().IncludeExceptionDetailInFaults = true;
            // A faulted host is aborted and replaced by a new one built the same way; subscribers
            // to this object's Opened and Closed events stay attached, because the new host
            // forwards to the same events.
            host.Faulted += (a, b) =>
            {
                host.Abort();
                Initalize();
            };
            host.Closed += (a, b) =>
            {
                if (Closed != null)
                {
                    Closed(this, EventArgs.Empty);
                }
            };
            host.Opened += (a, b) =>
            {
                if (Opened != null)
                {
                    Opened(this, EventArgs.Empty);
                }
            };
        }

        public void Open()
        {
            host.Open();
        }

        public void Dispose()
        {
            host.Close();
        }
    }
}
