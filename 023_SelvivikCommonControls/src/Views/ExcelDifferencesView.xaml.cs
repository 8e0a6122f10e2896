/*
 * Shows three spreadsheets side by side (a benchmark workbook, a result workbook and a differences
 * workbook) and keeps them on the same worksheet and scroll position. The file-path constructor
 * imports all three from xlsx files, gives the first two a uniform row and column size, and marks
 * comparison sheets with red tabs. Each control's Loaded handler wires its scroll-bar,
 * mouse-wheel, arrow-key and sheet-change events. Each of these handlers moves its own control and
 * passes a first visible row or column index to the other controls' sync helpers, which turn that
 * index back into a pixel offset. Repopulate_Click rebuilds the differences workbook from the two
 * current workbooks with ExcelCompare.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.Pdf;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.Layout;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Selvivik.Data.Helper;


namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for ExcelDifferencesView.xaml
    /// </summary>
    /// 
    public partial class ExcelDifferencesView : UserControl
    {
        private Selvivik.CommonControls.ViewModel.ExcelDifferencesViewModel _viewModel;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given property name only when at least one handler is
        /// attached; the null check avoids invoking an empty delegate.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }

        private IsBusyModel _Is_busyModel;
        /// <summary>
        /// Lazily creates an IsBusyModel on first read, so the getter returns null only if null was
        /// stored through the setter; the setter raises a change notification for bindings.
        /// </summary>
        public IsBusyModel Is_BusyModel
        {
            get
            {
                if (_Is_busyModel == null)
                {
                    _Is_busyModel = new IsBusyModel();
                }
                return this._Is_busyModel;
            }
            set
            {
                _Is_busyModel = value;
                OnPropertyChanged("Is_BusyModel");
            }
        }

        private Telerik.Windows.Documents.Spreadsheet.Model.Workbook _Benchmark;
        /// <summary>
        /// Same lazy pattern: reading a never-set Benchmark creates and keeps an empty Workbook.
        /// Repopulate_Click overwrites it with the left control's workbook before comparing.
        /// </summary>
        public Telerik.Windows.Documents.Spreadsheet.Model.Workbook Benchmark
        {
            get
            {
                if (_Benchmark == null)
                {
                    _Benchmark = new Telerik.Windows.Documents.Spreadsheet.Model.Workbook();
                }
                return this._Benchmark;
            }
            set
            {
                _Benchmark = value;
                OnPropertyChanged("Benchmark");
            }
        }

        private Telerik.Windows.Documents.Spreadsheet.Model.Workbook _Result;
        /// <summary>
        /// Holds the result workbook handed to the comparison; an empty Workbook is created on
        /// first read if nothing was set.
        /// </summary>
        public Telerik.Windows.Documents.Spreadsheet.Model.Workbook Result
        {
            get
            {
                if (_Result == null)
                {
                    _Result = new Telerik.Windows.Documents.Spreadsheet.Model.Workbook();
                }
                return this._Result;
            }
            set
            {
                _Result = value;
                OnPropertyChanged("Result");
            }
        }

        private Telerik.Windows.Documents.Spreadsheet.Model.Workbook _Differences;
        /// <summary>
        /// Workbook shown in radSpreadsheet2. The file constructor and Repopulate_Click both assign
        /// it through this setter, which raises PropertyChanged; reading it before any assignment
        /// returns a new empty Workbook.
        /// </summary>
        public Telerik.Windows.Documents.Spreadsheet.Model.Workbook Differences
        {
            get
            {
                if (_Differences == null)
                {
                    _Differences = new Telerik.Windows.Documents.Spreadsheet.Model.Workbook();
                }
                return this._Differences;
            }
            set
            {
                _Differences = value;
                OnPropertyChanged("Differences");
            }
        }
       
        string p1 = string.Empty;
        string p2 = string.Empty;

        string active_worksheet_name = string.Empty;
            
        /// <summary>
        /// Parameterless constructor: only registers format providers, builds the visual tree and
        /// hooks the three Loaded events, leaving each control with whatever workbook it starts
        /// with.
        /// </summary>
        public ExcelDifferencesView()
        {
            

            // Registration is on the static WorkbookFormatProvidersManager, so it applies
            // process-wide, and it is repeated each time a view is constructed.
            WorkbookFormatProvidersManager.RegisterFormatProvider(new PdfFormatProvider());
            WorkbookFormatProvidersManager.RegisterFormatProvider(new XlsxFormatProvider());



            // InitializeComponent must run before the Loaded subscriptions, because it creates the
            // radSpreadsheet controls they refer to.
            InitializeComponent();
            radSpreadsheet.Loaded += radSpreadsheet_Loaded;
            radSpreadsheet1.Loaded += radSpreadsheet1_Loaded;
            radSpreadsheet2.Loaded += radSpreadsheet2_Loaded;
        }
        
        /// <summary>
        /// Opens the view on three xlsx files: benchmark_file goes to the left control, result_file
        /// to the middle one and diff_file to radSpreadsheet2. Import failures are swallowed by
        /// empty catch blocks, so a missing or unreadable file leaves that control with an empty
        /// workbook instead of throwing out of the constructor.
        /// </summary>
        public ExcelDifferencesView(string benchmark_file,string result_file,string diff_file)
        {

            WorkbookFormatProvidersManager.RegisterFormatProvider(new PdfFormatProvider());
            WorkbookFormatProvidersManager.RegisterFormatProvider(new XlsxFormatProvider());

            InitializeComponent();

            radSpreadsheet.Loaded += radSpreadsheet_Loaded;
            radSpreadsheet1.Loaded += radSpreadsheet1_Loaded;
            radSpreadsheet2.Loaded += radSpreadsheet2_Loaded;



            // The benchmark and result workbooks start empty so the later assignments still have
            // something to show when an import below fails.
            Workbook workbook = new Workbook();
            Workbook benchmark_workbook = new Workbook();
            Workbook result_workbook = new Workbook();
            XlsxFormatProvider provider = new XlsxFormatProvider();
            // Both imports share this try: if the benchmark file throws, the result file is never
            // read and result_workbook stays empty as well.
            try
            {

                // FileShare.ReadWrite lets the file be opened while another process still holds it
                // open for writing.
                using (Stream input = new FileStream(benchmark_file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    benchmark_workbook = provider.Import(input);
                }
                using (Stream input = new FileStream(result_file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    result_workbook = provider.Import(input);
                }

                // Gives every sheet a uniform grid: each row up to the last used row gets height
                // 30 and each column up to the last used column width 90, both marked as custom
                // sizes. For a used range ending at C5 (row index 4, column index 2), rows 0 to 4
                // and columns 0 to 2 are resized. With equal sizes in both workbooks, the same row
                // or column index maps to the same pixel offset in each control.
                for (int i = 0; i <   benchmark_workbook.Worksheets.Count(); i++)
                {
                    Worksheet sheet = benchmark_workbook.Worksheets[i];

                    for (int j = 0; j <     sheet.UsedCellRange.ToIndex.RowIndex + 1; j++)
                    {
                        sheet.Rows[j].SetHeight(new RowHeight(30, true));
                    }

                    for (int k = 0; k <   sheet.UsedCellRange.ToIndex.ColumnIndex + 1; k++)
                    {
                        sheet.Columns[k].SetWidth(new ColumnWidth(90, true));
                    }

                }
            }
            catch
            {
            }
            // Same resizing for the result workbook, in its own try so a failure here does not
            // skip the rest of the constructor.
            try
            {

                for (int i = 0; i <   result_workbook.Worksheets.Count(); i++)
                {
                    Worksheet sheet = result_workbook.Worksheets[i];

                    for (int j = 0; j <     sheet.UsedCellRange.ToIndex.RowIndex + 1; j++)
                    {
                        sheet.Rows[j].SetHeight(new RowHeight(30, true));
                    }

                    for (int k = 0; k <   sheet.UsedCellRange.ToIndex.ColumnIndex + 1; k++)
                    {
                        sheet.Columns[k].SetWidth(new ColumnWidth(90, true));
                    }

                }
            }
            catch
            {
            }

            try
            {
                // ThemableColor wraps a fixed RGB colour; redColor is the tab colour applied
                // below.
                ThemableColor blackColor = new ThemableColor(System.Windows.Media.Color.FromRgb(0, 0, 0));

                ThemableColor redColor = new ThemableColor(System.Windows.Media.Color.FromRgb(255, 0, 0));


                // Assigning through the Differences property raises PropertyChanged; if this
                // import throws, Differences keeps its previous value, which on first read is an
                // empty Workbook.
                using (Stream input = new FileStream(diff_file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    Differences = provider.Import(input);
                }


                // Worksheets whose names start with one of the comparison prefixes get a red tab.
                // The same three prefixes are stripped when matching sheets across controls.
                foreach (Worksheet worksheet in Differences.Worksheets)
                {
                    if (worksheet.Name.StartsWith("DIFF_")
                            || worksheet.Name.StartsWith("BM_")
                            || worksheet.Name.StartsWith("RS_")
                            )
                    {
                        worksheet.ViewState.TabColor = redColor;
                    }



                }
            }
            catch
            {
            }

            // The first two workbooks are set directly in the constructor, while the differences
            // workbook and its first active sheet are set inside a callback passed to
            // ApplicationDispatcher.Instance.Dispatch.
            radSpreadsheet.Workbook = benchmark_workbook;
            radSpreadsheet1.Workbook = result_workbook;



            ApplicationDispatcher.Instance.Dispatch(() => {
                radSpreadsheet2.Workbook = Differences;
                // Guarded because an empty workbook, such as one left after a failed import, has
                // no sheet 0 to activate.
                if (Differences.Worksheets.Count > 0)
                {
                    radSpreadsheet2.ActiveWorksheet = Differences.Worksheets[0];
                }
                    });


        }


        #region Benchmark
        /// <summary>
        /// Runs each time the left control raises Loaded, which WPF can do more than once. Each
        /// subscription is removed before it is added, so a repeated Loaded does not attach a
        /// handler twice and fire the sync twice per event; removing a handler that is not attached
        /// does nothing.
        /// </summary>
        void radSpreadsheet_Loaded(object sender, RoutedEventArgs e)
        {

            radSpreadsheet.Focus();


            try
            {
                // A scroll bar may still be null when Loaded fires, so it is checked before
                // detaching here and again before attaching below.
                if (this.radSpreadsheet.VerticalScrollBar != null)
                {
                    this.radSpreadsheet.VerticalScrollBar.Scroll -= this.VerticalScrollBar_ScrollBenchmark;
                }
            }
            catch
            {
            }

            try
            {
                if (this.radSpreadsheet.HorizontalScrollBar != null)
                {
                    this.radSpreadsheet.HorizontalScrollBar.Scroll -= this.HorizontalScrollBar_ScrollBenchmark;
                }
            }
            catch { }

            try
            {
                this.radSpreadsheet.PreviewMouseWheel -= this.radSpreadsheet_PreviewMouseWheelBenchmark;
            }
            catch { }
                // PreviewMouseWheel tunnels, so this handler sees the wheel before the
                // spreadsheet's own handling, which it then suppresses by marking the event
                // handled.
                this.radSpreadsheet.PreviewMouseWheel += this.radSpreadsheet_PreviewMouseWheelBenchmark;


            try
            {
                this.radSpreadsheet.KeyUp -= this.radSpreadsheet_KeyDownBenchmark;
            }
            catch
            {
            }
                // Attached to KeyUp, so when it runs the arrow key has already moved the selection
                // and possibly the view.
                this.radSpreadsheet.KeyUp += this.radSpreadsheet_KeyDownBenchmark;


            if (this.radSpreadsheet.HorizontalScrollBar != null)
            {

                this.radSpreadsheet.HorizontalScrollBar.Scroll += this.HorizontalScrollBar_ScrollBenchmark;
            }

            if (this.radSpreadsheet.VerticalScrollBar != null)
            {

                this.radSpreadsheet.VerticalScrollBar.Scroll += this.VerticalScrollBar_ScrollBenchmark;
            }


            try
            {
                this.radSpreadsheet.ActiveSheetChanged -= this.radSpreadsheet_ActiveSheetBenchmark;
            }
            catch
            {
            }
            // Re-subscribed like the others so sheet switching stays mirrored after the control is
            // loaded again.
            this.radSpreadsheet.ActiveSheetChanged += this.radSpreadsheet_ActiveSheetBenchmark;
        }

        /// <summary>
        /// When a sheet is picked in the left control, makes the other two controls show the
        /// matching sheet. The result control needs a sheet with the same name, compared after
        /// upper-casing and trimming. The differences control needs a sheet whose name equals it
        /// once DIFF_, BM_ or RS_ is removed. A control with no matching sheet is left as it is.
        /// </summary>
        private void radSpreadsheet_ActiveSheetBenchmark(object sender, EventArgs e)
        {

            Worksheet worksheet = radSpreadsheet.ActiveWorksheet;
            
            string COMBINED_SHEET_NAME = worksheet.Name;


            for (int i = 0; i < radSpreadsheet1.Workbook.Worksheets.Count; i++)
            {
                // The second condition skips the switch when the result control already shows a
                // sheet of that name. Assigning its ActiveWorksheet raises its ActiveSheetChanged,
                // whose handler then finds the left control already on this sheet and does not
                // switch it back.
                if (COMBINED_SHEET_NAME.ToUpper().Trim() == radSpreadsheet1.Workbook.Worksheets[i].Name.ToUpper().Trim() && radSpreadsheet1.ActiveWorksheet.Name.ToUpper().Trim() != COMBINED_SHEET_NAME.ToUpper().Trim())
                {

                    radSpreadsheet1.ActiveWorksheet = radSpreadsheet1.Workbook.Worksheets[i];
                    break;

                }

            }

            for (int i = 0; i < radSpreadsheet2.Workbook.Worksheets.Count; i++)
            {

                // Splits on all three prefixes with empty pieces dropped, and the first piece is
                // the base name. "DIFF_Sales" gives ["Sales"], a name without a prefix gives
                // itself, and a name that is only "BM_" gives an empty array, which the Length
                // check skips. Because DIFF_Sales, BM_Sales and RS_Sales all reduce to Sales, the
                // first of them in sheet order is chosen.
                string[] splits = radSpreadsheet2.Workbook.Worksheets[i].Name.Split(new string[]{ "DIFF_",
                            "BM_" ,
                            "RS_"
                            }, StringSplitOptions.RemoveEmptyEntries);

                if (splits.Length > 0)
                {
                    // StripComparisonPrefix reduces the differences control's current sheet name
                    // the same way, so a differences control already on any prefixed variant of
                    // this sheet is left alone.
                    if (COMBINED_SHEET_NAME.ToUpper().Trim() == splits[0].ToUpper().Trim() && StripComparisonPrefix(radSpreadsheet2.ActiveWorksheet.Name).ToUpper().Trim() != COMBINED_SHEET_NAME.ToUpper().Trim())
                    {

                        radSpreadsheet2.ActiveWorksheet = radSpreadsheet2.Workbook.Worksheets[i];
                        break;

                    }
                }
            }
        }

         

        /// <summary>
        /// After an arrow key is released in the left control, reads the first visible row and
        /// column and realigns all three controls. Up and Down sync rows, Left and Right sync
        /// columns, and any other key leaves both flags false so nothing moves. The left control is
        /// included in the realignment, so it snaps to the start of that row or column.
        /// </summary>
        private void radSpreadsheet_KeyDownBenchmark(object sender, KeyEventArgs e)
        {

            base.OnKeyDown(e);
            Worksheet activeSheet = radSpreadsheet.ActiveWorksheet;
  
            // FromIndex of this pane's VisibleRange is the top-left visible cell; its row and
            // column indices are what the sync helpers take.
            ViewportPane visualPane = this.radSpreadsheet.ActiveWorksheetEditor.SheetViewport[ViewportPaneType.Fixed];

            CellRange visibleRange = visualPane.VisibleRange;


            int rightWardVisibleIndex =  0;
            int downWardVisibleIndex =  0;

                downWardVisibleIndex =   visibleRange.FromIndex.RowIndex;
                rightWardVisibleIndex =   visibleRange.FromIndex.ColumnIndex;

             bool vertical = false;
            bool horizontal = false;
            switch (e.Key)
            {


                case Key.Left:

                    vertical = false;horizontal = true;
                    break;



                case Key.Right:

                  vertical = false;horizontal = true;
                    break;



                case Key.Up:

                  vertical = true;horizontal = false;
                    break;

                case Key.Down:

                      vertical = true;horizontal = false;
                    break;


            }
            // Each helper reads and moves only its own control, so the order of these three calls
            // does not change where the controls end up.
            if(vertical)
            {
                VerticalScrollBar_Scroll_Benchmark(downWardVisibleIndex);
                                    VerticalScrollBar_Scroll_Result(downWardVisibleIndex);
                                    VerticalScrollBar_Scroll_Differences(downWardVisibleIndex);
            }
            if(horizontal)
            {
                HorizontalScrollBar_Scroll_Benchmark(rightWardVisibleIndex);

                                    HorizontalScrollBar_Scroll_Result(rightWardVisibleIndex);
                                    HorizontalScrollBar_Scroll_Differences(rightWardVisibleIndex);
            }

        }


        #endregion
        #region Result


        /// <summary>
        /// Result-control counterpart of the left control's Loaded wiring: scroll bars, wheel,
        /// KeyUp and sheet change are detached and re-attached with the result handlers.
        /// </summary>
        void radSpreadsheet1_Loaded(object sender, RoutedEventArgs e)
        {

            radSpreadsheet1.Focus();

            try
            {
                if (this.radSpreadsheet1.VerticalScrollBar != null)
                {
                    this.radSpreadsheet1.VerticalScrollBar.Scroll -= this.VerticalScrollBar_ScrollResult;
                }
            }
            catch { }
            try
            {
                if (this.radSpreadsheet1.HorizontalScrollBar != null)
                {
                    this.radSpreadsheet1.HorizontalScrollBar.Scroll -= this.HorizontalScrollBar_ScrollResult;
                }
            }
            catch { }
            try
            {
                this.radSpreadsheet1.PreviewMouseWheel -= this.radSpreadsheet_PreviewMouseWheelBenchmark;
            }
            catch { }
                this.radSpreadsheet1.PreviewMouseWheel += this.radSpreadsheet_PreviewMouseWheelResult;

            try
            {
                this.radSpreadsheet1.KeyUp -= this.radSpreadsheet_KeyDownResult;
            }
            catch
            {
            }
                this.radSpreadsheet1.KeyUp += this.radSpreadsheet_KeyDownResult;


            if (this.radSpreadsheet1.VerticalScrollBar != null)
            {

                this.radSpreadsheet1.VerticalScrollBar.Scroll += this.VerticalScrollBar_ScrollResult;
            }

            if (this.radSpreadsheet1.HorizontalScrollBar != null)
            {

                this.radSpreadsheet1.HorizontalScrollBar.Scroll += this.HorizontalScrollBar_ScrollResult;
            }


            try
            {
                this.radSpreadsheet1.ActiveSheetChanged -= this.radSpreadsheet_ActiveSheetResult;
            }
            catch
            {
            }
            this.radSpreadsheet1.ActiveSheetChanged += this.radSpreadsheet_ActiveSheetResult;
        }

        /// <summary>
        /// Removes the comparison prefixes with the same split the sheet-change handlers use and
        /// returns the first remaining piece; "RS_Sales" gives "Sales". When nothing remains, as
        /// for a name that is only "RS_", it returns the name unchanged rather than an empty
        /// string.
        /// </summary>
        private static string StripComparisonPrefix(string name)
        {
            string[] parts = name.Split(new string[]{ "DIFF_", "BM_", "RS_" }, StringSplitOptions.RemoveEmptyEntries);
            return parts.Length > 0 ? parts[0] : name;
        }

        /// <summary>
        /// Mirror of the left-control handler for a sheet picked in the result control: the left
        /// control gets the sheet with the same name, and the differences control gets the sheet
        /// whose stripped name matches.
        /// </summary>
        private void radSpreadsheet_ActiveSheetResult(object sender, EventArgs e)
        {
            Worksheet worksheet = radSpreadsheet1.ActiveWorksheet;

            string COMBINED_SHEET_NAME = worksheet.Name;

            for (int i = 0; i < radSpreadsheet.Workbook.Worksheets.Count; i++)
            {
                if (COMBINED_SHEET_NAME.ToUpper().Trim() == radSpreadsheet.Workbook.Worksheets[i].Name.ToUpper().Trim() && radSpreadsheet.ActiveWorksheet.Name.ToUpper().Trim() != COMBINED_SHEET_NAME.ToUpper().Trim())
                {

                    radSpreadsheet.ActiveWorksheet = radSpreadsheet.Workbook.Worksheets[i];
                    break;

                }

            }

            for (int i = 0; i < radSpreadsheet2.Workbook.Worksheets.Count; i++)
            {
                string[] splits = radSpreadsheet2.Workbook.Worksheets[i].Name.Split(new string[]{ "DIFF_",
                            "BM_" ,
                            "RS_"
                            }, StringSplitOptions.RemoveEmptyEntries);

                if (splits.Length > 0)
                {
                    if (COMBINED_SHEET_NAME.ToUpper().Trim() == splits[0].ToUpper().Trim() && StripComparisonPrefix(radSpreadsheet2.ActiveWorksheet.Name).ToUpper().Trim() != COMBINED_SHEET_NAME.ToUpper().Trim())
                    {

                        radSpreadsheet2.ActiveWorksheet = radSpreadsheet2.Workbook.Worksheets[i];
                        break;

                    }
                }

            }
        }
        /// <summary>
        /// Arrow-key realignment started from the result control, with the same key rules and
        /// three-way sync as the left-control handler.
        /// </summary>
        private void radSpreadsheet_KeyDownResult(object sender, KeyEventArgs e)
        {

            base.OnKeyDown(e);
            Worksheet activeSheet = radSpreadsheet1.ActiveWorksheet;
            
            ViewportPane visualPane = this.radSpreadsheet1.ActiveWorksheetEditor.SheetViewport[ViewportPaneType.Fixed];
            CellRange visibleRange = visualPane.VisibleRange;


            int rightWardVisibleIndex =  0;
            int downWardVisibleIndex =  0;

                downWardVisibleIndex =   visibleRange.FromIndex.RowIndex;
                rightWardVisibleIndex =   visibleRange.FromIndex.ColumnIndex;

            bool vertical = false;
            bool horizontal = false;
            switch (e.Key)
            {


                case Key.Left:

                    vertical = false;horizontal = true;

                    break;



                case Key.Right:

                    vertical = false;horizontal = true;

                    break;



                case Key.Up:


                    vertical = true;horizontal = false;

                    break;

                case Key.Down:


                    vertical = true;horizontal = false;

                    break;


            }
            if(vertical)
            {
                VerticalScrollBar_Scroll_Result(downWardVisibleIndex);
                                    VerticalScrollBar_Scroll_Benchmark(downWardVisibleIndex);
                                    VerticalScrollBar_Scroll_Differences(downWardVisibleIndex);
            }
            if(horizontal)
            {
                HorizontalScrollBar_Scroll_Result(rightWardVisibleIndex);

                                    HorizontalScrollBar_Scroll_Benchmark(rightWardVisibleIndex);
                                    HorizontalScrollBar_Scroll_Differences(rightWardVisibleIndex);
            }
        }

        #endregion
        #region Combined

        /// <summary>
        /// Wires the differences control like the other two, with its own scroll, wheel, key and
        /// sheet-change handlers.
        /// </summary>
        void radSpreadsheet2_Loaded(object sender, RoutedEventArgs e)
        {

            radSpreadsheet2.Focus();

            try
            {
                if (this.radSpreadsheet2.VerticalScrollBar != null)
                {
                    this.radSpreadsheet2.VerticalScrollBar.Scroll -= this.VerticalScrollBar_ScrollDifferences;
                }
            }
            catch { }
            try
            {
                if (this.radSpreadsheet2.HorizontalScrollBar != null)
                {
                    this.radSpreadsheet2.HorizontalScrollBar.Scroll -= this.HorizontalScrollBar_ScrollDifferences;
                }
            }
            catch { }
            try
            {
                this.radSpreadsheet2.PreviewMouseWheel -= this.radSpreadsheet_PreviewMouseWheelBenchmark;
            }
            catch { }
                this.radSpreadsheet2.PreviewMouseWheel += this.radSpreadsheet_PreviewMouseWheelDifferences;

            try
            {
                this.radSpreadsheet2.KeyUp -= this.radSpreadsheet_KeyDownDifferences;
            }
            catch
            {
            }
                this.radSpreadsheet2.KeyUp += this.radSpreadsheet_KeyDownDifferences;


            if (this.radSpreadsheet2.VerticalScrollBar != null)
            {

                this.radSpreadsheet2.VerticalScrollBar.Scroll += this.VerticalScrollBar_ScrollDifferences;
            }

            if (this.radSpreadsheet2.HorizontalScrollBar != null)
            {

                this.radSpreadsheet2.HorizontalScrollBar.Scroll += this.HorizontalScrollBar_ScrollDifferences;
            }

            try
            {
                this.radSpreadsheet2.ActiveSheetChanged -= this.radSpreadsheet_ActiveSheetDifferences;
            }
            catch
            {
            }
            this.radSpreadsheet2.ActiveSheetChanged += this.radSpreadsheet_ActiveSheetDifferences;

        }
        /// <summary>
        /// For a sheet picked in the differences control, strips the comparison prefix and moves
        /// the left and result controls to the sheet with that base name, matched after
        /// upper-casing and trimming. Selecting "DIFF_Sales" shows "Sales" in both other controls.
        /// A name that strips to nothing syncs neither control.
        /// </summary>
        private void radSpreadsheet_ActiveSheetDifferences(object sender, EventArgs e)
        {

            Worksheet worksheet = radSpreadsheet2.ActiveWorksheet;
            
            string COMBINED_SHEET_NAME = worksheet.Name;

            string [] splits =  COMBINED_SHEET_NAME.Split(new string[]{ "DIFF_",
                "BM_" ,
                "RS_"
                }, StringSplitOptions.RemoveEmptyEntries);

            if(splits.Length > 0)
            {


                 for (int i = 0; i < radSpreadsheet.Workbook.Worksheets.Count; i++)
                 {
                     if (splits[0].ToUpper().Trim() == radSpreadsheet.Workbook.Worksheets[i].Name.ToUpper().Trim() && radSpreadsheet.ActiveWorksheet.Name.ToUpper().Trim() != COMBINED_SHEET_NAME.ToUpper().Trim())
                     {

                         radSpreadsheet.ActiveWorksheet = radSpreadsheet.Workbook.Worksheets[i];
                         break;

                     }

                 }

                 for (int i = 0; i < radSpreadsheet1.Workbook.Worksheets.Count; i++)
                 {
                     if (splits[0].ToUpper().Trim() == radSpreadsheet1.Workbook.Worksheets[i].Name.ToUpper().Trim() && radSpreadsheet1.ActiveWorksheet.Name.ToUpper().Trim() != COMBINED_SHEET_NAME.ToUpper().Trim())
                     {
                         radSpreadsheet1.ActiveWorksheet = radSpreadsheet1.Workbook.Worksheets[i];
                         break;

                     }
                 }
            }
        }
        /// <summary>
        /// Arrow-key realignment started from the differences control, with the same rules as the
        /// other two key handlers.
        /// </summary>
        private void radSpreadsheet_KeyDownDifferences(object sender, KeyEventArgs e)
        {

            base.OnKeyDown(e);
            Worksheet activeSheet = radSpreadsheet2.ActiveWorksheet;
            
            ViewportPane visualPane = this.radSpreadsheet2.ActiveWorksheetEditor.SheetViewport[ViewportPaneType.Fixed];

            CellRange visibleRange = visualPane.VisibleRange;
            int rightWardVisibleIndex =  0;
            int downWardVisibleIndex =  0;

                downWardVisibleIndex =   visibleRange.FromIndex.RowIndex;
                rightWardVisibleIndex =   visibleRange.FromIndex.ColumnIndex;

           bool vertical = false;
            bool horizontal = false;
            switch (e.Key)
            {


                case Key.Left:

                    vertical = false;horizontal = true;

                    break;



                case Key.Right:

     vertical = false;horizontal = true;

                    break;



                case Key.Up:

                    vertical = true;horizontal = false;

                    break;

                case Key.Down:



                    vertical = true;horizontal = false;

                    break;


            }
            if(vertical)
            {
                VerticalScrollBar_Scroll_Differences(downWardVisibleIndex);
                                    VerticalScrollBar_Scroll_Result(downWardVisibleIndex);
                                    VerticalScrollBar_Scroll_Benchmark(downWardVisibleIndex);
            }
            if(horizontal)
            {
                HorizontalScrollBar_Scroll_Differences(rightWardVisibleIndex);

                                    HorizontalScrollBar_Scroll_Result(rightWardVisibleIndex);
                                    HorizontalScrollBar_Scroll_Benchmark(rightWardVisibleIndex);
            }
        }


        /// <summary>
        /// Handles a horizontal scroll-bar move in the differences control. Starting from the first
        /// visible column and the pane's left edge, it walks column widths toward the scroll bar's
        /// new value. Going forward, it adds widths until the edge reaches or passes the target.
        /// Going backward, it subtracts widths while the edge is still past the target, never
        /// letting the index drop below 0. The control then jumps to that column boundary, and the
        /// column index reached is passed to the other two controls.
        /// </summary>
        private void HorizontalScrollBar_ScrollDifferences(object sender, ScrollEventArgs e)
        {

            Worksheet activeSheet = radSpreadsheet2.ActiveWorksheet;
            ViewportPane visualPane = this.radSpreadsheet2.ActiveWorksheetEditor.SheetViewport[ViewportPaneType.Fixed];

            CellRange visibleRange = visualPane.VisibleRange;

            int rightWardVisibleIndex =     visibleRange.FromIndex.ColumnIndex;

            double newValue = e.NewValue;
            double d = Math.Abs(newValue);
            int cellIndex1 = rightWardVisibleIndex;
            double num1 = visualPane.Rect.Left;

            if (cellIndex1 < 0)
                cellIndex1 = 0;
            // A target of 0 means the scroll bar is at its start, so the offset and the index
            // reset to 0 without walking.
            if (d == 0.0)
            {
                this.radSpreadsheet2.SetHorizontalOffset(0.0);
                cellIndex1 = 0;
                num1 = 0.0;
            }
            else
            {
                    if (d > num1)
                    {
                        // Example with 90-wide columns: a left edge of 180 at column 2 and a
                        // target of 250 add column 2 (180 + 90 = 270, not below 250) and stop with
                        // offset 270 and index 3. The view lands on a column boundary at or past
                        // the target, not exactly on it.
                        for (; num1 < d; ++cellIndex1)
                            num1 +=      activeSheet.Columns[cellIndex1].GetWidth().Value.Value;
                    }
                    else
                    {
                        // The backward walk subtracts the width at the current index before
                        // stepping down. Once the index is clamped at 0, it keeps subtracting
                        // column 0's width until the edge is no longer past the target.
                        while (d < num1)
                        {
                            num1 -=        activeSheet.Columns[cellIndex1].GetWidth().Value.Value;
                            --cellIndex1;
                            if (cellIndex1 < 0)
                                cellIndex1 = 0;
                        }
                    }
                
            }
            rightWardVisibleIndex = cellIndex1;

            // The own offset is applied before the other controls sync, and e.Handled = true below
            // stops the Scroll event from bubbling further.
            this.radSpreadsheet2.SetHorizontalOffset(num1);
                                    HorizontalScrollBar_Scroll_Benchmark(rightWardVisibleIndex);

                                    HorizontalScrollBar_Scroll_Result(rightWardVisibleIndex);

            e.Handled = true;
        }


        /// <summary>
        /// Moves the left control so that column RightCellIndex is at its left edge. The target is
        /// the sum of the widths of columns 0 to RightCellIndex − 1; index 3 with 90-wide columns
        /// gives 270. The column walk, starting from this control's current first visible column,
        /// then snaps to a boundary.
        /// </summary>
        private void HorizontalScrollBar_Scroll_Benchmark(int RightCellIndex)
        {
            Worksheet activeSheet = radSpreadsheet.ActiveWorksheet;
            ViewportPane visualPane = this.radSpreadsheet.ActiveWorksheetEditor.SheetViewport[ViewportPaneType.Fixed];

            CellRange visibleRange = visualPane.VisibleRange;

            int rightWardVisibleIndex =     visibleRange.FromIndex.ColumnIndex;


            double sum = 0;
            for (int i = 0; i < RightCellIndex; i++)
            {
                sum += activeSheet.Columns[i].GetWidth().Value.Value;

            }

            double newValue = sum;
            double d = Math.Abs(newValue);
            int cellIndex1 = rightWardVisibleIndex;
            double num1 = visualPane.Rect.Left;

            if (cellIndex1 < 0)
                cellIndex1 = 0;
            // A target of 0, reached when RightCellIndex is 0 or less, resets the offset and
            // returns straight away.
            if (d == 0.0)
            {
                this.radSpreadsheet.SetHorizontalOffset(0.0);
                cellIndex1 = 0;
                num1 = 0.0;
                return;
            }
            else
            {
                    if (d > num1)
                    {
                        for (; num1 < d; ++cellIndex1)
                            num1 +=      activeSheet.Columns[cellIndex1].GetWidth().Value.Value;
                    }
                    else
                    {
                        while (d < num1)
                        {
                            num1 -=        activeSheet.Columns[cellIndex1].GetWidth().Value.Value;
                            --cellIndex1;
                            if (cellIndex1 < 0)
                                cellIndex1 = 0;
                        }
                    }
                
            }
            rightWardVisibleIndex = cellIndex1;

            this.radSpreadsheet.SetHorizontalOffset(num1);
        }


        /// <summary>
        /// Horizontal scroll-bar handler of the left control: it uses the same column walk as the
        /// differences handler, then the result and differences controls follow the column index
        /// reached.
        /// </summary>
        private void HorizontalScrollBar_ScrollBenchmark(object sender, ScrollEventArgs e)
        {
            Worksheet activeSheet = radSpreadsheet.ActiveWorksheet;
            ViewportPane visualPane = this.radSpreadsheet.ActiveWorksheetEditor.SheetViewport[ViewportPaneType.Fixed];

            CellRange visibleRange = visualPane.VisibleRange;

            int rightWardVisibleIndex =     visibleRange.FromIndex.ColumnIndex;

            double newValue = e.NewValue;
            double d = Math.Abs(newValue);
            int cellIndex1 = rightWardVisibleIndex;
            double num1 = visualPane.Rect.Left;

            if (cellIndex1 < 0)
                cellIndex1 = 0;
            if (d == 0.0)
            {
                this.radSpreadsheet.SetHorizontalOffset(0.0);
                cellIndex1 = 0;
                num1 = 0.0;
            }
            else
            {
                    if (d > num1)
                    {
                        for (; num1 < d; ++cellIndex1)
                            num1 +=      activeSheet.Columns[cellIndex1].GetWidth().Value.Value;
                    }
                    else
                    {
                        while (d < num1)
                        {
                            num1 -=        activeSheet.Columns[cellIndex1].GetWidth().Value.Value;
                            --cellIndex1;
                            if (cellIndex1 < 0)
                                cellIndex1 = 0;
                        }
                    }
                
            }
            rightWardVisibleIndex = cellIndex1;

            this.radSpreadsheet.SetHorizontalOffset(num1);
                                    HorizontalScrollBar_Scroll_Result(rightWardVisibleIndex);
                                    HorizontalScrollBar_Scroll_Differences(rightWardVisibleIndex);

            e.Handled = true;
        }


        /// <summary>
        /// Vertical counterpart for the left control: it walks row heights from the first visible
        /// row and the pane's top edge toward the scroll bar's new value, sets that offset, then
        /// syncs the other two controls to the row index reached. With 30-high rows, a top of 300
        /// at row 10 and a target of 375 add rows 10, 11 and 12 to reach 390 and end at index 13.
        /// </summary>
        private void VerticalScrollBar_ScrollBenchmark(object sender, ScrollEventArgs e)
        {
            Worksheet activeSheet = radSpreadsheet.ActiveWorksheet;
            ViewportPane visualPane = this.radSpreadsheet.ActiveWorksheetEditor.SheetViewport[ViewportPaneType.Fixed];

            CellRange visibleRange = visualPane.VisibleRange;

            int downWardVisibleIndex =     visibleRange.FromIndex.RowIndex;


            double newValue = e.NewValue;
            double d = Math.Abs(newValue);
            int cellIndex1 = downWardVisibleIndex;
            double num1 = visualPane.Rect.Top;
            if (cellIndex1 < 0)
                cellIndex1 = 0;
            if (d == 0.0)
            {
                this.radSpreadsheet.SetVerticalOffset(0.0);
                cellIndex1 = 0;
                num1 = 0.0;
            }
            else
            {
                    if (d > num1)
                    {
                        for (; num1 < d; ++cellIndex1)
                            num1 +=       activeSheet.Rows[cellIndex1].GetHeight().Value.Value;
                    }
                    else
                    {
                        while (d < num1)
                        {

                            num1 -=         activeSheet.Rows[cellIndex1].GetHeight().Value.Value;
                            --cellIndex1;
                            if (cellIndex1 < 0)
                                cellIndex1 = 0;
                        }

                    }
            }
            downWardVisibleIndex = cellIndex1;

            this.radSpreadsheet.SetVerticalOffset(num1);
                                    VerticalScrollBar_Scroll_Result(downWardVisibleIndex);
                                    VerticalScrollBar_Scroll_Differences(downWardVisibleIndex);

            e.Handled = true;
        }
        /// <summary>
        /// Moves the left control so row topRowIndex is at the top. The target is the summed height
        /// of rows 0 to topRowIndex − 1. Unlike the result and differences helpers, delta_mouse is
        /// applied on top of that sum: a negative value adds its magnitude and any other value
        /// subtracts it, so the default 0 leaves the sum unchanged. The row walk from the current
        /// first visible row then snaps to a boundary.
        /// </summary>
        private void VerticalScrollBar_Scroll_Benchmark(int topRowIndex, double delta_mouse = 0)
        {
            Worksheet activeSheet = radSpreadsheet.ActiveWorksheet;
            ViewportPane visualPane = this.radSpreadsheet.ActiveWorksheetEditor.SheetViewport[ViewportPaneType.Fixed];

            CellRange visibleRange = visualPane.VisibleRange;


            int downWardVisibleIndex =  0;

            downWardVisibleIndex = visibleRange.FromIndex.RowIndex;


            double sum = 0;
            for (int i = 0; i < topRowIndex; i++)
            {
                sum +=       activeSheet.Rows[i].GetHeight().Value.Value;

            }

                double delta_final = 0;
                if (delta_mouse < 0)
                {
                    delta_final = Math.Abs(sum) + Math.Abs(delta_mouse);
                }
                else
                {
                    delta_final = Math.Abs(sum) - Math.Abs(delta_mouse);
                }

            // Math.Abs keeps the target non-negative: a sum of 60 with delta_mouse 120 gives 60 −
            // 120 = −60, which becomes 60.
            double newValue = delta_final;
            double d = Math.Abs(newValue);
            int cellIndex1 = downWardVisibleIndex;
            double num1 = visualPane.Rect.Top;
            if (cellIndex1 < 0)
                cellIndex1 = 0;
            // A zero target resets to the top and returns before the final SetVerticalOffset.
            if (d == 0.0)
            {
                this.radSpreadsheet.SetVerticalOffset(0.0);
                cellIndex1 = 0;
                num1 = 0.0;
                return;
            }
            else
            {
                    if (d > num1)
                    {
                        for (; num1 < d; ++cellIndex1)
                            num1 +=       activeSheet.Rows[cellIndex1].GetHeight().Value.Value;
                    }
                    else
                    {
                        while (d < num1)
                        {

                            num1 -=         activeSheet.Rows[cellIndex1].GetHeight().Value.Value;
                            --cellIndex1;
                            if (cellIndex1 < 0)
                                cellIndex1 = 0;
                        }

                    }
            }
            downWardVisibleIndex = cellIndex1;

            this.radSpreadsheet.SetVerticalOffset(num1);
        }


        /// <summary>
        /// Handles the mouse wheel for the left control in place of the spreadsheet's own wheel
        /// scrolling. The target is the height of all rows above the first visible one, moved down
        /// by |Delta| for a negative Delta (wheel turned toward the user) and up by |Delta|
        /// otherwise. With 30-high rows, row 10 first visible and Delta −120, the target is 300 +
        /// 120 = 420. The walk from a top of 300 adds rows 10 to 13, reaches 420 and stops at index
        /// 14.
        /// </summary>
        private void radSpreadsheet_PreviewMouseWheelBenchmark(object sender, MouseWheelEventArgs e)
        {


            Worksheet activeSheet = radSpreadsheet.ActiveWorksheet;
            ViewportPane visualPane = this.radSpreadsheet.ActiveWorksheetEditor.SheetViewport[ViewportPaneType.Fixed];

            CellRange visibleRange = visualPane.VisibleRange;


            int downWardVisibleIndex = visibleRange.FromIndex.RowIndex;


            double sum = 0;
            for (int i = 0; i < downWardVisibleIndex; i++)
            {
                sum +=       activeSheet.Rows[i].GetHeight().Value.Value;

            }

            double delta_final = 0;
                if (e.Delta < 0)
                {
                    delta_final = Math.Abs(sum) + Math.Abs(e.Delta);
                }
                else
                {
                    delta_final = Math.Abs(sum) - Math.Abs(e.Delta);
                }

            double newValue = delta_final;
            // Near the top the subtraction can go negative: a sum of 60 minus 120 gives −60, which
            // Math.Abs turns into a target of 60.
            double d = Math.Abs(newValue);
            int cellIndex1 = downWardVisibleIndex;
            double num1 = visualPane.Rect.Top;
            if (cellIndex1 < 0)
                cellIndex1 = 0;
            if (d == 0.0)
            {
                this.radSpreadsheet.SetVerticalOffset(0.0);
                cellIndex1 = 0;
                num1 = 0.0;
            }
            else
            {
                    if (d > num1)
                    {
                        for (; num1 < d; ++cellIndex1)
                            num1 +=       activeSheet.Rows[cellIndex1].GetHeight().Value.Value;
                    }
                    else
                    {
                        while (d < num1)
                        {

                            num1 -=         activeSheet.Rows[cellIndex1].GetHeight().Value.Value;
                            --cellIndex1;
                            if (cellIndex1 < 0)
                                cellIndex1 = 0;
                        }

                    }
            }
            downWardVisibleIndex = cellIndex1;

            this.radSpreadsheet.SetVerticalOffset(num1);
                                // Both helpers called here position their control from the row
                                // index alone, so the Delta passed along does not shift them
                                // further.
                                VerticalScrollBar_Scroll_Result(downWardVisibleIndex, e.Delta);
                                VerticalScrollBar_Scroll_Differences(downWardVisibleIndex, e.Delta);
            // Marking the preview event handled stops the spreadsheet's built-in wheel scrolling,
            // so only this computed offset applies to the left control.
            e.Handled = true;

        }


        #endregion



        #region Result




        /// <summary>
        /// Horizontal scroll-bar handler of the result control: it uses the same column walk, then
        /// the left and differences controls follow the column index reached.
        /// </summary>
        private void HorizontalScrollBar_ScrollResult(object sender, ScrollEventArgs e)
        {
            Worksheet activeSheet = radSpreadsheet1.ActiveWorksheet;
            ViewportPane visualPane = this.radSpreadsheet1.ActiveWorksheetEditor.SheetViewport[ViewportPaneType.Fixed];

            CellRange visibleRange = visualPane.VisibleRange;

            int rightWardVisibleIndex =     visibleRange.FromIndex.ColumnIndex;


            double newValue = e.NewValue;
            double d = Math.Abs(newValue);
            int cellIndex1 = rightWardVisibleIndex;
            double num1 = visualPane.Rect.Left;

            if (cellIndex1 < 0)
                cellIndex1 = 0;
            if (d == 0.0)
            {
                this.radSpreadsheet1.SetHorizontalOffset(0.0);
                cellIndex1 = 0;
                num1 = 0.0;
            }
            else
            {
                    if (d > num1)
                    {
                        for (; num1 < d; ++cellIndex1)
                            num1 +=      activeSheet.Columns[cellIndex1].GetWidth().Value.Value;
                    }
                    else
                    {
                        while (d < num1)
                        {
                            num1 -=        activeSheet.Columns[cellIndex1].GetWidth().Value.Value;
                            --cellIndex1;
                            if (cellIndex1 < 0)
                                cellIndex1 = 0;
                        }
                    }
                
            }
            rightWardVisibleIndex = cellIndex1;

            this.radSpreadsheet1.SetHorizontalOffset(num1);
                                    HorizontalScrollBar_Scroll_Benchmark(rightWardVisibleIndex);
                                    HorizontalScrollBar_Scroll_Differences(rightWardVisibleIndex);

            e.Handled = true;
        }


        /// <summary>
        /// Vertical scroll-bar handler of the result control: it uses the same row walk as the left
        /// one, then the other two controls follow the row index reached.
        /// </summary>
        private void VerticalScrollBar_ScrollResult(object sender, ScrollEventArgs e)
        {
            Worksheet activeSheet = radSpreadsheet1.ActiveWorksheet;
            ViewportPane visualPane = this.radSpreadsheet1.ActiveWorksheetEditor.SheetViewport[ViewportPaneType.Fixed];


            CellRange visibleRange = visualPane.VisibleRange;


            int downWardVisibleIndex = visibleRange.FromIndex.RowIndex;


            double newValue = e.NewValue;
            double d = Math.Abs(newValue);
            int cellIndex1 = downWardVisibleIndex;
            double num1 = visualPane.Rect.Top;
            if (cellIndex1 < 0)
                cellIndex1 = 0;
            if (d == 0.0)
            {
                this.radSpreadsheet1.SetVerticalOffset(0.0);
                cellIndex1 = 0;
                num1 = 0.0;
            }
            else
            {
                    if (d > num1)
                    {
                        for (; num1 < d; ++cellIndex1)
                            num1 +=       activeSheet.Rows[cellIndex1].GetHeight().Value.Value;
                    }
                    else
                    {
                        while (d < num1)
                        {

                            num1 -=         activeSheet.Rows[cellIndex1].GetHeight().Value.Value;
                            --cellIndex1;
                            if (cellIndex1 < 0)
                                cellIndex1 = 0;
                        }

                    }
            }
            downWardVisibleIndex = cellIndex1;

            this.radSpreadsheet1.SetVerticalOffset(num1);
                                    VerticalScrollBar_Scroll_Benchmark(downWardVisibleIndex);
                                    VerticalScrollBar_Scroll_Differences(downWardVisibleIndex);
            e.Handled = true;
        }


        /// <summary>
        /// Places column RightCellIndex of the result control at its left edge by summing the
        /// widths of the columns before it and snapping with the column walk. The target depends on
        /// RightCellIndex alone, and a target of 0 resets the offset and returns.
        /// </summary>
        private void HorizontalScrollBar_Scroll_Result(int RightCellIndex, double delta_mouse = 0)
        {
            Worksheet activeSheet = radSpreadsheet1.ActiveWorksheet;
            ViewportPane visualPane = this.radSpreadsheet1.ActiveWorksheetEditor.SheetViewport[ViewportPaneType.Fixed];

            CellRange visibleRange = visualPane.VisibleRange;

            int rightWardVisibleIndex =     visibleRange.FromIndex.ColumnIndex;


            double sum = 0;
            for (int i = 0; i < RightCellIndex; i++)
            {
                sum += activeSheet.Columns[i].GetWidth().Value.Value;

            }


            double newValue = sum;
            double d = Math.Abs(newValue);
            int cellIndex1 = rightWardVisibleIndex;
            double num1 = visualPane.Rect.Left;

            if (cellIndex1 < 0)
                cellIndex1 = 0;
            if (d == 0.0)
            {
                this.radSpreadsheet1.SetHorizontalOffset(0.0);
                cellIndex1 = 0;
                num1 = 0.0;
                return;
            }
            else
            {
                    if (d > num1)
                    {
                        for (; num1 < d; ++cellIndex1)
                            num1 +=      activeSheet.Columns[cellIndex1].GetWidth().Value.Value;
                    }
                    else
                    {
                        while (d < num1)
                        {
                            num1 -=        activeSheet.Columns[cellIndex1].GetWidth().Value.Value;
                            --cellIndex1;
                            if (cellIndex1 < 0)
                                cellIndex1 = 0;
                        }
                    }
                
            }
            rightWardVisibleIndex = cellIndex1;

            this.radSpreadsheet1.SetHorizontalOffset(num1);
        }

        /// <summary>
        /// Places row topRowIndex of the result control at the top. The target is the summed height
        /// of the rows above it (row 10 with 30-high rows gives 300), snapped with the row walk. A
        /// target of 0 resets to the top and returns.
        /// </summary>
        private void VerticalScrollBar_Scroll_Result(int topRowIndex, double delta_mouse = 0)
        {
            Worksheet activeSheet = radSpreadsheet1.ActiveWorksheet;
            ViewportPane visualPane = this.radSpreadsheet1.ActiveWorksheetEditor.SheetViewport[ViewportPaneType.Fixed];

            CellRange visibleRange = visualPane.VisibleRange;

            int downWardVisibleIndex =     visibleRange.FromIndex.RowIndex;


            double sum = 0;
            for (int i = 0; i < topRowIndex; i++)
            {
                sum += activeSheet.Rows[i].GetHeight().Value.Value;

            }

      

            double newValue = sum;
            double d = Math.Abs(newValue);
            int cellIndex1 = downWardVisibleIndex;
            double num1 = visualPane.Rect.Top;
            if (cellIndex1 < 0)
                cellIndex1 = 0;
            if (d == 0.0)
            {
                this.radSpreadsheet1.SetVerticalOffset(0.0);
                cellIndex1 = 0;
                num1 = 0.0;
                return;
            }
            else
            {
                    if (d > num1)
                    {
                        for (; num1 < d; ++cellIndex1)
                            num1 +=       activeSheet.Rows[cellIndex1].GetHeight().Value.Value;
                    }
                    else
                    {
                        while (d < num1)
                        {

                            num1 -=         activeSheet.Rows[cellIndex1].GetHeight().Value.Value;
                            --cellIndex1;
                            if (cellIndex1 < 0)
                                cellIndex1 = 0;
                        }

                    }
            }
            downWardVisibleIndex = cellIndex1;

            this.radSpreadsheet1.SetVerticalOffset(num1);
        }


        /// <summary>
        /// Handles the mouse wheel for the result control with the same target arithmetic as the
        /// left one. It passes the reached row and the Delta to the left and differences helpers.
        /// The left helper applies Delta again to the summed height of the rows above that index,
        /// while the differences helper uses the row index only.
        /// </summary>
        private void radSpreadsheet_PreviewMouseWheelResult(object sender, MouseWheelEventArgs e)
        {
            Worksheet activeSheet = radSpreadsheet1.ActiveWorksheet;
            ViewportPane visualPane = this.radSpreadsheet1.ActiveWorksheetEditor.SheetViewport[ViewportPaneType.Fixed];

            CellRange visibleRange = visualPane.VisibleRange;


            int downWardVisibleIndex = visibleRange.FromIndex.RowIndex;


            double sum = 0;
            for (int i = 0; i < downWardVisibleIndex; i++)
            {
                sum += activeSheet.Rows[i].GetHeight().Value.Value;

            }

            double delta_final = 0;
                if (e.Delta < 0)
                {
                    delta_final = Math.Abs(sum) + Math.Abs(e.Delta);
                }
                else
                {
                    delta_final = Math.Abs(sum) - Math.Abs(e.Delta);
                }

            double newValue = delta_final;
            double d = Math.Abs(newValue);
            int cellIndex1 = downWardVisibleIndex;
            double num1 = visualPane.Rect.Top;
            if (cellIndex1 < 0)
                cellIndex1 = 0;
            if (d == 0.0)
            {
                this.radSpreadsheet1.SetVerticalOffset(0.0);
                cellIndex1 = 0;
                num1 = 0.0;
            }
            else
            {
                    if (d > num1)
                    {
                        for (; num1 < d; ++cellIndex1)
                            num1 +=       activeSheet.Rows[cellIndex1].GetHeight().Value.Value;
                    }
                    else
                    {
                        while (d < num1)
                        {

                            num1 -=         activeSheet.Rows[cellIndex1].GetHeight().Value.Value;
                            --cellIndex1;
                            if (cellIndex1 < 0)
                                cellIndex1 = 0;
                        }

                    }
            }
            downWardVisibleIndex = cellIndex1;

            this.radSpreadsheet1.SetVerticalOffset(num1);
                                    VerticalScrollBar_Scroll_Benchmark(downWardVisibleIndex, e.Delta);
                                    VerticalScrollBar_Scroll_Differences(downWardVisibleIndex, e.Delta);
            e.Handled = true;

        }

        #endregion 


        #region Differences


        /// <summary>
        /// Vertical scroll-bar handler of the differences control: after the row walk, the left and
        /// result controls follow the row index reached.
        /// </summary>
        private void VerticalScrollBar_ScrollDifferences(object sender, ScrollEventArgs e)
        {
            Worksheet activeSheet = radSpreadsheet2.ActiveWorksheet;
            ViewportPane visualPane = this.radSpreadsheet2.ActiveWorksheetEditor.SheetViewport[ViewportPaneType.Fixed];

            CellRange visibleRange = visualPane.VisibleRange;


            int downWardVisibleIndex =     visibleRange.FromIndex.RowIndex;



            double newValue = e.NewValue;
            double d = Math.Abs(newValue);
            int cellIndex1 = downWardVisibleIndex;
            double num1 = visualPane.Rect.Top;

            if (cellIndex1 < 0)
                cellIndex1 = 0;
            if (d == 0.0)
            {
                this.radSpreadsheet2.SetVerticalOffset(0.0);
                cellIndex1 = 0;
                num1 = 0.0;
            }
            else
            {
                    if (d > num1)
                    {
                        for (; num1 < d; ++cellIndex1)
                            num1 +=       activeSheet.Rows[cellIndex1].GetHeight().Value.Value;
                    }
                    else
                    {
                        while (d < num1)
                        {

                            num1 -=         activeSheet.Rows[cellIndex1].GetHeight().Value.Value;
                            --cellIndex1;
                            if (cellIndex1 < 0)
                                cellIndex1 = 0;
                        }

                    }
            }
            downWardVisibleIndex = cellIndex1;

            this.radSpreadsheet2.SetVerticalOffset(num1);
                                    VerticalScrollBar_Scroll_Benchmark(downWardVisibleIndex);
                                    VerticalScrollBar_Scroll_Result(downWardVisibleIndex);

            e.Handled = true;
        }

        /// <summary>
        /// Places column RightCellIndex of the differences control at its left edge, using the
        /// summed widths of the preceding columns. The target depends on RightCellIndex alone.
        /// </summary>
        private void HorizontalScrollBar_Scroll_Differences(int RightCellIndex, double delta_mouse = 0)
        {
            Worksheet activeSheet = radSpreadsheet2.ActiveWorksheet;
            ViewportPane visualPane = this.radSpreadsheet2.ActiveWorksheetEditor.SheetViewport[ViewportPaneType.Fixed];

            CellRange visibleRange = visualPane.VisibleRange;

            int rightWardVisibleIndex =     visibleRange.FromIndex.ColumnIndex;


            double sum = 0;
            for (int i = 0; i < RightCellIndex; i++)
            {
                sum += activeSheet.Columns[i].GetWidth().Value.Value;

            }

            double newValue = sum;
            double d = Math.Abs(newValue);
            int cellIndex1 = rightWardVisibleIndex;
            double num1 = visualPane.Rect.Left;

            if (cellIndex1 < 0)
                cellIndex1 = 0;
            if (d == 0.0)
            {
                this.radSpreadsheet2.SetHorizontalOffset(0.0);
                cellIndex1 = 0;
                num1 = 0.0;
                return;
            }
            else
            {
                    if (d > num1)
                    {
                        for (; num1 < d; ++cellIndex1)
                            num1 +=      activeSheet.Columns[cellIndex1].GetWidth().Value.Value;
                    }
                    else
                    {
                        while (d < num1)
                        {
                            num1 -=        activeSheet.Columns[cellIndex1].GetWidth().Value.Value;
                            --cellIndex1;
                            if (cellIndex1 < 0)
                                cellIndex1 = 0;
                        }
                    }
                
            }
            rightWardVisibleIndex = cellIndex1;

            this.radSpreadsheet2.SetHorizontalOffset(num1);
        }

        /// <summary>
        /// Places row topRowIndex of the differences control at the top. There is no early return
        /// for a target of 0, but that branch skips the walk and the final SetVerticalOffset sets 0
        /// again, so the outcome matches the other helpers.
        /// </summary>
        private void VerticalScrollBar_Scroll_Differences(int topRowIndex, double delta_mouse = 0)
        {
            Worksheet activeSheet = radSpreadsheet2.ActiveWorksheet;
            ViewportPane visualPane = this.radSpreadsheet2.ActiveWorksheetEditor.SheetViewport[ViewportPaneType.Fixed];

            CellRange visibleRange = visualPane.VisibleRange;

            int downWardVisibleIndex =     visibleRange.FromIndex.RowIndex;


            double sum = 0;
            for (int i = 0; i < topRowIndex; i++)
            {
                sum += activeSheet.Rows[i].GetHeight().Value.Value;

            }


            double newValue = sum;
            double d = Math.Abs(newValue);
            int cellIndex1 = downWardVisibleIndex;
            double num1 = visualPane.Rect.Top;
            if (cellIndex1 < 0)
                cellIndex1 = 0;
            if (d == 0.0)
            {
                this.radSpreadsheet2.SetVerticalOffset(0.0);
                cellIndex1 = 0;
                num1 = 0.0;
            }
            else
            {
                    if (d > num1)
                    {
                        for (; num1 < d; ++cellIndex1)
                            num1 +=       activeSheet.Rows[cellIndex1].GetHeight().Value.Value;
                    }
                    else
                    {
                        while (d < num1)
                        {

                            num1 -=         activeSheet.Rows[cellIndex1].GetHeight().Value.Value;
                            --cellIndex1;
                            if (cellIndex1 < 0)
                                cellIndex1 = 0;
                        }

                    }
            }
            downWardVisibleIndex = cellIndex1;

            this.radSpreadsheet2.SetVerticalOffset(num1);
        }


        /// <summary>
        /// Handles the mouse wheel for the differences control with the same arithmetic. The left
        /// helper receives Delta and applies it once more to its own target, while the result
        /// helper uses the row index only.
        /// </summary>
        private void radSpreadsheet_PreviewMouseWheelDifferences(object sender, MouseWheelEventArgs e)
        {
            Worksheet activeSheet = radSpreadsheet2.ActiveWorksheet;
            ViewportPane visualPane = this.radSpreadsheet2.ActiveWorksheetEditor.SheetViewport[ViewportPaneType.Fixed];

            CellRange visibleRange = visualPane.VisibleRange;

            int downWardVisibleIndex =     visibleRange.FromIndex.RowIndex;


            double sum = 0;
            for (int i = 0; i < downWardVisibleIndex; i++)
            {
                sum += activeSheet.Rows[i].GetHeight().Value.Value;

            }


            double delta_final = 0;
                if (e.Delta < 0)
                {
                    delta_final = Math.Abs(sum) + Math.Abs(e.Delta);
                }
                else
                {
                    delta_final = Math.Abs(sum) - Math.Abs(e.Delta);
                }

            double newValue = delta_final;
            double d = Math.Abs(newValue);
            int cellIndex1 = downWardVisibleIndex;
            double num1 = visualPane.Rect.Top;
            if (cellIndex1 < 0)
                cellIndex1 = 0;
            if (d == 0.0)
            {
                this.radSpreadsheet2.SetVerticalOffset(0.0);
                cellIndex1 = 0;
                num1 = 0.0;
            }
            else
            {
                    if (d > num1)
                    {
                        for (; num1 < d; ++cellIndex1)
                            num1 +=       activeSheet.Rows[cellIndex1].GetHeight().Value.Value;
                    }
                    else
                    {
                        while (d < num1)
                        {

                            num1 -=         activeSheet.Rows[cellIndex1].GetHeight().Value.Value;
                            --cellIndex1;
                            if (cellIndex1 < 0)
                                cellIndex1 = 0;
                        }

                    }
            }
            downWardVisibleIndex = cellIndex1;

            this.radSpreadsheet2.SetVerticalOffset(num1);
                                    VerticalScrollBar_Scroll_Benchmark(downWardVisibleIndex, e.Delta);
                                    VerticalScrollBar_Scroll_Result(downWardVisibleIndex, e.Delta);
            e.Handled = true;

        }

        #endregion


        /// <summary>
        /// Wheel-style scroll for the left control, computed like
        /// radSpreadsheet_PreviewMouseWheelBenchmark. A zero target returns without moving
        /// anything, e.Handled is left untouched, and the other two controls are synced by row
        /// index without the delta.
        /// </summary>
        private void MouseWheel_ScrollBenchmark(object sender, MouseWheelEventArgs e)
        {
            Worksheet activeSheet = radSpreadsheet.ActiveWorksheet;
            ViewportPane visualPane = this.radSpreadsheet.ActiveWorksheetEditor.SheetViewport[ViewportPaneType.Fixed];

            CellRange visibleRange = visualPane.VisibleRange;


            int downWardVisibleIndex = visibleRange.FromIndex.RowIndex;


            double sum = 0;
            for (int i = 0; i < downWardVisibleIndex; i++)
            {
                sum += activeSheet.Rows[i].GetHeight().Value.Value;

            }

            double delta_final = 0;
                if (e.Delta < 0)
                {
                    delta_final = Math.Abs(sum) + Math.Abs(e.Delta);
                }
                else
                {
                    delta_final = Math.Abs(sum) - Math.Abs(e.Delta);
                }

            double newValue = delta_final;
            double d = Math.Abs(newValue);
            int cellIndex1 = downWardVisibleIndex;
            double num1 = visualPane.Rect.Top;
            if (cellIndex1 < 0)
                cellIndex1 = 0;
            // Here a zero target leaves every offset as it was, instead of resetting to the top as
            // the other handlers do.
            if (d == 0.0)
                return;
            if (d > num1)
            {
                for (; num1 < d; ++cellIndex1)
                    num1 +=       activeSheet.Rows[cellIndex1].GetHeight().Value.Value;
            }
            else
            {
                while (d < num1)
                {
                    num1 -=         activeSheet.Rows[cellIndex1].GetHeight().Value.Value;
                    --cellIndex1;
                    if (cellIndex1 < 0)
                        cellIndex1 = 0;
                }
            }
            downWardVisibleIndex = cellIndex1;

            this.radSpreadsheet.SetVerticalOffset(num1);

                                    VerticalScrollBar_Scroll_Result(downWardVisibleIndex);
                                    VerticalScrollBar_Scroll_Differences(downWardVisibleIndex);
        }









        /// <summary>
        /// Rebuilds the differences view from the current contents of the left and result controls,
        /// so edits made in them are reflected. The comparison runs on a thread-pool thread through
        /// Task.Run. After the await, execution resumes on the captured context, where the new
        /// workbook is put into radSpreadsheet2. Since this is an async void event handler, any
        /// exception, including one from the comparison, is caught here and logged with Logger4Net.
        /// </summary>
        private async void Repopulate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Benchmark = radSpreadsheet.Workbook;
                Result = radSpreadsheet1.Workbook;
                // Cleared first, so if the comparison throws, Differences holds an empty workbook
                // while radSpreadsheet2 still shows the previous one.
                Differences = new Workbook();

                Action action = ()=> {
                    ExcelCompare compare = new ExcelCompare();
                    // PopulateDifferences_workbook takes the benchmark and result workbooks and
                    // returns the differences workbook, which is stored through the Differences
                    // setter and raises PropertyChanged.
                    Differences = compare.PopulateDifferences_workbook(Benchmark, Result);
                };

                await Task.Run(action);

                {
                    radSpreadsheet2.Workbook = Differences;
                }

            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }

        }




        /// <summary>
        /// Synchronous variant: it runs the same comparison on the calling thread and logs any
        /// exception with Logger4Net.
        /// </summary>
        private void Repopulate_Clicke(object sender, RoutedEventArgs e)
        {
            try
            {
                Benchmark = radSpreadsheet.Workbook;
                Result = radSpreadsheet1.Workbook;

                ExcelCompare compare = new ExcelCompare();
                Workbook workbook = compare.PopulateDifferences_workbook(Benchmark, Result);


                radSpreadsheet2.Workbook = new Workbook();
                {
                    if (workbook.Worksheets.Count > 0)
                    {
                        radSpreadsheet2.ActiveWorksheet = workbook.Worksheets[0];
                    }
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }
    }
}
