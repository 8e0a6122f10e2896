/*
 * Lets users reorder the rows of a RadGridView by dragging them within the same grid, using
 * RadDragAndDropManager. On attach it builds a popup that serves as the drop indicator and hooks
 * RowLoaded, which enables dragging on each row and attaches the handlers. The drag query stores
 * the row's data item as the payload and an image of the row as the drag cue. Drag info moves the
 * indicator and colours the cue, and the drop query accepts only rows of this grid. The drop step
 * removes the payload from ItemsSource and reinserts it at the target row's index. The grid is
 * rebound when the source does not notify changes.
 */
using System.Collections;
using System.Linq;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.DragDrop;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.TestPlans.BIDataCompare.Behaviors
{
    public class RowReorderBehavior : Behavior<RadGridView>
    {
        /// <summary>
        /// The default is a partly transparent brush (alpha 100 of 255) for the marker shown beside
        /// the drop position.
        /// </summary>
        public static readonly DependencyProperty DropIndicatorBrushProperty =
            DependencyProperty.Register("DropIndicatorBrush", typeof(Brush), typeof(RowReorderBehavior), new PropertyMetadata(new SolidColorBrush(Color.FromArgb(100, 112, 226, 241))));

        /// <summary>
        /// Background of the drag cue when a drop is not possible; red by default.
        /// </summary>
        public static readonly DependencyProperty DropImpossibleBackgroundProperty =
            DependencyProperty.Register("DropImpossibleBackground", typeof(Brush), typeof(RowReorderBehavior), new PropertyMetadata(new SolidColorBrush(Colors.Red)));

        /// <summary>
        /// Background of the drag cue when a drop is possible; transparent by default.
        /// </summary>
        public static readonly DependencyProperty DropPossibleBackgroundProperty =
            DependencyProperty.Register("DropPossibleBackground", typeof(Brush), typeof(RowReorderBehavior), new PropertyMetadata(new SolidColorBrush(Colors.Transparent)));

        /// <summary>
        /// Created once in OnAttached and reused for every drag: it opens on the drag query and
        /// closes on drop, cancel or error.
        /// </summary>
        private Popup DropIndicator { get; set; }

        private Grid DragCue { get; set; }

        /// <summary>
        /// True for sources such as ObservableCollection. Without notifications the grid has to be
        /// rebound after a move.
        /// </summary>
        public bool ItemsSourceSupportNotifications
        {
            get
            {
                return this.AssociatedObject.ItemsSource is INotifyCollectionChanged;
            }
        }

        public Brush DropIndicatorBrush
        {
            get
            {
                return (Brush)GetValue(DropIndicatorBrushProperty);
            }
            set
            {
                SetValue(DropIndicatorBrushProperty, value);
            }
        }

        public Brush DropImpossibleBackground
        {
            get
            {
                return (Brush)GetValue(DropImpossibleBackgroundProperty);
            }
            set
            {
                SetValue(DropImpossibleBackgroundProperty, value);
            }
        }

        public Brush DropPossibleBackground
        {
            get
            {
                return (Brush)GetValue(DropPossibleBackgroundProperty);
            }
            set
            {
                SetValue(DropPossibleBackgroundProperty, value);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.RowLoaded += AssociatedObject_RowLoaded;
            this.DropIndicator = new Popup();
            this.DropIndicator.AllowsTransparency = true;
            this.DropIndicator.Focusable = false;
            this.DropIndicator.IsManipulationEnabled = false;
            // Fill takes the brush value when the behavior is attached, so changing
            // DropIndicatorBrush later does not recolour the marker.
            this.DropIndicator.Child = new Rectangle() { Fill = this.DropIndicatorBrush, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top, IsHitTestVisible = false };
        }

        private void AssociatedObject_RowLoaded(object sender, Telerik.Windows.Controls.GridView.RowLoadedEventArgs e)
        {
            GridViewRow row = e.Row as GridViewRow;
            // The AllowDrag check means a row that is loaded again already has AllowDrag set, so
            // its handlers are not attached a second time.
            if (row != null && !RadDragAndDropManager.GetAllowDrag(row))
            {
                RadDragAndDropManager.SetAllowDrag(row, true);
                RadDragAndDropManager.SetAllowDrop(row, true);
                RadDragAndDropManager.AddDragQueryHandler(row, this.OnDragQuery);
                RadDragAndDropManager.AddDragInfoHandler(row, this.OnDragInfo);
                RadDragAndDropManager.AddDropQueryHandler(row, this.OnDropQuery);
                // OnDropInfo is attached as a drag-info handler, so it runs on the dragged row's
                // drag-info events alongside OnDragInfo.
                RadDragAndDropManager.AddDragInfoHandler(row, this.OnDropInfo);
            }
        }

        public void OnDragQuery(object sender, DragDropQueryEventArgs e)
        {
            GridViewRow row = sender as GridViewRow;
            // A drag is allowed only over empty space or over another grid row.
            e.QueryResult = RadDragAndDropManager.GetAllowDrag(row) && (e.Options.Destination == null || e.Options.Destination is GridViewRow);
            // The drag cue and indicator are set up only once, at the DragQuery stage, not on each
            // repeat query.
            if (e.QueryResult == true && e.Options.Status == DragStatus.DragQuery)
            {
                e.Options.Payload = row.DataContext;
                this.DragCue = new Grid() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
                this.DragCue.Children.Add(row.ToImage(new ScaleTransform() { ScaleX = (double)0.97, ScaleY = (double)0.97 }));
                e.Options.DragCue = this.DragCue;
                Rectangle dropIndicator = this.DropIndicator.Child as Rectangle;
                if (dropIndicator != null)
                {
                    dropIndicator.Height = row.ActualHeight;
                    // The marker is one row tall and 25 units wide.
                    dropIndicator.Width = 25;
                }
                this.DropIndicator.Height = row.ActualHeight;
                this.DropIndicator.IsHitTestVisible = false;
                // The popup opens invisible and becomes visible only when OnDragInfo reports a
                // possible drop.
                this.DropIndicator.Opacity = 0;
                this.DropIndicator.IsOpen = true;
                this.DropIndicator.PlacementTarget = Application.Current.MainWindow;
                this.DropIndicator.Placement = PlacementMode.Top;
            }
        }

        public void OnDragInfo(object sender, DragDropEventArgs e)
        {
            if (e.Options.Status == DragStatus.DropImpossible && this.DragCue != null)
            {
                this.DragCue.Background = this.DropImpossibleBackground;
                this.DropIndicator.Opacity = 0;
            }
            else if (this.DragCue != null)
            {
                this.DragCue.Background = this.DropPossibleBackground;
                // The current point minus the grab offset gives the row's top-left corner, and
                // adding the height places the indicator one row lower. For example, current
                // (300,200), grab offset (40,10) and height 30 give offsets 260 and 220.
                this.DropIndicator.HorizontalOffset = e.Options.CurrentDragPoint.X - e.Options.RelativeDragPoint.X;
                this.DropIndicator.VerticalOffset = e.Options.CurrentDragPoint.Y - e.Options.RelativeDragPoint.Y + this.DropIndicator.Height;
                this.DropIndicator.Opacity = 100;
            }
        }

        public void OnDropQuery(object sender, DragDropQueryEventArgs e)
        {
            GridViewRow destination = e.Options.Destination as GridViewRow;
            if (destination != null)
            {
                // Rows of other grids are refused, so rows move only within this grid.
                e.QueryResult = destination.GridViewDataControl == this.AssociatedObject;
            }
            else
            {
                e.QueryResult = false;
            }
        }

        public void OnDropInfo(object sender, DragDropEventArgs e)
        {
            try
            {
                object payload = e.Options.Payload;
                GridViewRow source = e.Options.Source as GridViewRow;
                GridViewRow destinationRow = e.Options.Destination as GridViewRow;
                
                // The payload must be an item of this grid and both ends must be rows before
                // anything moves.
                if (source != null && destinationRow != null && this.AssociatedObject.Items.Contains(payload))
                {
                    if (e.Options.Status == DragStatus.DragComplete)
                    {
                        int destinationIndex = this.AssociatedObject.ItemContainerGenerator.IndexFromContainer(destinationRow);
                        // IndexFromContainer returns -1 for a row this grid did not generate, and
                        // then nothing moves. The index is taken before removal: moving item 1
                        // onto row 4 leaves it at index 4, after that row's item. Moving item 4
                        // onto row 1 leaves it at index 1, before that row's item. ItemsSource
                        // must be an IList; otherwise the cast throws and the catch below closes
                        // the indicator.
                        if (destinationIndex >= 0)
                        {
                            ((IList)this.AssociatedObject.ItemsSource).Remove(payload);
                            ((IList)this.AssociatedObject.ItemsSource).Insert(destinationIndex, payload);
                            // A source without change notifications does not update the grid by
                            // itself, so the grid is rebound to show the new order.
                            if (!this.ItemsSourceSupportNotifications)
                            {
                                this.AssociatedObject.Rebind();
                            }
                            this.DropIndicator.IsOpen = false;


                        }
                    }
                }
                
                // A cancelled drag only hides the indicator and leaves the order unchanged.
                if (e.Options.Status == DragStatus.DragCancel)
                {
                    this.DropIndicator.IsOpen = false;
                }
            }
            catch
            {
                // Any failure during the drop is swallowed, and the indicator is closed so it does
                // not stay on screen.
                this.DropIndicator.IsOpen = false;
            }
        }
    }
}
