// Stand-in for Prism 4's event aggregator (Microsoft.Practices.Prism.Events), which no registry
// serves: one event object per event type, subscribers called on the publisher's thread, the UI
// thread or a pool thread, held weakly unless asked to keep them alive.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Microsoft.Practices.Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out EventBase existing))
                {
                    existing = new TEventType();
                    events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    public class SubscriptionToken
    {
    }

    public abstract class EventBase
    {
    }

    public class CompositePresentationEvent<TPayload> : EventBase
    {
        private sealed class Subscription
        {
            public SubscriptionToken Token;
            public ThreadOption ThreadOption;
            /// <summary>
            /// The filter is held by a strong reference even when the action is held weakly, so a
            /// filter whose target is the subscriber keeps that subscriber alive and its
            /// subscription is never dropped. Prism holds the filter weakly together with the
            /// action unless keepSubscriberReferenceAlive is set.
            /// </summary>
            public Predicate<TPayload> Filter;
            public Action<TPayload> Strong;
            public WeakReference Target;
            public MethodInfo Method;
            public Dispatcher Dispatcher;

            // Null once a weakly held subscriber has been collected.
            public Action<TPayload> Resolve()
            {
                if (Strong != null)
                    return Strong;
                object target = Target.Target;
                return target == null ? null : (Action<TPayload>)Delegate.CreateDelegate(typeof(Action<TPayload>), target, Method);
            }
        }

        private readonly List<Subscription> subscriptions = new List<Subscription>();

        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread, false, null);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            var subscription = new Subscription { Token = new SubscriptionToken(), ThreadOption = threadOption, Filter = filter };
            if (keepSubscriberReferenceAlive || action.Target == null)
                subscription.Strong = action;
            else
            {
                subscription.Target = new WeakReference(action.Target);
                subscription.Method = action.Method;
            }
            if (threadOption == ThreadOption.UIThread)
                subscription.Dispatcher = UIDispatcher();
            lock (subscriptions)
                subscriptions.Add(subscription);
            return subscription.Token;
        }

        // Kept apart so that code subscribing on other threads never loads the WPF application type.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dispatcher UIDispatcher() => Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions)
                subscriptions.RemoveAll(s => s.Token == token);
        }

        public void Publish(TPayload payload)
        {
            var live = new List<KeyValuePair<Subscription, Action<TPayload>>>();
            lock (subscriptions)
            {
                foreach (var subscription in subscriptions.ToList())
                {
                    var action = subscription.Resolve();
                    if (action == null)
                        subscriptions.Remove(subscription);
                    else
                        live.Add(new KeyValuePair<Subscription, Action<TPayload>>(subscription, action));
                }
            }
            foreach (var pair in live)
            {
                if (pair.Key.Filter != null && !pair.Key.Filter(payload))
                    continue;
                var action = pair.Value;
                switch (pair.Key.ThreadOption)
                {
                    case ThreadOption.UIThread:
                        pair.Key.Dispatcher.BeginInvoke(action, payload);
                        break;
                    case ThreadOption.BackgroundThread:
                        ThreadPool.QueueUserWorkItem(_ => action(payload));
                        break;
                    default:
                        action(payload);
                        break;
                }
            }
        }
    }
}
