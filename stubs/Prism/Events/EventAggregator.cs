// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: IEventAggregator and EventAggregator.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Practices.Prism.Events
{
    /// <summary>
    /// Hands out one instance of each event type, for publishers and subscribers to meet on.
    /// </summary>
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// Keeps one event per type. UIThread subscribers are posted to the synchronization context of
    /// the thread that made the aggregator; without one they are called on the publisher's thread.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (this.events)
            {
                EventBase existing;
                if (!this.events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType { SynchronizationContext = this.synchronizationContext };
                    this.events[typeof(TEventType)] = existing;
                }

                return (TEventType)existing;
            }
        }
    }
}
