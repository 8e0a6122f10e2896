// Stand-in for Telerik UI for WPF: DragDropManager and its event args over WPF's own drag and drop.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WpfDragEventArgs = System.Windows.DragEventArgs;
using WpfGiveFeedbackEventArgs = System.Windows.GiveFeedbackEventArgs;

namespace Telerik.Windows.DragDrop
{
    public interface IDragPayload : IDataObject
    {
    }

    internal sealed class DragPayload : IDragPayload
    {
        private readonly DataObject data = new DataObject();

        public object GetData(string format) => data.GetData(format);
        public object GetData(Type format) => data.GetData(format);
        public object GetData(string format, bool autoConvert) => data.GetData(format, autoConvert);
        public bool GetDataPresent(string format) => data.GetDataPresent(format);
        public bool GetDataPresent(Type format) => data.GetDataPresent(format);
        public bool GetDataPresent(string format, bool autoConvert) => data.GetDataPresent(format, autoConvert);
        public string[] GetFormats() => data.GetFormats();
        public string[] GetFormats(bool autoConvert) => data.GetFormats(autoConvert);
        public void SetData(object value) => data.SetData(value);
        public void SetData(string format, object value) => data.SetData(format, value);
        public void SetData(Type format, object value) => data.SetData(format, value);
        public void SetData(string format, object value, bool autoConvert) => data.SetData(format, value, autoConvert);
    }

    public static class DragDropPayloadManager
    {
        /// <summary>
        /// The converter is ignored, so the payload holds only what callers set on it; Telerik uses
        /// the converter to supply further formats on request.
        /// </summary>
        public static IDragPayload GeneratePayload(object dataConverter) => new DragPayload();

        public static object GetDataFromObject(object draggedData, string format)
        {
            var data = draggedData as IDataObject;
            return data != null && data.GetDataPresent(format) ? data.GetData(format) : null;
        }
    }

    public class DragEventArgs : RadRoutedEventArgs
    {
        internal DragEventArgs(WpfDragEventArgs inner) : base(inner.RoutedEvent, inner.OriginalSource)
        {
            Inner = inner;
            Source = inner.Source;
            Effects = inner.Effects;
            Handled = inner.Handled;
        }

        internal WpfDragEventArgs Inner { get; }
        public object Data => Inner.Data;
        public DragDropEffects Effects { get; set; }
    }

    public class GiveFeedbackEventArgs : RadRoutedEventArgs
    {
        internal GiveFeedbackEventArgs(WpfGiveFeedbackEventArgs inner) : base(inner.RoutedEvent, inner.OriginalSource)
        {
            Inner = inner;
            Handled = inner.Handled;
        }

        internal WpfGiveFeedbackEventArgs Inner { get; }
        public DragDropEffects Effects => Inner.Effects;

        public void SetCursor(Cursor cursor)
        {
            Mouse.SetCursor(cursor);
            Inner.UseDefaultCursors = false;
        }
    }

    public class DragInitializeEventArgs : RadRoutedEventArgs
    {
        internal DragInitializeEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public DragDropEffects AllowedEffects { get; set; } = DragDropEffects.All;
        public object Data { get; set; }
        public object DragVisual { get; set; }
        public Point DragVisualOffset { get; set; }
        public Point RelativeStartPoint { get; internal set; }
        public bool Cancel { get; set; }
    }

    public class DragDropCompletedEventArgs : RadRoutedEventArgs
    {
        internal DragDropCompletedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public object Data { get; internal set; }
        public DragDropEffects Effects { get; internal set; }
    }

    public delegate void DragEventHandler(object sender, DragEventArgs e);
    public delegate void GiveFeedbackEventHandler(object sender, GiveFeedbackEventArgs e);
    public delegate void DragInitializeEventHandler(object sender, DragInitializeEventArgs e);
    public delegate void DragDropCompletedEventHandler(object sender, DragDropCompletedEventArgs e);

    /// <summary>
    /// Starts a drag from an element with a drag-initialize handler (or AllowCapturedDrag) when the left button is
    /// pressed and moved, hands the payload to WPF's DragDrop, and relays WPF's drag events to the handlers.
    /// </summary>
    public static class DragDropManager
    {
        public static readonly RoutedEvent DragInitializeEvent = EventManager.RegisterRoutedEvent(
            "DragInitialize", RoutingStrategy.Bubble, typeof(DragInitializeEventHandler), typeof(DragDropManager));

        public static readonly RoutedEvent DragDropCompletedEvent = EventManager.RegisterRoutedEvent(
            "DragDropCompleted", RoutingStrategy.Bubble, typeof(DragDropCompletedEventHandler), typeof(DragDropManager));

        public static readonly DependencyProperty AllowCapturedDragProperty = DependencyProperty.RegisterAttached(
            "AllowCapturedDrag", typeof(bool), typeof(DragDropManager), new PropertyMetadata(false, OnAllowDragChanged));

        public static readonly DependencyProperty AllowDropProperty = DependencyProperty.RegisterAttached(
            "AllowDrop", typeof(bool), typeof(DragDropManager), new PropertyMetadata(false,
                (d, e) => { if (d is UIElement ui) ui.AllowDrop = (bool)e.NewValue; }));

        private static readonly DependencyProperty SourceHookProperty = DependencyProperty.RegisterAttached(
            "SourceHook", typeof(SourceHook), typeof(DragDropManager), new PropertyMetadata(null));

        public static bool GetAllowCapturedDrag(DependencyObject d) => (bool)d.GetValue(AllowCapturedDragProperty);
        public static void SetAllowCapturedDrag(DependencyObject d, bool value) => d.SetValue(AllowCapturedDragProperty, value);
        public static bool GetAllowDrop(DependencyObject d) => (bool)d.GetValue(AllowDropProperty);
        public static void SetAllowDrop(DependencyObject d, bool value) => d.SetValue(AllowDropProperty, value);

        public static void AddDragInitializeHandler(DependencyObject element, DragInitializeEventHandler handler, bool handledEventsToo = false)
        {
            var ui = (UIElement)element;
            // Adding this handler is enough to make the element a drag source here; Telerik also
            // needs AllowDrag or AllowCapturedDrag set on the element before a drag starts.
            Hook(ui);
            ui.AddHandler(DragInitializeEvent, handler, handledEventsToo);
        }

        public static void AddDragDropCompletedHandler(DependencyObject element, DragDropCompletedEventHandler handler, bool handledEventsToo = false) =>
            ((UIElement)element).AddHandler(DragDropCompletedEvent, handler, handledEventsToo);

        public static void AddGiveFeedbackHandler(DependencyObject element, GiveFeedbackEventHandler handler, bool handledEventsToo = false) =>
            ((UIElement)element).AddHandler(UIElement.GiveFeedbackEvent, new System.Windows.GiveFeedbackEventHandler((s, e) =>
            {
                var args = new GiveFeedbackEventArgs(e);
                handler(s, args);
                e.Handled = args.Handled;
            }), handledEventsToo);

        public static void AddDragOverHandler(DependencyObject element, DragEventHandler handler, bool handledEventsToo = false) =>
            AddDrag(element, UIElement.DragOverEvent, handler, handledEventsToo);

        public static void AddDropHandler(DependencyObject element, DragEventHandler handler, bool handledEventsToo = false) =>
            AddDrag(element, UIElement.DropEvent, handler, handledEventsToo);

        private static void AddDrag(DependencyObject element, RoutedEvent wpfEvent, DragEventHandler handler, bool handledEventsToo)
        {
            var ui = (UIElement)element;
            // Adding a DragOver or Drop handler switches on WPF's AllowDrop here, so the element
            // takes drops at once; with Telerik it receives drops only where AllowDrop is set.
            ui.AllowDrop = true;
            ui.AddHandler(wpfEvent, new System.Windows.DragEventHandler((s, e) =>
            {
                var args = new DragEventArgs(e);
                handler(s, args);
                e.Effects = args.Effects;
                e.Handled = args.Handled;
            }), handledEventsToo);
        }

        private static void OnAllowDragChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UIElement ui && (bool)e.NewValue)
                Hook(ui);
        }

        internal static void Hook(UIElement element)
        {
            if (element.GetValue(SourceHookProperty) == null)
                element.SetValue(SourceHookProperty, new SourceHook(element));
        }

        private sealed class SourceHook
        {
            private readonly UIElement element;
            private Point start;
            private UIElement pressed;
            private bool dragging;
            private Popup visual;
            private Point visualOffset;

            public SourceHook(UIElement element)
            {
                this.element = element;
                element.AddHandler(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(OnDown), true);
                element.AddHandler(UIElement.PreviewMouseMoveEvent, new MouseEventHandler(OnMove), true);
                element.AddHandler(UIElement.GiveFeedbackEvent, new System.Windows.GiveFeedbackEventHandler((s, e) => MoveVisual()), true);
            }

            private void OnDown(object sender, MouseButtonEventArgs e)
            {
                pressed = e.OriginalSource as UIElement ?? element;
                start = e.GetPosition(element);
            }

            private void OnMove(object sender, MouseEventArgs e)
            {
                if (dragging || pressed == null || e.LeftButton != MouseButtonState.Pressed)
                    return;
                var now = e.GetPosition(element);
                if (Math.Abs(now.X - start.X) < SystemParameters.MinimumHorizontalDragDistance
                    && Math.Abs(now.Y - start.Y) < SystemParameters.MinimumVerticalDragDistance)
                    return;
                if (pressed.ParentOfTypeOrSelf<TextBoxBase>() != null || pressed.ParentOfTypeOrSelf<ScrollBar>() != null)
                {
                    pressed = null;
                    return;
                }
                var source = pressed;
                pressed = null;
                var init = new DragInitializeEventArgs(DragInitializeEvent, source) { RelativeStartPoint = start };
                source.RaiseEvent(init);
                if (init.Cancel || init.Data == null)
                    return;
                dragging = true;
                DragDropEffects effects = DragDropEffects.None;
                try
                {
                    ShowVisual(init.DragVisual, init.DragVisualOffset);
                    effects = System.Windows.DragDrop.DoDragDrop(source, init.Data, init.AllowedEffects);
                }
                finally
                {
                    dragging = false;
                    if (visual != null)
                        visual.IsOpen = false;
                    visual = null;
                }
                source.RaiseEvent(new DragDropCompletedEventArgs(DragDropCompletedEvent, source) { Data = init.Data, Effects = effects });
            }

            private void ShowVisual(object content, Point offset)
            {
                if (content == null)
                    return;
                visualOffset = offset;
                visual = new Popup
                {
                    Child = content as UIElement ?? new ContentControl { Content = content },
                    AllowsTransparency = true,
                    IsHitTestVisible = false,
                    Placement = PlacementMode.Absolute,
                };
                MoveVisual();
                visual.IsOpen = true;
            }

            private void MoveVisual()
            {
                if (visual == null || !GetCursorPos(out var p))
                    return;
                visual.HorizontalOffset = p.X - visualOffset.X + 12;
                visual.VerticalOffset = p.Y - visualOffset.Y + 12;
            }

            [StructLayout(LayoutKind.Sequential)]
            private struct CursorPoint
            {
                public int X;
                public int Y;
            }

            [DllImport("user32.dll")]
            private static extern bool GetCursorPos(out CursorPoint point);
        }

        private static T ParentOfTypeOrSelf<T>(this DependencyObject d) where T : DependencyObject =>
            d as T ?? Telerik.Windows.Controls.ParentOfTypeExtensions.ParentOfType<T>(d);
    }
}

namespace Telerik.Windows.DragDrop.Behaviors
{
    public abstract class DataConverter
    {
        public abstract object ConvertTo(object data, string format);

        public abstract string[] GetConvertToFormats();
    }

    public static class DataObjectHelper
    {
        public static object GetData(object draggedData, Type format, bool autoConvert) =>
            draggedData is IDataObject data && data.GetDataPresent(format) ? data.GetData(format) : null;

        public static object GetData(object draggedData, string format, bool autoConvert) =>
            draggedData is IDataObject data && data.GetDataPresent(format, autoConvert) ? data.GetData(format, autoConvert) : null;
    }
}
