// Stand-in for Prism's Prism.Events (no registry serves it here), written from the Synctool app's callers: one event
// object per event type, handed out by GetEvent; PubSubEvent<T> delivers each Publish to its subscribers.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// Keeps the synchronization context of the thread that creates it (the UI thread in the app), so that
    /// ThreadOption.UIThread subscribers run there.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext _uiContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType { SynchronizationContext = _uiContext };
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    /// <summary>
    /// Where a subscriber runs: on the publishing thread, on the UI thread (posted), or on a pool thread.
    /// </summary>
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    public sealed class SubscriptionToken
    {
    }

    public abstract class EventBase
    {
        public SynchronizationContext SynchronizationContext { get; set; }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public SubscriptionToken Subscribe(Action<TPayload> action)
            => Subscribe(action, ThreadOption.PublisherThread);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
            => Subscribe(action, threadOption, false);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
            => Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);

        /// <summary>
        /// Without keepSubscriberReferenceAlive the event holds its subscriber weakly: once the object behind the
        /// action is collected, the subscription ends. A filter that returns false skips that payload.
        /// </summary>
        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            var subscription = new Subscription(action, keepSubscriberReferenceAlive, filter, threadOption);
            lock (_subscriptions)
                _subscriptions.Add(subscription);
            return subscription.Token;
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
                _subscriptions.RemoveAll(s => s.Token == token);
        }

        public virtual void Publish(TPayload payload)
        {
            List<Subscription> current;
            lock (_subscriptions)
                current = new List<Subscription>(_subscriptions);

            foreach (var subscription in current)
            {
                var action = subscription.GetAction();
                if (action == null)
                {
                    lock (_subscriptions)
                        _subscriptions.Remove(subscription);
                    continue;
                }
                if (subscription.Filter != null && !subscription.Filter(payload))
                    continue;

                switch (subscription.ThreadOption)
                {
                    case ThreadOption.UIThread when SynchronizationContext != null:
                        SynchronizationContext.Post(_ => action(payload), null);
                        break;
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => action(payload));
                        break;
                    default:
                        action(payload);
                        break;
                }
            }
        }

        private sealed class Subscription
        {
            private readonly Action<TPayload> _strong;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;

            public Subscription(Action<TPayload> action, bool keepAlive, Predicate<TPayload> filter, ThreadOption threadOption)
            {
                // Static methods have no object to hold weakly.
                if (keepAlive || action.Target == null)
                {
                    _strong = action;
                }
                else
                {
                    _target = new WeakReference(action.Target);
                    _method = action.Method;
                }
                Filter = filter;
                ThreadOption = threadOption;
            }

            public SubscriptionToken Token { get; } = new SubscriptionToken();

            public Predicate<TPayload> Filter { get; }

            public ThreadOption ThreadOption { get; }

            public Action<TPayload> GetAction()
            {
                if (_strong != null)
                    return _strong;
                var target = _target.Target;
                return target == null ? null : (Action<TPayload>)Delegate.CreateDelegate(typeof(Action<TPayload>), target, _method);
            }
        }
    }
}
