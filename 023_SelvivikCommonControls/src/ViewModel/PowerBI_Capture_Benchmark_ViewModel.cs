/*
 * Drives a WPF screen that captures bookmark data from Power BI reports for a test plan and lists
 * the captured items. The constructor wraps the given connection under a single root node for the
 * connection explorer and loads Power BI settings from the test plan. It also takes a browser
 * control from a pool under a new GUID and sets the button text and watermark from the plan's task
 * name and the output format. CaptureReport receives a chosen explorer item, builds a PBIReport
 * keyed to that GUID and starts a bookmark capture on a background thread.
 * Capture_Report_Add_Report or the Capture command then reads the bookmark data into a model and
 * appends it to Collection, and both do nothing unless CaptureReport has first set Report with a
 * non-empty ReportId. Delete removes entries, and Kill_Browser releases the pooled browser under
 * the same GUID.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Linq;
using System.Xml.Linq;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using FontAwesome.WPF;
using SelvivikEx = Selvivik.Entities;
using SelvivikLog = Selvivik.Common.Logging;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Converters;
using Selvivik.Common.Logging;
using Selvivik.Common.Configuration;
using Selvivik.Entities;
using Telerik.Windows.Controls.GridView;
using Selvivik.Controls.Browser.Views;
using Selvivik.CommonControls;
using Selvivik.Common.Controls;
using Selvivik.Common.Data;
using Selvivik.Data;
using Selvivik.Controls.HeadlessBrowser.Pooling;
using Selvivik.CommonControls.Model.PowerBI;
using System.Diagnostics.Eventing.Reader;

namespace Selvivik.CommonControls.ViewModel
{
    public class PowerBI_Capture_Benchmark_ViewModel : SelvivikViewModelBase, IViewModel
    {
        static readonly object resourceLock = new object();
        private string _Format;
        private Visibility _AddbuttonVisibility;
        private string _CaptureButton_Text;
        private Visibility _Watermark_Visibility;
        private string _WaterMarkText;
        private string _browser_Id;
        private Selvivik.Entities.BIModel _bIConnections;
        private Selvivik.CommonControls.Model.PowerBI.PBIReport _report;
        private Selvivik.Entities.BIModel _selectedModel;
        private BIModelCollection _ConnectionCollection = new BIModelCollection();
        private ObservableCollection<Selvivik.Entities.BIModel> _collection = new ObservableCollection<Selvivik.Entities.BIModel>();
        private SelvivikEx.IsBusyModel _busyModel;
        private Selvivik.CommonControls.Model.PowerBI.PBISettings _settings;
        private CancellationTokenSource _Task_Canceller;
        private Selvivik.Entities.BIModel _bIConnection;
        private Selvivik.Entities.TestPlan _testPlan;
        private System.Windows.Controls.UserControl _cefsharpBrowserControl;
        private DelegateCommand<object> _DeleteCommand;
        private DelegateCommand _CaptureCommand;
        /// <summary>
        /// Any exception here is logged and swallowed, so a failure partway (for example a null
        /// testplan) leaves the remaining properties at their defaults instead of failing
        /// construction.
        /// </summary>
        public PowerBI_Capture_Benchmark_ViewModel(SelvivikEx.BIModel bicon, SelvivikEx.TestPlan testplan, string Format)
        {
            try
            {
                TestPlan = testplan;
                BIConnection = bicon;
                // Pack URI of the folder icon shown on the root explorer node.
                string image = "/Selvivik.Controls;component/Resources/Icons/Folder.png";
                this.Format = Format;
                // Root node whose only child is the passed connection; ConnectionCollection holds
                // just this root, so the explorer shows one top-level node.
                BIConnections = new SelvivikEx.BIModel()
                {
                    Name = " BI Connections",
                    ModelType = BIModelType.BIConnections,
                    Image = image,
                    Children = new SelvivikEx.BIModelCollection(bicon)
                };
                ConnectionCollection = new SelvivikEx.BIModelCollection(BIConnections);
                // The Settings getter creates a PBISettings on first read, so LoadSettings fills a
                // fresh instance from the test plan's settings.
                Settings.LoadSettings(this.TestPlan.Settings);
                // This GUID is the key shared by the browser pool, Report.ChangeUniqueKey,
                // Read_Capture_Bookmark and Kill_Browser; all of them must see the same value.
                this.Browser_Id = Guid.NewGuid().ToString();
                PowerBiDataService powerBiDataService = new PowerBiDataService(BIConnection);
                CefBrowserView control = powerBiDataService.GetBrowserInstanceFromPool(this.Browser_Id, BIConnection, string.Empty);
                CefsharpBrowserControl = control;
                {
                    Watermark_Visibility = Visibility.Visible;
                    WaterMarkText = " Double Click on report  from Connection Explorer on left to capture";
                    // CaptureButton_Text also acts as the mode flag: CaptureReport and
                    // CaptureReportsCommandAction compare it against "Capture & Add Report" to
                    // choose their path.
                    if (testplan.TaskName.Equals("DataCompare"))
                    {
                        CaptureButton_Text = "Capture & Add Report";
                        // With Format "PDF" the report-level watermark stays; any other format
                        // asks for a visual, matching the DCTVisual branch in CaptureReport.
                        if (Format != "PDF")
                        {
                            WaterMarkText = " Double Click on Visual  from Connection Explorer on left to capture";
                        }
                        // The Add button is hidden in this mode and visible in the plain "Capture"
                        // mode, where the Capture command does the appending.
                        AddbuttonVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        CaptureButton_Text = "Capture";
                        AddbuttonVisibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
                SelvivikLog.Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Releases the pooled browser entry by Browser_Id; errors are logged and not rethrown.
        /// </summary>
        public void Kill_Browser()
        {
            try
            {
                BrowserObjectPoolManager.Instance.ClearPool(this.Browser_Id);
            }
            catch (Exception ex)
            {
                SelvivikLog.Logger4Net.WriteException(ex);
            }
        }
        #region  VIEWMODEL PROPERTIES

        public string Format
        {
            get { return _Format; }
            set { _Format = value; this.OnPropertyChanged(() => Format); }
        }
        public Visibility AddbuttonVisibility
        {
            get { return _AddbuttonVisibility; }
            set { _AddbuttonVisibility = value; this.OnPropertyChanged(() => AddbuttonVisibility); }
        }
        public string CaptureButton_Text
        {
            get { return _CaptureButton_Text; }
            set { _CaptureButton_Text = value; this.OnPropertyChanged(() => CaptureButton_Text); }
        }
        public Visibility Watermark_Visibility
        {
            get { return _Watermark_Visibility; }
            set { _Watermark_Visibility = value; this.OnPropertyChanged(() => Watermark_Visibility); }
        }
        public string WaterMarkText
        {
            get { return _WaterMarkText; }
            set { _WaterMarkText = value; this.OnPropertyChanged(() => WaterMarkText); }
        }
        public string Browser_Id
        {
            get { return _browser_Id; }
            set { _browser_Id = value; this.OnPropertyChanged(() => Browser_Id); }
        }

        public Selvivik.Entities.BIModel BIConnections
        {
            get { return _bIConnections; }
            set { _bIConnections = value; this.OnPropertyChanged(() => BIConnections); }
        }

        public Selvivik.CommonControls.Model.PowerBI.PBIReport Report
        {
            get { return _report; }
            set { _report = value; this.OnPropertyChanged(() => Report); }
        }
        public Selvivik.Entities.BIModel SelectedModel
        {
            get { return _selectedModel; }
            set { _selectedModel = value; this.OnPropertyChanged(() => SelectedModel); }
        }

        /// <summary>
        /// This property is holding a reference to whole explorer view data.
        /// </summary>
        public BIModelCollection ConnectionCollection
        {
            // Every read of a non-empty collection builds a new BIModelCollection sorted by Name
            // and stores it, so each get returns a new instance without raising change
            // notification.
            get
            {
                if (this._ConnectionCollection != null)
                {
                    if (this._ConnectionCollection.Count() > 0)
                    {
                        this._ConnectionCollection = new BIModelCollection(this._ConnectionCollection.OrderBy(r => r.Name));
                    }
                }

                return this._ConnectionCollection;
            }
            set { this._ConnectionCollection = value; this.OnPropertyChanged(() => ConnectionCollection); }
        }
        public ObservableCollection<Selvivik.Entities.BIModel> Collection
        {
            // Created on demand so callers can add to it without a null check; it holds the
            // captured models shown to the user.
            get
            {
                if (this._collection == null)
                {
                    this._collection = new ObservableCollection<Selvivik.Entities.BIModel>();
                }

                return this._collection;
            }
            set { this._collection = value; this.OnPropertyChanged(() => Collection); }
        }

        /// <summary>
        /// This property stores the busy indicator status for Capture_Benchmark_ViewModel
        /// </summary>
        public SelvivikEx.IsBusyModel BusyModel
        {
            // Created on demand; capture methods switch it on and off around their work.
            get
            {
                if (this._busyModel == null)
                {
                    this._busyModel = new SelvivikEx.IsBusyModel();
                }

                return this._busyModel;
            }
            set { this._busyModel = value; this.OnPropertyChanged(() => BusyModel); }
        }

        /// <summary>
        /// This property is holding a reference to settings specific to power bi.
        /// </summary>
        public Selvivik.CommonControls.Model.PowerBI.PBISettings Settings
        {
            get
            {
                if (this._settings == null)
                {
                    this._settings = new Selvivik.CommonControls.Model.PowerBI.PBISettings();
                }

                return this._settings;
            }
            set { this._settings = value; this.OnPropertyChanged(() => Settings); }
        }

        /// <summary>
        /// This Property will hold the cancellation command object for terminating 
        /// background operation.
        /// </summary>
        public CancellationTokenSource Task_Canceller
        {
            // Created on demand, so reading this property never gives null unless null was
            // assigned through the setter.
            get
            {
                if (this._Task_Canceller == null)
                {
                    this._Task_Canceller = new CancellationTokenSource();
                }

                return this._Task_Canceller;
            }
            set { this._Task_Canceller = value; this.OnPropertyChanged(() => Task_Canceller); }
        }

        #endregion
        #region INITIALIZING BUTTONS
        /// <summary>
        /// The connection passed to the constructor; it is used for the browser pool, the data
        /// service and every PBIReport built here.
        /// </summary>
        public Selvivik.Entities.BIModel BIConnection
        {
            get { return _bIConnection; }
            set { _bIConnection = value; this.OnPropertyChanged(() => BIConnection); }
        }
        public Selvivik.Entities.TestPlan TestPlan
        {
            get { return _testPlan; }
            // Raises no change notification; it also assigns TestPlan_Details so both members hold
            // the same plan.
            set
            {
                _testPlan = value;
                this.TestPlan_Details = _testPlan;
            }
        }
        public System.Windows.Controls.UserControl CefsharpBrowserControl
        {
            get { return _cefsharpBrowserControl; }
            set { _cefsharpBrowserControl = value; this.OnPropertyChanged(() => CefsharpBrowserControl); }
        }
        public DelegateCommand<object> DeleteCommand
        {
            // Created once on first read; the bound command parameter is passed through to
            // DeleteCommandAction.
            get
            {
                if (this._DeleteCommand == null)
                {
                    this._DeleteCommand = new DelegateCommand<object>(this.DeleteCommandAction);
                }
                return this._DeleteCommand;
            }
        }
        public DelegateCommand CaptureCommand
        {
            get
            {
                if (this._CaptureCommand == null)
                {
                    this._CaptureCommand = new DelegateCommand(this.CaptureReportsCommandAction);
                }
                return this._CaptureCommand;
            }
        }

        /// <summary>
        /// Parameters that are not BIModel are ignored; Remove drops the first matching entry and
        /// does nothing if none matches.
        /// </summary>
        private void DeleteCommandAction(object obj)
        {
            try
            {
                if (obj is SelvivikEx.BIModel)
                {
                    this.Collection.Remove(obj as SelvivikEx.BIModel);
                    // Notification is raised explicitly even though the collection instance is
                    // unchanged.
                    this.OnPropertyChanged(() => Collection);
                }

            }
            catch (Exception ex)
            {
                SelvivikLog.Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Requires Report with a non-empty ReportId from CaptureReport; otherwise it only toggles
        /// the busy indicator.
        /// </summary>
        public async Task Capture_Report_Add_Report()
        {
            this.BusyModel.SetBusyIndicator(true, "Capturing...");

            if (this.Report != null)
            {

                if (!string.IsNullOrEmpty(this.Report.ReportId))
                {
                    try
                    {
                        // Reads the bookmark on the thread pool, then stores it on SelectedModel
                        // itself, so capturing the same model twice adds the same instance twice.
                        await Task.Run(Report_Capture_Bookmark);
                        this.SelectedModel.Bookmark_Data = this.Report.BookmarkData;
                        // An empty collection is replaced through the setter, which raises change
                        // notification for the new instance before the add.
                        if (this.Collection.Count() == 0)
                        {
                            this.Collection = new ObservableCollection<BIModel>();
                        }
                        this.Collection.Add(this.SelectedModel);
                    }
                    catch (Exception Ex)
                    {
                        SelvivikLog.Logger4Net.WriteException(Ex);
                    }
                }

            }

            // Runs after the try block, so the busy indicator is cleared whether or not a report
            // was captured or an exception was logged.
            this.BusyModel.SetBusyIndicator(false, "Loading ...");
        }
        /// <summary>
        /// Async void command handler. In "Capture &amp; Add Report" mode it only toggles the busy
        /// indicator, because CaptureReport already does the capture there.
        /// </summary>
        private async void CaptureReportsCommandAction(object obj)
        {
            try
            {

                this.BusyModel.SetBusyIndicator(true, "Loading ...");

                if (!this.CaptureButton_Text.Equals("Capture & Add Report"))
                {
                    if (this.Report != null)
                    {
                        if (!string.IsNullOrEmpty(this.Report.ReportId))
                        {
                            await Task.Run(CaptureBookMark_New);
                            // The bookmark data goes onto the object returned by Clone(true) and
                            // not onto SelectedModel, unlike in Capture_Report_Add_Report.
                            BIModel capturedModel = (BIModel)this.SelectedModel.Clone(true);
                            capturedModel.Bookmark_Data = this.Report.BookmarkData;
                            if (this.Collection.Count() == 0)
                            {
                                this.Collection = new ObservableCollection<BIModel>();
                            }
                            this.Collection.Add(capturedModel);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                SelvivikLog.Logger4Net.WriteException(Ex);
            }


            // Placed after the catch block, which swallows exceptions, so the busy indicator is
            // also cleared after a failed capture.
            this.BusyModel.SetBusyIndicator(false, "Loading ...");
        }



        /// <summary>
        /// _UserRoles is used only on the "Capture &amp; Add Report" path; the other path takes
        /// roles from Settings.UserandRoles.
        /// </summary>
        internal async void CaptureReport(Selvivik.Entities.BIModel bimodel, Selvivik.Entities.UserandRoles _UserRoles)
        {
            try
            {

                Selvivik.Data.PowerBiDataService pBi = new Selvivik.Data.PowerBiDataService(this.BIConnection);

                // Hides the watermark as soon as an item is chosen, even on paths that capture
                // nothing.
                this.Watermark_Visibility = Visibility.Collapsed;
                this.BusyModel.SetBusyIndicator(true, "Loading ...");

                if (this.CaptureButton_Text.Equals("Capture & Add Report"))
                {
                    // Passed to CaptureBookMark_New to mark that the capture targets a single
                    // visual.
                    bool Is_DCtp = false;


                    this.SelectedModel = bimodel;
                    // For a visual, the grandparent is taken as the report and the parent as the
                    // page. Example: visual V on page P of report R gives the chain R → P → V, one
                    // child at each level, with all three sharing the same plan, connection,
                    // result set and roles.
                    if (bimodel.ModelType.Equals(BIModelType.DCTVisual))
                    {
                        Is_DCtp = true;
                        this.Report = new Selvivik.CommonControls.Model.PowerBI.PBIReport(bimodel.Parent.Parent) { TestPlan = this.TestPlan, BIModel = this.BIConnection, DraggedBIModel = bimodel, Data_ResultSet = this.Settings.Data_ResultSet, UsersRoleList = _UserRoles };
                        var Page = new Selvivik.CommonControls.Model.PowerBI.PBIPage(bimodel.Parent) { TestPlan = this.TestPlan, BIModel = this.BIConnection, DraggedBIModel = bimodel, Data_ResultSet = this.Settings.Data_ResultSet, UsersRoleList = _UserRoles };
                        var Visual = new Selvivik.CommonControls.Model.PowerBI.PBIVisual(bimodel) { TestPlan = this.TestPlan, BIModel = this.BIConnection, DraggedBIModel = bimodel, Data_ResultSet = this.Settings.Data_ResultSet, UsersRoleList = _UserRoles };
                        Page.Children = new PBITestCaseBaseCollection();
                        Page.Children.Add(Visual);
                        this.Report.Children = new PBITestCaseBaseCollection();
                        this.Report.Children.Add(Page);
                    }
                    // A report item is wrapped directly. If the item is neither type, Report keeps
                    // its earlier value and ChangeUniqueKey runs on that.
                    if (bimodel.ModelType.Equals(BIModelType.TestReport))
                    {
                        this.Report = new Selvivik.CommonControls.Model.PowerBI.PBIReport(bimodel) { TestPlan = this.TestPlan, BIModel = this.BIConnection, DraggedBIModel = bimodel, Data_ResultSet = this.Settings.Data_ResultSet, UsersRoleList = _UserRoles };
                    }

                    // Binds the report to this view model's pooled browser before any capture uses
                    // it.
                    this.Report.ChangeUniqueKey(this.Browser_Id);
                    // The busy indicator is cleared before the capture starts, so the long-running
                    // capture runs without it; the finally block clears it again.
                    this.BusyModel.SetBusyIndicator(false, "Loading ...");
                    // Local function that turns the call into a Func<Task> for Task.Run; awaiting
                    // it lets capture exceptions reach the catch below.
                    async Task TaskBookmark()
                    {
                        await this.Report.CaptureBookMark_New(true, Is_DCtp);
                    }

                    await Task.Run(TaskBookmark);
                }
                else
                {
                    // In plain "Capture" mode only report items start a capture; any other item
                    // type is ignored.
                    if (bimodel.ModelType == BIModelType.TestReport)
                    {
                        this.SelectedModel = bimodel;
                        this.Report = new Selvivik.CommonControls.Model.PowerBI.PBIReport(bimodel) { TestPlan = this.TestPlan, BIModel = this.BIConnection, DraggedBIModel = bimodel, Data_ResultSet = this.Settings.Data_ResultSet, UsersRoleList = this.Settings.UserandRoles };
                        this.Report.ChangeUniqueKey(this.Browser_Id);
                        this.BusyModel.SetBusyIndicator(false, "Loading ...");
                        await Task.Run(Report_Capture_Bookmark_New);
                    }




                }


            }

            catch (Exception Ex)
            {
                SelvivikLog.Logger4Net.WriteException(Ex);
            }
            finally
            {
                // Clears the busy indicator on every exit path, including after a logged
                // exception.
                this.BusyModel.SetBusyIndicator(false, "Loading ...");
            }
        }


        #endregion

        /// <summary>
        /// This method determines of a background task has to be terminated.
        /// </summary>
        private bool VerifyCancellationToken()
        {
            // The Task_Canceller getter creates a source when none exists, so the result is that
            // source's IsCancellationRequested, which stays false until Cancel is called on it.
            bool _result = false;
            if (Task_Canceller != null)
            {
                return Task_Canceller.IsCancellationRequested;
            }
            return _result;
        }
        #region IViewModel IMPLEMENTATION
        /// <summary>
        /// Empty IViewModel members; the pooled browser is released only through Kill_Browser.
        /// </summary>
        public void DisposeViewModel()
        {
        }

        public void OnViewModelLoaded()
        {
        }

        public void RefreshModelLoaded()
        {
        }
        #endregion

        /// <summary>
        /// Used by Capture_Report_Add_Report; it calls Read_Capture_Bookmark with Browser_Id and
        /// completes when that call returns, on the thread pool thread that Task.Run supplies.
        /// </summary>
        private async Task Report_Capture_Bookmark()
        {
            this.Report.Read_Capture_Bookmark(Browser_Id);

        }

        /// <summary>
        /// Same call as Report_Capture_Bookmark, used by the Capture command in plain "Capture"
        /// mode.
        /// </summary>
        private async Task CaptureBookMark_New()
        {
            this.Report.Read_Capture_Bookmark(Browser_Id);

        }
        /// <summary>
        /// Used by CaptureReport in plain "Capture" mode; it passes false for the visual flag,
        /// since only report items reach it.
        /// </summary>
        private async Task Report_Capture_Bookmark_New()
        {


            await this.Report.CaptureBookMark_New(true, false);
        }
    }
}
