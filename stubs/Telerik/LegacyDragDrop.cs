// Stand-in for Telerik UI for WPF: the older drag-and-drop manager (query and info events) over WPF's own drag and drop.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls.DragDrop;

namespace Telerik.Windows.Controls.DragDrop
{
    public enum DragStatus
    {
        DragQuery,
        DragInProgress,
        DropQuery,
        DropPossible,
        DropImpossible,
        DragComplete,
        DragCancel,
    }

    public class DragDropOptions
    {
        public FrameworkElement Source { get; internal set; }
        public FrameworkElement Destination { get; internal set; }
        public DragStatus Status { get; internal set; }
        public object Payload { get; set; }
        /// <summary>
        /// This stub stores the drag cue but never draws it. Telerik's manager shows the cue as a
        /// visual that follows the mouse during the drag.
        /// </summary>
        public object DragCue { get; set; }
        public Point RelativeDragPoint { get; internal set; }
        public Point CurrentDragPoint { get; internal set; }
    }

    public class DragDropEventArgs : RadRoutedEventArgs
    {
        internal DragDropEventArgs(RoutedEvent routedEvent, object source, DragDropOptions options) : base(routedEvent, source)
        {
            Options = options;
        }

        public DragDropOptions Options { get; }
    }

    public class DragDropQueryEventArgs : DragDropEventArgs
    {
        internal DragDropQueryEventArgs(RoutedEvent routedEvent, object source, DragDropOptions options) : base(routedEvent, source, options)
        {
        }

        public bool? QueryResult { get; set; }
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Asks the source (DragQuery) before a drag starts and the element under the mouse (DropQuery) while it moves,
    /// and tells the source how it goes (DragInfo: possible, impossible, complete, cancelled).
    /// </summary>
    public static class RadDragAndDropManager
    {
        private const string OptionsFormat = "RadDragAndDropManager.Options";

        public static readonly RoutedEvent DragQueryEvent = EventManager.RegisterRoutedEvent(
            "DragQuery", RoutingStrategy.Bubble, typeof(EventHandler<DragDropQueryEventArgs>), typeof(RadDragAndDropManager));

        public static readonly RoutedEvent DropQueryEvent = EventManager.RegisterRoutedEvent(
            "DropQuery", RoutingStrategy.Bubble, typeof(EventHandler<DragDropQueryEventArgs>), typeof(RadDragAndDropManager));

        public static readonly RoutedEvent DragInfoEvent = EventManager.RegisterRoutedEvent(
            "DragInfo", RoutingStrategy.Bubble, typeof(EventHandler<DragDropEventArgs>), typeof(RadDragAndDropManager));

        public static readonly DependencyProperty AllowDragProperty = DependencyProperty.RegisterAttached(
            "AllowDrag", typeof(bool), typeof(RadDragAndDropManager), new PropertyMetadata(false, (d, e) =>
            {
                // Setting AllowDrag back to false leaves the mouse handlers attached in this stub,
                // so the element can still start drags. In Telerik, clearing the property stops
                // drags from starting on that element.
                if (d is FrameworkElement element && (bool)e.NewValue && !(bool)e.OldValue)
                {
                    element.PreviewMouseLeftButtonDown += OnDown;
                    element.PreviewMouseMove += OnMove;
                }
            }));

        public static readonly DependencyProperty AllowDropProperty = DependencyProperty.RegisterAttached(
            "AllowDrop", typeof(bool), typeof(RadDragAndDropManager), new PropertyMetadata(false, (d, e) =>
            {
                if (d is FrameworkElement element && (bool)e.NewValue && !(bool)e.OldValue)
                {
                    element.AllowDrop = true;
                    element.DragOver += OnDragOver;
                    element.Drop += OnDrop;
                }
            }));

        private static FrameworkElement pressed;
        private static Point start;
        private static bool dropped;

        public static bool GetAllowDrag(DependencyObject element) => (bool)element.GetValue(AllowDragProperty);
        public static void SetAllowDrag(DependencyObject element, bool value) => element.SetValue(AllowDragProperty, value);
        public static bool GetAllowDrop(DependencyObject element) => (bool)element.GetValue(AllowDropProperty);
        public static void SetAllowDrop(DependencyObject element, bool value) => element.SetValue(AllowDropProperty, value);

        public static void AddDragQueryHandler(DependencyObject element, EventHandler<DragDropQueryEventArgs> handler) =>
            ((UIElement)element).AddHandler(DragQueryEvent, handler);

        public static void AddDropQueryHandler(DependencyObject element, EventHandler<DragDropQueryEventArgs> handler) =>
            ((UIElement)element).AddHandler(DropQueryEvent, handler);

        public static void AddDragInfoHandler(DependencyObject element, EventHandler<DragDropEventArgs> handler) =>
            ((UIElement)element).AddHandler(DragInfoEvent, handler);

        private static void OnDown(object sender, MouseButtonEventArgs e)
        {
            pressed = (FrameworkElement)sender;
            start = e.GetPosition(pressed);
        }

        private static void OnMove(object sender, MouseEventArgs e)
        {
            var source = (FrameworkElement)sender;
            if (pressed != source || e.LeftButton != MouseButtonState.Pressed)
                return;
            var now = e.GetPosition(source);
            if (Math.Abs(now.X - start.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(now.Y - start.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            pressed = null;
            var options = new DragDropOptions { Source = source, Status = DragStatus.DragQuery, RelativeDragPoint = start };
            var query = new DragDropQueryEventArgs(DragQueryEvent, source, options);
            source.RaiseEvent(query);
            if (query.QueryResult != true)
                return;
            options.Status = DragStatus.DragInProgress;
            dropped = false;
            var data = new DataObject(OptionsFormat, options);
            System.Windows.DragDrop.DoDragDrop(source, data, DragDropEffects.Move | DragDropEffects.Copy);
            if (!dropped)
            {
                options.Status = DragStatus.DragCancel;
                source.RaiseEvent(new DragDropEventArgs(DragInfoEvent, source, options));
            }
        }

        private static DragDropOptions Query(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Handled || !(e.Data.GetData(OptionsFormat) is DragDropOptions options))
                return null;
            var destination = (FrameworkElement)sender;
            options.Destination = destination;
            options.CurrentDragPoint = e.GetPosition((IInputElement)Application.Current?.MainWindow ?? destination);
            options.Status = DragStatus.DropQuery;
            var query = new DragDropQueryEventArgs(DropQueryEvent, destination, options);
            destination.RaiseEvent(query);
            options.Status = query.QueryResult == true ? DragStatus.DropPossible : DragStatus.DropImpossible;
            e.Effects = query.QueryResult == true ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
            return options;
        }

        private static void OnDragOver(object sender, System.Windows.DragEventArgs e)
        {
            var options = Query(sender, e);
            options?.Source.RaiseEvent(new DragDropEventArgs(DragInfoEvent, options.Source, options));
        }

        private static void OnDrop(object sender, System.Windows.DragEventArgs e)
        {
            var options = Query(sender, e);
            if (options == null)
                return;
            dropped = true;
            options.Status = options.Status == DragStatus.DropPossible ? DragStatus.DragComplete : DragStatus.DragCancel;
            options.Source.RaiseEvent(new DragDropEventArgs(DragInfoEvent, options.Source, options));
        }
    }

    public static class UIElementImageExtensions
    {
        /// <summary>A picture of the element as it is drawn now, with the transform applied.</summary>
        public static Image ToImage(this FrameworkElement element, Transform transform)
        {
            int width = Math.Max(1, (int)Math.Ceiling(element.ActualWidth));
            int height = Math.Max(1, (int)Math.Ceiling(element.ActualHeight));
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);
            return new Image { Source = bitmap, RenderTransform = transform, Stretch = Stretch.None };
        }
    }
}
