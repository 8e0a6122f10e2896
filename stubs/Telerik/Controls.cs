// Stand-in for Telerik UI for WPF: the plain controls, each over the nearest WPF control.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public class RadButton : Button
    {
    }

    public class RadToggleButton : ToggleButton
    {
        public static new readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
            "Click", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadToggleButton));

        public new event RadRoutedEventHandler Click
        {
            add => AddHandler(ClickEvent, value);
            remove => RemoveHandler(ClickEvent, value);
        }

        protected override void OnClick()
        {
            base.OnClick();
            RaiseEvent(new RadRoutedEventArgs(ClickEvent, this));
        }
    }

    public class RadRadioButton : RadioButton
    {
    }

    public class RadSelectionChangedEventArgs : SelectionChangedEventArgs
    {
        public RadSelectionChangedEventArgs(RoutedEvent id, IList removedItems, IList addedItems)
            : base(id, removedItems, addedItems)
        {
        }
    }

    public delegate void RadSelectionChangedEventHandler(object sender, RadSelectionChangedEventArgs e);

    public class RadComboBox : ComboBox
    {
        public static readonly DependencyProperty AllowMultipleSelectionProperty = DependencyProperty.Register(
            "AllowMultipleSelection", typeof(bool), typeof(RadComboBox), new PropertyMetadata(false));

        public bool AllowMultipleSelection
        {
            get => (bool)GetValue(AllowMultipleSelectionProperty);
            set => SetValue(AllowMultipleSelectionProperty, value);
        }

        /// <summary>The chosen items: the selected item, or with multiple selection every item picked (a second pick removes it).</summary>
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        protected override DependencyObject GetContainerForItemOverride() => new RadComboBoxItem();

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (!AllowMultipleSelection)
            {
                SelectedItems.Clear();
                if (SelectedItem != null)
                    SelectedItems.Add(SelectedItem);
            }
            else
            {
                foreach (var item in e.AddedItems)
                {
                    if (!SelectedItems.Remove(item))
                        SelectedItems.Add(item);
                }
            }
            base.OnSelectionChanged(e);
        }

        public void UnselectAll()
        {
            SelectedItems.Clear();
            SelectedIndex = -1;
        }

        /// <summary>With multiple selection, the chosen items' texts (DisplayMemberPath) joined by ", ", as the box shows them.</summary>
        public new object SelectionBoxItem
        {
            get
            {
                if (!AllowMultipleSelection)
                    return base.SelectionBoxItem;
                var texts = new System.Collections.Generic.List<string>();
                foreach (object item in SelectedItems)
                {
                    var property = item == null || string.IsNullOrEmpty(DisplayMemberPath) ? null : item.GetType().GetProperty(DisplayMemberPath);
                    texts.Add(Convert.ToString(property != null ? property.GetValue(item) : item));
                }
                return string.Join(", ", texts);
            }
        }
    }

    public class RadComboBoxItem : ComboBoxItem
    {
    }

    public class RadListBox : ListBox
    {
        protected override DependencyObject GetContainerForItemOverride() => new RadListBoxItem();
    }

    public class RadListBoxItem : ListBoxItem
    {
    }

    public class RadMenu : Menu
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation", typeof(Orientation), typeof(RadMenu), new PropertyMetadata(Orientation.Horizontal, (d, e) =>
            {
                var panel = new FrameworkElementFactory(typeof(StackPanel));
                panel.SetValue(StackPanel.OrientationProperty, e.NewValue);
                ((ItemsControl)d).ItemsPanel = new ItemsPanelTemplate(panel);
            }));

        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        protected override DependencyObject GetContainerForItemOverride() => new RadMenuItem();
    }

    public class RadMenuItem : MenuItem
    {
        public static new readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
            "Click", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadMenuItem));

        public static readonly DependencyProperty IsSeparatorProperty = DependencyProperty.Register(
            "IsSeparator", typeof(bool), typeof(RadMenuItem), new PropertyMetadata(false, (d, e) =>
            {
                var item = (RadMenuItem)d;
                item.IsEnabled = !(bool)e.NewValue;
                if ((bool)e.NewValue)
                    item.Header = new Separator { MinWidth = 80 };
            }));

        public bool IsSeparator
        {
            get => (bool)GetValue(IsSeparatorProperty);
            set => SetValue(IsSeparatorProperty, value);
        }

        public new event RadRoutedEventHandler Click
        {
            add => AddHandler(ClickEvent, value);
            remove => RemoveHandler(ClickEvent, value);
        }

        /// <summary>Settable here, as the markup sets it on menu items.</summary>
        public new InheritanceBehavior InheritanceBehavior
        {
            get => base.InheritanceBehavior;
            set => base.InheritanceBehavior = value;
        }

        protected override DependencyObject GetContainerForItemOverride() => new RadMenuItem();

        protected override void OnClick()
        {
            base.OnClick();
            RaiseEvent(new RadRoutedEventArgs(ClickEvent, this));
            RaiseEvent(new RadRoutedEventArgs(RadContextMenu.ItemClickEvent, this));
        }
    }

    public class RadContextMenu : ContextMenu
    {
        public static readonly RoutedEvent ItemClickEvent = EventManager.RegisterRoutedEvent(
            "ItemClick", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadContextMenu));

        public static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached(
            "ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu), new PropertyMetadata(null, (d, e) =>
            {
                if (d is FrameworkElement element)
                    element.ContextMenu = e.NewValue as RadContextMenu;
            }));

        private DependencyObject clickedElement;

        public static RadContextMenu GetContextMenu(DependencyObject element) => (RadContextMenu)element.GetValue(ContextMenuProperty);

        public static void SetContextMenu(DependencyObject element, RadContextMenu value) => element.SetValue(ContextMenuProperty, value);

        public event RadRoutedEventHandler ItemClick
        {
            add => AddHandler(ItemClickEvent, value);
            remove => RemoveHandler(ItemClickEvent, value);
        }

        protected override DependencyObject GetContainerForItemOverride() => new RadMenuItem();

        protected override void OnOpened(RoutedEventArgs e)
        {
            clickedElement = null;
            if (PlacementTarget is UIElement target)
            {
                var hit = target.InputHitTest(Mouse.GetPosition(target));
                clickedElement = hit as DependencyObject;
            }
            base.OnOpened(e);
        }

        /// <summary>The element of type T under the mouse when the menu opened (or its nearest ancestor of that type).</summary>
        public T GetClickedElement<T>() where T : DependencyObject
        {
            if (clickedElement is T self)
                return self;
            return clickedElement.ParentOfType<T>();
        }
    }

    public class RadTabControl : TabControl
    {
        public static new readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Bubble, typeof(RadSelectionChangedEventHandler), typeof(RadTabControl));

        public new event RadSelectionChangedEventHandler SelectionChanged
        {
            add => AddHandler(SelectionChangedEvent, value);
            remove => RemoveHandler(SelectionChangedEvent, value);
        }

        protected override DependencyObject GetContainerForItemOverride() => new RadTabItem();

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            RaiseEvent(new RadSelectionChangedEventArgs(SelectionChangedEvent, e.RemovedItems, e.AddedItems));
        }
    }

    public class RadTabItem : TabItem
    {
    }

    public class RadExpander : Expander
    {
    }

    public class RadSlider : Slider
    {
    }

    public class RadDockPanel : DockPanel
    {
        public static new readonly DependencyProperty DockProperty = DockPanel.DockProperty;

        public static new Dock GetDock(UIElement element) => DockPanel.GetDock(element);

        public static new void SetDock(UIElement element, Dock dock) => DockPanel.SetDock(element, dock);
    }

    public class RadDateTimePicker : DatePicker
    {
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register(
            "SelectedValue", typeof(DateTime?), typeof(RadDateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DatePicker)d).SelectedDate = (DateTime?)e.NewValue));

        public DateTime? SelectedValue
        {
            get => (DateTime?)GetValue(SelectedValueProperty);
            set => SetValue(SelectedValueProperty, value);
        }

        /// <summary>
        /// Only a date can be picked here. Picking a new day sets SelectedValue to that day at
        /// midnight, where Telerik's picker also lets the user choose a time.
        /// </summary>
        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            if (SelectedValue?.Date != SelectedDate)
                SelectedValue = SelectedDate;
        }
    }

    public class RadWatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkContentProperty = DependencyProperty.Register(
            "WatermarkContent", typeof(object), typeof(RadWatermarkTextBox), new PropertyMetadata(null, (d, e) => ((RadWatermarkTextBox)d).ShowWatermark()));

        public RadWatermarkTextBox()
        {
            TextChanged += (s, e) => ShowWatermark();
        }

        public object WatermarkContent
        {
            get => GetValue(WatermarkContentProperty);
            set => SetValue(WatermarkContentProperty, value);
        }

        /// <summary>The text as typed so far.</summary>
        public string CurrentText => Text;

        private void ShowWatermark()
        {
            // The watermark is drawn as the box's Background, so it replaces any background set on
            // the box. Typing clears the local Background again. Telerik draws the watermark in
            // its template and leaves Background alone.
            if (string.IsNullOrEmpty(Text) && WatermarkContent != null)
                Background = new VisualBrush(new TextBlock { Text = WatermarkContent.ToString(), Foreground = Brushes.Gray, Margin = new Thickness(3, 1, 0, 0) })
                { AlignmentX = AlignmentX.Left, Stretch = Stretch.None };
            else
                ClearValue(BackgroundProperty);
        }
    }

    /// <summary>Shows its content, and over it a progress bar with the busy content while IsBusy is set.</summary>
    public class RadBusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            "IsBusy", typeof(bool), typeof(RadBusyIndicator), new PropertyMetadata(false));

        public static readonly DependencyProperty BusyContentProperty = DependencyProperty.Register(
            "BusyContent", typeof(object), typeof(RadBusyIndicator), new PropertyMetadata("Loading..."));

        public RadBusyIndicator()
        {
            var root = new FrameworkElementFactory(typeof(Grid));
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            root.AppendChild(content);
            var overlay = new FrameworkElementFactory(typeof(Border));
            overlay.SetValue(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0x80, 0xFF, 0xFF, 0xFF)));
            overlay.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("IsBusy")
            { RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent, Converter = new BooleanToVisibilityConverter() });
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            panel.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            var busy = new FrameworkElementFactory(typeof(ContentPresenter));
            busy.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding("BusyContent")
            { RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent });
            panel.AppendChild(busy);
            var bar = new FrameworkElementFactory(typeof(ProgressBar));
            bar.SetValue(ProgressBar.IsIndeterminateProperty, true);
            bar.SetValue(HeightProperty, 12.0);
            bar.SetValue(WidthProperty, 150.0);
            panel.AppendChild(bar);
            overlay.AppendChild(panel);
            root.AppendChild(overlay);
            Template = new ControlTemplate(typeof(RadBusyIndicator)) { VisualTree = root };
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public object BusyContent
        {
            get => GetValue(BusyContentProperty);
            set => SetValue(BusyContentProperty, value);
        }
    }

    /// <summary>
    /// Only Expanded exists, and DisplayMode is never read. Telerik's navigation view also has
    /// Compact and Minimal modes that collapse the pane.
    /// </summary>
    public enum NavigationViewDisplayMode
    {
        Expanded,
    }

    /// <summary>A list of navigation items on the left and the content on the right.</summary>
    public class RadNavigationView : ListBox
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            "Content", typeof(object), typeof(RadNavigationView), new PropertyMetadata(null));

        public static readonly DependencyProperty DisplayModeProperty = DependencyProperty.Register(
            "DisplayMode", typeof(NavigationViewDisplayMode), typeof(RadNavigationView), new PropertyMetadata(NavigationViewDisplayMode.Expanded));

        /// <summary>
        /// The template is only a list docked left and the content beside it. There is no pane
        /// header or toggle button as in Telerik's view.
        /// </summary>
        public RadNavigationView()
        {
            var root = new FrameworkElementFactory(typeof(DockPanel));
            var list = new FrameworkElementFactory(typeof(ScrollViewer));
            list.SetValue(DockPanel.DockProperty, Dock.Left);
            list.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            list.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            root.AppendChild(list);
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding("Content")
            { RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent });
            root.AppendChild(content);
            Template = new ControlTemplate(typeof(RadNavigationView)) { VisualTree = root };
        }

        public object Content
        {
            get => GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public NavigationViewDisplayMode DisplayMode
        {
            get => (NavigationViewDisplayMode)GetValue(DisplayModeProperty);
            set => SetValue(DisplayModeProperty, value);
        }
    }

    /// <summary>Themes are not drawn here: the theme is only remembered, so the code that sets and reads it runs.</summary>
    public class Theme
    {
    }

    public class FluentTheme : Theme
    {
    }

    public static class FluentPalette
    {
        public enum ColorVariation
        {
            Light,
            Dark,
        }

        /// <summary>
        /// Does nothing in this stub. Telerik's LoadPreset switches the Fluent palette's colours to
        /// the light or dark variation.
        /// </summary>
        public static void LoadPreset(ColorVariation variation)
        {
        }
    }

    /// <summary>Puts a control back on the application's theme: its own theme setting is cleared.</summary>
    public static class ThemeResetExtensions
    {
        public static void ResetTheme(this Control control) => control.ClearValue(StyleManager.ThemeProperty);
    }

    public static class StyleManager
    {
        /// <summary>
        /// Setting this property changes nothing visible here. Telerik applies the given theme's
        /// styles to the element.
        /// </summary>
        public static readonly DependencyProperty ThemeProperty = DependencyProperty.RegisterAttached(
            "Theme", typeof(Theme), typeof(StyleManager), new PropertyMetadata(null));

        /// <summary>
        /// Only stored. Telerik applies the theme to all its controls when this is set.
        /// </summary>
        public static Theme ApplicationTheme { get; set; }

        public static Theme GetTheme(DependencyObject element) => (Theme)element.GetValue(ThemeProperty);

        public static void SetTheme(DependencyObject element, Theme theme) => element.SetValue(ThemeProperty, theme);
    }
}
