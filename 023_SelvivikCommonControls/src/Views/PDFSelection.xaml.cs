/*
 * Shows a PDF given as bytes in a Telerik PDF viewer dialog, draws saved rectangles on its pages
 * from a coordinate string, and turns the rectangles on the page back into that string. The
 * constructor registers a custom layers builder, loads the whole PDF from memory into pdfViewer
 * and subscribes to EventsHandler.OnpdfChanged. The first such event while the builder's layer is
 * not yet marked loaded triggers LoadSelections, which parses Source_Coordinates and draws each
 * rectangle through the layer. After the dialog closes, the save_coordinates and is_reset flags
 * tell the caller which button ended it. GetCoordintes must be called to refresh
 * Source_Coordinates and ViewPort from the layer.
 */
using Selvivik.CommonControls.Model;
using Selvivik.Common.Logging;
using Selvivik.Common.Controls;
using Selvivik.Common.Events;
using Selvivik.Common.Behaviors;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.Windows.Documents.Fixed.UI;
using System.Windows.Interop;
using Selvivik.CommonControls.Model.CommonModel;
using Telerik.Windows.Documents.Fixed.UI.Extensibility;
using Telerik.Windows.Documents.Fixed.FormatProviders;
using Telerik.Windows.Documents.Fixed;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for PDFSelection.xaml
    /// </summary>
    public partial class PDFSelection : RadWindow
    {

        /// <summary>
        /// Kept so the event handler, LoadSelections and GetCoordintes all reach the same layer
        /// object that draws and reports rectangles on the pages.
        /// </summary>
        private CustomUILayersBuilderR uILayersBuilder;
        public PDFSelection(byte[] src_doc, string coordinates)
        {
            // The builder is registered before InitializeComponent creates pdfViewer.
            uILayersBuilder = new CustomUILayersBuilderR();
            ExtensibilityManager.RegisterLayersBuilder(uILayersBuilder);
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            PdfDocumentSource document = null;
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream(src_doc))
            {
                // AllAtOnce makes PdfDocumentSource read the whole PDF while the stream is still
                // open, so disposing the stream at the end of the using block is allowed.
                FormatProviderSettings settings = new FormatProviderSettings(ReadingMode.AllAtOnce);
                document = new PdfDocumentSource(stream, settings);
            }
            
            Source_PDFDocument = document; 
            Source_Coordinates = coordinates;

            // Any document already in the viewer is cleared before the new source is assigned.
            if (this.pdfViewer != null)
            {
                if (this.pdfViewer.Document != null)
                {
                    this.pdfViewer.Document = null;
                }
            }
            
            this.pdfViewer.DocumentSource = document;
            // Bindings in the XAML resolve against this window's own properties, such as
            // Source_PDFDocument and Source_Coordinates.
            this.DataContext = this;
            EventsHandler.OnpdfChanged += EventsHandler_OnpdfChanged;
        }

        /// <summary>
        /// The loaded flag is set before LoadSelections runs, so only the first event that finds it
        /// false draws the saved rectangles, and later events do nothing.
        /// </summary>
        private void EventsHandler_OnpdfChanged(object sender, CommonEventArgs e)
        {
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                try
                {
                    if (uILayersBuilder != null && !uILayersBuilder.u_layer.loaded)
                    {
                        uILayersBuilder.u_layer.loaded = true;
                        LoadSelections();
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            });
        }

        public PdfDocumentSource Source_PDFDocument
        {
            get;
            set;
        }

        private string _source_Coordinates;
        /// <summary>
        /// The getter turns null into an empty string, so readers never get null.
        /// </summary>
        public string Source_Coordinates
        {
            get
            {
                if (string.IsNullOrEmpty(_source_Coordinates))
                {
                    _source_Coordinates = string.Empty;
                }
                return _source_Coordinates;
            }
            set { _source_Coordinates = value; }
        }

        private string _viewport;
        public string ViewPort
        {
            get { return _viewport; }
            set { _viewport = value; }
        }

        /// <summary>
        /// Set to true only by a confirmed save; callers read it after the dialog closes.
        /// </summary>
        public bool save_coordinates = false;
        /// <summary>
        /// Set to true only by a confirmed clear, asking the caller to drop all saved selections.
        /// </summary>
        public bool is_reset = false;
        /// <summary>
        /// Expects the format GetCoordintes writes, for example "(10,20,110,70),(5,5,50,50)":
        /// splitting on ")," gives "(10,20,110,70" and "(5,5,50,50)", trimming the brackets and
        /// splitting on commas gives four numbers, and each rectangle runs from (10,20) to
        /// (110,70). An empty string draws nothing.
        /// </summary>
        public void LoadSelections()
        {
            try
            {
                if (uILayersBuilder != null && !string.IsNullOrEmpty(Source_Coordinates))
                {
                    List<Rect> rcts = new List<Rect>();

                    string[] array = new string[] { "),"};
                    string[] point_comma = new string[] { "," };
                    string[] listSegments = Source_Coordinates.Split(array, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string s in listSegments)
                    {
                        var segment = s.Trim(new char[] { '(' });
                        var main_points = segment.Trim(new char[] { ')' }).Split(point_comma, StringSplitOptions.RemoveEmptyEntries);

                        // Double.Parse uses the invariant culture; a segment with fewer than four
                        // numbers throws, and the catch below drops every rectangle still left to
                        // draw.
                        Point p1 = new Point
                        {
                            X = Double.Parse(main_points[0], CultureInfo.InvariantCulture),
                            Y = Double.Parse(main_points[1], CultureInfo.InvariantCulture)
                        };

                        Point p2 = new Point
                        {
                            X = Double.Parse(main_points[2], CultureInfo.InvariantCulture),
                            Y = Double.Parse(main_points[3], CultureInfo.InvariantCulture)
                        };

                        // Each rectangle is drawn from its two corner points, and the page is
                        // refreshed once after the loop rather than after each rectangle.
                        uILayersBuilder.u_layer.DrawRectangeonPage(p1, p2);
                    }

                    uILayersBuilder.u_layer.Refreshpage();
                }
            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            
        }


        /// <summary>
        /// Checking the box runs LoadSelections again with the current Source_Coordinates.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                LoadSelections();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void btnSaveParametersChanges_Click(object sender, RoutedEventArgs e)
        {
            bool confirmedToSave = RadWindowConfirmation.Confirm(string.Format("Do you want to save all the selections ?", Environment.NewLine));
            if (confirmedToSave)
            {
                save_coordinates = true;
                this.DialogResult = true;
                this.Close();
            }
        }

        /// <summary>
        /// DialogResult is true here as well as on save, so callers must check save_coordinates,
        /// not DialogResult, to know whether to keep the selections.
        /// </summary>
        private void btnCancelFilterChanges_Click(object sender, RoutedEventArgs e)
        {
            var confirmToCancel = RadWindowConfirmation.Confirm(string.Format("Do you want to discard all new selections?", Environment.NewLine));
            if (confirmToCancel)
            {
                save_coordinates = false; 
                this.DialogResult = true;
                this.Close();
            }
        }

        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            var confirmToCancel = RadWindowConfirmation.Confirm(string.Format("Do you want to clear all the selections ?", Environment.NewLine));
            if (confirmToCancel)
            {
                is_reset = true;
                this.DialogResult = true;
                this.Close();
            }
        }

        /// <summary>
        /// Each Rect is written as "(" + TopLeft + "," + BottomRight + ")," with invariant points;
        /// a Rect from (10,20) to (110,70) gives "(10,20,110,70)," and TrimEnd drops the last
        /// comma, which is the form LoadSelections reads back. An empty or null list sets
        /// Source_Coordinates to an empty string. If an exception is logged, the properties keep
        /// their earlier values.
        /// </summary>
        public void GetCoordintes()
        {
            string coordinatesStr = string.Empty;
            try

            {
                if (uILayersBuilder != null)
                {
                    
                    List<Rect> rcts = uILayersBuilder.u_layer.GetCoordinates();

                    if (rcts != null && rcts.Count > 0)
                    {

                        string covertedCoordinates = string.Empty;
                        foreach (Rect rct in rcts)
                        {
                            covertedCoordinates = covertedCoordinates + "(" + rct.TopLeft.ToString(CultureInfo.InvariantCulture) + "," + rct.BottomRight.ToString(CultureInfo.InvariantCulture) + "),";

                        }
                        covertedCoordinates = covertedCoordinates.TrimEnd(',');
                        Source_Coordinates = covertedCoordinates;

                    }
                    else
                    {
                        Source_Coordinates = string.Empty;
                    }

                    ViewPort = uILayersBuilder.u_layer.viewport;

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }

    }
}
