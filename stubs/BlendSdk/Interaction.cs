// Stand-in for the Blend SDK's System.Windows.Interactivity: behaviours, triggers and trigger
// actions attached to an element through Interaction.Behaviors / Interaction.Triggers. They are
// Freezables held in a property of the element, so their bindings see its DataContext and names.
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        private static readonly DependencyProperty ShadowBehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        private static readonly DependencyProperty ShadowTriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(ShadowBehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(ShadowBehaviorsProperty, behaviors);
                behaviors.Attach(obj);
            }
            return behaviors;
        }

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(ShadowTriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                obj.SetValue(ShadowTriggersProperty, triggers);
                triggers.Attach(obj);
            }
            return triggers;
        }
    }

    /// <summary>Something that is attached to one element at a time.</summary>
    public abstract class AttachedObject : Animatable
    {
        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (AssociatedObject == dependencyObject)
                return;
            if (AssociatedObject != null)
                throw new InvalidOperationException($"{GetType().Name} is already attached to another element.");
            AssociatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            if (AssociatedObject == null)
                return;
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType(), true);
    }

    /// <summary>A collection whose items are attached to the element the collection is attached to.</summary>
    public abstract class AttachableCollection<T> : FreezableCollection<T> where T : AttachedObject
    {
        private DependencyObject owner;

        protected AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        public void Attach(DependencyObject dependencyObject)
        {
            owner = dependencyObject;
            foreach (T item in this)
                item.Attach(owner);
        }

        public void Detach()
        {
            foreach (T item in this)
                item.Detach();
            owner = null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (T item in e.OldItems)
                    item.Detach();
            if (e.NewItems != null && owner != null)
                foreach (T item in e.NewItems)
                    item.Attach(owner);
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType(), true);
    }

    public abstract class Behavior : AttachedObject
    {
    }

    /// <summary>
    /// Unlike the Blend SDK, whose Behavior&lt;T&gt; rejects an element that is not a T on Attach
    /// with an InvalidOperationException, this stub checks no type, so a mismatch only shows up as
    /// an InvalidCastException when AssociatedObject is read.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
    }

    public abstract class TriggerAction : AttachedObject
    {
        /// <summary>
        /// CallInvoke always runs Invoke here, because this stub has no IsEnabled property; the
        /// Blend SDK's TriggerAction skips Invoke while IsEnabled is false.
        /// </summary>
        internal void CallInvoke(object parameter) => Invoke(parameter);

        protected abstract void Invoke(object parameter);
    }

    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
    }

    [ContentProperty("Actions")]
    public abstract class TriggerBase : AttachedObject
    {
        public TriggerActionCollection Actions { get; } = new TriggerActionCollection();

        protected override void OnAttached() => Actions.Attach(AssociatedObject);

        protected override void OnDetaching() => Actions.Detach();

        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in Actions)
                action.CallInvoke(parameter);
        }
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
    }

    /// <summary>Runs its actions each time the associated element raises the event named EventName.</summary>
    public class EventTrigger : TriggerBase
    {
        /// <summary>
        /// This stub's trigger only listens on its associated element; the Blend SDK's SourceObject
        /// and SourceName properties, which can point the trigger at another element, are absent.
        /// </summary>
        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register("EventName", typeof(string), typeof(EventTrigger), new PropertyMetadata("Loaded", OnEventNameChanged));

        private static readonly MethodInfo OnEventMethod =
            typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);

        private EventInfo eventInfo;
        private Delegate handler;

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        // XAML may set the name before or after the trigger is attached.
        private static void OnEventNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var trigger = (EventTrigger)d;
            if (trigger.AssociatedObject == null)
                return;
            trigger.Unhook();
            trigger.Hook();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            Hook();
        }

        protected override void OnDetaching()
        {
            Unhook();
            base.OnDetaching();
        }

        private void Hook()
        {
            eventInfo = AssociatedObject.GetType().GetEvent(EventName);
            if (eventInfo == null)
                throw new ArgumentException($"{AssociatedObject.GetType().Name} has no event {EventName}.");
            handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, OnEventMethod);
            eventInfo.AddEventHandler(AssociatedObject, handler);
        }

        private void Unhook()
        {
            eventInfo?.RemoveEventHandler(AssociatedObject, handler);
            eventInfo = null;
        }

        private void OnEvent(object sender, EventArgs e) => InvokeActions(e);
    }
}
