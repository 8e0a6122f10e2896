/*
 * A bindable model of one functional test case that holds its connection, selected tasks,
 * worksheets, run timing and status, and raises change notifications from most setters. Setting
 * BIConnection derives UniqueKey from it. CreateBiObject turns a Tableau BIModel into the
 * TableauObject that GetPreviewImage later fills with an icon. Execute runs the selected tasks in
 * order and hands each one this case as its Testcase. Finalize_Status then folds the task statuses
 * and logs into the case's own. StartTime, EndTime and BrowserLoginDuration together feed
 * RunDuration.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Converter;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Selvivik.Entities.Base;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Serialization;
using Telerik.Windows.Controls;
using Selvivik.Common.Logging;
using System.Collections.Concurrent;
using System.Resources;

namespace Selvivik.CommonControls.Model.Functional
{
    public partial class FunctionalTestCaseModel : ViewModelBase, ITestCaseModel
    {
        #region Fields

        private bool _isWorkbookTestCase;

        private bool _isSelected;

        private int _id;

        /// <summary>
        /// The UserCollection getter does not read this field; it builds its result from
        /// BIConnection instead.
        /// </summary>
        [XmlIgnore]
        private BIModelCollection _userCollection;

        private String _name;

        private int _testPlanId;

        private String _description;

        /// <summary>
        /// Only written by the BIConnection setter and ChangeUniqueKey; there is no public setter.
        /// </summary>
        private String _uniqueKey;

        private DateTime? _lastUpdatedTime;

        private FunctionalTestPlanSettings _Settings;

        private BIModel _biConnection;

        private String _testCaseType;

        private BIModelType _reportType;

        private IBIObject _biObject;

        private ObservableCollection<IFunctionalTask> _selectedTasksCollection;

        private VizObject _selectedWorkSheet;

        private ObservableCollection<VizObject> _worksheetsCollection;

        private String _diagramDesignerXml;

        private List<BIModel> _viewsList;

        private RunStatus _status;

        /// <summary>
        /// Starts empty rather than null so that RunLog and the appending in Finalize_Status never
        /// see a null string.
        /// </summary>
        private string _runLog = string.Empty;

        private bool _refreshReportData;

        /// <summary>
        /// Both times start at construction time, so RunDuration before any run is close to zero,
        /// minus any browser login time already recorded.
        /// </summary>
        private DateTime? _startTime = DateTime.Now;

        private DateTime? _endTime = DateTime.Now;

        /// <summary>
        /// Acts as a cache: it is recomputed on every read while both StartTime and EndTime are
        /// set.
        /// </summary>
        private double _runDuration = 0;

        /// <summary>
        /// Subtracted from the measured run time in RunDuration.
        /// </summary>
        private double _browserLoginDuration = 0;

        /// <summary>
        /// True until an Id greater than zero is assigned.
        /// </summary>
        private bool _isNew = true;

        #endregion Fields

        #region Constructor

        public FunctionalTestCaseModel()
        {
        }

        #endregion Constructor

        #region Properties

        public bool IsWorkbookTestCase
        {
            get
            {
                return _isWorkbookTestCase;
            }
            set
            {
                _isWorkbookTestCase = value;
                OnPropertyChanged(() => this.IsWorkbookTestCase);
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                OnPropertyChanged(() => this.IsSelected);
            }
        }

        /// <summary>
        /// Kept in step by the Id setter; an outside assignment holds only until Id is set again.
        /// </summary>
        public bool IsNew
        {
            get { return _isNew; }
            set { _isNew = value; OnPropertyChanged(() => this.IsNew); }
        }

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                // A positive Id marks a stored case, and zero or a negative Id marks a new one.
                // For example, Id = 0 gives IsNew = true and Id = 12 gives IsNew = false.
                if(Id>0)
                {
                    IsNew = false;
                }
                else
                {
                    IsNew = true;
                }
                OnPropertyChanged(() => this.Id);
            }
        }

        [JsonIgnore]
        [XmlIgnore]
        public BIModelCollection UserCollection
        {
            // The getter looks the collection up from the connection's Mapping on every read.
            // Without a connection it returns a fresh empty collection rather than null.
            get
            {
                if (BIConnection != null)
                {
                    var model = BIConnection.Mapping;
                    return TreeModelData.Instance.GetUserCollection(model);
                }

                return new BIModelCollection();
            }
            set
            {
                _userCollection = value;
                OnPropertyChanged(() => this.UserCollection);
            }
        }

        public String Name
        {
            get
            {
                // A null name is replaced by an empty string and stored, so readers never get
                // null. Description, TestCaseType and DiagramDesingerXml follow the same pattern.
                if (String.IsNullOrEmpty(_name)) { _name = string.Empty; }
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(() => this.Name);
            }
        }

        public int TestPlanId
        {
            get
            {
                return _testPlanId;
            }
            set
            {
                _testPlanId = value;
                OnPropertyChanged(() => this.TestPlanId);
            }
        }

        public String Description
        {
            get
            {
                if (String.IsNullOrEmpty(_description)) { _description = string.Empty; }
                return _description;
            }
            set
            {
                _description = value;
                OnPropertyChanged(() => this.Description);
            }
        }

        /// <summary>
        /// Has the form "{connection Id}_{ActualUserName}". For example, connection Id 7 with user
        /// name u gives "7_u".
        /// </summary>
        public String UniqueKey
        {
            get
            {
                return _uniqueKey;
            }
        }

        [JsonIgnore]
        public DateTime? LastUpdatedTime
        {
            get
            {
                return _lastUpdatedTime;
            }
            set
            {
                _lastUpdatedTime = value;
                OnPropertyChanged(() => this.LastUpdatedTime);
            }
        }

        public FunctionalTestPlanSettings Settings
        {
            get
            {
                // Created on first read, so callers can use Settings without a null check.
                if (_Settings == null)
                {
                    _Settings = new FunctionalTestPlanSettings();
                }
                return _Settings;
            }
            set
            {
                _Settings = value;
                OnPropertyChanged(() => this.Settings);
            }
        }

        /// <summary>
        /// BIModelSerializer controls how the connection is written to JSON.
        /// </summary>
        [JsonConverter(typeof(BIModelSerializer))]
        public BIModel BIConnection
        {
            get
            {
                return _biConnection;
            }
            set
            {
                _biConnection = value;
                // Assigning null leaves the previous UniqueKey in place; only a non-null
                // connection rebuilds it.
                if (this.BIConnection != null)
                {
                    this._uniqueKey = String.Format("{0}_{1}", this.BIConnection.Id, this.BIConnection.ActualUserName);
                }
                OnPropertyChanged(() => this.BIConnection);
            }
        }
        /// <summary>
        /// Unlike most properties here, the setters of TestCaseType and ReportType raise no change
        /// notification, so bound views are not told when these values change.
        /// </summary>
        public String TestCaseType
        {
            get
            {
                if (String.IsNullOrEmpty(_testCaseType)) { _testCaseType = string.Empty; }
                return _testCaseType;
            }
            set
            {
                _testCaseType = value;
            }
        }
        public BIModelType ReportType
        {
            get
            {
                return _reportType;
            }
            set
            {
                _reportType = value;
            }
        }
        public IBIObject BiObject
        {
            get
            {
                return _biObject;
            }
            set
            {
                _biObject = value;
                OnPropertyChanged(() => this.BiObject);
            }
        }

        /// <summary>
        /// Created empty on first read. Execute and Finalize_Status both walk this collection, so
        /// it must not be changed while a run is in progress.
        /// </summary>
        public ObservableCollection<IFunctionalTask> SelectedTasksCollection
        {
            get
            {
                if (_selectedTasksCollection == null)
                {
                    _selectedTasksCollection = new ObservableCollection<IFunctionalTask>();
                }
                return _selectedTasksCollection;
            }
            set
            {
                _selectedTasksCollection = value;
                OnPropertyChanged(() => this.SelectedTasksCollection);
            }
        }

        public VizObject SelectedWorksheet
        {
            get
            {
                return _selectedWorkSheet;
            }
            set
            {
                _selectedWorkSheet = value;
                OnPropertyChanged(() => this.SelectedWorksheet);
            }
        }

        public ObservableCollection<VizObject> WorksheetsCollection
        {
            get
            {
                if (_worksheetsCollection == null)
                {
                    _worksheetsCollection = new ObservableCollection<VizObject>();
                }
                return _worksheetsCollection;
            }
            set
            {
                _worksheetsCollection = value;
                // Selects the first worksheet, or null when the new collection is empty. Assigning
                // null leaves SelectedWorksheet unchanged, and the getter then hands out a new
                // empty collection.
                if (value != null)
                    this.SelectedWorksheet = value.FirstOrDefault();
                OnPropertyChanged(() => this.WorksheetsCollection);
            }
        }

        public String DiagramDesingerXml
        {
            get
            {
                if (String.IsNullOrEmpty(_diagramDesignerXml)) { _diagramDesignerXml = string.Empty; }
                return _diagramDesignerXml;
            }
            set
            {
                _diagramDesignerXml = value;
                OnPropertyChanged(() => this.DiagramDesingerXml);
            }
        }

        /// <summary>
        /// Excluded from JSON, so it is empty again after a case is loaded.
        /// </summary>
        [JsonIgnore]
        public List<BIModel> ViewsList
        {
            get
            {
                if (_viewsList == null)
                {
                    _viewsList = new List<BIModel>();
                }
                return _viewsList;
            }
            set
            {
                _viewsList = value;
                OnPropertyChanged(() => this.ViewsList);
            }
        }

        public RunStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                OnPropertyChanged(() => this.Status);
            }
        }

        /// <summary>
        /// Each read trims leading and trailing whitespace and stores the result. The line break
        /// that Finalize_Status's AppendLine leaves at the end therefore disappears on the next
        /// read.
        /// </summary>
        public string RunLog { get { if (string.IsNullOrEmpty(_runLog)) { _runLog = string.Empty; } _runLog = _runLog.Trim(); return _runLog; } set { _runLog = value; OnPropertyChanged(() => this.RunLog); } }

        public bool RefreshReportData
        {
            get
            {
                return _refreshReportData;
            }
            set
            {
                _refreshReportData = value;
                OnPropertyChanged(() => this.RefreshReportData);
            }
        }

        public DateTime? StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
                OnPropertyChanged(() => this.StartTime);
            }
        }

        public DateTime? EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                _endTime = value;
                OnPropertyChanged(() => this.EndTime);
                // RunDuration is derived from EndTime, so its change is announced here too. The
                // StartTime setter does not announce it.
                OnPropertyChanged(() => this.RunDuration);
            }
        }

        [JsonIgnore]
        public double RunDuration
        {
            get
            {
                // Example: start 10:00:00.000, end 10:00:12.347 and a login time of 3.5 give
                // Math.Round(12.347, 2) = 12.35, minus 3.5 = 8.85 seconds. If either time is null,
                // the last stored value is returned.
                if (this.EndTime != null && this.StartTime != null)
                {
                    _runDuration = Math.Round((EndTime.Value - StartTime.Value).TotalSeconds, 2);
                    // Rounding happens before the subtraction. The login value is itself already
                    // rounded by its setter, so the result stays at two decimals apart from
                    // floating-point noise.
                    _runDuration -= _browserLoginDuration;
                }
                return _runDuration;
            }
            set
            {
                _runDuration = value;
                OnPropertyChanged(() => this.RunDuration);
            }
        }

        public double BrowserLoginDuration
        {
            get
            {
                return _browserLoginDuration;
            }
            set
            {
                // Non-zero values are rounded to two decimals, for example 1.237 becomes 1.24.
                // Zero is stored as it is.
                if (value == 0)
                {
                    _browserLoginDuration = value;
                }
                else
                {
                    _browserLoginDuration = Math.Round(value, 2);
                }
                OnPropertyChanged(() => this.BrowserLoginDuration);
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// biModel must not be null. Only Tableau models produce an object; any other software
        /// type, and any Tableau type other than a view or workbook, leaves BiObject unchanged.
        /// </summary>
        public void CreateBiObject(BIModel biModel)
        {
            if (biModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                TableauObject temp = new TableauObject();
                temp.Name = biModel.Name;
                temp.Type = biModel.ModelType;
                temp.Path = biModel.tableau_content_url;
                temp.RestApiPath = biModel.SAP_Rest_Url;
                // A view gets ViewId in addition to the workbook, project, site and user ids that
                // a workbook gets. GetPreviewImage relies on these ids to choose its image
                // request.
                if (biModel.ModelType == BIModelType.TableauView)
                {
                    temp.ViewId = biModel.View_id;
                    temp.WorkBookId = biModel.Workbook_id;
                    temp.ProjectId = biModel.Project_Id;
                    temp.SiteId = biModel.SiteId;
                    temp.UserId = biModel.Tab_UserId;
                    this.BiObject = temp;
                }
                else if (biModel.ModelType == BIModelType.TableauWorkbook)
                {
                    temp.WorkBookId = biModel.Workbook_id;
                    temp.ProjectId = biModel.Project_Id;
                    temp.SiteId = biModel.SiteId;
                    temp.UserId = biModel.Tab_UserId;
                    this.BiObject = temp;
                }
            }
        }

        /// <summary>
        /// Null or empty keys are ignored, so the existing key is kept.
        /// </summary>
        public void ChangeUniqueKey(String newKey)
        {
            if (!String.IsNullOrEmpty(newKey))
            {
                _uniqueKey = newKey;
            }
        }

        /// <summary>
        /// There is no await in the body, so the image requests run synchronously on the caller's
        /// thread before the returned task completes. Any exception is logged and swallowed, which
        /// leaves the icon as it was.
        /// </summary>
        public async Task GetPreviewImage()
        {
            try
            {
                if (this.BiObject is TableauObject)
                {
                    var tempBiObject = this.BiObject as TableauObject;
                    // Uses the ids that CreateBiObject copied, so CreateBiObject and BIConnection
                    // must be set before this is called.
                    if (tempBiObject.Type == BIModelType.TableauView)
                    {
                        tempBiObject.Icon = TableauServiceContext.Instance.GetTabViewPreviewImage(this.BIConnection, tempBiObject.SiteId, tempBiObject.WorkBookId, tempBiObject.ViewId);
                    }
                    else if (tempBiObject.Type == BIModelType.TableauWorkbook)
                    {
                        tempBiObject.Icon = TableauServiceContext.Instance.GetWorkBookImage(this.BIConnection, tempBiObject.SiteId, tempBiObject.WorkBookId);
                    }
                    // Notifies for the Icon property so views bound through BiObject pick up the
                    // new image.
                    OnPropertyChanged(() => this.BiObject.Icon);
                }
            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
           
        }

        private IsBusyModel _busyModel;
        /// <summary>
        /// Created on first read. Execute replaces it with the busy model of some tasks so that an
        /// indicator bound here follows that task's progress.
        /// </summary>
        public IsBusyModel BusyModel
        {
            get
            {
                if (_busyModel == null)
                {
                    _busyModel = new IsBusyModel();
                }
                return _busyModel;
            }
            set
            {
                _busyModel = value;
                OnPropertyChanged(() => this.BusyModel);
            }
        }

        /// <summary>
        /// Steps per run: start the busy indicator, reset StartTime, RunLog and Status, run each
        /// task in collection order, then set the status. EndTime is always set at the end, even
        /// after an exception, so RunDuration covers failed runs too.
        /// </summary>
        public async Task Execute(ExecutionMode mode = ExecutionMode.Normal)
        {
            try
            {
                this.BusyModel.SetBusyIndicator(true, mode.ToString() + " started....");
                this.StartTime = DateTime.Now;
                this.RunLog = string.Empty;
                this.Status = RunStatus.InProgress;
                foreach (IFunctionalTask task in this.SelectedTasksCollection)
                {
                    switch (task.Type)
                    {
                        case FunctionalTaskType.PowerBI_Switch_Report:
                            // The as casts assume that tasks of these types are SwitchTaskModel
                            // and GetTaskModel. A task of another class here makes the access
                            // throw, and the catch below handles it.
                            this.BusyModel = (task as SwitchTaskModel).BusyModel;
                            break;
                        case FunctionalTaskType.Validation:
                            this.BusyModel = (task as GetTaskModel).BusyModel;
                            break;
                        case FunctionalTaskType.PowerBI_Get_Visuals:
                            break;
                        case FunctionalTaskType.Interaction:
                            break;
                    }
                    // Each task gets a reference back to this case before it runs.
                    task.Testcase = this;
                    await task.Execute(mode);
                    // Waits one second after each task and blocks the current thread while doing
                    // so.
                    Thread.Sleep(1000);
                }
                // At least one Passed task is enough for Passed. For example, tasks [Failed,
                // Passed] give Passed, while an empty collection or no passed task gives Warning.
                // Finalize_Status applies a stricter rule.
                if (this.SelectedTasksCollection.Where(p => p.Status.Equals(RunStatus.Passed)).Count() == 0)
                {
                    this.Status = RunStatus.Warning;
                }
                else
                {
                    this.Status = RunStatus.Passed;
                }
            }
            catch (Exception ex)
            {
                // An exception in any task stops the loop, so the remaining tasks do not run; the
                // case is marked Warning and the message replaces the log.
                Logger4Net.WriteException(ex);
                this.Status = RunStatus.Warning;
                this.RunLog = ex.Message;
            }
            finally
            {
                this.EndTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Recomputes Status from the task statuses, which replaces the status that Execute set,
        /// and appends the logs of tasks that did not pass or get skipped.
        /// </summary>
        public void Finalize_Status()
        {
            RunStatus mtcStatus = RunStatus.Warning;
            StringBuilder taskRunLogs = new StringBuilder();
            // Skipped counts as passed. An empty collection gives 0 == 0 and so Passed.
            int PassCount = SelectedTasksCollection.Where(t => t.Status == RunStatus.Passed || t.Status == RunStatus.Skipped).Count();
            if (SelectedTasksCollection.Count == PassCount)
            {
                mtcStatus = RunStatus.Passed;
            }
            else
            {
                // PassedWithWarning and PassedWithPixelAndColorDiff are counted together as soft
                // warnings.
                int WarningCount = SelectedTasksCollection.Where(t => t.Status == RunStatus.PassedWithWarning || t.Status == RunStatus.PassedWithPixelAndColorDiff).Count();
                int FailedCount = SelectedTasksCollection.Where(t => t.Status == RunStatus.Failed).Count();
                int WarnedCount = SelectedTasksCollection.Where(t => t.Status == RunStatus.Warning).Count();
                int ErrorCount = SelectedTasksCollection.Where(t => t.Status == RunStatus.Error).Count();
                int AbortedCount = SelectedTasksCollection.Where(t => t.Status == RunStatus.Aborted).Count();

                foreach (var task in SelectedTasksCollection.Where(t => t.Status != RunStatus.Passed && t.Status != RunStatus.Skipped).ToList())
                {
                    taskRunLogs.AppendLine(task.RunLog);
                }
                // The checks run in priority order: soft warnings, then Failed, then Warning, then
                // Aborted. For example, [Passed, Failed, PassedWithWarning] gives Warning, because
                // warnings are checked before failures. A case with only Error tasks, or other
                // unlisted statuses, keeps the initial Warning.
                if (WarningCount > 0)
                {
                    mtcStatus = RunStatus.Warning;
                }
                else if (FailedCount > 0)
                {
                    mtcStatus = RunStatus.Failed;
                }
                else if (WarnedCount > 0)
                {
                    mtcStatus = RunStatus.Warning;
                }
                else if (FailedCount == 0 && WarnedCount == 0 && WarningCount == 0 && AbortedCount > 0)
                {
                    mtcStatus = RunStatus.Aborted;
                }
            }
            this.Status = mtcStatus;
            // The task logs are appended after whatever RunLog already holds, such as an exception
            // message from Execute, one task log per line.
            this.RunLog += taskRunLogs.ToString();
        }

        #endregion Methods
    }
}
