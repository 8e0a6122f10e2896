using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Selvivik.CustomControls
{
    /// <summary>
    /// The row of a wizard's steps (ProgressBarItem): each step shows its Text, a disabled step
    /// cannot be chosen, and the chosen step is SelectedItem.
    /// </summary>
    public class WizardProgressBar : ListBox
    {
        public WizardProgressBar()
        {
            DisplayMemberPath = "Text";
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanel = new ItemsPanelTemplate(panel);
            var style = new Style(typeof(ListBoxItem));
            style.Setters.Add(new Setter(IsEnabledProperty, new Binding("IsEnabled")));
            style.Setters.Add(new Setter(ListBoxItem.IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay }));
            ItemContainerStyle = style;
        }
    }
}
