/*
 * Drives a run-history screen for one test plan: it loads the plan's past runs, lets the user pick
 * one, loads that run's test items, filters them by status and sums them into chart counts and an
 * overall status. OnViewModelLoaded leads to LoadRunHistoryData, which merges runs and selects the
 * newest; OnRunHistorySelectionChanged, LoadRunHistorySubjectArea and ResultsSelectionAction then
 * fill History_collection and PieChartCollection. Loading calls run on pool threads, while list
 * and chart updates go to the UI thread through ApplicationDispatcher. Is_BusyModel is shared by
 * the steps, and its IsStillLoadingData flag keeps other finally blocks from clearing the busy
 * indicator mid-load.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.CommonControls.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;
using Rectangle = System.Windows.Shapes.Rectangle;
using TextBlock = System.Windows.Controls.TextBlock;

namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// Each instance serves one plan. The events it listens to are static, so every open plan's
    /// instance receives each raise, and the handlers compare the plan in the event with Test_Plan
    /// before acting.
    /// </summary>
    public class RunHistoryViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Starts as an empty plan rather than null, so Test_Plan can be read before
        /// OnViewModelLoaded replaces it with the plan from the step parameters.
        /// </summary>
        Selvivik.Entities.TestPlan _testPlan = new Selvivik.Entities.TestPlan();
        SubjectAreaRunItemCollection _history_collection = new SubjectAreaRunItemCollection();
        /// <summary>
        /// Starts as an empty item, not null, so selection-dependent code sees a run before the
        /// first load; the null branches are reached only after a selection is cleared, for example
        /// when all runs are removed.
        /// </summary>
        SubjectAreaHistoryItem _selectedRunHistory = new SubjectAreaHistoryItem();

        public RunHistoryViewModel()
        {
            // The handlers are attached to static events and are detached in DisposeViewModel, which
            // runs when the plan's tab closes.
            EventsHandler.OnSendEmail += EventsHandler_OnSendEmail;
            EventsHandler.OnTPClosed += EventsHandler_OnTPClosed;
        }

        public Selvivik.Entities.TestPlan Test_Plan
        {
            get
            {
                return _testPlan;
            }
            set
            {
                _testPlan = value;
                // The plan is also handed to the base class as TestPlan_Details, keeping the
                // scheduler base and this class on the same plan object.
                base.TestPlan_Details = _testPlan;
            }
        }

        private Telerik.Windows.Controls.DelegateCommand _SendEmailCommand;
        /// <summary>
        /// Created on first read and reused afterwards, so bindings get the same command instance
        /// each time; the other command properties below follow the same pattern.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand SendEmailCommand
        {
            get
            {
                if (_SendEmailCommand == null)
                {
                    _SendEmailCommand = new Telerik.Windows.Controls.DelegateCommand(SendEmailAction);
                }
                return _SendEmailCommand;
            }
        }

        /// <summary>
        /// Opens a modal email form that is given the selected run's id and the plan. Failures
        /// while building or showing the window are logged, not shown to the user.
        /// </summary>
        private void SendEmailAction(object obj)
        {
            try
            {
                var SendEmailViewer = new ScrollViewer();
                var addEmailWindow = new RadWindow();
                addEmailWindow.Header = "Add Email Id";
                addEmailWindow.Owner = Application.Current.MainWindow;
                addEmailWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                addEmailWindow.ResizeMode = ResizeMode.CanResizeWithGrip;
                var emailViewerForm = new EmailViewer() { Is_Email = true, Id = SelectedRunHistory.Id, Plan = Test_Plan };
                SendEmailViewer.Content = emailViewerForm;
                addEmailWindow.Content = emailViewerForm;
                addEmailWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Flattens run items into a table with eight text columns, one row per item in collection
        /// order, for the notification email. An empty collection yields the columns with no rows.
        /// When called from the email handler the input is History_collection, so the logged count
        /// is the number of items after the status filter.
        /// </summary>
        private DataTable Format_Run_Data(SubjectAreaRunItemCollection run_Notify_Collection)
        {
            DataTable diff_table = new DataTable();

            Logger4Net.Write(LogLevel.Info, string.Format("[dashboard] {0} Email Notify begin. count {1}", Test_Plan.Name, run_Notify_Collection.Count));

            diff_table.Columns.Add(new DataColumn("Subject Area"));
            diff_table.Columns.Add(new DataColumn("Test Type"));
            diff_table.Columns.Add(new DataColumn("Test Details"));
            diff_table.Columns.Add(new DataColumn("Run Status"));
            diff_table.Columns.Add(new DataColumn("Logical Query"));
            diff_table.Columns.Add(new DataColumn("Physical Query"));
            diff_table.Columns.Add(new DataColumn("Result Data Status"));
            diff_table.Columns.Add(new DataColumn("Message"));
            DataRow row = null;
            foreach (SubjectAreaRunItem newRun in run_Notify_Collection)
            {
                row = diff_table.NewRow();
                row["Subject Area"] = newRun.SubjectArea_Item.SubjectArea_Name;
                row["Test Type"] = newRun.SubjectAreaType_desc;
                row["Test Details"] = newRun.Test_details;
                row["Run Status"] = newRun.Run_Status;
                row["Logical Query"] = newRun.Logical_Query;
                row["Physical Query"] = newRun.Physical_Query;
                row["Result Data Status"] = newRun.QueryResult_Run_Status;
                row["Message"] = newRun.Message;
                diff_table.Rows.Add(row);
            }
            return diff_table;
        }

        /// <summary>
        /// Sends the currently shown run items by email. The handler acts only when the event's
        /// plan has this plan's Id and the selected tab shows a plan with this plan's Name; other
        /// instances ignore the raise.
        /// </summary>
        void EventsHandler_OnSendEmail(object sender, CommonEventArgs e)
        {
            try
            {
                // e.Plan is cast directly, so an event carrying some other type throws here and
                // lands in the outer catch.
                var plan = (Selvivik.Entities.TestPlan)e.Plan;
                var selectedTab = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                if (plan.Id == Test_Plan.Id && selectedTab != null && selectedTab.TestPlan.Name == Test_Plan.Name)
                {
                    // e.Id is passed on as the run id; the address comes from e.Tag, trimmed, and
                    // is used only when IsEmail is set.
                    int runId = e.Id;
                    if (e.Tag != null && e.IsEmail)
                    {
                        string email = e.Tag.ToString().Trim();
                        try
                        {
                            Is_BusyModel.SetBusyIndicator(true, "Sending Email Notifications");
                            // History_collection holds the rows after the status filter, so the
                            // email carries what the grid shows: with the Fail filter active, only
                            // failed items are sent.
                            var diff_result = Format_Run_Data(History_collection);
                            TreeModelData.Instance.SendNotificationEmail(diff_result, Test_Plan, email, runId);
                            Logger4Net.Write(LogLevel.Info, string.Format("[report] {0} Email Notifications sent.", Test_Plan.Name));

                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                            Logger4Net.Write(LogLevel.Error, ex.Message.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Cleared on every path, including when the event was for another plan and the
                // indicator was never set.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Public entry that reloads the run list and reselects the newest run through
        /// RefreshSelectedRun.
        /// </summary>
        public void RefreshModelLoaded()
        {
            RefreshSelectedRun();
        }

        /// <summary>
        /// async void, so callers cannot await it and errors are logged here. The busy indicator is
        /// set before the step parameters are checked, and the finally block clears it even when
        /// the method returns early.
        /// </summary>
        public async void OnViewModelLoaded()
        {
            // The plan is captured before Test_Plan is replaced below, so the busy-off event in
            // finally goes to the same plan that received the busy-on event.
            Selvivik.Entities.TestPlan busyPlan = Test_Plan;
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading run history ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                // Without a step or its parameters there is no plan or user to load with, so
                // nothing loads.
                if (CurrentStep == null || CurrentStep.Parameters == null)
                    return;
                // The as-cast yields null when the stored parameter is not a TestPlan.
                Test_Plan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as Selvivik.Entities.TestPlan;
                // LoadRunHistoryData runs on a pool thread; it contains no await, so it runs to
                // its end there before this await resumes, and its list updates go to the UI
                // thread through ApplicationDispatcher.
                await System.Threading.Tasks.Task.Run(() =>
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading run history ...");
                    LoadRunHistoryData();
                });

                // The menu-selection event is raised only on clients, not when GlobalSharedData
                // marks this process as the server.
                if (!GlobalSharedData.Instance.IsServer)
                    EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Run History", Data = Test_Plan });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // If LoadRunHistorySubjectArea is still loading run details, the indicator is left
                // on because that method clears it itself when done.
                if (!Is_BusyModel.IsStillLoadingData)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(busyPlan, new CommonEventArgs() { Data = busyPlan, IsBusy = false });
                }
            }
        }

        /// <summary>
        /// Created lazily on first read; the same instance serves each busy on/off call in this
        /// class unless replaced through the setter.
        /// </summary>
        public Selvivik.Entities.IsBusyModel Is_BusyModel
        {
            get
            {
                if (_Is_busyModel == null)
                {
                    _Is_busyModel = new IsBusyModel();
                }
                return _Is_busyModel;
            }
            set
            {
                _Is_busyModel = value;
                OnPropertyChanged(() => Is_BusyModel);
            }
        }

        public SubjectAreaHistoryItemCollection SubjectArea_History_Collection
        {
            get
            {
                if (_SubjectArea_History_Collection == null)
                {
                    _SubjectArea_History_Collection = new SubjectAreaHistoryItemCollection();
                }
                // Every read rebuilds the collection sorted newest first by Time and stores it
                // back, so the field is reordered on each access and two reads return different
                // instances. Items added to a returned instance are kept, since that instance is
                // the stored one, and are sorted into place on the next read.
                _SubjectArea_History_Collection = new SubjectAreaHistoryItemCollection(_SubjectArea_History_Collection.OrderByDescending(o => o.Time));
                return _SubjectArea_History_Collection;
            }
            set
            {
                _SubjectArea_History_Collection = value;
                OnPropertyChanged(() => SubjectArea_History_Collection);
            }
        }

        /// <summary>
        /// Opens the description or disposition editor, depending on the parameter type.
        /// </summary>
        public DelegateCommand<object> ViewTextCommand
        {
            get
            {
                if (_ViewTextCommand == null)
                {
                    _ViewTextCommand = new DelegateCommand<object>(ViewDescriptionAction);
                }
                return _ViewTextCommand;
            }
        }

        public Telerik.Windows.Controls.DelegateCommand ViewErrorMessageCommand
        {
            get
            {

                if (_ViewErrorMessageCommand == null)
                {
                    _ViewErrorMessageCommand = new Telerik.Windows.Controls.DelegateCommand(ViewErrorMessageAction);
                }
                return _ViewErrorMessageCommand;
            }
        }

        #region Actions

        /// <summary>
        /// Shows a run item's message, or a string passed directly, in a read-only text window. An
        /// empty string returns silently, while an empty run item message, a null or any other
        /// parameter type gets an alert; the finally block clears the busy state on all paths.
        /// </summary>
        private void ViewErrorMessageAction(object item)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
            try
            {
                string message = string.Empty;
                if (item is SubjectAreaRunItem)
                {
                    var runItem = (SubjectAreaRunItem)item;
                    message = runItem.Message;
                }
                else if (item is string)
                {
                    message = item.ToString();
                }
                if (string.IsNullOrEmpty(message))
                {
                    if (!(item is string))
                    {
                        RadWindow.Alert(new DialogParameters { Header = "Alert", Content = "No message found for selected item.", Owner = Application.Current.MainWindow });
                    }
                    return;
                }
                ViewXml(true, message, "Message");
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }

        /// <summary>
        /// A SubjectAreaItem opens its description editor; anything else is treated as a
        /// SubjectAreaRunItem and opens its disposition editor. In both cases the record is written
        /// first: saved when its id is zero or negative, otherwise updated. The editor opens only
        /// if the id is positive after that write, so it depends on the save giving the record an
        /// id.
        /// </summary>
        void ViewDescriptionAction(object param)
        {
            try
            {
                // The BI user stored in the step parameters is passed to every database call in
                // this method.
                BIModel bi_model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);
                if (param is SubjectAreaItem)
                {
                    var subject_area = param as SubjectAreaItem;
                    if (subject_area.Tc_Id <= 0)
                    {
                        DBHelper.SaveTestCase(subject_area, bi_model, Test_Plan);
                        // Marked saved only on the first-save path; updates leave Is_Saved as it
                        // is.
                        subject_area.Is_Saved = true;
                    }
                    else
                    {
                        DBHelper.UpdateTestCase(subject_area, bi_model, Test_Plan);
                    }
                    if (subject_area.Tc_Id > 0)
                    {
                        var ViewerResult = new ScrollViewer();
                        var editDescriptionWindow = new RadWindow();
                        editDescriptionWindow.Header = "Edit Description";
                        editDescriptionWindow.Owner = Application.Current.MainWindow;
                        editDescriptionWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        editDescriptionWindow.ResizeMode = ResizeMode.CanResizeWithGrip;
                        // The editor gets the test case id and the plan along with the current
                        // description text.
                        var TxtViewer = new TextViewer() { DataText = subject_area.Description.ToString(), Is_Description = true, Id = subject_area.Tc_Id, Plan = Test_Plan };
                        ViewerResult.Content = TxtViewer;
                        editDescriptionWindow.Content = TxtViewer;
                        editDescriptionWindow.ShowDialog();
                    }
                }
                else
                {
                    // The as-cast yields null for any other type, which then fails on TcRunId and
                    // is logged by the catch.
                    var runhistory = param as SubjectAreaRunItem;
                    if (runhistory.TcRunId <= 0)
                    {
                        DBHelper.SaveTestCaseRun(runhistory, bi_model, Test_Plan);
                    }
                    else
                    {
                        DBHelper.UpdateTestCaseRun(runhistory, bi_model, Test_Plan);
                    }
                    if (runhistory.TcRunId > 0)
                    {
                        var ViewerResult = new ScrollViewer();
                        var editDispositionWindow = new RadWindow();
                        editDispositionWindow.Header = "Edit Disposition";
                        editDispositionWindow.Owner = Application.Current.MainWindow;
                        editDispositionWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        editDispositionWindow.ResizeMode = ResizeMode.CanResizeWithGrip;
                        // Same flow as the description branch, keyed by TcRunId and with
                        // Is_Description false.
                        var TxtViewer = new TextViewer() { DataText = runhistory.Disposition.ToString(), Is_Description = false, Id = runhistory.TcRunId, Plan = Test_Plan };
                        ViewerResult.Content = TxtViewer;
                        editDispositionWindow.Content = TxtViewer;
                        editDispositionWindow.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        private DelegateCommand<object> _ViewTextCommand;
        private Telerik.Windows.Controls.DelegateCommand _ViewErrorMessageCommand;
        private IsBusyModel _Is_busyModel;
        private SubjectAreaHistoryItemCollection _SubjectArea_History_Collection;       
        #endregion

        /// <summary>
        /// Assigning a new chart list recomputes the status totals and Final_Status from its
        /// entries; clearing the existing list in place does not, since only the setter does this
        /// work.
        /// </summary>
        public ChartModelCollection PieChartCollection
        {
            get
            {
                if (_pieChartCollection == null)
                {
                    _pieChartCollection = new ChartModelCollection();
                }
                return _pieChartCollection;
            }
            set
            {
                _pieChartCollection = value;
                if (value != null)
                {
                    // All_Value sums every entry with a non-empty name; the others match names
                    // case-insensitively after trimming, so " pass " counts as PASS.
                    All_Value = PieChartCollection.Where(r => r.Name != String.Empty).Sum(r => r.Count);
                    Pass_Value = PieChartCollection.Where(r => r.Name.ToUpper().Trim() == "PASS").Sum(r => r.Count);
                    Fail_Value = PieChartCollection.Where(r => r.Name.ToUpper().Trim() == "FAIL").Sum(r => r.Count);
                    Warning_Value = PieChartCollection.Where(r => r.Name.ToUpper().Trim() == "WARNING").Sum(r => r.Count);
                    Error_Value = PieChartCollection.Where(r => r.Name.ToUpper().Trim() == "ERROR").Sum(r => r.Count);
                    Running_Value = PieChartCollection.Where(r => r.Name.ToUpper().Trim() == "RUNNING").Sum(r => r.Count);
                    // The status is Pass only when every counted item passed. Example: Pass 8 and
                    // Warning 2 give All 10 and Pass 8, so the result is Fail; an empty list gives
                    // 0 and 0 and so Pass.
                    if (All_Value == Pass_Value)
                    {
                        Final_Status = "Pass";
                    }
                    else
                    {
                        Final_Status = "Fail";
                    }
                }
                OnPropertyChanged(() => PieChartCollection);
            }
        }
        
        public SubjectAreaRunItemCollection History_collection // store what is the data for history
        {
            get
            {
                return _history_collection;
            }
            set
            {
                // Replaced as a whole rather than edited in place, and each replacement notifies
                // the grid; the email handler reads whatever list is current.
                _history_collection = value;
                OnPropertyChanged(() => History_collection);
            }
        }

        /// <summary>
        /// Rebuilds History_collection from the selected run's items for a status filter. "All" in
        /// any case copies every item; another value keeps items whose Run_Status prints the same
        /// ignoring case, so "fail" keeps items printing as Fail. A null filter empties the list;
        /// no selected run empties it, zeroes all six counters and sets Final_Status to None. The
        /// body has no await, so the returned task is already complete when the call returns, which
        /// is why callers can drop it.
        /// </summary>
        private async System.Threading.Tasks.Task ResultsSelectionAction(object param)
        {
            try
            {
                if (param == null)
                {
                    History_collection = new SubjectAreaRunItemCollection();
                    return;
                }
                string FilterString = param.ToString();
                if (SelectedRunHistory != null)
                {
                    if (FilterString.ToUpper() != "ALL")
                    {
                        History_collection = new SubjectAreaRunItemCollection((SelectedRunHistory.Collection.Where(r => r.Run_Status.ToString().ToUpper() == FilterString.ToUpper())));
                    }
                    else
                    {
                        History_collection = new SubjectAreaRunItemCollection(SelectedRunHistory.Collection);
                    }
                }
                else
                {
                    History_collection = new SubjectAreaRunItemCollection();
                    All_Value = 0;
                    Pass_Value = 0;
                    Fail_Value = 0;
                    Warning_Value = 0;
                    Error_Value = 0;
                    Running_Value = 0;
                    Final_Status = "None";
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Null or empty values read back as an empty string, so bindings never get null.
        /// </summary>
        public string Final_Status
        {
            get
            {
                if (string.IsNullOrEmpty(_Final_Status))
                {
                    _Final_Status = string.Empty;
                }
                return _Final_Status;
            }
            set
            {
                _Final_Status = value;
                OnPropertyChanged(() => Final_Status);
            }
        }

        /// <summary>
        /// Totals set by PieChartCollection's setter and zeroed by ResultsSelectionAction when no
        /// run is selected.
        /// </summary>
        public int All_Value
        {
            get { return _All_Value; }
            set
            {
                _All_Value = value;
                OnPropertyChanged(() => All_Value);
            }
        }

        public int Pass_Value
        {
            get { return _Pass_Value; }
            set
            {
                _Pass_Value = value;
                OnPropertyChanged(() => Pass_Value);
            }
        }

        public int Fail_Value
        {
            get { return _Fail_Value; }
            set
            {
                _Fail_Value = value;
                OnPropertyChanged(() => Fail_Value);
            }
        }

        public int Warning_Value
        {
            get { return _Warning_Value; }
            set
            {
                _Warning_Value = value;
                OnPropertyChanged(() => Warning_Value);
            }
        }

        public int Error_Value
        {
            get { return _Error_Value; }
            set
            {
                _Error_Value = value;
                OnPropertyChanged(() => Error_Value);
            }
        }

        public int Running_Value
        {
            get { return _Running_Value; }
            set
            {
                _Running_Value = value;
                OnPropertyChanged(() => Running_Value);
            }
        }

        /// <summary>
        /// Status filter check states; LoadRunHistorySubjectArea resets them to All checked
        /// whenever a run's items are loaded.
        /// </summary>
        public bool Is_All_Checked
        {
            get { return _Is_All_Checked; }
            set
            {
                _Is_All_Checked = value;
                OnPropertyChanged(() => Is_All_Checked);
            }
        }
        public bool Is_Pass_Checked
        {
            get { return _Is_Pass_Checked; }
            set
            {
                _Is_Pass_Checked = value;
                OnPropertyChanged(() => Is_Pass_Checked);
            }
        }

        public bool Is_Fail_Checked
        {
            get { return _Is_Fail_Checked; }
            set
            {
                _Is_Fail_Checked = value;
                OnPropertyChanged(() => Is_Fail_Checked);
            }
        }

        public bool Is_Warning_Checked
        {
            get { return _Is_Warning_Checked; }
            set
            {
                _Is_Warning_Checked = value;
                OnPropertyChanged(() => Is_Warning_Checked);
            }
        }

        public bool Is_Error_Checked
        {
            get { return _Is_Error_Checked; }
            set
            {
                _Is_Error_Checked = value;
                OnPropertyChanged(() => Is_Error_Checked);
            }
        }

        public bool Is_Running_Checked
        {
            get { return _Is_Running_Checked; }
            set
            {
                _Is_Running_Checked = value;
                OnPropertyChanged(() => Is_Running_Checked);
            }
        }
        public SubjectAreaHistoryItem SelectedRunHistory
        {
            get
            {
                return _selectedRunHistory;
            }
            set
            {
                // A change is also raised for ALMVisibilty, which is computed from the selected
                // run and would otherwise not refresh.
                _selectedRunHistory = value;
                OnPropertyChanged(() => SelectedRunHistory);
                OnPropertyChanged(() => ALMVisibilty);
            }
        }
        /// <summary>
        /// These async void wrappers let the command delegates, which take plain actions, start the
        /// Task-returning handlers without awaiting them.
        /// </summary>
        private async void ResultsSelectionAction_normal(string obj)
        {
            await ResultsSelectionAction(obj);
        }

        private async void OnRunHistorySelectionChanged_normal(object obj)
        {
            await OnRunHistorySelectionChanged(obj);
        }

        private DelegateCommand<string> _resultsSelectionCommand;

        /// <summary>
        /// Gets the ResultsSelectionCommand.
        /// </summary>
        public DelegateCommand<string> ResultsSelectionCommand
        {
            get
            {
                if (_resultsSelectionCommand == null)
                    _resultsSelectionCommand = new DelegateCommand<string>((obj) =>
                    {
                        ResultsSelectionAction_normal(obj);
                    });
                return _resultsSelectionCommand;
            }
        }

        private Telerik.Windows.Controls.DelegateCommand _selectedRunHistoryChangeCommand;

        /// <summary>
        /// Gets the SelectedRunHistoryChangeCommand.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand SelectedRunHistoryChangeCommand
        {
            get
            {
                if (_selectedRunHistoryChangeCommand == null)
                    _selectedRunHistoryChangeCommand = new Telerik.Windows.Controls.DelegateCommand(OnRunHistorySelectionChanged_normal);
                return _selectedRunHistoryChangeCommand;
            }
        }

        private DelegateCommand<object> _removeTestPlanRunsCommand;

        /// <summary>
        /// Gets the RemoveTestPlanRunsCommand.
        /// </summary>
        public DelegateCommand<object> RemoveTestPlanRunsCommand
        {
            get
            {
                if (_removeTestPlanRunsCommand == null)
                    _removeTestPlanRunsCommand = new DelegateCommand<object>(RemoveTestPlanRuns);
                return _removeTestPlanRunsCommand;
            }
        }

        private DelegateCommand<object> _ViewPhysicalQueryCommand;

        /// <summary>
        /// Gets the ViewPhysicalQueryCommand.
        /// </summary>
        public DelegateCommand<object> ViewPhysicalQueryCommand
        {
            get { return _ViewPhysicalQueryCommand ?? (_ViewPhysicalQueryCommand = new DelegateCommand<object>(ViewPhysicalQueryAction)); }
        }

        private DelegateCommand<object> _ViewLogicalQueryCommand;

        /// <summary>
        /// Gets the ViewLogicalQueryCommand.
        /// </summary>
        public DelegateCommand<object> ViewLogicalQueryCommand
        {
            get { return _ViewLogicalQueryCommand ?? (_ViewLogicalQueryCommand = new DelegateCommand<object>(ViewLogicalQueryAction)); }
        }

        private DelegateCommand<object> _ViewQueryResultCommand;

        /// <summary>
        /// Gets the ViewQueryResultCommand.
        /// </summary>
        public DelegateCommand<object> ViewQueryResultCommand
        {
            get { return _ViewQueryResultCommand ?? (_ViewQueryResultCommand = new DelegateCommand<object>(ViewQueryResultAction)); }
        }
        private Selvivik.Common.Command.DelegateCommand _refreshRunHistoryCommand;

        /// <summary>
        /// Gets the RefreshRunHistoryCommand.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand RefreshRunHistoryCommand
        {
            get
            {
                // Reloads the run list without clearing it, through RefreshSelectedRun.
                if (_refreshRunHistoryCommand == null)
                    _refreshRunHistoryCommand = new Selvivik.Common.Command.DelegateCommand(RefreshSelectedRun);
                return _refreshRunHistoryCommand;
            }
        }

        /// <summary>
        /// Holds the navigation step whose Parameters supply the plan and the BI user; most loading
        /// methods read it without a null check, so it must be set before they run.
        /// </summary>
        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }

        /// <summary>
        /// Publishes CurrentStep to the application event aggregator so the target it names is
        /// shown. On a client, navigation is refused with an alert while the busy indicator is on;
        /// the server skips that check.
        /// </summary>
        private void NavigationAction(object item)
        {
            if (Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
            {

                RadWindow.Alert(new DialogParameters
                {
                    Content = new TextBlock
                    {
                        MaxWidth = 350,
                        TextWrapping = System.Windows.TextWrapping.Wrap,
                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
                    },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                return;
            }
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                if (item != null && item.ToString().Equals("Back"))
                {
                    // "Back" points the step at the Run screen; any other value publishes the step
                    // with whatever target it already has.
                    CurrentStep.NavigateToName = "Run";
                }
                EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }

        private DelegateCommand<string> _navigationCommand;
        public DelegateCommand<string> NavigationCommand
        {
            get
            {
                if (_navigationCommand == null)
                {
                    _navigationCommand = new DelegateCommand<string>(NavigationAction);
                }
                return _navigationCommand;
            }
        }

        private Selvivik.CommonControls.Model.SubjectArea.ChartModelCollection _pieChartCollection;
        private string _Final_Status;
        private int _All_Value;
        private int _Pass_Value;
        private int _Fail_Value;
        private int _Warning_Value;
        private int _Error_Value;
        private int _Running_Value;
        private bool _Is_All_Checked;
        private bool _Is_Pass_Checked;
        private bool _Is_Fail_Checked;
        private bool _Is_Warning_Checked;
        private bool _Is_Error_Checked;
        private bool _Is_Running_Checked;
        private ProgressBarItem _currentStep;
        #region View
        public Visibility _ALMVisibilty;
        /// <summary>
        /// Visible only when a run is selected and it carries a non-empty ALM_Message; the value
        /// follows the selection, which is why SelectedRunHistory's setter raises a change for this
        /// property.
        /// </summary>
        public Visibility ALMVisibilty
        {
            get
            {
                if (SelectedRunHistory == null || string.IsNullOrEmpty(SelectedRunHistory.ALM_Message))
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            set
            {
                _ALMVisibilty = value;
                OnPropertyChanged(() => ALMVisibilty);
            }

        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Loads the details of a chosen run and then shows all its items. Parameters that are not
        /// a SubjectAreaHistoryItem, including null, do nothing. A run with Id zero or less skips
        /// the detail load but still gets the All filter, which copies whatever items it already
        /// holds.
        /// </summary>
        async System.Threading.Tasks.Task OnRunHistorySelectionChanged(object param)
        {
            Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
            if (param != null && param is SubjectAreaHistoryItem)
            {
                Logger4Net.Write(LogLevel.Info, "Loading run history details for selected run.");
                Is_BusyModel.ChangeMessage("Loading run history details for selected run.. Please wait...");
                BIModel bi_model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);
                var run_history = (SubjectAreaHistoryItem)param;
                OnPropertyChanged(() => SubjectArea_History_Collection);
                if (run_history != null && run_history.Id > 0)
                {
                    await LoadRunHistorySubjectArea(run_history);
                    // The collection change is raised again on the UI thread once the detail load
                    // finishes.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        OnPropertyChanged(() => SubjectArea_History_Collection);
                    }
                    );
                }

                // Runs after the detail load, so the filter reads the items that load put into the
                // run.
                var ret = ResultsSelectionAction("All");
                await ret;
            }
        }

        /// <summary>
        /// Queries the plan's runs and merges them into the current list on the UI thread. Runs
        /// already present by Id are kept as they are, so a reload does not replace loaded details.
        /// Example: the list holds Ids 3 and 5 and the query returns 3, 5 and 7; only 7 is added.
        /// The list is then sorted newest first, and the run with the latest Time is selected and
        /// its details loaded.
        /// </summary>
        async System.Threading.Tasks.Task LoadRunHistoryData()
        {
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                Logger4Net.Write(LogLevel.Info, "Loading run history details.");
                Is_BusyModel.ChangeMessage("Loading run history details.. Please wait...");
                BIModel bi_model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);
                var collection = DBHelper.LoadRunHistory(Test_Plan, bi_model);
                ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            var newRuns = collection.Where(r => !SubjectArea_History_Collection.Select(c => c.Id).ToList().Contains(r.Id)).OrderByDescending(o => o.Time).ToList();
                            var historyCollection = new SubjectAreaHistoryItemCollection(SubjectArea_History_Collection.OrderByDescending(o => o.Time));
                            foreach (var newRun in newRuns)
                            {
                                historyCollection.Add(newRun);
                            }
                            historyCollection = new SubjectAreaHistoryItemCollection(historyCollection.OrderByDescending(o => o.Time));
                            SubjectArea_History_Collection = historyCollection;
                            OnPropertyChanged(() => SubjectArea_History_Collection);
                            // With several runs the latest by Time is chosen; with exactly one it
                            // is chosen; with none the selection stays as it was.
                            if (SubjectArea_History_Collection.Count > 1)
                            {
                                SelectedRunHistory = SubjectArea_History_Collection.OrderBy(o => o.Time).LastOrDefault();
                            }
                            else if (SubjectArea_History_Collection.Count == 1)
                            {
                                SelectedRunHistory = SubjectArea_History_Collection.OrderBy(o => o.Time).FirstOrDefault();
                            }
                            // The task is not awaited, so the dispatched block ends while details
                            // may still be loading; IsStillLoadingData marks that state for the
                            // other methods.
                            OnRunHistorySelectionChanged(SelectedRunHistory);
                        });
            }
            catch (Exception ex)
            {
                // Errors are logged through the dispatcher on the UI thread.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(ex);
                });
            }
        }

        /// <summary>
        /// Fills a run's test items and builds its chart. The run is looked up by Id in the current
        /// list, so details land on the instance the list holds even when a different object with
        /// the same Id is passed in. IsStillLoadingData is set for the whole load and cleared at
        /// the end, including on failure, which tells the other finally blocks to leave the busy
        /// indicator alone meanwhile.
        /// </summary>
        async System.Threading.Tasks.Task LoadRunHistorySubjectArea(SubjectAreaHistoryItem Sel_runHistory)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
            Is_BusyModel.IsStillLoadingData = true;
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                Logger4Net.Write(LogLevel.Info, "Subject Area Load Run History.");
                var runHistory = SubjectArea_History_Collection.Where(r => r.Id == Sel_runHistory.Id).FirstOrDefault();
                // The old chart entries are removed in place so the previous run's slices do not
                // show during the load; the totals stay as they were until a new list is assigned.
                PieChartCollection.Clear();
                BIModel bi_model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);
                if (runHistory != null)
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    Is_BusyModel.IsStillLoadingData = true;
                    // The database read runs on a pool thread; the code after it reads
                    // runHistory.Collection once this call has returned.
                    await System.Threading.Tasks.Task.Run(() =>
                       {
                           DBHelper.LoadRunTestCases(bi_model, runHistory);
                       });
                }
                if (runHistory != null)
                {
                    // Loading a run resets the status filter to All.
                    Is_All_Checked = true; Is_Pass_Checked = false; Is_Fail_Checked = false; Is_Warning_Checked = false; Is_Error_Checked = false; Is_Running_Checked = false;
                    History_collection = new SubjectAreaRunItemCollection(runHistory.Collection);
                }

                OnPropertyChanged(() => SubjectArea_History_Collection);
                ApplicationDispatcher.Instance.Dispatch(() =>
                               {
                                   ChartModelCollection pie_chart_collection = new ChartModelCollection();
                                   ChartModelCollection line_chart_collection = new ChartModelCollection();

                                   // Colors are handed out in order, one per distinct status, so
                                   // the number of distinct statuses must not exceed the length of
                                   // this array.
                                   string[] colors = { "#FF8EBC00", "#FF25A0DA", "#FFEB7A2A", "#FFD8E404", "#FF309B46", "#FF16ABA9", "#FFF3AB9D", "#FFC3AB9D", "#FF13FB9D", "#FF93FB9D", "#FF93FB9D", "#FF478926" };
                                   OnPropertyChanged(() => SubjectArea_History_Collection);
                                   // Items are grouped by Run_Status with the enum description as
                                   // the slice name. Example: statuses Pass, Pass, Fail give a
                                   // Pass slice of 2 with the first color and a Fail slice of 1
                                   // with the second, in order of first appearance.
                                   var column_chart_collection = runHistory.Collection.GroupBy(r => new { r.Run_Status }).
                                       Select(grp => new { DisplayName = EnumHelper.GetEnumDescription(grp.Key.Run_Status), Status = grp.Key.Run_Status, Count = grp.Count() }).
                                       ToList();
                                   int i = 0;
                                   foreach (var item in column_chart_collection)
                                   {
                                       pie_chart_collection.Add(new ChartModel() { Value = item.Count, Count = item.Count, Name = item.DisplayName, Color = new SolidColorBrush(HexToColor.GetColorFromHexString(colors[i])) });
                                       i++;
                                   }
                                   // Assigning through the setter recomputes the totals and
                                   // Final_Status; in the example above, if the descriptions read
                                   // Pass and Fail, All is 3 and Pass is 2, so Final_Status is
                                   // Fail.
                                   PieChartCollection = pie_chart_collection;
                                   Is_BusyModel.SetBusyIndicator(false);
                                   EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                               }
                );
                Is_BusyModel.IsStillLoadingData = false;

            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() => { Logger4Net.WriteException(ex); });
            }
            finally
            {
                // The finally block repeats the reset so a failed load still releases the
                // indicator and the loading flag.
                Is_BusyModel.IsStillLoadingData = false;
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }

        #endregion

        /// <summary>
        /// Deletes runs after a confirmation dialog. "All" removes every run of the plan when the
        /// list is not empty; "Selected" removes the selected run. The database and list changes
        /// happen in the dialog's Closed handler and only when the user confirms.
        /// </summary>
        void RemoveTestPlanRuns(object param)
        {
            // Anything not handled inside, such as a null parameter failing on ToString, ends in
            // the outer catch, which discards it.
            try
            {
                Is_BusyModel.SetBusyIndicator(true);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                BIModel bi_model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);
                Logger4Net.Write(LogLevel.Info, string.Format("Removing selected test plan runs"));
                try
                {
                    if (param.ToString() == "All" && SubjectArea_History_Collection.Count > 0)
                    {
                        Is_BusyModel.ChangeMessage(string.Format("Removing complete test plan runs"));
                        DialogParameters dp = new DialogParameters();
                        dp.Owner = Application.Current.MainWindow;
                        dp.DialogStartupLocation = WindowStartupLocation.CenterOwner;
                        dp.Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV205").ToString();
                        // On confirm the list becomes empty, so the selection becomes null and the
                        // All filter resets the counters and sets Final_Status to None.
                        dp.Closed += (s, args) =>
                        {
                            if (args.DialogResult == true)
                            {
                                DBHelper.RemoveAllTestPlanRuns(Test_Plan, bi_model);
                                SubjectArea_History_Collection = new SubjectAreaHistoryItemCollection();
                                Logger4Net.Write(LogLevel.Info, "Cleared all runs.");
                                SelectedRunHistory = SubjectArea_History_Collection.FirstOrDefault();
                                var cleared = ResultsSelectionAction("All");
                            }
                        };
                        RadWindow.Confirm(dp);
                    }
                    else if (param.ToString() == "Selected" && SelectedRunHistory != null)
                    {
                        Is_BusyModel.ChangeMessage(string.Format("Removing selected test plan runs"));
                        DialogParameters dp = new DialogParameters();
                        dp.Owner = Application.Current.MainWindow;
                        dp.DialogStartupLocation = WindowStartupLocation.CenterOwner;
                        dp.Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV206").ToString();
                        var selectedRun = SelectedRunHistory;
                        dp.Closed += (s, args) =>
                        {
                            if (args.DialogResult == true)
                            {
                                // The run selected when the dialog opened is the run that gets
                                // removed.
                                DBHelper.RemoveSelectedTestPlanRun(selectedRun, bi_model);
                                Logger4Net.Write(LogLevel.Info, selectedRun.TP_Name + " " + selectedRun.Time + " removed.");
                                // The run is dropped from the list by Id and the rest stay newest
                                // first, so the next line selects the newest remaining run.
                                SubjectArea_History_Collection = new SubjectAreaHistoryItemCollection(SubjectArea_History_Collection.Where(r => r.Id != selectedRun.Id).OrderByDescending(o => o.Time));
                                SelectedRunHistory = SubjectArea_History_Collection.FirstOrDefault();
                                OnRunHistorySelectionChanged(SelectedRunHistory);
                                var refreshed = ResultsSelectionAction("All");
                            }
                        };
                        RadWindow.Confirm(dp);
                    }
                    // These steps run after the dialog call whichever branch was taken, and also
                    // when neither matched: the newest run is selected, its details reloaded and
                    // the All filter applied.
                    OnPropertyChanged(() => SubjectArea_History_Collection);
                    SelectedRunHistory = SubjectArea_History_Collection.FirstOrDefault();
                    OnRunHistorySelectionChanged(SelectedRunHistory);
                    var ret = ResultsSelectionAction("All");
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                finally
                {
                    // Same rule as in OnViewModelLoaded: the indicator stays on while run details
                    // are still loading.
                    if (!Is_BusyModel.IsStillLoadingData)
                    {
                        Is_BusyModel.SetBusyIndicator(false);
                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Shows a run item's result table in a grid window, or an alert with a configured message
        /// when the table has no rows. Any failure, including a parameter that is not a
        /// SubjectAreaRunItem or a missing table, shows a second configured message and logs the
        /// exception.
        /// </summary>
        private void ViewQueryResultAction(object obj)
        {
            try
            {
                var selectedRun = (SubjectAreaRunItem)obj;
                if (selectedRun != null)
                {
                    DataTable diff_table = selectedRun.Run_Result;
                    if (diff_table.Rows.Count > 0)
                    {
                        ShowData(diff_table, "Result Data");
                    }
                    else
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = System.Windows.TextWrapping.Wrap,
                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });

                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content = new TextBlock
                    {
                        MaxWidth = 350,
                        TextWrapping = System.Windows.TextWrapping.Wrap,
                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296").ToString()
                    },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });

                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296").ToString());
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Shows the item's physical query text in a text window; an empty query or any failure
        /// gives the same "no data" alert.
        /// </summary>
        private void ViewPhysicalQueryAction(object obj)
        {
            try
            {
                var selectedRun = (SubjectAreaRunItem)obj;
                if (selectedRun != null)
                {
                    string xml = selectedRun.Physical_Query.ToString();
                    if (string.IsNullOrEmpty(xml))
                    {
                        RadWindow.Alert(new DialogParameters { Header = "Alert", Content = "No Data found for selected item.", Owner = Application.Current.MainWindow });
                        return;
                    }
                    ViewXml(true, xml, "Physical Query");
                }
            }
            catch (Exception)
            {
                RadWindow.Alert(new DialogParameters { Header = "Alert", Content = "No Data found for selected item.", Owner = Application.Current.MainWindow });
            }
        }

        /// <summary>
        /// Same flow as ViewPhysicalQueryAction, reading Logical_Query instead.
        /// </summary>
        private void ViewLogicalQueryAction(object obj)
        {
            try
            {
                var selectedRun = (SubjectAreaRunItem)obj;
                if (selectedRun != null)
                {
                    string xml = selectedRun.Logical_Query.ToString();
                    if (string.IsNullOrEmpty(xml))
                    {
                        RadWindow.Alert(new DialogParameters { Header = "Alert", Content = "No Data found for selected item.", Owner = Application.Current.MainWindow });
                        return;
                    }
                    ViewXml(true, xml, "Logical Query");
                }
            }
            catch (Exception)
            {
                RadWindow.Alert(new DialogParameters { Header = "Alert", Content = "No Data found for selected item.", Owner = Application.Current.MainWindow });
            }
        }

        /// <summary>
        /// Opens a fixed-size modal window. With isText the content is a wrapping, scrollable text
        /// box; otherwise the text is parsed as XML and shown in a schema window, and if parsing or
        /// showing fails the plain text box is used instead.
        /// </summary>
        void ViewXml(bool isText, string xml, string header)
        {
            try
            {
                var ViewerResult = new ScrollViewer();
                var xmlViewerWindow = new RadWindow();
                
                xmlViewerWindow.Header = header;
                // The window is 850 by 640 and not resizable, leaving room around the 800 by 600
                // text box.
                xmlViewerWindow.Height = 640;
                xmlViewerWindow.Width = 850;
                xmlViewerWindow.Owner = Application.Current.MainWindow;
                xmlViewerWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                xmlViewerWindow.ResizeMode = ResizeMode.NoResize;
                if (isText)
                {
                    var TxtViewer = new System.Windows.Controls.TextBox() { Text = xml, TextWrapping = TextWrapping.Wrap, VerticalContentAlignment = VerticalAlignment.Top, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
                    TxtViewer.Height = 600;
                    TxtViewer.Width = 800;
                    ViewerResult.Content = TxtViewer;
                    xmlViewerWindow.Content = ViewerResult;
                    xmlViewerWindow.ShowDialog();
                }
                else
                {
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        // LoadXml throws on text that is not well-formed XML, which sends control
                        // to the text fallback below.
                        doc.LoadXml(xml);

                        Selvivik.CommonControls.Views.ViewSchemaWindow schemaWindow = new ViewSchemaWindow();
                        schemaWindow.xmlDocument = doc;
                        schemaWindow.Title = header;
                        schemaWindow.Height = 600;
                        schemaWindow.Width = 800;
                        schemaWindow.Owner =Application.Current.MainWindow;
                        schemaWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        schemaWindow.ResizeMode = ResizeMode.NoResize;
                        schemaWindow.ShowDialog();
                    }
                    catch
                    {
                        var TxtViewer = new System.Windows.Controls.TextBox() { Text = xml, TextWrapping = TextWrapping.Wrap, VerticalContentAlignment = VerticalAlignment.Top, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
                        TxtViewer.Height = 600;
                        TxtViewer.Width = 800;
                        ViewerResult.Content = TxtViewer;
                        xmlViewerWindow.Content = ViewerResult;
                        xmlViewerWindow.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Shows a table in a resizable modal grid window. colorCode is passed to the view's
        /// bindings; exceptions are rethrown, so the caller's handler decides what the user sees.
        /// </summary>
        static private void ShowData(DataTable diff_table, string header, bool colorCode = false)
        {
            try
            {
                var dataDifference = new RadWindow();
                dataDifference.Header = header;
                dataDifference.Height = 600;
                dataDifference.Width = 800;
                dataDifference.Owner =Application.Current.MainWindow ;
                dataDifference.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                dataDifference.ResizeMode = ResizeMode.CanResize;
                var dataDifferencesView = new DataDifferencesView("Query Result","Query Result");
                dataDifferencesView.HorizontalAlignment = HorizontalAlignment.Stretch;
                dataDifferencesView.VerticalAlignment = VerticalAlignment.Stretch;
                dataDifferencesView.SetDataBindings(diff_table, colorCode);
                dataDifference.Content = dataDifferencesView;
                dataDifference.ShowDialog();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reloads the run list from the database and adds runs not yet listed, then selects the
        /// newest and reloads its details. Unlike LoadRunHistoryData, new runs are added to the
        /// existing list rather than to a rebuilt one. Ids are checked again on the UI thread
        /// before each add, so a run that appeared in the list after the query is not added twice.
        /// </summary>
        async void RefreshSelectedRun()
        {
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                BIModel bi_model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);
                Is_BusyModel.SetBusyIndicator(true, string.Format("Reloading selected run"));
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                await System.Threading.Tasks.Task.Run(() =>
                {
                    Logger4Net.Write(LogLevel.Info, "Loading run history details.");
                    Is_BusyModel.ChangeMessage("Loading run history details.. Please wait...");
                    var collection = DBHelper.LoadRunHistory(Test_Plan, bi_model);
                    var newRuns = collection.Where(r => !SubjectArea_History_Collection.Select(c => c.Id).ToList().Contains(r.Id)).ToList();
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        foreach (var newRun in newRuns)
                        {
                            if (!SubjectArea_History_Collection.Select(c => c.Id).ToList().Contains(newRun.Id))
                            {
                                SubjectArea_History_Collection.Add(newRun);
                            }
                        }
                        OnPropertyChanged(() => SubjectArea_History_Collection);
                        if (SubjectArea_History_Collection.Count > 1)
                        {
                            // Same rule as LoadRunHistoryData: latest by Time for several runs,
                            // the single run for one, unchanged for none.
                            SelectedRunHistory = SubjectArea_History_Collection.OrderBy(o => o.Time).LastOrDefault();
                        }
                        else if (SubjectArea_History_Collection.Count == 1)
                        {
                            SelectedRunHistory = SubjectArea_History_Collection.OrderBy(o => o.Time).FirstOrDefault();
                        }
                        OnRunHistorySelectionChanged(SelectedRunHistory);
                    });

                });


            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.StackTrace);

            }
            finally
            {
                // Left on while run details are still loading, as in the other loaders.
                if (!Is_BusyModel.IsStillLoadingData)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                }
            }
        }

        /// <summary>
        /// Closing this plan's tab disposes the view model, which leaves the application events.
        /// </summary>
        private void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
        {
            var plan = e.Data as Selvivik.Entities.TestPlan;
            // Both Id and Name must match, so closing another plan's tab leaves this instance
            // subscribed.
            if (plan != null && Test_Plan != null && plan.Id == Test_Plan.Id && plan.Name == Test_Plan.Name)
                DisposeViewModel();
        }

        /// <summary>
        /// Detaches both static handlers before the base dispose; a static event holds a reference
        /// to each subscriber, so without this the instance would keep receiving events and stay
        /// reachable.
        /// </summary>
        public void DisposeViewModel()
        {
            EventsHandler.OnSendEmail -= EventsHandler_OnSendEmail;
            EventsHandler.OnTPClosed -= EventsHandler_OnTPClosed;
            base.Dispose();
        }
    }
}
