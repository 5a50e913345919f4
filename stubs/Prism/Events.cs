// Stand-in for Prism.Events: event aggregator with synchronous publish on the publisher's thread.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEvent GetEvent<TEvent>() where TEvent : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEvent), out var e))
                {
                    _events[typeof(TEvent)] = e = new TEvent();
                }
                return (TEvent)e;
            }
        }
    }

    public abstract class EventBase
    {
        private readonly List<Delegate> _subscriptions = new List<Delegate>();

        protected void Add(Delegate action)
        {
            // Subscribers are held by strong references until Unsubscribe. Prism keeps weak
            // references by default, so a subscriber it no longer needs can be collected.
            lock (_subscriptions) _subscriptions.Add(action);
        }

        protected void Remove(Delegate action)
        {
            lock (_subscriptions) _subscriptions.Remove(action);
        }

        protected Delegate[] Snapshot()
        {
            lock (_subscriptions) return _subscriptions.ToArray();
        }
    }

    public class PubSubEvent : EventBase
    {
        /// <summary>
        /// Returns nothing, unlike Prism's Subscribe, which returns a SubscriptionToken and has
        /// overloads for thread choice, filters and keeping references alive.
        /// </summary>
        public void Subscribe(Action action) => Add(action);

        public void Unsubscribe(Action action) => Remove(action);

        public void Publish()
        {
            foreach (Action action in Snapshot())
            {
                action();
            }
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public void Subscribe(Action<TPayload> action) => Add(action);

        public void Unsubscribe(Action<TPayload> action) => Remove(action);

        public void Publish(TPayload payload)
        {
            foreach (Action<TPayload> action in Snapshot())
            {
                action(payload);
            }
        }
    }
}
