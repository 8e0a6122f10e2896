/*
 * Routes typed messages through a Prism event aggregator: publishing and subscribing with the same
 * payload type T reach one shared event, and a null aggregator makes either call do nothing.
 */
using Microsoft.Practices.Prism.Events;
using System;

namespace Selvivik.Common.Events
{
    public class EventAggManager
    {
        public static void Publish<T>(T data, IEventAggregator eventAggregator)
        {
            if (eventAggregator != null)
            {
                // Each closed type, such as EventAggregatorArgs<int>, is its own channel, so an
                // int payload reaches only int subscribers.
                var eventAggregatorArgs = eventAggregator.GetEvent<EventAggregatorArgs<T>>();
                eventAggregatorArgs.Publish(data);
            }
        }

        public static void Subscribe<T>(Action<T> action, IEventAggregator eventAggregator)
        {
            if (eventAggregator != null)
            {
                var eventAggregatorArgs = eventAggregator.GetEvent<EventAggregatorArgs<T>>();
                eventAggregatorArgs.Subscribe(action);
            }
        }
    }

    public class EventAggregatorArgs<T> : CompositePresentationEvent<T>
    {
        public object Data { get; set; }
    }
}
