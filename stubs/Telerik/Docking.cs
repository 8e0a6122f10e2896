// Stand-in for Telerik UI for WPF: docking layout (split containers docked to a side, panes as tabs, a document host filling the rest).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using Telerik.Windows.Controls.Docking;

namespace Telerik.Windows.Controls
{
    public class RadDocking : DockPanel
    {
        private UIElement documentHost;

        public RadDocking()
        {
            LastChildFill = true;
            Loaded += (s, e) => KeepHostLast();
        }

        public UIElement DocumentHost
        {
            get => documentHost;
            set
            {
                if (documentHost != null)
                    Children.Remove(documentHost);
                documentHost = value;
                KeepHostLast();
            }
        }

        private void KeepHostLast()
        {
            if (documentHost == null)
                return;
            Children.Remove(documentHost);
            Children.Add(documentHost);
        }
    }

    [ContentProperty("Items")]
    public class RadSplitContainer : ItemsControl
    {
        public static readonly DependencyProperty InitialPositionProperty = DependencyProperty.Register(
            "InitialPosition", typeof(DockState), typeof(RadSplitContainer), new PropertyMetadata(DockState.DockedLeft, (d, e) =>
            {
                switch ((DockState)e.NewValue)
                {
                    case DockState.DockedRight: DockPanel.SetDock((UIElement)d, Dock.Right); break;
                    default: DockPanel.SetDock((UIElement)d, Dock.Left); break;
                }
            }));

        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation", typeof(Orientation), typeof(RadSplitContainer), new PropertyMetadata(Orientation.Horizontal, (d, e) =>
            {
                // Items share one row or column in equal cells with no splitters between them, so
                // the user cannot resize them as in Telerik's split container.
                var panel = new FrameworkElementFactory(typeof(UniformGrid));
                panel.SetValue((Orientation)e.NewValue == Orientation.Horizontal ? UniformGrid.RowsProperty : UniformGrid.ColumnsProperty, 1);
                ((ItemsControl)d).ItemsPanel = new ItemsPanelTemplate(panel);
            }));

        public RadSplitContainer()
        {
            DockPanel.SetDock(this, Dock.Left);
            MinWidth = 150;
        }

        public DockState InitialPosition
        {
            get => (DockState)GetValue(InitialPositionProperty);
            set => SetValue(InitialPositionProperty, value);
        }

        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }
    }

    public class RadPaneGroup : TabControl
    {
    }

    public class RadPane : TabItem
    {
        /// <summary>
        /// Stored only: no close button reads it here, while in Telerik it decides whether the pane
        /// shows one.
        /// </summary>
        public static readonly DependencyProperty CanUserCloseProperty = DependencyProperty.Register(
            "CanUserClose", typeof(bool), typeof(RadPane), new PropertyMetadata(true));

        public bool CanUserClose
        {
            get => (bool)GetValue(CanUserCloseProperty);
            set => SetValue(CanUserCloseProperty, value);
        }
    }
}

namespace Telerik.Windows.Controls.Docking
{
    public enum DockState
    {
        DockedLeft,
        DockedRight,
    }
}
