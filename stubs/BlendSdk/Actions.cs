// Stand-in for the Blend SDK's Microsoft.Expression.Interactivity.Core actions that the program's
// XAML uses: ChangePropertyAction and GoToStateAction.
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using TriggerAction = System.Windows.Interactivity.TriggerAction;

namespace Microsoft.Expression.Interactivity.Core
{
    /// <summary>
    /// Sets PropertyName of the element named TargetName (or of the associated element when no
    /// name is given) to Value, converted from text to the property's type.
    /// </summary>
    public class ChangePropertyAction : TriggerAction
    {
        public string TargetName { get; set; }

        public string PropertyName { get; set; }

        public object Value { get; set; }

        protected override void Invoke(object parameter)
        {
            if (string.IsNullOrEmpty(PropertyName))
                return;
            object target = string.IsNullOrEmpty(TargetName) ? AssociatedObject : FindTarget();
            if (target == null)
            {
                Trace.TraceWarning($"ChangePropertyAction: no element named {TargetName}.");
                return;
            }
            PropertyInfo property = target.GetType().GetProperty(PropertyName)
                ?? throw new System.ArgumentException($"{target.GetType().Name} has no property {PropertyName}.");
            object value = Value;
            if (value is string text && property.PropertyType != typeof(string) && property.PropertyType != typeof(object))
                value = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(text);
            property.SetValue(target, value, null);
        }

        // The name is looked up in the name scope of the associated element, then of each element
        // above it (an element inside a template or popup has a scope of its own).
        private object FindTarget()
        {
            for (DependencyObject element = AssociatedObject; element != null; element = Tree.Parent(element))
            {
                object found = (element as FrameworkElement)?.FindName(TargetName);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    /// <summary>
    /// Moves the nearest element up the tree that defines visual state groups to the state named
    /// StateName.
    /// </summary>
    public class GoToStateAction : TriggerAction
    {
        public string StateName { get; set; }

        protected override void Invoke(object parameter)
        {
            if (string.IsNullOrEmpty(StateName))
                return;
            for (DependencyObject element = AssociatedObject; element != null; element = Tree.Parent(element))
            {
                if (element is FrameworkElement root && VisualStateManager.GetVisualStateGroups(root).Count > 0)
                {
                    VisualStateManager.GoToElementState(root, StateName, true);
                    return;
                }
            }
        }
    }

    internal static class Tree
    {
        public static DependencyObject Parent(DependencyObject element)
        {
            return (element is Visual ? VisualTreeHelper.GetParent(element) : null) ?? LogicalTreeHelper.GetParent(element);
        }
    }
}
