// Stand-in for the Blend SDK's Microsoft.Expression.Interactivity.Core actions that the program's
// XAML uses: ChangePropertyAction and GoToStateAction.
using System.ComponentModel;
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
            object target = AssociatedObject;
            if (!string.IsNullOrEmpty(TargetName))
                target = (AssociatedObject as FrameworkElement)?.FindName(TargetName)
                    ?? throw new System.InvalidOperationException($"No element named {TargetName} was found.");
            PropertyInfo property = target.GetType().GetProperty(PropertyName)
                ?? throw new System.ArgumentException($"{target.GetType().Name} has no property {PropertyName}.");
            object value = Value;
            if (value is string text && property.PropertyType != typeof(string) && property.PropertyType != typeof(object))
                value = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(text);
            property.SetValue(target, value, null);
        }
    }

    /// <summary>
    /// Moves the nearest element up the tree that defines visual state groups to the state named
    /// StateName.
    /// </summary>
    public class GoToStateAction : TriggerAction
    {
        public string StateName { get; set; }

        public bool UseTransitions { get; set; } = true;

        protected override void Invoke(object parameter)
        {
            if (string.IsNullOrEmpty(StateName))
                return;
            for (DependencyObject element = AssociatedObject; element != null; element = Parent(element))
            {
                if (element is FrameworkElement root && VisualStateManager.GetVisualStateGroups(root).Count > 0)
                {
                    VisualStateManager.GoToElementState(root, StateName, UseTransitions);
                    return;
                }
            }
        }

        private static DependencyObject Parent(DependencyObject element)
        {
            return (element is Visual ? VisualTreeHelper.GetParent(element) : null) ?? LogicalTreeHelper.GetParent(element);
        }
    }
}
