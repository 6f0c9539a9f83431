/*
 * Routes messages to handlers keyed by the message's compile-time type. Subscribe appends a
 * handler, Publish calls every handler registered for exactly that type, and Unsubscribe removes
 * one handler and drops a type's list once it is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrataVan.Helpers
{
    public class EventAggregatorHelper
    {
        /// <summary>
        /// Static, so a handler subscribed through one instance is reached by Publish on any other
        /// instance.
        /// </summary>
        private static readonly Dictionary<Type, List<Delegate>> subscribers = new Dictionary<Type, List<Delegate>>();

        public void Subscribe<TMessage>(Action<TMessage> action)
        {
            if (!subscribers.ContainsKey(typeof(TMessage)))
            {
                subscribers[typeof(TMessage)] = new List<Delegate>();
            }
            subscribers[typeof(TMessage)].Add(action);
        }

        public void Publish<TMessage>(TMessage message)
        {
            if (subscribers.ContainsKey(typeof(TMessage)))
            {
                // ToList copies the list first, so a handler may subscribe or unsubscribe during
                // Publish without breaking the loop.
                foreach (var subscriber in subscribers[typeof(TMessage)].ToList())
                {
                    (subscriber as Action<TMessage>)?.Invoke(message);
                }
            }
        }

        public void Unsubscribe<TMessage>(Action<TMessage> action)
        {
            if (subscribers.ContainsKey(typeof(TMessage)))
            {
                // List.Remove drops only the first matching delegate, so a handler subscribed
                // twice needs two calls.
                subscribers[typeof(TMessage)].Remove(action);
                if (!subscribers[typeof(TMessage)].Any())
                {
                    subscribers.Remove(typeof(TMessage));
                }
            }
        }
    }
}
