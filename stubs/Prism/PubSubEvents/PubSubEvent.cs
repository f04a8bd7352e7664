// Stand-in for Prism (Microsoft.Practices.Prism.PubSubEvents), which no registry serves: PubSubEvent<T>.
using System;
using System.Reflection;
using System.Threading;
using Microsoft.Practices.Prism.Events;

namespace Microsoft.Practices.Prism.PubSubEvents
{
    /// <summary>
    /// An event with a payload of type <typeparamref name="TPayload"/>; the Prism 4 name
    /// <see cref="CompositePresentationEvent{TPayload}"/> derives from it.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        /// <summary>
        /// Subscribes on the publisher's thread, holding the subscriber weakly.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return this.Subscribe(action, ThreadOption.PublisherThread);
        }

        /// <summary>
        /// Subscribes on the given thread, holding the subscriber weakly.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return this.Subscribe(action, threadOption, false);
        }

        /// <summary>
        /// Subscribes on the given thread. With <paramref name="keepSubscriberReferenceAlive"/> false only
        /// the delegate's target is held, weakly: the subscription ends when that target is collected.
        /// </summary>
        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));

            Func<Action<TPayload>> reference = Reference(action, keepSubscriberReferenceAlive);
            SynchronizationContext context = this.SynchronizationContext;

            return this.InternalSubscribe(() =>
            {
                Action<TPayload> target = reference();
                if (target == null)
                {
                    return null;
                }

                switch (threadOption)
                {
                    case ThreadOption.UIThread when context != null:
                        return payload => context.Post(state => target((TPayload)state), payload);
                    case ThreadOption.BackgroundThread:
                        return payload => ThreadPool.QueueUserWorkItem(state => target((TPayload)state), payload);
                    default:
                        return payload => target((TPayload)payload);
                }
            });
        }

        public virtual void Publish(TPayload payload)
        {
            this.InternalPublish(payload);
        }

        private static Func<Action<TPayload>> Reference(Action<TPayload> action, bool keepAlive)
        {
            if (keepAlive || action.Target == null)
            {
                return () => action;
            }

            return new WeakActionReference(action).GetAction;
        }

        /// <summary>
        /// Holds only a weak reference to the delegate's target, so the subscription does not keep it alive.
        /// </summary>
        private sealed class WeakActionReference
        {
            private readonly WeakReference target;
            private readonly MethodInfo method;

            public WeakActionReference(Action<TPayload> action)
            {
                this.target = new WeakReference(action.Target);
                this.method = action.Method;
            }

            public Action<TPayload> GetAction()
            {
                object liveTarget = this.target.Target;
                return liveTarget == null ? null : (Action<TPayload>)Delegate.CreateDelegate(typeof(Action<TPayload>), liveTarget, this.method);
            }
        }
    }
}
