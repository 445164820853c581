// Stand-in for Prism.Core's Prism.Events: an event aggregator of typed publish/subscribe events.
// As the code expects of Prism, a subscription holds its subscriber weakly unless asked to keep
// it alive; handlers run on the publisher's thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType();
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        protected void InternalSubscribe(Delegate action, bool keepSubscriberReferenceAlive, Delegate filter)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            lock (_subscriptions)
                _subscriptions.Add(new Subscription(action, keepSubscriberReferenceAlive, filter));
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            // Every subscription that matches is removed, unlike Prism, which removes only the
            // first match.
            lock (_subscriptions)
                _subscriptions.RemoveAll(s => s.Matches(action));
        }

        protected void InternalPublish(object[] arguments)
        {
            List<Subscription> live;
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.IsDead);
                live = _subscriptions.ToList();
            }
            foreach (var s in live)
            {
                var action = s.GetAction();
                if (action == null) continue;
                var filter = s.GetFilter();
                if (filter != null && !(bool)Invoke(filter, arguments)) continue;
                Invoke(action, arguments);
            }
        }

        // Handler exceptions reach the publisher as thrown, not wrapped by reflection.
        private static object Invoke(Delegate d, object[] arguments)
        {
            try { return d.DynamicInvoke(arguments); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private sealed class Subscription
        {
            private readonly Delegate _strong;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Type _delegateType;
            private readonly Delegate _filter;

            public Subscription(Delegate action, bool keepAlive, Delegate filter)
            {
                _filter = filter;
                _method = action.Method;
                _delegateType = action.GetType();
                if (keepAlive || action.Target == null) _strong = action;
                else _target = new WeakReference(action.Target);
            }

            public bool IsDead => _strong == null && !_target.IsAlive;

            public Delegate GetAction()
            {
                if (_strong != null) return _strong;
                var target = _target.Target;
                return target == null ? null : _method.CreateDelegate(_delegateType, target);
            }

            public Delegate GetFilter() => _filter;

            public bool Matches(Delegate action)
            {
                if (_method != action.Method) return false;
                return _strong != null ? Equals(_strong.Target, action.Target) : ReferenceEquals(_target.Target, action.Target);
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        /// <summary>
        /// Nothing is returned here, unlike Prism, whose Subscribe returns a SubscriptionToken.
        /// </summary>
        public void Subscribe(Action action) => InternalSubscribe(action, false, null);
        public void Unsubscribe(Action action) => InternalUnsubscribe(action);
        public void Publish() => InternalPublish(Array.Empty<object>());
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public void Subscribe(Action<TPayload> action) => InternalSubscribe(action, false, null);
        public void Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
            => InternalSubscribe(action, keepSubscriberReferenceAlive, filter);
        public void Unsubscribe(Action<TPayload> action) => InternalUnsubscribe(action);
        public void Publish(TPayload payload) => InternalPublish(new object[] { payload });
    }
}
