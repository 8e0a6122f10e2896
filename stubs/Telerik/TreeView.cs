// Stand-in for Telerik UI for WPF: RadTreeView over WPF's TreeView, with load on demand and tree drag and drop.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.TreeView;
using Telerik.Windows.DragDrop;

namespace Telerik.Windows.Controls
{
    public class RadTreeView : System.Windows.Controls.TreeView
    {
        public static readonly RoutedEvent SelectedEvent = EventManager.RegisterRoutedEvent(
            "Selected", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadTreeView));

        public static readonly RoutedEvent LoadOnDemandEvent = EventManager.RegisterRoutedEvent(
            "LoadOnDemand", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadTreeView));

        public static readonly RoutedEvent ItemDoubleClickEvent = EventManager.RegisterRoutedEvent(
            "ItemDoubleClick", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadTreeView));

        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(RadTreeView));

        public static readonly DependencyProperty IsLoadOnDemandEnabledProperty = DependencyProperty.Register(
            "IsLoadOnDemandEnabled", typeof(bool), typeof(RadTreeView), new PropertyMetadata(false));

        public static readonly DependencyProperty IsDragDropEnabledProperty = DependencyProperty.Register(
            "IsDragDropEnabled", typeof(bool), typeof(RadTreeView), new PropertyMetadata(false, (d, e) =>
            {
                // Setting IsDragDropEnabled back to false leaves dragging on in this stub, unlike
                // RadTreeView, where false turns dragging off.
                if ((bool)e.NewValue)
                    ((RadTreeView)d).EnableDrag();
            }));

        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register(
            "SelectionMode", typeof(SelectionMode), typeof(RadTreeView), new PropertyMetadata(SelectionMode.Single));

        public static new readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(object), typeof(RadTreeView), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((RadTreeView)d).SelectFromBinding(e.NewValue)));

        private bool dragHooked;

        public bool IsLoadOnDemandEnabled
        {
            get => (bool)GetValue(IsLoadOnDemandEnabledProperty);
            set => SetValue(IsLoadOnDemandEnabledProperty, value);
        }

        public bool IsDragDropEnabled
        {
            get => (bool)GetValue(IsDragDropEnabledProperty);
            set => SetValue(IsDragDropEnabledProperty, value);
        }

        public SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public new object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>The selected item; with multiple selection also those picked with Ctrl held (Ctrl on a picked one drops it).</summary>
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        public event RadRoutedEventHandler Selected
        {
            add => AddHandler(SelectedEvent, value);
            remove => RemoveHandler(SelectedEvent, value);
        }

        public event RadRoutedEventHandler LoadOnDemand
        {
            add => AddHandler(LoadOnDemandEvent, value);
            remove => RemoveHandler(LoadOnDemandEvent, value);
        }

        public event RadRoutedEventHandler ItemDoubleClick
        {
            add => AddHandler(ItemDoubleClickEvent, value);
            remove => RemoveHandler(ItemDoubleClickEvent, value);
        }

        public event SelectionChangedEventHandler SelectionChanged
        {
            add => AddHandler(SelectionChangedEvent, value);
            remove => RemoveHandler(SelectionChangedEvent, value);
        }

        protected override DependencyObject GetContainerForItemOverride() => new RadTreeViewItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is RadTreeViewItem;

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            var removed = new List<object>();
            var added = new List<object>();
            var item = e.NewValue;
            // Shift-click range selection in Extended mode is not handled in this stub, unlike
            // RadTreeView.
            bool keep = SelectionMode != SelectionMode.Single
                && (SelectionMode == SelectionMode.Multiple || (Keyboard.Modifiers & ModifierKeys.Control) != 0);
            if (!keep)
            {
                removed.AddRange(SelectedItems.Where(i => !Equals(i, item)));
                foreach (var r in removed)
                    SelectedItems.Remove(r);
            }
            if (item != null && !SelectedItems.Contains(item))
            {
                SelectedItems.Add(item);
                added.Add(item);
            }
            SetCurrentValue(SelectedItemProperty, item);
            RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, removed, added));
        }

        private void SelectFromBinding(object item)
        {
            if (item == null || Equals(base.SelectedItem, item))
                return;
            if ((item as TreeViewItem ?? ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem) is TreeViewItem container)
                container.IsSelected = true;
        }

        private void EnableDrag()
        {
            if (dragHooked)
                return;
            dragHooked = true;
            // Only the drag start is handled here. This stub has no drop handler, so a drop moves
            // nothing, unlike RadTreeView, which moves the dragged items to the drop position.
            DragDropManager.AddDragInitializeHandler(this, (s, e) =>
            {
                var container = (e.OriginalSource as DependencyObject)?.ParentOfType<RadTreeViewItem>()
                    ?? e.OriginalSource as RadTreeViewItem;
                if (container == null)
                    return;
                var item = container.Item;
                var dragged = SelectedItems.Contains(item) ? SelectedItems.ToList() : new List<object> { item };
                var options = new TreeViewDragDropOptions
                {
                    DraggedItems = dragged,
                    DropAction = DropAction.Move,
                    DragVisual = new TreeViewDragVisual { Content = item, IsDropPossible = true },
                };
                var payload = DragDropPayloadManager.GeneratePayload(null);
                payload.SetData(TreeViewDragDropOptions.Key, options);
                e.Data = payload;
                e.DragVisual = options.DragVisual;
                e.AllowedEffects = DragDropEffects.All;
            });
        }
    }

    public class RadTreeViewItem : TreeViewItem
    {
        public static readonly DependencyProperty IsLoadOnDemandEnabledProperty = DependencyProperty.Register(
            "IsLoadOnDemandEnabled", typeof(bool), typeof(RadTreeViewItem), new PropertyMetadata(true));

        public static readonly DependencyProperty IsLoadingOnDemandProperty = DependencyProperty.Register(
            "IsLoadingOnDemand", typeof(bool), typeof(RadTreeViewItem), new PropertyMetadata(false));

        public bool IsLoadOnDemandEnabled
        {
            get => (bool)GetValue(IsLoadOnDemandEnabledProperty);
            set => SetValue(IsLoadOnDemandEnabledProperty, value);
        }

        public bool IsLoadingOnDemand
        {
            get => (bool)GetValue(IsLoadingOnDemandProperty);
            set => SetValue(IsLoadingOnDemandProperty, value);
        }

        /// <summary>The data item this container shows (the container itself when it was declared directly).</summary>
        public object Item => ParentTreeView?.ItemContainerGenerator.ItemFromContainer(this) is object item && item != DependencyProperty.UnsetValue
            ? item
            : (ParentOfTypeExtensions.GetParent(this) is ItemsControl owner && owner.ItemContainerGenerator.ItemFromContainer(this) is object own && own != DependencyProperty.UnsetValue ? own : (DataContext ?? this));

        public RadTreeView ParentTreeView => this.ParentOfType<RadTreeView>();

        protected override DependencyObject GetContainerForItemOverride() => new RadTreeViewItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is RadTreeViewItem;

        protected override void OnExpanded(RoutedEventArgs e)
        {
            base.OnExpanded(e);
            if (!HasItems && IsLoadOnDemandEnabled && ParentTreeView?.IsLoadOnDemandEnabled == true)
            {
                IsLoadingOnDemand = true;
                RaiseEvent(new RadRoutedEventArgs(RadTreeView.LoadOnDemandEvent, this));
            }
        }

        protected override void OnSelected(RoutedEventArgs e)
        {
            base.OnSelected(e);
            if (e.OriginalSource == this)
                RaiseEvent(new RadRoutedEventArgs(RadTreeView.SelectedEvent, this));
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (e.Handled || !IsMouseOverHeader(e))
                return;
            e.Handled = true;
            RaiseEvent(new RadRoutedEventArgs(RadTreeView.ItemDoubleClickEvent, this));
            // WPF's TreeViewItem toggles on double click only when it has items, so an empty one
            // is opened here to raise LoadOnDemand.
            if (!HasItems && !IsExpanded)
                IsExpanded = true;
        }

        private bool IsMouseOverHeader(MouseButtonEventArgs e) =>
            (e.OriginalSource as DependencyObject)?.ParentOfType<RadTreeViewItem>() == this;
    }
}

namespace Telerik.Windows.Controls.TreeView
{
    public enum DropAction
    {
        None,
        Move,
    }

    public class TreeViewDragVisual : ContentControl
    {
        public static readonly DependencyProperty IsDropPossibleProperty = DependencyProperty.Register(
            "IsDropPossible", typeof(bool), typeof(TreeViewDragVisual), new PropertyMetadata(true, (d, e) => ((UIElement)d).Opacity = (bool)e.NewValue ? 1.0 : 0.5));

        public bool IsDropPossible
        {
            get => (bool)GetValue(IsDropPossibleProperty);
            set => SetValue(IsDropPossibleProperty, value);
        }
    }

    public class TreeViewDragDropOptions
    {
        public const string Key = "TreeViewDragDropOptions";

        public IEnumerable<object> DraggedItems { get; set; }
        public DropAction DropAction { get; set; }
        public object DragVisual { get; set; }

        /// <summary>Shows on the drag visual whether the drop would be taken.</summary>
        public void UpdateDragVisual()
        {
            if (DragVisual is TreeViewDragVisual visual)
                visual.IsDropPossible = DropAction != DropAction.None;
        }
    }
}
