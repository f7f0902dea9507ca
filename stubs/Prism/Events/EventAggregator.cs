// Stands in for Prism 4's event aggregator (Prism 4 is not served here); only what the program calls.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Prism.Events
{
    public interface IEventAggregator
    {
        /// <summary>
        /// Returns this aggregator's one instance of the event class, made on first use.
        /// </summary>
        TEventType GetEvent<TEventType>() where TEventType : new();
    }

    /// <summary>
    /// One per bootstrapper (a container singleton), so each window's events stay within it.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, object> events = new Dictionary<Type, object>();

        public TEventType GetEvent<TEventType>() where TEventType : new()
        {
            object existing;
            if (!events.TryGetValue(typeof(TEventType), out existing))
            {
                existing = new TEventType();
                events.Add(typeof(TEventType), existing);
            }
            return (TEventType)existing;
        }
    }

    /// <summary>
    /// Base of the program's event classes: Publish calls every subscribed handler right away, on the
    /// publisher's thread, in the order they subscribed.
    /// </summary>
    public class CompositePresentationEvent<TPayload>
    {
        // Handlers are held strongly whatever keepSubscriberReferenceAlive says: the subscribers are
        // container singletons, the modules and the views' view models, which live as long as the
        // aggregator anyway.
        private readonly List<Action<TPayload>> handlers = new List<Action<TPayload>>();

        public void Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive = false)
        {
            handlers.Add(action);
        }

        public void Publish(TPayload payload)
        {
            // A copy, so a handler may subscribe while the event is being published.
            foreach (Action<TPayload> handler in handlers.ToArray())
            {
                handler(payload);
            }
        }
    }
}
