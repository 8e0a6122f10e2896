/*
 * Holds the view model's state and its user actions: backing fields, properties that raise a
 * change notice when given a new value, and commands that each call one method of the class, plus
 * a Dispose override that tears the instance down. Every notifying setter skips the notice when
 * the new value equals the stored one, and otherwise passes its own name as a string literal to
 * RaisePropertyChanged. Commands are built on first read from three DelegateCommand types. Four
 * cast the command parameter to a fixed type, two pass it on unchanged, and the rest ignore it.
 * Dispose nulls the models, collections, controls and commands, disposes the two PDF sources,
 * drops two public delegates and then calls the base class.
 */
using System;
using Microsoft.Practices.Prism.Events;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.Common;
using Telerik.Windows.Controls;
using Selvivik.CommonControls.Model.PowerBI;
using System.Windows.Threading;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.TestPlans.PowerBIRTP.Views;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using Telerik.Windows.Controls.ChartView;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf;
using Telerik.Windows.Documents.Fixed;
using System.Windows.Resources;
using Telerik.Windows.Documents.Fixed.Model.Editing;
using Telerik.Windows.Documents.Fixed.Model.ColorSpaces;
using Telerik.Windows;
using static Selvivik.Common.DelegateFactory;
using Selvivik.TestPlans.PowerBIRTP.Views;
using Selvivik.Data;
using Selvivik.Common.Data;
using Newtonsoft.Json;
using BusinessObjects.DSWS.Session;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class PowerBIReportPageViewModel : SchedulerViewModelBase, IViewModel
    {
        //Timer variables
        private System.Timers.Timer bm_timer;
        private int BMdata_saveTime;

        private CancellationTokenSource _Task_Canceller;

        /// <summary>
        /// Sets a reference field to null through the ref, only so Dispose can clear many fields of
        /// different types with one helper; the object it pointed to is not disposed.
        /// </summary>
        private static void ClearValue<T>(ref T field) where T : class
        {
            // Because the parameter is ref, this writes the caller's field itself, not a copy. The
            // class constraint keeps value-type fields such as the int indexes and the Visibility
            // states out of this helper, so Dispose leaves those at their last values.
            field = null;
        }

        #region bellow some codes are added to dispose the view model

        /// <summary>
        /// Starts false and is set true only near the end of Dispose, after the PDF disposals. If
        /// one of those throws, the flag stays false and a later Dispose call runs the clearing
        /// again.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Runs once per instance: the disposed flag makes later calls return before touching any
        /// field, so the base Dispose is also reached only on the first call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // This override never reads the disposing argument. Fields are cleared the same way
            // whatever its value, and it is only handed on to the base Dispose.
            if (disposed)
                return;
            // Each reference is only set to null; the models, collections and commands are not
            // disposed, so any binding or event that still holds them keeps them alive.
            ClearValue(ref _testPlan);
            // ClearValue writes the backing field, not the property, so no PropertyChanged is
            // raised for PBITCModel, ReportModel, WorkspaceCollection or the rest. A view still
            // bound to them gets no notice that they are gone.
            ClearValue(ref _PBITCModel);
            ClearValue(ref _PBI_selected);
            ClearValue(ref _reportModel);
            ClearValue(ref _reportModelCollection);
            ClearValue(ref _WorkspaceCollection);
            ClearValue(ref _Report_Tree_Collection);
            ClearValue(ref _ReportCollection);
            ClearValue(ref _PageCollection);
            ClearValue(ref _VisualWithNoDataCollection);
            ClearValue(ref _VisualCollection);

            // Commands that were never read already have null fields, so clearing them changes
            // nothing. A cleared command still holds its lambda, and through it this instance, for
            // as long as any control keeps a reference to the command.
            ClearValue(ref _CaptureConnectionCommand);
            ClearValue(ref _ViewRunSettingsCommand);
            ClearValue(ref _OverWriteoptionstoReportCommand);
            ClearValue(ref _AddNewCommand);
            ClearValue(ref _Search_Capture_Command);
            ClearValue(ref _SearchCommand);
            ClearValue(ref _ViewTextCommand);
            ClearValue(ref _createOrViewBenchmarkCommand);
            ClearValue(ref _benchmarkReportsCommand);
            ClearValue(ref _updateBenchmarkCommand);
            ClearValue(ref _removeCommand);
            ClearValue(ref _SaveCommand);
            ClearValue(ref _SaveTestcaseCommand);
            ClearValue(ref _refreshBenchmarkCommand);
            ClearValue(ref _viewValidationCommand);
            ClearValue(ref _viewFiltersCommand);
            ClearValue(ref _CaptureBookMarkCommand);
            ClearValue(ref _ViewErrorMessageCommand);

            // The cancellation source is dropped without Cancel or Dispose, so work still holding
            // its token is not signalled to stop.
            ClearValue(ref _Task_Canceller);
            // These ContentControls are only dereferenced here. Nothing in this method removes
            // them from a visual tree, clears their Content or detaches their events.
            ClearValue(ref _FiltersControl_Report);
            ClearValue(ref _FiltersControl_ReportPage);
            ClearValue(ref _FiltersControl_Visual);
            ClearValue(ref _PdfBrowserControl);

            // The format provider and document are disposed before the source that owns them, and
            // each call is null-conditional, so a source that never loaded a PDF is skipped
            // without error.
            _PDFDocument?.FormatProvider?.Dispose();
            _PDFDocument?.Document?.Dispose();
            _PDFDocument?.Dispose();
            // The field is cleared only after the disposal calls above, because they reach the
            // document through it.
            ClearValue(ref _PDFDocument);

            // Same order as for _PDFDocument: format provider, then document, then source, then
            // the field. Each step is skipped when its object is null.
            _reportPagePDFDocument?.FormatProvider?.Dispose();
            _reportPagePDFDocument?.Document?.Dispose();
            _reportPagePDFDocument?.Dispose();
            ClearValue(ref _reportPagePDFDocument);

            // The browser UserControl is set to null without a Dispose call on it, unlike the two
            // PDF sources above.
            ClearValue(ref _cefsharpBrowserControl);
            ClearValue(ref _BackCommand);
            ClearValue(ref _openCommand);
            ClearValue(ref _Variance_Control);
            ClearValue(ref _Visual_Assertions_Control);
            ClearValue(ref _showBrowserCommand);
            // Fields not named in this method keep their values after Dispose. Examples are
            // _bIModel, _busyModel, _currentStep, _settings, _groupsCollection and the string
            // fields.
            ClearValue(ref _browserCollection);

            // Both delegates are cleared so callers holding them no longer reach this instance.
            LogCallBack = null;
            RefreshBrowsersListBoxDelegate = null;
            // The flag is set before the base call, so a second Dispose coming from the base class
            // returns at the top instead of clearing fields again.
            disposed = true;
            // Finalization is suppressed before the base Dispose runs, so if the base call throws,
            // the finalizer will not run for this instance either.
            GC.SuppressFinalize(this);

            // The base class receives the unchanged disposing value, and only after this class has
            // cleared its own fields and set the flag.
            base.Dispose(disposing);
        }
        #endregion

        #region Command : CaptureConnectionCommand
        private Telerik.Windows.Controls.DelegateCommand _CaptureConnectionCommand;
        /// <summary>
        /// The command parameter is discarded, so executing runs CaptureConnection with no
        /// arguments. No can-execute delegate is passed, so whether the command is enabled is left
        /// to the Telerik DelegateCommand default.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand CaptureConnectionCommand
        {
            get
            {
                // Each command is created on first read and then reused, so every binding to this
                // property gets the same instance until Dispose clears the field; reading it after
                // Dispose builds a new one.
                if (_CaptureConnectionCommand == null)
                    _CaptureConnectionCommand = new Telerik.Windows.Controls.DelegateCommand((o) => CaptureConnection());
                return _CaptureConnectionCommand;
            }
        }
        #endregion

        #region Command : ViewRunSettingsCommand
        private Telerik.Windows.Controls.DelegateCommand _ViewRunSettingsCommand;
        /// <summary>
        /// Like CaptureConnectionCommand, it ignores the parameter and calls ViewRunSettings.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand ViewRunSettingsCommand
        {
            get
            {
                if (_ViewRunSettingsCommand == null)
                    _ViewRunSettingsCommand = new Telerik.Windows.Controls.DelegateCommand((o) => ViewRunSettings());
                return _ViewRunSettingsCommand;
            }
        }
        #endregion

        #region Properties : PBITCModel
        /// <summary>
        /// Copied from the test case's TabIndex when a PowerBI plan is assigned.
        /// </summary>
        private int _Tabindex;
        private PBITestCaseBase _PBITCModel;
        public PBITestCaseBase PBITCModel
        {
            set
            {
                // Reference comparison: setting an equal but distinct model still replaces it and
                // raises the change.
                if (_PBITCModel != value)
                {
                    _PBITCModel = value;
                    RaisePropertyChanged("PBITCModel");
                }
            }
            get
            {
                return _PBITCModel;
            }
        }
        #endregion

        #region Command : OverWriteoptionstoReportCommand
        private DelegateCommand<object> _OverWriteoptionstoReportCommand;
        /// <summary>
        /// The parameter is cast to PBI_OverwriteCloneSettings only when the command runs. A
        /// parameter of another type therefore throws InvalidCastException at execution, not when
        /// the binding is set up.
        /// </summary>
        public DelegateCommand<object> OverWriteoptionstoReportCommand
        {
            get
            {
                if (_OverWriteoptionstoReportCommand == null)
                    _OverWriteoptionstoReportCommand = new DelegateCommand<object>((o) => OverWriteoptionstoReport((PBI_OverwriteCloneSettings)o));
                return _OverWriteoptionstoReportCommand;
            }
        }
        #endregion

        #region Command : AddNewCommand
        private DelegateCommand<object> _AddNewCommand;
        /// <summary>
        /// Same pattern with PBI_AddMeasureFilter: the cast happens on execute, so the view has to
        /// supply that type as the command parameter.
        /// </summary>
        public DelegateCommand<object> AddNewCommand
        {
            get
            {
                if (_AddNewCommand == null)
                    _AddNewCommand = new DelegateCommand<object>((o) => AddNew((PBI_AddMeasureFilter)o));
                return _AddNewCommand;
            }
        }
        #endregion

        #region Command : Search_Capture_Command
        private DelegateCommand<object> _Search_Capture_Command;
        /// <summary>
        /// The parameter has to be an object array, and a null parameter reaches Search_Capture as
        /// null. Array covariance lets a string[] pass the cast too, while a single object or a
        /// List fails it on execute.
        /// </summary>
        public DelegateCommand<object> Search_Capture_Command
        {
            get
            {
                if (_Search_Capture_Command == null)
                    _Search_Capture_Command = new DelegateCommand<object>((o) => Search_Capture((object[])o));
                return _Search_Capture_Command;
            }
        }
        #endregion

        #region Command : SearchCommand
        private DelegateCommand<object> _SearchCommand;
        /// <summary>
        /// Unlike the casting commands, this one passes the parameter to Search as it is, null
        /// included.
        /// </summary>
        public DelegateCommand<object> SearchCommand
        {
            get
            {
                if (_SearchCommand == null)
                    _SearchCommand = new DelegateCommand<object>((o) => Search(o));
                return _SearchCommand;
            }
        }
        #endregion


        #region Properties : ReportModel
        private PBITestCaseBase _reportModel;
        public PBITestCaseBase ReportModel
        {
            set
            {
                if (_reportModel != value)
                {
                    _reportModel = value;
                    // The property name is a string literal, so renaming the property does not
                    // update it and the notice would then carry the old name.
                    RaisePropertyChanged("ReportModel");
                }
            }
            get
            {
                return _reportModel;
            }
        }
        #endregion

        #region Properties : BIModel
        private BIModel _bIModel;
        /// <summary>
        /// Set_ValidationReport hands this model to DBHelper.Drop_Report_Json once all parallel
        /// validations have finished, so it needs to be assigned before validation starts.
        /// </summary>
        public BIModel BIModel
        {
            set
            {
                if (_bIModel != value)
                {
                    _bIModel = value;
                    RaisePropertyChanged("BIModel");
                }
            }
            get
            {
                return _bIModel;
            }
        }
        #endregion

        #region Properties : BusyModel
        private IsBusyModel _busyModel;
        /// <summary>
        /// Set_ValidationReport calls SetBusyIndicator(false) on this model in its early returns
        /// and again in its finally block. A value must therefore be assigned before that method
        /// runs, and Dispose does not clear it.
        /// </summary>
        public IsBusyModel BusyModel
        {
            set
            {
                if (_busyModel != value)
                {
                    _busyModel = value;
                    RaisePropertyChanged("BusyModel");
                }
            }
            get
            {
                return _busyModel;
            }
        }
        #endregion

        #region Properties : CurrentStep
        private ProgressBarItem _currentStep;
        public ProgressBarItem CurrentStep
        {
            set
            {
                if (_currentStep != value)
                {
                    _currentStep = value;
                    RaisePropertyChanged("CurrentStep");
                }
            }
            get
            {
                return _currentStep;
            }
        }
        #endregion

        #region  Properties : VisualwithoutDataText
        private string _VisualwithoutDataText;

        #endregion

        #region  Properties : VisualwithDataText
        private string _VisualwithDataText;

        #endregion

        #region Properties : ReportModelCollection
        private PBITestCaseBaseCollection _reportModelCollection;
        public PBITestCaseBaseCollection ReportModelCollection
        {
            set
            {
                if (_reportModelCollection != value)
                {
                    _reportModelCollection = value;
                    RaisePropertyChanged("ReportModelCollection");
                }
            }
            get
            {
                return _reportModelCollection;
            }
        }
        #endregion

        #region Properties : WorkspaceCollection
        private PBITestCaseBaseCollection _WorkspaceCollection;
        /// <summary>
        /// Set_ValidationReport indexes this collection at 0, searches that item's descendants for
        /// workspace groups and reports, and removes empty groups from its Children on the UI
        /// thread. It therefore needs at least one item while validation runs.
        /// </summary>
        public PBITestCaseBaseCollection WorkspaceCollection
        {
            set
            {
                if (_WorkspaceCollection != value)
                {
                    _WorkspaceCollection = value;
                    RaisePropertyChanged("WorkspaceCollection");
                }
            }
            get
            {
                return _WorkspaceCollection;
            }
        }
        #endregion

        #region Properties : Report_Tree_Collection
        private PBITestCaseBaseCollection _Report_Tree_Collection;
        /// <summary>
        /// Set_ValidationReport replaces the Children of item 0 rather than this collection itself.
        /// This setter and its notice are therefore not involved when the tree is rebuilt after
        /// validation.
        /// </summary>
        public PBITestCaseBaseCollection Report_Tree_Collection
        {
            set
            {
                if (_Report_Tree_Collection != value)
                {
                    _Report_Tree_Collection = value;
                    RaisePropertyChanged("Report_Tree_Collection");
                }
            }
            get
            {
                return _Report_Tree_Collection;
            }
        }
        #endregion

        #region Properties : StatusText
        private string _statusText;
        /// <summary>
        /// Strings compare by value here, so assigning the same text again raises nothing, even
        /// when it is a different string instance.
        /// </summary>
        public string StatusText
        {
            set
            {
                if (_statusText != value)
                {
                    _statusText = value;
                    RaisePropertyChanged("StatusText");
                }
            }
            get
            {
                return _statusText;
            }
        }
        #endregion

        #region Properties : ReportCollection
        private PBITestCaseBaseCollection _ReportCollection;

        #endregion

        #region Properties : PageCollection
        private PBITestCaseBaseCollection _PageCollection;

        #endregion

        #region Properties : VisualWithNoDataCollection
        private PBITestCaseBaseCollection _VisualWithNoDataCollection;

        #endregion

        #region Properties : VisualCollection
        private PBITestCaseBaseCollection _VisualCollection;

        #endregion

        #region Command : ViewTextCommand
        private DelegateCommand<object> _ViewTextCommand;
        public DelegateCommand<object> ViewTextCommand
        {
            get
            {
                if (_ViewTextCommand == null)
                    _ViewTextCommand = new DelegateCommand<object>((o) => ViewText(o));
                return _ViewTextCommand;
            }
        }
        #endregion

        #region Command : createOrViewBenchmarkCommand
        private Telerik.Windows.Controls.DelegateCommand _createOrViewBenchmarkCommand;
        public Telerik.Windows.Controls.DelegateCommand createOrViewBenchmarkCommand
        {
            get
            {
                if (_createOrViewBenchmarkCommand == null)
                    _createOrViewBenchmarkCommand = new Telerik.Windows.Controls.DelegateCommand((o) => createOrViewBenchmark());
                return _createOrViewBenchmarkCommand;
            }
        }
        #endregion

        #region Command : benchmarkReportsCommand
        private Telerik.Windows.Controls.DelegateCommand _benchmarkReportsCommand;
        /// <summary>
        /// The parameter is ignored, and executing calls captureBenchmarkReports.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand benchmarkReportsCommand
        {
            get
            {
                if (_benchmarkReportsCommand == null)
                    _benchmarkReportsCommand = new Telerik.Windows.Controls.DelegateCommand((o) => captureBenchmarkReports());
                return _benchmarkReportsCommand;
            }
        }
        #endregion

        #region Command : updateBenchmarkCommand
        private Telerik.Windows.Controls.DelegateCommand _updateBenchmarkCommand;
        public Telerik.Windows.Controls.DelegateCommand updateBenchmarkCommand
        {
            get
            {
                if (_updateBenchmarkCommand == null)
                    _updateBenchmarkCommand = new Telerik.Windows.Controls.DelegateCommand((o) => updateBenchmark());
                return _updateBenchmarkCommand;
            }
        }
        #endregion

        #region Command : removeCommand
        private Telerik.Windows.Controls.DelegateCommand _removeCommand;
        public Telerik.Windows.Controls.DelegateCommand removeCommand
        {
            get
            {
                if (_removeCommand == null)
                    _removeCommand = new Telerik.Windows.Controls.DelegateCommand((o) => removeBenchmark());
                return _removeCommand;
            }
        }
        #endregion

        #region Command : SaveCommand
        private Telerik.Windows.Controls.DelegateCommand _SaveCommand;
        public Telerik.Windows.Controls.DelegateCommand SaveCommand
        {
            get
            {
                if (_SaveCommand == null)
                    _SaveCommand = new Telerik.Windows.Controls.DelegateCommand((o) => Save());
                return _SaveCommand;
            }
        }
        #endregion

        #region Command : SaveTestcaseCommand
        private Telerik.Windows.Controls.DelegateCommand _SaveTestcaseCommand;
        public Telerik.Windows.Controls.DelegateCommand SaveTestcaseCommand
        {
            get
            {
                // Runs the same Save as SaveCommand; both commands save the same way.
                if (_SaveTestcaseCommand == null)
                    _SaveTestcaseCommand = new Telerik.Windows.Controls.DelegateCommand((o) => Save());
                return _SaveTestcaseCommand;
            }
        }
        #endregion

        #region Command : refreshBenchmarkCommand
        private Selvivik.Common.Command.DelegateCommand _refreshBenchmarkCommand;
        /// <summary>
        /// Built on the project's own non-generic DelegateCommand with a parameterless action, so
        /// no command parameter can reach refreshBenchmark.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand refreshBenchmarkCommand
        {
            get
            {
                if (_refreshBenchmarkCommand == null)
                    _refreshBenchmarkCommand = new Selvivik.Common.Command.DelegateCommand(() => refreshBenchmark());
                return _refreshBenchmarkCommand;
            }
        }
        #endregion

        #region Command : viewValidationCommand
        private DelegateCommand<object> _viewValidationCommand;
        /// <summary>
        /// Executing calls refreshReport, not a validation routine, and the parameter is ignored.
        /// </summary>
        public DelegateCommand<object> viewValidationCommand
        {
            get
            {
                if (_viewValidationCommand == null)
                    _viewValidationCommand = new DelegateCommand<object>((o) => refreshReport());
                return _viewValidationCommand;
            }
        }
        #endregion

        #region Command : viewFiltersCommand
        private DelegateCommand<object> _viewFiltersCommand;
        public DelegateCommand<object> viewFiltersCommand
        {
            get
            {
                if (_viewFiltersCommand == null)
                    _viewFiltersCommand = new DelegateCommand<object>((o) => viewFilters());
                return _viewFiltersCommand;
            }
        }
        #endregion

        #region Command : CaptureBookMarkCommand
        private DelegateCommand<object> _CaptureBookMarkCommand;
        /// <summary>
        /// Casts the parameter to object[] the same way Search_Capture_Command does, so a null
        /// parameter reaches CaptureBookMark as null.
        /// </summary>
        public DelegateCommand<object> CaptureBookMarkCommand
        {
            get
            {
                if (_CaptureBookMarkCommand == null)
                    _CaptureBookMarkCommand = new DelegateCommand<object>((o) => CaptureBookMark((object[])o));
                return _CaptureBookMarkCommand;
            }
        }

        #endregion

        #region Command : ViewErrorMessageCommand
        private Telerik.Windows.Controls.DelegateCommand _ViewErrorMessageCommand;
        public Telerik.Windows.Controls.DelegateCommand ViewErrorMessageCommand
        {
            get
            {
                if (_ViewErrorMessageCommand == null)
                    _ViewErrorMessageCommand = new Telerik.Windows.Controls.DelegateCommand((o) => ViewErrorMessage());
                return _ViewErrorMessageCommand;
            }
        }
        #endregion




        #region Properties : HideWaterMarkText
        private Visibility _HideWaterMarkText;
        /// <summary>
        /// Visibility is an enum, so != compares values. Before any assignment the field holds
        /// Visible, the enum's zero value, so setting Visible at that point raises nothing.
        /// </summary>
        public Visibility HideWaterMarkText
        {
            set
            {
                if (_HideWaterMarkText != value)
                {
                    _HideWaterMarkText = value;
                    RaisePropertyChanged("HideWaterMarkText");
                }
            }
            get
            {
                return _HideWaterMarkText;
            }
        }
        #endregion

        #region Properties : groupsCollection
        private AccessGroupsModelCollection _groupsCollection;

        #endregion

        #region Properties : _isNext
        private bool _isNext;

        #endregion

        #region Properties : Settings
        private PBISettings _settings;

        #endregion

        #region Constructor : PowerBIReportPageViewModel
        #endregion

        #region Commands

        #endregion

        #region Properties : LogCallBack
        /// <summary>
        /// Public field rather than a property, so it raises no change notification; Dispose sets
        /// it to null.
        /// </summary>
        public LogDelegate LogCallBack = null;
        #endregion


        #region Properties : Get_Page_PDF_Enabled
        private bool _Get_Page_PDF_Enabled;

        #endregion

        #region  Properties : ReportsCount
        private string _ReportsCount;

        #endregion

        #region  Properties : PagesCount
        private string _PagesCount;

        #endregion

        #region  Properties : VisualsCount
        private string _VisualsCount;

        #endregion

        #region  Properties : filterscount
        private string _filterscount;

        #endregion

        #region Properties : ReportGridVisibility
        private Visibility _ReportGridVisibility;
        /// <summary>
        /// The report, page, visual and summary grid visibilities are independent fields. Nothing
        /// in these setters ties one to another, so showing one grid does not hide the others.
        /// </summary>
        public Visibility ReportGridVisibility
        {
            set
            {
                if (_ReportGridVisibility != value)
                {
                    _ReportGridVisibility = value;
                    RaisePropertyChanged("ReportGridVisibility");
                }
            }
            get
            {
                return _ReportGridVisibility;
            }
        }
        #endregion

        #region Properties : PageGridVisibility
        private Visibility _PageGridVisibility;
        public Visibility PageGridVisibility
        {
            set
            {
                if (_PageGridVisibility != value)
                {
                    _PageGridVisibility = value;
                    RaisePropertyChanged("PageGridVisibility");
                }
            }
            get
            {
                return _PageGridVisibility;
            }
        }
        #endregion

        #region Properties : VisualGridVisibility
        private Visibility _VisualGridVisibility;
        public Visibility VisualGridVisibility
        {
            set
            {
                if (_VisualGridVisibility != value)
                {
                    _VisualGridVisibility = value;
                    RaisePropertyChanged("VisualGridVisibility");
                }
            }
            get
            {
                return _VisualGridVisibility;
            }
        }
        #endregion

        #region Properties : SummaryGridVisibility
        private Visibility _SummaryGridVisibility;
        public Visibility SummaryGridVisibility
        {
            set
            {
                if (_SummaryGridVisibility != value)
                {
                    _SummaryGridVisibility = value;
                    RaisePropertyChanged("SummaryGridVisibility");
                }
            }
            get
            {
                return _SummaryGridVisibility;
            }
        }
        #endregion

        #region Properties : TabSelectedIndex

        #endregion

        #region Properties : PBI_selected
        /// <summary>
        /// Set_ValidationReport switches on PBI_selected.ModelType before anything else. A null
        /// selection, as after Dispose, throws there, so the user sees the 0xBIV045 alert rather
        /// than the nothing-selected one.
        /// </summary>
        private PBITestCaseBase _PBI_selected;
        #endregion

       


        private int _ReportSelectedIndex;

        #region Properties : FiltersControl_Report
        private ContentControl _FiltersControl_Report;
        /// <summary>
        /// There is one filter control per level: report, page and visual. Each is swapped whole,
        /// and the setter notifies only when a different control instance is assigned.
        /// </summary>
        public ContentControl FiltersControl_Report
        {
            set
            {
                if (_FiltersControl_Report != value)
                {
                    _FiltersControl_Report = value;
                    RaisePropertyChanged("FiltersControl_Report");
                }
            }
            get
            {
                return _FiltersControl_Report;
            }
        }
        #endregion

        #region Properties : FiltersControl_ReportPage
        private ContentControl _FiltersControl_ReportPage;
        public ContentControl FiltersControl_ReportPage
        {
            set
            {
                if (_FiltersControl_ReportPage != value)
                {
                    _FiltersControl_ReportPage = value;
                    RaisePropertyChanged("FiltersControl_ReportPage");
                }
            }
            get
            {
                return _FiltersControl_ReportPage;
            }
        }
        #endregion

        #region Properties : FiltersControl_Visual
        private ContentControl _FiltersControl_Visual;
        public ContentControl FiltersControl_Visual
        {
            set
            {
                if (_FiltersControl_Visual != value)
                {
                    _FiltersControl_Visual = value;
                    RaisePropertyChanged("FiltersControl_Visual");
                }
            }
            get
            {
                return _FiltersControl_Visual;
            }
        }
        #endregion

        #region Properties : PdfBrowserControl
        private ContentControl _PdfBrowserControl;
        public ContentControl PdfBrowserControl
        {
            set
            {
                if (_PdfBrowserControl != value)
                {
                    _PdfBrowserControl = value;
                    RaisePropertyChanged("PdfBrowserControl");
                }
            }
            get
            {
                return _PdfBrowserControl;
            }
        }
        #endregion

        #region Properties : src_path
        private string _src_path;

        #endregion

        #region Properties : PDFDocument
        private PdfDocumentSource _PDFDocument;

        #endregion

        #region Properties : ReportPagePDFDocument
        private PdfDocumentSource _reportPagePDFDocument;

        #endregion

        #region Properties : cefsharpBrowserControl
        private UserControl _cefsharpBrowserControl;

        #endregion

        #region Command : BackCommand
        private DelegateCommand<object> _BackCommand;
        /// <summary>
        /// The parameter is ignored, and executing calls BackButtonClicked. openCommand below works
        /// the same way with OpenCloneTab.
        /// </summary>
        public DelegateCommand<object> BackCommand
        {
            get
            {
                if (_BackCommand == null)
                    _BackCommand = new DelegateCommand<object>((o) => BackButtonClicked());
                return _BackCommand;
            }
        }
        #endregion

        #region Command : openCommand
        private DelegateCommand<object> _openCommand;
        public DelegateCommand<object> openCommand
        {
            get
            {
                if (_openCommand == null)
                    _openCommand = new DelegateCommand<object>((o) => OpenCloneTab());
                return _openCommand;
            }
        }
        #endregion

        #region Properties : ReportPageSelectedIndex
        private int _ReportPageSelectedIndex;

        #endregion

        #region Properties : VisualSelectedIndex
        private int _VisualSelectedIndex;

        #endregion

        #region Properties : Header_Name
        private string _Header_Name;
        /// <summary>
        /// Set_ValidationReport assigns this from Parallel.ForEach worker threads. Because the
        /// setter compares first, repeated assignments of the same value raise nothing, and any
        /// notice that is raised comes from a worker thread.
        /// </summary>
        public string Header_Name
        {
            set
            {
                if (_Header_Name != value)
                {
                    _Header_Name = value;
                    RaisePropertyChanged("Header_Name");
                }
            }
            get
            {
                return _Header_Name;
            }
        }
        #endregion

        #region Properties : Pdf_Tab_Visibility
        private Visibility _Pdf_Tab_Visibility;
        public Visibility Pdf_Tab_Visibility
        {
            set
            {
                if (_Pdf_Tab_Visibility != value)
                {
                    _Pdf_Tab_Visibility = value;
                    RaisePropertyChanged("Pdf_Tab_Visibility");
                }
            }
            get
            {
                return _Pdf_Tab_Visibility;
            }
        }
        #endregion

        #region Properties : totalRecords
        private int _totalRecords;

        #endregion

        #region  Properties : Variance_Control
        private ContentControl _Variance_Control;

        #endregion

        #region  Properties : Visual_Assertions_Control
        private ContentControl _Visual_Assertions_Control;

        #endregion

        #region Command : showBrowserCommand
        private Telerik.Windows.Controls.DelegateCommand _showBrowserCommand;
        /// <summary>
        /// The parameter is ignored, and executing calls ShowBrowserList.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand showBrowserCommand
        {
            get
            {
                if (_showBrowserCommand == null)
                    _showBrowserCommand = new Telerik.Windows.Controls.DelegateCommand((o) => ShowBrowserList());
                return _showBrowserCommand;
            }
        }
        #endregion

        #region Properties : BrowserCollection
        /// <summary>
        /// Dispose only drops this reference; the ObservableCollection itself is not cleared.
        /// </summary>
        private ObservableCollection<ValueSelectionPair<Object>> _browserCollection;

        #endregion

        #region Properties : RefreshBrowsersListBoxDelegate
        /// <summary>
        /// Public field with no notification; Dispose sets it to null.
        /// </summary>
        public RefreshUiControl RefreshBrowsersListBoxDelegate;
        #endregion

    }
}
