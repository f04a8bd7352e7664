using System;
using System.Diagnostics;
using System.ServiceModel;

namespace JalneTro.Core.Repository.ServiceAdapter
{
    /// <summary>
    /// Adapter for holding connection to a wcf service instance and makes sure, that Abort/Dispose/Faulted-Handling is coherent
    /// </summary>
    public class ProxyServiceAdapter<TAdapter> : IDisposable where TAdapter : class, IDisposable, ICommunicationObject
    {
        /// <summary>
        /// When true, this clears OperationContext.Current for the calling thread before the proxy
        /// is created.
        /// </summary>
        public ProxyServiceAdapter(bool setContextNull)
        {
            if (setContextNull)
                OperationContext.Current = null;

            CreateService();
        }

        private TAdapter client;

        /// <summary>
        /// Raised by the channel on a fault. The Client getter creates a replacement on the next
        /// access.
        /// </summary>
        private void ClientOnFaulted(object sender, EventArgs eventArgs)
        {
            Abort();
            Trace.TraceError("Client in ProxyServiceAapter faulted.");
        }

        public TAdapter Client
        {
            get
            {
                // A faulted channel cannot be reused, so it is replaced with a newly opened one.
                // Read Client for each call rather than keeping the returned instance.
                if (client?.State == CommunicationState.Faulted)
                {
                    Abort();
                    CreateService();
                }
                return client;
            }
        }

        private void CreateService()
        {
            client = WcfProxyFactory.CreateInstance<TAdapter>();
            if (client != null)
            {
                client.Open();
                // The handler is subscribed after Open, so a failure while opening throws to the
                // caller instead.
                client.Faulted += ClientOnFaulted;
            }
        }

        private void Close()
        {
            try
            {
                // Close can throw on a faulted or timed-out channel. Abort then tears the channel
                // down without waiting.
                client.Close();
            }
            catch (Exception)
            {
                client.Abort();
            }
            finally
            {
                // Unsubscribing drops the channel's reference to this adapter even when Close or
                // Abort throws.
                client.Faulted -= ClientOnFaulted;
            }
        }

        public void Abort()
        {
            try
            {
                client.Abort();
            }
            finally
            {
                client.Faulted -= ClientOnFaulted;
            }
        }

        /// <summary>
        /// Closes the service client, aborting it if closing fails
        /// </summary>
        public void Dispose()
        {
            Close();
        }
    }

    /// <summary>
    /// Encapsulates a service instance and it's reference count and last usage time
    /// </summary>
    class ProxyServiceCacheChunk
    {
        /// <summary>
        /// Starts at 1 for the instance that created the chunk.
        /// </summary>
        private int user = 1;

        public object Service { get; set; }

        public DateTime Time { get; set; }

        public ProxyServiceCacheChunk()
        {
            Time = DateTime.Now;
        }

        /// <summary>
        /// Increases reference count to prevent disposal by another instance.
        /// </summary>
        public void Claim()
        {
            user++;
        }

        /// <summary>
        /// Decreases reference count
        /// </summary>
        public int Release()
        {
            // The count never drops below zero.
            if (user > 0)
                user--;
            return user;
        }
    }

    /// <summary>
    /// Caches proxy services for single use/one function calls
    /// </summary>
    public class ProxyServiceCache
    {
        public static ProxyServiceCache Instance { get; }

        static ProxyServiceCache()
        {
            Instance = new ProxyServiceCache();
        }

        private ProxyServiceCache()
        {
        }

        private readonly System.Collections.Generic.Dictionary<Type, ProxyServiceCacheChunk> cachedServices = new System.Collections.Generic.Dictionary<Type, ProxyServiceCacheChunk>();

        /// <summary>
        /// Tries to connect to a cached service instance
        /// </summary>
        public TService GetService<TService>() where TService : class, IDisposable
        {
            TService result = default(TService);
            // Every successful lookup raises the reference count, so it must be paired with
            // ReleaseService. Returns null when no instance of the type is cached.
            if (cachedServices.ContainsKey(typeof(TService)))
            {
                ProxyServiceCacheChunk obj = cachedServices[typeof(TService)];
                obj.Claim();
                result = obj.Service as TService;
            }

            return result;
        }

        /// <summary>
        /// Adds service instance to cache if a service instance of this type is not yet available
        /// </summary>
        public void AddService<TService>(TService service) where TService : class, IDisposable
        {
            // At most one instance per type is kept. A later instance of the same type is neither
            // cached nor disposed.
            if (!cachedServices.ContainsKey(typeof(TService)))
            {
                cachedServices.Add(typeof(TService), new ProxyServiceCacheChunk() { Service = service });
            }
        }

        /// <summary>
        /// Removes a service instance from the cache if not currently used.
        /// </summary>
        public void RemoveService<TService>() where TService : class, IDisposable
        {
            // Removes and disposes the instance whatever its reference count.
            if (cachedServices.ContainsKey(typeof(TService)))
            {
                IDisposable service = cachedServices[typeof(TService)].Service as IDisposable;
                cachedServices.Remove(typeof(TService));
                service?.Dispose();
            }
        }

        /// <summary>
        /// Releases a service instance. It will not be removed if other instances are using it.
        /// </summary>
        public void ReleaseService<TService>(TService client) where TService : class, IDisposable
        {
            if (cachedServices.ContainsKey(typeof(TService)))
            {
                // This only lowers the count. Reaching zero neither removes nor disposes the
                // instance.
                cachedServices[typeof(TService)].Release();
            }
        }
    }
}
