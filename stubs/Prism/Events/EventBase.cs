// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: EventBase.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Practices.Prism.Events
{
    /// <summary>
    /// Base of the events an <see cref="IEventAggregator"/> hands out: keeps the subscriptions.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<KeyValuePair<SubscriptionToken, Func<Action<object>>>> subscriptions =
            new List<KeyValuePair<SubscriptionToken, Func<Action<object>>>>();

        /// <summary>
        /// The context UIThread subscribers are posted to; set by the event aggregator.
        /// </summary>
        public SynchronizationContext SynchronizationContext { get; set; }

        /// <summary>
        /// Ends the subscription of the token; an unknown token is ignored.
        /// </summary>
        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (this.subscriptions)
            {
                this.subscriptions.RemoveAll(s => s.Key == token);
            }
        }

        /// <summary>
        /// Adds a subscription given as a function that returns the call to make with the payload, or
        /// null once the subscriber is gone.
        /// </summary>
        internal SubscriptionToken InternalSubscribe(Func<Action<object>> executionStrategy)
        {
            var token = new SubscriptionToken();
            lock (this.subscriptions)
            {
                this.subscriptions.Add(new KeyValuePair<SubscriptionToken, Func<Action<object>>>(token, executionStrategy));
            }

            return token;
        }

        /// <summary>
        /// Calls every live subscription with the payload, in subscription order; the gone ones are dropped.
        /// </summary>
        internal void InternalPublish(object payload)
        {
            var calls = new List<Action<object>>();
            lock (this.subscriptions)
            {
                for (int i = this.subscriptions.Count - 1; i >= 0; i--)
                {
                    Action<object> call = this.subscriptions[i].Value();
                    if (call == null)
                    {
                        this.subscriptions.RemoveAt(i);
                    }
                    else
                    {
                        calls.Insert(0, call);
                    }
                }
            }

            foreach (var call in calls)
            {
                call(payload);
            }
        }
    }
}
