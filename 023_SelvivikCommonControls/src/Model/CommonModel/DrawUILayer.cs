/*
 * Overlays a transparent canvas on a PDF viewer page so the user can drag out rectangles with the
 * left mouse button. Initialize must run first, because it stores the page context and sizes the
 * canvas to the page, and every later handler reads context.Page. A press records the start point.
 * The release draws a red, unfilled rectangle from that point into the page content and asks the
 * owning viewer to redraw the page. Each distinct rectangle is also kept in Rect_coordinates, in
 * canvas coordinates, for callers to read through GetCoordinates.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Telerik.Windows.Documents.Fixed.UI.Layers;
using Telerik.Windows.Documents.Fixed.Model.Editing;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.Windows.Documents.Fixed.Model.ColorSpaces;
namespace Selvivik.CommonControls.Model.CommonModel
{
    public class DrawUILayer : IUILayer
  {
        private readonly string LayerName = "DrawUILayer";

        public Canvas canvas;

        private UILayerInitializeContext _context;

        private Point mouseLocation;

        /// <summary>
        /// Holds the drawn rectangles in canvas coordinates, one entry per distinct rectangle, in
        /// the order they were drawn.
        /// </summary>
        public List<Rect> Rect_coordinates = new List<Rect>();

        private PathGeometry pathGeometry;

        private PathFigure figure;

        private Rect rect;

        /// <summary>
        /// Holds the page size as "width,height", e.g. 612 and 792 give "612,792"; it is empty
        /// until Initialize runs and again after Clear or ClearCoordinates.
        /// </summary>
        public string viewport = "";

        public bool loaded;
        public UILayerInitializeContext context
        {
            get
            {
                return _context;
            }
            set
            {
                _context = value;
            }
        }
        public DrawUILayer()
        {
            canvas = new Canvas();
            pathGeometry = new PathGeometry();
            rect = new Rect();
            viewport = string.Empty;
            Rect_coordinates = new List<Rect>();
            IsDrawModeEnabled = true;
            canvas.Cursor = Cursors.Cross;
            // Both button handlers are attached once here, while MouseMove is added on each press
            // and removed on each release.
            canvas.MouseLeftButtonDown += new MouseButtonEventHandler(Canvas_MouseLeftButtonDown);
            canvas.MouseLeftButtonUp += new MouseButtonEventHandler(Canvas_MouseLeftButtonUp);
        }

        public Canvas UIElement
        {
            get
            {
                  return canvas;
            }
        }

        public string Name
        {
            get
            {
                return LayerName;
            }
        }

        public bool IsDrawModeEnabled { get; set; }

        public void Initialize(UILayerInitializeContext contextr)
        {
            
            context = contextr;

            double width = Telerik.Windows.Documents.Fixed.Utilities.Rendering.PageLayoutHelper.GetActualWidth(context.Page);

            double height = Telerik.Windows.Documents.Fixed.Utilities.Rendering.PageLayoutHelper.GetActualHeight(context.Page);
            // The numbers are formatted with the current culture, so fractional sizes follow that
            // culture's decimal separator.
            viewport = width + "," + height;

            this.canvas.Width = width;

            this.canvas.Height = height;

            // A non-null background, even a transparent one, makes the whole canvas area
            // hit-testable, so clicks register where nothing is drawn.
            this.canvas.Background = Brushes.Transparent;
        }

            public void Update(UILayerUpdateContext context)
            {
                try
                {
                    // Each Update call made while loaded is false raises the pdf-changed event,
                    // and any exception from it is logged rather than rethrown.
                    if (loaded == false)
                    {
                        Common.Events.EventsHandler.RaiseOnpdfChanged(new object(), new Common.Events.CommonEventArgs());
                    }
                }
                catch(Exception ex)
                {
                    Common.Logging.Logger4Net.WriteException(ex);
                }
            }

            /// <summary>
            /// Resets the drawing state and the viewport but leaves Rect_coordinates untouched;
            /// ClearCoordinates empties that list.
            /// </summary>
            public void Clear()
            {
                pathGeometry = new PathGeometry();

                figure = new PathFigure();

                mouseLocation = new Point();

                rect = new Rect();
            viewport = string.Empty;
        }

        public void UpdateCursor()
        {
            if (IsDrawModeEnabled == true)
            {
                // OverrideCursor applies to the whole application, not just this canvas, and takes
                // precedence over the canvas's own Cross cursor.
                Mouse.OverrideCursor = Cursors.Hand;
            }
            else
            {
                Mouse.OverrideCursor = Cursors.Arrow;
            }
        }

        public void ClearCoordinates()
        {
            // Assigns a new list instead of clearing the old one, so a list already returned by
            // GetCoordinates keeps its rectangles.
            Rect_coordinates = new List<Rect>();
            viewport = string.Empty;
        }

        /// <summary>
        /// Returns the live list, so rectangles drawn later appear in it until ClearCoordinates
        /// replaces it.
        /// </summary>
        public List<Rect> GetCoordinates()
        {
            return Rect_coordinates;
        }
        
        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
          
            canvas.MouseMove += new MouseEventHandler(Canvas_MouseMove);
           
            try
            {
                if (IsDrawModeEnabled == true)
                {
                    // Marking the press handled stops the routed event from reaching handlers
                    // further along its route that do not ask for handled events.
                    e.Handled = true;
                    Point p = e.GetPosition(canvas);

                    mouseLocation = p;
                    RadFixedPage page = context.Page;
                }
            }
            catch (Exception ex)
            {
                Common.Logging.Logger4Net.WriteException(ex);
            }

        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
          {
        }

        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
         canvas.MouseMove -= new MouseEventHandler(Canvas_MouseMove);
            // The release is marked handled even when draw mode is off.
            e.Handled =true;
            try
            {
                RadFixedPage page = context.Page;
                if (IsDrawModeEnabled == true)
                {
           
                    // The start point is the position saved by the last press made in draw mode,
                    // or (0,0) after Clear.
                    DrawRectangeonPage(this.mouseLocation, e.GetPosition(this.canvas));
                    Refreshpage();
                }
            }
            catch (Exception ex)
            {
                Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        public void DrawRectangeonPage(Point p1, Point p2)
        {
            try
            {
                // Rect normalises the two corners, e.g. a press at (50,40) and a release at
                // (10,20) give X=10, Y=20, width 40 and height 20.
                var rect = new Rect(p1, p2);
                RadFixedPage page = context.Page;
                FixedContentEditor editor = new FixedContentEditor(page);
                editor.GraphicProperties.IsFilled = false;


                editor.GraphicProperties.StrokeColor = new RgbColor(255, 0, 0);
                // Rect compares by value, so dragging the same rectangle twice stores it once but
                // draws it on the page both times.
                if (!Rect_coordinates.Contains(rect))
                {
                    Rect_coordinates.Add(new Rect(p1, p2));
                }
                editor.DrawRectangle(rect);


            }
            catch (Exception ex)
            {
                Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        public void Refreshpage()
        {
            try
            {
                var page = context.Page;
                // Only a presenter owned by a RadPdfViewer is redrawn, and any exception here is
                // discarded without logging.
                Telerik.Windows.Controls.RadPdfViewer radPdfViewer = context.Presenter.Owner as Telerik.Windows.Controls.RadPdfViewer;
                if (radPdfViewer != null)
                {
                    radPdfViewer.InvalidatePageUI(page);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
