/*
 * Drives a WPF screen that lists the past security test runs of one test plan. For the chosen run
 * it shows the per-account results, with status filters and a pie chart of status counts, and it
 * opens dialogs for error text, result and benchmark data, differences, descriptions, dispositions
 * and email. Loading starts in OnViewModelLoaded: it reads the plan from CurrentStep, fetches runs
 * on a worker thread, merges them into Security_History_Collection on the UI dispatcher and
 * selects the newest run. A selection goes through OnRunHistorySelectionChanged to
 * LoadRunHistorySecurity, which loads that run's test cases and rebuilds the chart and totals;
 * ResultsSelectionAction then fills History_collection, the filtered list that email reports are
 * built from. Is_BusyModel is shared by all these paths, and its IsStillLoadingData flag stops
 * outer callers from clearing the busy indicator while a nested load still runs.
 */
using Selvivik.CommonControls.Helper;
using Selvivik.CommonControls.Model.Security;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BISecurity.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BISecurity.ViewModel
{
    /// <summary>
    /// Each instance serves the single plan held in Test_Plan and reacts to the shared application
    /// events only when they name that plan.
    /// </summary>
    public class RunHistoryViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Backing field for ViewTextCommand; like the other command properties here, the command
        /// is created on first read and then reused, so every binding gets the same instance.
        /// </summary>
        DelegateCommand<object> _ViewTextCommand;
        public DelegateCommand<object> ViewTextCommand
        {
            get
            {
                if (_ViewTextCommand == null)
                {
                    // The parameter picks the dialog: a SecurityModel opens its description
                    // editor, and anything else is treated as a SecurityModelRun and opens its
                    // disposition editor (see ViewDescriptionAction).
                    _ViewTextCommand = new DelegateCommand<object>(ViewDescriptionAction);
                }
                return _ViewTextCommand;
            }
        }
        
        /// <summary>
        /// The error-message command accepts either a SecurityModelRun, whose Message is shown, or
        /// a plain string shown as is.
        /// </summary>
        Telerik.Windows.Controls.DelegateCommand _ViewErrorMessageCommand;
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

        /// <summary>
        /// Plan whose runs are shown; OnViewModelLoaded replaces it from CurrentStep's parameters,
        /// and both static event handlers compare incoming plans against it.
        /// </summary>
        TestPlan _testPlan = new TestPlan();
        /// <summary>
        /// Filtered per-account results of the selected run; each filter change replaces it with a
        /// new collection rather than editing it in place.
        /// </summary>
        SecurityModelRunCollection _history_collection = new SecurityModelRunCollection();
        /// <summary>
        /// Starts as an empty object rather than null, so reads such as SelectedRunHistory.Id work
        /// before any run is loaded; RemoveTestPlanRuns can later set it to null.
        /// </summary>
        SecurityRunHistory _selectedRunHistory = new SecurityRunHistory();

        public RunHistoryViewModel()
        {
            // The events are static; DisposeViewModel detaches both when the plan's tab closes.
            EventsHandler.OnSendEmail += new EventHandler<CommonEventArgs>(EventsHandler_OnSendEmail);
            EventsHandler.OnTPClosed += new EventHandler<CommonEventArgs>(EventsHandler_OnTPClosed);
        }
        
        Telerik.Windows.Controls.DelegateCommand _SendEmailCommand;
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
        /// Opens a modal dialog for entering a recipient address for the selected run; ShowDialog
        /// blocks until the user closes it. If SelectedRunHistory is null, reading its Id throws
        /// and the catch only logs it, so no dialog appears.
        /// </summary>
        private void SendEmailAction(object obj)
        {
            try
            {

                ScrollViewer scroll = new ScrollViewer() { };

                RadWindow window = new RadWindow();
                window.Header = "Add Email Id";
                window.Owner = Application.Current.MainWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.ResizeMode = ResizeMode.CanResizeWithGrip;

                // The viewer gets the selected run history's Id, not a test-case Id, together with
                // the current plan.
                EmailViewer viewer = new EmailViewer { Is_Email = true, Id = SelectedRunHistory.Id, Plan = Test_Plan };

                scroll.Content = viewer;

                window.Content = viewer;

                window.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }

        /// <summary>
        /// Flattens runs into a DataTable for the notification email, one row per run in collection
        /// order; an empty collection gives the ten columns with no rows. The "Run" columns come
        /// from the run's own BIModel and the "Benchmark" columns from the BIModel of the account
        /// item the run belongs to, so both sides of each comparison appear on the same row.
        /// </summary>
        private DataTable Format_Run_data(SecurityModelRunCollection run_Notify_Collection)
        {
            DataTable result_table = new DataTable();
            Logger4Net.Write(LogLevel.Debug, string.Format("[Security] {0} Email Notify begin. count {1}", Test_Plan.Name, run_Notify_Collection.Count));
            // A DataColumn created without a type holds strings, so every value below, including
            // RunStatus and RunDuration, is stored as its text form.
            result_table.Columns.Add(new DataColumn("Id"));
            result_table.Columns.Add(new DataColumn("Account Name"));
            result_table.Columns.Add(new DataColumn("Account Type"));
            result_table.Columns.Add(new DataColumn("Run Connection"));
            result_table.Columns.Add(new DataColumn("Run User"));
            result_table.Columns.Add(new DataColumn("Benchmark Connection"));
            result_table.Columns.Add(new DataColumn("Benchmark User"));
            result_table.Columns.Add(new DataColumn("Run Status"));
            result_table.Columns.Add(new DataColumn("Run Duration (Sec)"));
            result_table.Columns.Add(new DataColumn("Error"));

            DataRow result_row = null;
            foreach (var item in run_Notify_Collection)
            {
                result_row = result_table.NewRow();
                result_row["Id"] = item.SecurityModel_Item.Tc_Id;
                result_row["Account Name"] = item.SecurityModel_Item.Account_Name;
                result_row["Account Type"] = item.SecurityModel_Item.Account_type.Account_Type.ToString();
                result_row["Run Connection"] = item.BIModel.DisplayName;
                result_row["Run User"] = item.BIModel.ActualUserName;
                result_row["Benchmark Connection"] = item.SecurityModel_Item.BIModel.DisplayName;
                result_row["Benchmark User"] = item.SecurityModel_Item.BIModel.ActualUserName; ;
                result_row["Run Status"] = item.RunStatus;
                result_row["Run Duration (Sec)"] = item.RunDuration;
                result_row["Error"] = item.Message;
                result_table.Rows.Add(result_row);
            }
            return result_table;
        }

        /// <summary>
        /// OnSendEmail is static, so every open RunHistoryViewModel receives each request. The plan
        /// Id check, together with the selected tab's plan name, makes only the view model of the
        /// active plan act. The mail body is built from History_collection, so it holds only the
        /// rows under the current status filter. The finally clears the busy indicator on every
        /// path, including requests meant for other plans.
        /// </summary>
        private void EventsHandler_OnSendEmail(object sender, CommonEventArgs e)
        {
            try
            {
                // e.Plan is cast directly; a value that is not a TestPlan throws here and the
                // outer catch logs it.
                var plan = (TestPlan)e.Plan;
                var tab = TreeModelData.Instance.TabsData.Where(r =>r.IsSelected).FirstOrDefault();
                if (plan.Id == Test_Plan.Id && tab != null && tab.TestPlan.Name == Test_Plan.Name)
                {
                    // The run history id from the event is passed unchanged to
                    // SendNotificationEmail.
                    int History_Id = e.Id;
                    // Only requests flagged as email and carrying a non-null Tag are handled; the
                    // Tag text, trimmed, is the recipient address.
                    if (e.Tag != null && e.IsEmail)
                    {
                        var emailId = e.Tag.ToString().Trim();
                        try
                        {
                            Is_BusyModel.SetBusyIndicator(true, "Sending Email Notifications");
                            var emailResult_Table = Format_Run_data(History_collection);
                            TreeModelData.Instance.SendNotificationEmail(emailResult_Table, Test_Plan, emailId, History_Id);
                            Logger4Net.Write(LogLevel.Debug, string.Format("[report] {0} Email Notifications sent.", Test_Plan.Name));
                        }
                        catch (Exception el)
                        {
                            Logger4Net.WriteException(el);
                            Logger4Net.Write(LogLevel.Error, el.Message.ToString());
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
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Shows a run's error text in a modal window. A SecurityModelRun supplies its Message, a
        /// string is shown as is, and any other item gives empty text. Empty text raises an alert
        /// only when the item was not a string, so an empty string returns silently. The busy
        /// indicator and cursor are raised first and reset in finally on every path, including the
        /// early return.
        /// </summary>
        void ViewErrorMessageAction(object item)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
            try
            {
                string error = string.Empty;
                if (item is SecurityModelRun)
                {
                    var modelRun = (SecurityModelRun)item;
                    error = modelRun.Message;
                }
                else if (item is string)
                {
                    error = item.ToString();
                }
                if (string.IsNullOrEmpty(error))
                {                    
                    if(!(item is string))
                    {
                        RadWindow.Alert(new DialogParameters() { Header = "Alert", Content = "No message found for selected item.", Owner = Application.Current.MainWindow });
                    }
                    return;
                }
                // isText true makes ViewXml skip XML parsing and show the text in a wrapping text
                // box.
                ViewXml(true, error, "Message");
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
        /// Builds a fixed 850 by 640 modal window around a scroll viewer. With isText true the
        /// string goes into an 800 by 600 wrapping TextBox. Otherwise it is parsed into an
        /// XmlDocument for XMLViewer, and if parsing throws, the same text box is used, so
        /// malformed XML still appears as text. Errors while building or showing the window are
        /// only logged.
        /// </summary>
        private void ViewXml(bool isText, string xml, string header)
        {
            try
            {
                ScrollViewer scroll = new ScrollViewer();
                RadWindow window = new RadWindow();
                window.Header = header;
                window.Height = 640;
                window.Width = 850;
                window.Owner = Application.Current.MainWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.ResizeMode = ResizeMode.NoResize;

                if (isText)
                {
                    var txtBox = new TextBox() { Text = xml, TextWrapping = TextWrapping.Wrap, VerticalContentAlignment = VerticalAlignment.Top, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Height = 600, Width = 800 };
                    scroll.Content = txtBox;
                }
                else
                {
                    try
                    {
                        var xmlDoc = new XmlDocument();
                        xmlDoc.LoadXml(xml);
                        window.Height = 640;
                        XMLViewer newXmlViewer = new XMLViewer { xmlDocument = xmlDoc };
                        scroll.Content = newXmlViewer;
                    }
                    catch
                    {
                        var txtBox = new TextBox() { Text = xml, TextWrapping = TextWrapping.Wrap, VerticalContentAlignment = VerticalAlignment.Top, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Height = 600, Width = 800 };
                        scroll.Content = txtBox;
                    }
                }

                window.Content = scroll;
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Stores the item before opening its text editor. For a SecurityModel, a Tc_Id of 0 means
        /// not yet stored and calls SaveAccounts, a positive id calls UpdateAccounts, and a
        /// negative id calls neither. Any other parameter is cast to SecurityModelRun and routed by
        /// TcRunId: 0 calls SaveTestCaseRun with the plan settings, and any nonzero id calls
        /// UpdateTestCaseRun. Both branches read parameters from CurrentStep, so it must be set
        /// first.
        /// </summary>
        void ViewDescriptionAction(object param)
        {
            try
            {
                // The BI user selected for the step is passed to every save and update below.
                var bi_model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);

                if (param is SecurityModel)
                {
                    var model = param as SecurityModel;
                    if (model.Tc_Id == 0)
                    {
                        DBHelper.SaveAccounts(Test_Plan, bi_model, model);
                        model.IsSaved = true;
                        model.IsDirty = false;
                    }
                    else if (model.Tc_Id > 0)
                    {
                        DBHelper.UpdateAccounts(Test_Plan, bi_model, model);
                        model.IsDirty = false;
                    }

                    // This check runs after the save, so a model whose Tc_Id is still zero, or is
                    // negative, gets no editor window.
                    if (model.Tc_Id > 0)
                    {
                        ScrollViewer scroll = new ScrollViewer() { };

                        RadWindow window = new RadWindow();
                        window.Header = "Edit Description";
                        window.Owner = Application.Current.MainWindow;
                        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        window.ResizeMode = ResizeMode.CanResizeWithGrip;

                        // Description.ToString() throws on a null description; the catch logs it
                        // and no window opens.
                        TextViewer viewer = new TextViewer { DataText = model.Description.ToString(), Is_Description = true, Id = model.Tc_Id, Plan = Test_Plan };

                        scroll.Content = viewer;

                        window.Content = viewer;

                        window.ShowDialog();
                    }
                }
                else
                {
                    // The as cast gives null for an unexpected type; the TcRunId read below then
                    // throws into the catch.
                    var model = param as SecurityModelRun;
                    var settings = new SecuritySettings();
                    // Plan settings are kept as a string parameter and parsed fresh on each call;
                    // only the first save of a run uses them.
                    settings.LoadSettings(CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings).ToString());
                    if (model.TcRunId == 0)
                    {
                        DBHelper.SaveTestCaseRun(model, bi_model, Test_Plan, settings);
                    }
                    else
                    {
                        DBHelper.UpdateTestCaseRun(model, bi_model, Test_Plan);
                    }

                    // As with accounts, a run whose TcRunId is still zero after saving gets no
                    // disposition window.
                    if (model.TcRunId > 0)
                    {
                        ScrollViewer scroll = new ScrollViewer() { };

                        RadWindow window = new RadWindow();
                        window.Header = "Edit Disposition";
                        window.Owner = Application.Current.MainWindow;
                        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        window.ResizeMode = ResizeMode.CanResizeWithGrip;

                        // The same TextViewer is used, but with Is_Description false and the run's
                        // TcRunId in place of the account's Tc_Id.
                        TextViewer viewer = new TextViewer { DataText = model.Disposition.ToString(), Is_Description = false, Id = model.TcRunId, Plan = Test_Plan };

                        scroll.Content = viewer;

                        window.Content = viewer;

                        window.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Navigation command; the parameter "Back" redirects to the Run step, and anything else
        /// keeps the step's existing target.
        /// </summary>
        DelegateCommand<string> _navigationCommand;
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

        /// <summary>
        /// Shared busy state used by every loading path. It is created lazily, so reads never see
        /// null, and replacing it notifies bindings.
        /// </summary>
        IsBusyModel _Is_busyModel;
        public IsBusyModel Is_BusyModel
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

        /// <summary>
        /// Every set also copies the plan into the inherited TestPlan_Details; this setter raises
        /// no change notification of its own.
        /// </summary>
        public TestPlan Test_Plan
        {
            get { return _testPlan; }

            set
            {
                _testPlan = value;
                TestPlan_Details = _testPlan;
            }
        }

        /// <summary>
        /// Every read sorts the backing collection by Time, newest first, stores that new
        /// collection and returns it. Items added to a returned instance therefore stay in the
        /// field and are re-sorted on the next read; for example, a run with a later Time added at
        /// the end moves to the front. A null field is first replaced by an empty collection.
        /// </summary>
        public SecurityRunHistoryCollection Security_History_Collection
        {
            get
            {
                if (_Security_History_Collection == null)
                {
                    _Security_History_Collection = new SecurityRunHistoryCollection();
                }
                _Security_History_Collection = new SecurityRunHistoryCollection(_Security_History_Collection.OrderByDescending(o => o.Time));
                return _Security_History_Collection;
            }

            set
            {
                _Security_History_Collection = value;
                OnPropertyChanged(() => Security_History_Collection);
            }
        }

        /// <summary>
        /// Backing field for the run list; reads should go through the property so the newest-first
        /// sort applies.
        /// </summary>
        SecurityRunHistoryCollection _Security_History_Collection;
        ChartModelCollection _pieChartCollection;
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

            // Assigning chart data recomputes the counters. All_Value sums Count over entries with
            // a non-empty name, and each status counter sums entries whose trimmed name matches in
            // upper case. Final_Status is "Pass" only when the pass count equals the total: Pass 3
            // and Fail 1 give All 4 and "Fail", while an empty collection gives 0 equal to 0 and
            // so "Pass". Null leaves the counters unchanged but still notifies.
            set
            {
                _pieChartCollection = value;
                if (value != null)
                {
                    All_Value = PieChartCollection.Where(r => r.Name != string.Empty).Sum(r => r.Count);
                    // The names matched here are enum descriptions produced in
                    // LoadRunHistorySecurity, so these literals must equal those description texts
                    // once upper-cased.
                    Pass_Value = PieChartCollection.Where(r => r.Name.ToUpper().Trim() == "PASS").Sum(r => r.Count);
                    Fail_Value = PieChartCollection.Where(r => r.Name.ToUpper().Trim() == "FAIL").Sum(r => r.Count);
                    Warning_Value = PieChartCollection.Where(r => r.Name.ToUpper().Trim() == "WARNING").Sum(r => r.Count);
                    Error_Value = PieChartCollection.Where(r => r.Name.ToUpper().Trim() == "ERROR").Sum(r => r.Count);
                    Running_Value = PieChartCollection.Where(r => r.Name.ToUpper().Trim() == "RUNNING").Sum(r => r.Count);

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

        /// <summary>
        /// The getter turns null into an empty string; ResultsSelectionAction sets "None" when no
        /// run is selected.
        /// </summary>
        string _Final_Status;
        public string Final_Status
        {
            get
            {
                if (_Final_Status == null)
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
        /// The six counters are written by the PieChartCollection setter and zeroed by
        /// ResultsSelectionAction; each setter notifies on its own.
        /// </summary>
        int _All_Value;
        public int All_Value
        {
            get { return _All_Value; }
            set { _All_Value = value; OnPropertyChanged(() => All_Value); }
        }

        int _Pass_Value;
        public int Pass_Value
        {
            get { return _Pass_Value; }
            set { _Pass_Value = value; OnPropertyChanged(() => Pass_Value); }
        }

        int _Fail_Value;
        public int Fail_Value
        {
            get { return _Fail_Value; }
            set { _Fail_Value = value; OnPropertyChanged(() => Fail_Value); }
        }

        int _Warning_Value;
        public int Warning_Value
        {
            get { return _Warning_Value; }
            set { _Warning_Value = value; OnPropertyChanged(() => Warning_Value); }
        }

        int _Error_Value;
        public int Error_Value
        {
            get { return _Error_Value; }
            set { _Error_Value = value; OnPropertyChanged(() => Error_Value); }
        }

        int _Running_Value;
        public int Running_Value
        {
            get { return _Running_Value; }
            set { _Running_Value = value; OnPropertyChanged(() => Running_Value); }
        }

        /// <summary>
        /// Filter-button states; LoadRunHistorySecurity checks All and clears the others each time
        /// a run's results load.
        /// </summary>
        bool _Is_All_Checked;
        public bool Is_All_Checked
        {
            get { return _Is_All_Checked; }
            set { _Is_All_Checked = value; OnPropertyChanged(() => Is_All_Checked); }
        }

        bool _Is_Pass_Checked;
        public bool Is_Pass_Checked
        {
            get { return _Is_Pass_Checked; }
            set { _Is_Pass_Checked = value; OnPropertyChanged(() => Is_Pass_Checked); }
        }

        bool _Is_Fail_Checked;
        public bool Is_Fail_Checked
        {
            get { return _Is_Fail_Checked; }
            set { _Is_Fail_Checked = value; OnPropertyChanged(() => Is_Fail_Checked); }
        }

        bool _Is_Warning_Checked;
        public bool Is_Warning_Checked
        {
            get { return _Is_Warning_Checked; }
            set { _Is_Warning_Checked = value; OnPropertyChanged(() => Is_Warning_Checked); }
        }

        bool _Is_Error_Checked;
        public bool Is_Error_Checked
        {
            get { return _Is_Error_Checked; }
            set { _Is_Error_Checked = value; OnPropertyChanged(() => Is_Error_Checked); }
        }

        bool _Is_Running_Checked;
        public bool Is_Running_Checked
        {
            get { return _Is_Running_Checked; }
            set { _Is_Running_Checked = value; OnPropertyChanged(() => Is_Running_Checked); }
        }

        /// <summary>
        /// Always replaced rather than mutated, so the setter's notification is what tells bindings
        /// to refresh.
        /// </summary>
        public SecurityModelRunCollection History_collection
        {
            get { return _history_collection; }
            set { _history_collection = value; OnPropertyChanged(() => History_collection); }
        }

        /// <summary>
        /// Status filter command; its string parameter is either "All" or a status name.
        /// </summary>
        DelegateCommand<string> _resultsSelectionCommand;
        public DelegateCommand<string> ResultsSelectionCommand
        {
            get
            {
                if (_resultsSelectionCommand == null)
                {
                    _resultsSelectionCommand = new DelegateCommand<string>(ResultsSelectionAction_normal);
                }
                return _resultsSelectionCommand;
            }
        }

        /// <summary>
        /// Async void adapter, so the command can take a plain void delegate;
        /// ResultsSelectionAction catches and logs its own exceptions.
        /// </summary>
        async void ResultsSelectionAction_normal(string obj)
        {
            await ResultsSelectionAction(obj);
        }

        /// <summary>
        /// Rebuilds History_collection from the selected run's results. A null filter empties the
        /// list. "All", in any letter case, copies every result. Any other text keeps the results
        /// whose RunStatus.ToString() equals it when both are upper-cased, so "fail" and "FAIL"
        /// select the same results. With no selected run, the list is emptied, every counter is
        /// zeroed and Final_Status becomes "None".
        /// </summary>
        async private Task ResultsSelectionAction(object param)
        {
            try
            {
                if (param == null)
                {
                    History_collection = new SecurityModelRunCollection();
                    return;
                }

                string FilterString = param.ToString();

                if (SelectedRunHistory != null)
                {
                    if (FilterString.ToUpper() != "ALL")
                    {
                        // This filter compares enum names from ToString, while the chart counters
                        // compare enum descriptions; the two texts can differ.
                        History_collection = new SecurityModelRunCollection(SelectedRunHistory.Collection.Where(r => r.RunStatus.ToString().ToUpper() == FilterString.ToUpper()));
                    }
                    else
                    {
                        History_collection = new SecurityModelRunCollection(SelectedRunHistory.Collection);
                    }
                }
                else
                {
                    History_collection = new SecurityModelRunCollection();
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
        /// The setter also raises ALMVisibilty, because that getter is computed from the selected
        /// run.
        /// </summary>
        public SecurityRunHistory SelectedRunHistory
        {
            get
            {
                return _selectedRunHistory;
            }

            set
            {
                _selectedRunHistory = value;
                OnPropertyChanged(() => SelectedRunHistory);

                OnPropertyChanged(() => ALMVisibilty);
            }
        }

        /// <summary>
        /// Run selection command; the handler treats only SecurityRunHistory parameters as a
        /// selection.
        /// </summary>
        Telerik.Windows.Controls.DelegateCommand _selectedRunHistoryChangeCommand;
        public Telerik.Windows.Controls.DelegateCommand SelectedRunHistoryChangeCommand
        {
            get
            {
                if (_selectedRunHistoryChangeCommand == null)
                {
                    _selectedRunHistoryChangeCommand = new Telerik.Windows.Controls.DelegateCommand(OnRunHistorySelectionChanged_normal);
                }
                return _selectedRunHistoryChangeCommand;
            }
        }

        /// <summary>
        /// Async void adapter for the command; awaiting OnRunHistorySelectionChanged lets its load
        /// finish before this method ends.
        /// </summary>
        async void OnRunHistorySelectionChanged_normal(object obj)
        {
            await OnRunHistorySelectionChanged(obj);
        }
        /// <summary>
        /// Opens the benchmark data that the run's account item stores.
        /// </summary>
        DelegateCommand<object> _ViewBenchmarkDataCommand;
        public DelegateCommand<object> ViewBenchmarkDataCommand
        {
            get
            {
                if (_ViewBenchmarkDataCommand == null)
                {
                    _ViewBenchmarkDataCommand = new DelegateCommand<object>(ViewBenchmarkAction);
                }
                return _ViewBenchmarkDataCommand;
            }
        }

        /// <summary>
        /// Opens the result data captured by the run itself.
        /// </summary>
        DelegateCommand<object> _ViewResultDataCommand;
        public DelegateCommand<object> ViewResultDataCommand
        {
            get
            {
                if (_ViewResultDataCommand == null)
                {
                    _ViewResultDataCommand = new DelegateCommand<object>(ViewResultAction);
                }
                return _ViewResultDataCommand;
            }
        }

        /// <summary>
        /// Opens the comparison between benchmark and result for a run, comparing first if needed.
        /// </summary>
        DelegateCommand<object> _ViewDifferencesCommand;
        public DelegateCommand<object> ViewDifferencesCommand
        {
            get
            {
                if (_ViewDifferencesCommand == null)
                {
                    _ViewDifferencesCommand = new DelegateCommand<object>(ViewDifferencesAction);
                }
                return _ViewDifferencesCommand;
            }
        }

        /// <summary>
        /// Delete command; the parameter "All" clears every run of the plan, and "Selected" removes
        /// the current run only.
        /// </summary>
        DelegateCommand<object> _removeTestPlanRunsCommand;
        public DelegateCommand<object> RemoveTestPlanRunsCommand
        {
            get
            {
                if (_removeTestPlanRunsCommand == null)
                {
                    _removeTestPlanRunsCommand = new DelegateCommand<object>(RemoveTestPlanRuns);
                }
                return _removeTestPlanRunsCommand;
            }
        }

        /// <summary>
        /// Reload command built on the Selvivik parameterless DelegateCommand, unlike the Telerik
        /// commands above.
        /// </summary>
        Selvivik.Common.Command.DelegateCommand _refreshRunHistoryCommand;
        public Selvivik.Common.Command.DelegateCommand RefreshRunHistoryCommand
        {
            get
            {
                if (_refreshRunHistoryCommand == null)
                {
                    _refreshRunHistoryCommand = new Selvivik.Common.Command.DelegateCommand(RefreshSelectedRun);
                }
                return _refreshRunHistoryCommand;
            }
        }

        /// <summary>
        /// Step descriptor whose Parameters hold the plan, the selected BI user and the settings.
        /// Most actions read from it, so it must be set before OnViewModelLoaded or any command
        /// runs; NavigationAction publishes it to change steps.
        /// </summary>
        ProgressBarItem _currentStep;
        public ProgressBarItem CurrentStep
        {
            get
            {
                return _currentStep;
            }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }

        /// <summary>
        /// Refuses to navigate while a load is still busy, except on a server, where the alert
        /// would have no user. Otherwise it shows the busy indicator, adjusts the target for "Back"
        /// and hands the step to the shared event aggregator. The finally resets the busy indicator
        /// and cursor right after publishing.
        /// </summary>
        void NavigationAction(object item)
        {
            if (Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                return;
            }

            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                // "Back" rewrites the target to the "Run" step; any other parameter publishes
                // CurrentStep with its NavigateToName as already set.
                if (item != null && item.ToString().Equals("Back"))
                {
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

        /// <summary>
        /// Every instance receives the static close event. The as cast ignores Data that is not a
        /// TestPlan, and disposal happens only when Close is set and both Id and Name match this
        /// plan.
        /// </summary>
        private void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
        {
            var plan = e.Data as TestPlan;
            if (e.Close && plan != null && Test_Plan != null && plan.Id == Test_Plan.Id && plan.Name == Test_Plan.Name)
                DisposeViewModel();
        }

        /// <summary>
        /// Leaves the application events; Dispose comes from the base class.
        /// </summary>
        public void DisposeViewModel()
        {
            // Unsubscribing drops the references the static events hold to this instance; without
            // it a closed plan's view model would keep answering email and close events.
            EventsHandler.OnSendEmail -= EventsHandler_OnSendEmail;
            EventsHandler.OnTPClosed -= EventsHandler_OnTPClosed;
            Dispose();
        }

        /// <summary>
        /// Reloads through RefreshSelectedRun, which adds only the runs not yet in the list and
        /// then reselects the newest.
        /// </summary>
        public void RefreshModelLoaded()
        {
            RefreshSelectedRun();
        }

        public Visibility _ALMVisibilty;

        /// <summary>
        /// Collapsed when no run is selected or the selected run's ALM_Message is empty, otherwise
        /// Visible; the getter does not read the backing field.
        /// </summary>
        public Visibility ALMVisibilty
        {
            get
            {
                if (SelectedRunHistory == null || string.IsNullOrEmpty(SelectedRunHistory.ALM_Message))
                {
                    return Visibility.Collapsed;

                }
                return Visibility.Visible;
            }
            set
            {
                _ALMVisibilty = value;
                OnPropertyChanged(() => ALMVisibilty);
            }
        }

        /// <summary>
        /// Entry point after the view loads. It takes the plan from CurrentStep, loads the run
        /// history on a worker thread and, on a client, announces the "Run History" menu selection.
        /// Without CurrentStep or its parameters, it only toggles the busy indicator.
        /// </summary>
        public async void OnViewModelLoaded()
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading run history ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                if (CurrentStep != null && CurrentStep.Parameters != null)
                {
                    // The as cast gives null when the parameter is not a TestPlan.
                    Test_Plan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                    // The database read runs on a thread-pool thread so the UI stays responsive;
                    // LoadRunHistoryData posts its collection changes back through the dispatcher.
                    await Task.Run(() =>
                    {
                        Is_BusyModel.SetBusyIndicator(true, "Loading run history ...");
                        LoadRunHistoryData();
                    });

                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs { Tag = "Run History", Data = Test_Plan });
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // While LoadRunHistorySecurity is still running it owns the busy indicator and
                // clears it itself; clearing it here would hide the indicator too early.
                if (!Is_BusyModel.IsStillLoadingData)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                }
            }
        }

        /// <summary>
        /// Reads the plan's runs for the selected BI user on the calling thread, then merges them
        /// on the UI dispatcher. Runs whose Id is already listed are dropped, so existing
        /// instances, with any test cases already loaded into them, are kept. Errors are logged on
        /// the dispatcher.
        /// </summary>
        private async Task LoadRunHistoryData()
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                Logger4Net.Write(LogLevel.Debug, "Loading run history details.");
                Is_BusyModel.ChangeMessage("Loading run history details.. Please wait...");
                var bi_model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);

                var collection = DBHelper.LoadRunHistory(Test_Plan, bi_model);

                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    // For example, with Ids 5 and 7 listed and 5, 7 and 9 loaded, only run 9 is
                    // added.
                    var newRuns = collection.OrderByDescending(o => o.Time).Where(r => !Security_History_Collection.OrderByDescending(o => o.Time).Select(c => c.Id).ToList().Contains(r.Id)).ToList();

                    SecurityRunHistoryCollection tempCollection = new SecurityRunHistoryCollection(Security_History_Collection.OrderByDescending(o => o.Time).ToList());

                    foreach (var item in newRuns)
                    {
                        tempCollection.Add(item);
                    }

                    tempCollection = new SecurityRunHistoryCollection(tempCollection.OrderByDescending(o => o.Time));
                    Security_History_Collection = tempCollection;
                    OnPropertyChanged(() => Security_History_Collection);
                    // With more than one run, ordering by Time ascending and taking the last picks
                    // the newest. With exactly one, that run is picked. With none, the selection
                    // is left as it was, which may still be the initial empty object.
                    if (Security_History_Collection.Count > 1)
                    {
                        SelectedRunHistory = Security_History_Collection.OrderBy(o => o.Time).LastOrDefault();
                    }
                    else if (Security_History_Collection.Count == 1)
                    {
                        SelectedRunHistory = Security_History_Collection.OrderBy(o => o.Time).FirstOrDefault();
                    }
                    // Starts the detail load for the chosen run; the dispatched action does not
                    // wait for it to finish.
                    OnRunHistorySelectionChanged(SelectedRunHistory);
                });
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(ex);
                });
            }
        }

        /// <summary>
        /// Compares the run's benchmark and result only when needed, then shows the differences in
        /// a modal window. Items that are not SecurityModelRun are ignored. A failure shows an
        /// alert with the message for code 0xBIV322 and logs a warning and the exception.
        /// </summary>
        private void ViewDifferencesAction(object item)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                SecurityModelRun modelRun;
                if (item is SecurityModelRun)
                {
                    modelRun = (SecurityModelRun)item;
                    // Compare is called only when there are no results yet or their differences
                    // table is missing, so a second view reuses the earlier comparison.
                    if (modelRun.CsvCompareResults == null || (modelRun.CsvCompareResults != null && modelRun.CsvCompareResults.dtDifferences == null))
                    {
                        modelRun.Compare();
                    }
                    // If comparing still produced no differences table, no window opens.
                    if (modelRun.CsvCompareResults != null && modelRun.CsvCompareResults.dtDifferences != null)
                    {
                        ShowDifferencesData(modelRun.CsvCompareResults, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322").ToString());
                    Logger4Net.WriteException(ex);
                });
            }
            finally
            {
                // The busy reset is posted to the dispatcher, while the cursor event is raised
                // directly on the current thread.
                ApplicationDispatcher.Instance.Dispatch(() => { Is_BusyModel.SetBusyIndicator(false); });
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }

        /// <summary>
        /// Static helper that builds a resizable 800 by 600 modal window; the two labels name the
        /// benchmark-only and result-only sides, and ComparedRows is passed along with the results.
        /// </summary>
        private static void ShowDifferencesData(CompareResults result, bool colorCode = false)
        {
            RadWindow window = new RadWindow();
            window.Header = "Account Differences";
            window.Height = 600;
            window.Width = 800;
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ResizeMode = ResizeMode.CanResize;

            var view = new DataDifferencesView("Only in Benchmark", "Only in Result")
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            view.SetDataBindings(result, colorCode, result.ComparedRows);

            window.Content = view;
            window.ShowDialog();
        }

        /// <summary>
        /// Decodes the run's stored result bytes as text, reads them as XML into a DataSet and
        /// shows the first table. Missing or empty data shows nothing and raises no alert. Data
        /// that gives no rows raises the alert for code 0xBIV265. Any other exception, for example
        /// a null item, logs and raises the alert for code 0xBIV033.
        /// </summary>
        private void ViewResultAction(object item)
        {
            try
            {
                var modelRun = item as SecurityModelRun;

                string resultDataXml = "";
                if (modelRun.TargetData != null)
                {
                    // Encoding.Default depends on the runtime and system settings, so the bytes
                    // are decoded with whatever encoding is the default on this machine.
                    resultDataXml = Encoding.Default.GetString(modelRun.TargetData);
                }

                DataTable table = new DataTable();

                DataSet ds = new DataSet();
                if (!string.IsNullOrEmpty(resultDataXml))
                {
                    // With no resolver, external references in the XML are not fetched. DTDs are
                    // parsed, but entity expansion is capped at 1024 characters, and going past
                    // that makes the read throw.
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.XmlResolver = null;
                    settings.ProhibitDtd = false;
                    settings.DtdProcessing = DtdProcessing.Parse;
                    settings.MaxCharactersFromEntities = 1024;
                    try
                    {
                        var reader = XmlReader.Create(new StringReader(resultDataXml), settings);
                        ds.ReadXml(reader);
                        if (ds.Tables.Count > 0)
                        {
                            table = ds.Tables[0];
                        }
                    }
                    catch
                    {
                    }
                    
                    if (table.Rows.Count > 0)
                    {
                        // Showing is posted to the dispatcher, so the window is created on the UI
                        // thread.
                        ApplicationDispatcher.Instance.Dispatch(() => { ShowData(table, "Accounts Data");});
                    }
                    else
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);

                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV033").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV033").ToString());
                });
            }
        }


        /// <summary>
        /// Same window layout as ShowDifferencesData but binds a plain table; the side labels are
        /// still passed, and color coding is off unless requested.
        /// </summary>
        private static void ShowData(DataTable diff_table, string header, bool colorCode = false)
        {
            RadWindow window = new RadWindow();
            window.Header = header;
            window.Height = 600;
            window.Width = 800;
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ResizeMode = ResizeMode.CanResize;

            var view = new DataDifferencesView("Only in Benchmark", "Only in Result")
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            view.SetDataBindings(diff_table, colorCode);

            window.Content = view;
            window.ShowDialog();
        }

        /// <summary>
        /// Mirrors ViewResultAction step for step but reads BenchmarkData from the run's account
        /// item; it uses the same "Accounts Data" header, the same reader limits and the same two
        /// alert codes.
        /// </summary>
        private void ViewBenchmarkAction(object obj)
        {
            try
            {
                var modelRun = obj as SecurityModelRun;

                string resultDataXml = "";
                if (modelRun.SecurityModel_Item.BenchmarkData != null)
                {
                    resultDataXml = Encoding.Default.GetString(modelRun.SecurityModel_Item.BenchmarkData);
                }

                DataTable table = new DataTable();

                DataSet ds = new DataSet();

                if (!string.IsNullOrEmpty(resultDataXml))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.XmlResolver = null;
                    settings.ProhibitDtd = false;
                    settings.DtdProcessing = DtdProcessing.Parse;
                    settings.MaxCharactersFromEntities = 1024;
                    try
                    {
                        var reader = XmlReader.Create(new StringReader(resultDataXml), settings);
                        ds.ReadXml(reader);
                        if (ds.Tables.Count > 0)
                        {
                            table = ds.Tables[0];
                        }
                    }
                    catch
                    {
                    }

                    if (table.Rows.Count > 0)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() => { ShowData(table, "Accounts Data"); });
                    }
                    else
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);

                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV033").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV033").ToString());
                });
            }
        }

        /// <summary>
        /// Ignores null and anything that is not a SecurityRunHistory, leaving History_collection
        /// untouched. A history whose Id is 0 or less skips the test-case load but still gets the
        /// "All" filter, so History_collection shows whatever Collection that object already holds.
        /// </summary>
        async private Task OnRunHistorySelectionChanged(object param)
        {
            ConfigurationHelper.SetCultureSettings();
            if (param != null && param is SecurityRunHistory)
            {
                Logger4Net.Write(LogLevel.Debug, "Loading run history details for selected run.");
                Is_BusyModel.ChangeMessage("Loading run history details for selected run.. Please wait...");
                var bi_model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);

                var Sel_runHistory = (SecurityRunHistory)param;

                if (Sel_runHistory != null && Sel_runHistory.Id > 0)
                {
                    await LoadRunHistorySecurity(Sel_runHistory);

                }

                // Applied after the load completes, so the filter copies the freshly loaded
                // results.
                await ResultsSelectionAction("All");
            }
        }

        /// <summary>
        /// Loads the test cases of the chosen run and rebuilds the result list and chart.
        /// IsStillLoadingData is set for its duration so the finally blocks in OnViewModelLoaded,
        /// RemoveTestPlanRuns and RefreshSelectedRun leave the busy indicator on. The indicator is
        /// cleared in the dispatched chart step and again in finally, so it ends off on every path.
        /// </summary>
        async private Task LoadRunHistorySecurity(SecurityRunHistory Sel_runHistory)
        {
            ConfigurationHelper.SetCultureSettings();
            Action endLoadingAction = null;
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            Is_BusyModel.IsStillLoadingData = true;
            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
            try
            {
                Logger4Net.Write(LogLevel.Debug, "Subject Area Load Run History.");

                Action _ViewRunHistoryAction = null;
                // The run is looked up in Security_History_Collection by Id, so test cases load
                // into the object the list holds rather than into the passed object; with no
                // match, nothing loads.
                var runHistory = Security_History_Collection.Where(r => r.Id == Sel_runHistory.Id).FirstOrDefault();

                var bi_model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);

                if (runHistory != null)
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    Is_BusyModel.IsStillLoadingData = true;
                    _ViewRunHistoryAction = () => { DBHelper.LoadRunTestCases(bi_model, runHistory); };
                    // The database call runs on the thread pool; the method resumes after it
                    // completes.
                    await Task.Run(_ViewRunHistoryAction);
                }
                if (runHistory != null)
                {
                    // Resets the filter buttons to All, since History_collection below receives
                    // every result.
                    Is_All_Checked = true;
                    Is_Pass_Checked = false;
                    Is_Fail_Checked = false;
                    Is_Warning_Checked = false;
                    Is_Error_Checked = false;
                    Is_Running_Checked = false;
                    History_collection = new SecurityModelRunCollection(runHistory.Collection);
                }

                endLoadingAction = () =>
                {
                    OnPropertyChanged(() => Security_History_Collection);
                };

                ApplicationDispatcher.Instance.Dispatch(endLoadingAction);
                // The flag is cleared before the chart step is posted; the finally clears it
                // again.
                Is_BusyModel.IsStillLoadingData = false;
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    var collection = new ChartModelCollection();
                    // Twelve colours; the index advances once per status group, so the first group
                    // takes the first colour, the second group the second, and so on.
                    string[] colorcode = new string[] { "#FF8EBC00", "#FF25A0DA", "#FFEB7A2A", "#FFD8E404", "#FF309B46", "#FF16ABA9", "#FFF3AB9D" ,"#FFC3AB9D","#FF13FB9D","#FF93FB9D", "#FF93FB9D", "#FF478926"};

                    OnPropertyChanged(() => Security_History_Collection);

                    // One entry per distinct RunStatus, named by its enum description. For
                    // example, three passing runs and one failing run give two entries, and
                    // ChartModel's Value and Count both receive the group size, 3 and 1.
                    var collec = runHistory.Collection.GroupBy(r => new { r.RunStatus }).Select(grp => new { DisplayName = EnumHelper.GetEnumDescription(grp.Key.RunStatus), Value = grp.Key.RunStatus, Count = grp.Count() }).ToList();

                    int count = 0;
                    foreach (var item in collec)
                    {
                        collection.Add(new ChartModel() { Value = item.Count, Count = item.Count, Name = item.DisplayName, Color = new SolidColorBrush(HexToColor.GetColorFromHexString(colorcode[count])) });
                        count++;
                    }
                    // Assigning through the setter recomputes the six counters and Final_Status.
                    PieChartCollection = collection;
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                });
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(ex);
                });
            }
            finally
            {
                // Resets the flag, the indicator and the cursor on every path, including failures.
                Is_BusyModel.IsStillLoadingData = false;
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }

        /// <summary>
        /// Removes either every run of the plan or the selected run, each after a confirmation
        /// dialog whose text comes from a message code. The Closed handler deletes only when the
        /// dialog result is true, then reselects and refreshes. Failures are logged by the inner
        /// catch; the outer catch swallows the rest, including a null parameter failing at
        /// ToString.
        /// </summary>
        void RemoveTestPlanRuns(object param)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                var bi_model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);

                Logger4Net.Write(LogLevel.Debug, string.Format("Removing selected test plan runs"));
                try
                {
                    // "All" is acted on only when the list is non-empty and "Selected" only with a
                    // selection; any other value goes straight to the refresh steps after the
                    // branches.
                    if (param.ToString() == "All" && Security_History_Collection.Count > 0)
                    {
                        Is_BusyModel.ChangeMessage(string.Format("Removing complete test plan runs"));
                        var dp = new DialogParameters();
                        dp.Owner = Application.Current.MainWindow;
                        dp.DialogStartupLocation = WindowStartupLocation.CenterOwner;
                        dp.Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV205").ToString();
                        dp.Closed += (object s, WindowClosedEventArgs args) =>
                        {
                            if (args.DialogResult.GetValueOrDefault() && args.DialogResult.HasValue)
                            {
                                DBHelper.RemoveAllTestPlanRuns(Test_Plan, bi_model);
                                Security_History_Collection.Clear();
                                Logger4Net.Write(LogLevel.Debug, "Cleared all runs.");
                                OnPropertyChanged(() => Security_History_Collection);
                                // After clearing, FirstOrDefault gives null, so
                                // OnRunHistorySelectionChanged does nothing and
                                // ResultsSelectionAction("All") finds no selection, zeroes the
                                // counters and sets "None".
                                SelectedRunHistory = Security_History_Collection.FirstOrDefault();
                                OnRunHistorySelectionChanged(SelectedRunHistory);
                                ResultsSelectionAction("All");
                            }
                        };
                        RadWindow.Confirm(dp);
                    }
                    else if (param.ToString() == "Selected" && SelectedRunHistory != null)
                    {
                        // Captured before the dialog, so the deletion targets the run that was
                        // selected when the command ran.
                        var selectedRun = SelectedRunHistory;
                        Is_BusyModel.ChangeMessage(string.Format("Removing selected test plan runs"));
                        var dp = new DialogParameters();
                        dp.Owner = Application.Current.MainWindow;
                        dp.DialogStartupLocation = WindowStartupLocation.CenterOwner;
                        dp.Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV206").ToString();
                        dp.Closed += (object s, WindowClosedEventArgs args) =>
                        {
                            if (args.DialogResult.GetValueOrDefault() && args.DialogResult.HasValue)
                            {
                                DBHelper.RemoveSelectedTestPlanRun(selectedRun, bi_model);
                                Logger4Net.Write(LogLevel.Debug, $"{selectedRun.TP_Name} {selectedRun.Time} removed.");
                                // Removal works on the instance the getter stored in the field, so
                                // the removal persists.
                                Security_History_Collection.Remove(selectedRun);
                                OnPropertyChanged(() => Security_History_Collection);
                                // The getter returns the list newest first, so FirstOrDefault
                                // selects the newest remaining run.
                                SelectedRunHistory = Security_History_Collection.FirstOrDefault();
                                OnRunHistorySelectionChanged(SelectedRunHistory);
                                ResultsSelectionAction("All");
                            }
                        };
                        RadWindow.Confirm(dp);
                    }
                    // These steps run after whichever branch matched, or none, outside the dialog
                    // callback; they select the newest run and reload its results.
                    OnPropertyChanged(() => Security_History_Collection);
                    SelectedRunHistory = Security_History_Collection.FirstOrDefault();
                    OnRunHistorySelectionChanged(SelectedRunHistory);
                    ResultsSelectionAction("All");

                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                finally
                {
                    // Same guard as in OnViewModelLoaded: a nested load that is still running
                    // keeps the indicator on.
                    if (!Is_BusyModel.IsStillLoadingData)
                    {
                        Is_BusyModel.SetBusyIndicator(false);
                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        
        /// <summary>
        /// Reloads the plan's runs on a worker thread and adds those not yet listed, then selects
        /// the newest and loads its details. Unlike LoadRunHistoryData, it does not rebuild the
        /// list before adding; the property getter's sort keeps the order newest first. Errors are
        /// logged together with their stack trace.
        /// </summary>
        async private void RefreshSelectedRun()
        {
            try
            {
                var bi_model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);
                Is_BusyModel.SetBusyIndicator(true, string.Format("Reloading selected run"));
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                ConfigurationHelper.SetCultureSettings();

                await Task.Run(() =>
                {
                    Logger4Net.Write(LogLevel.Debug, "Loading run history details.");
                    Is_BusyModel.ChangeMessage("Loading run history details.. Please wait...");
                    var collection = DBHelper.LoadRunHistory(Test_Plan, bi_model);

                    // This comparison with the listed Ids runs on the worker thread, before the UI
                    // thread adds anything.
                    var newRuns = collection.Where(r => !Security_History_Collection.Select(c => c.Id).ToList().Contains(r.Id)).ToList();

                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        foreach (var item in newRuns)
                        {
                            // The Id is checked again on the UI thread, because the list can gain
                            // runs between the worker-thread comparison and this dispatched
                            // action; the check keeps Ids unique.
                            if (!Security_History_Collection.Select(c => c.Id).ToList().Contains(item.Id))
                            {
                                Security_History_Collection.Add(item);
                            }
                        }

                        OnPropertyChanged(() => Security_History_Collection);
                        // Same selection rule as LoadRunHistoryData: the latest run when there are
                        // several, the only run when there is one, and no change when the list is
                        // empty.
                        if (Security_History_Collection.Count > 1)
                        {
                            SelectedRunHistory = Security_History_Collection.OrderBy(o => o.Time).LastOrDefault();
                        }
                        else if (Security_History_Collection.Count == 1)
                        {
                            SelectedRunHistory = Security_History_Collection.OrderBy(o => o.Time).FirstOrDefault();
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
                if (!Is_BusyModel.IsStillLoadingData)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                }
            }
        }
    }
}
