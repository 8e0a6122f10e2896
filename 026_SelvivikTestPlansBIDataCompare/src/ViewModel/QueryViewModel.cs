/*
 * Runs and manages the source and target SQL of one query-based data compare test case, and moves
 * that test case between wizard steps. Each query runs with a row cap against the current
 * workschema connection, or against a SQLite file for the plan and test case when the connection
 * is of another type; the first result table is then shown on the model. A model editor and rules
 * dialog can rebuild both queries. After that, staging tables are dropped and recreated from the
 * queries, and their columns are serialized back onto DataCompare_Model. Test plan, settings and
 * model reach this class through CurrentStep_Mapping.Parameters on load, and NavigationAction
 * writes them back, saves, publishes the step and unsubscribes from the global EventsHandler
 * events. Long actions raise the busy indicator and busy cursor on entry and clear them in finally
 * blocks.
 */
#region Usings

using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Configuration;
using Selvivik.Common.Controls;
using RadWindowConfirmation = Selvivik.Common.Controls.RadWindowConfirmation;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Controls;
using Selvivik;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare;
using Selvivik.Lib;
using Selvivik.TestPlans.BIDataCompare.Data;
using System;
using System.Collections.Generic;
using Korzh.EasyQuery.ModelEditor;

using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.IO;
using System.Text;
using System.Windows;
using Telerik.Windows.Controls;
using Selvivik.TestPlans.BIDataCompare.Views;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Controls;
using System.Linq;
using Rules;
using System.Data.SQLite;
#endregion

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    /// <summary>
    /// Implements IViewModel. The hosting step sets CurrentStep_Mapping and then calls
    /// OnViewModelLoaded or RefreshModelLoaded, and it calls DisposeViewModel when the view goes
    /// away. Most working state lives on DataCompare_Model, which is read from the step parameters
    /// on load and written back to them before saves and navigation.
    /// </summary>
    public class QueryViewModel : SelvivikViewModelBase, IViewModel
    {

        /// <summary>
        /// Holds the view that belongs to this view model. BuildModelQueryAction casts it to
        /// QueryView to write the rebuilt queries straight into the source and target text boxes,
        /// so it must be that view type whenever it is not null.
        /// </summary>
        private UserControl myVar;

        public UserControl MyProperty
        {
            get { return myVar; }
            set
            {
                myVar = value;
                OnPropertyChanged(() => myVar);
            }
        }
        #region Properties

        #region ProgressBarItem
        /// <summary>
        /// Wizard step item whose Parameters carry the test plan, the settings and the data compare
        /// model between steps, and whose NavigateToName picks the next step. Nearly every member
        /// reads or writes it, so it has to be assigned before loading; OnViewModelLoaded returns
        /// early when it or its Parameters is null.
        /// </summary>
        ProgressBarItem _CurrentStep_Mapping;
        /// <summary>
        /// Default plan used only until OnViewModelLoaded or RefreshModelLoaded replaces it with
        /// the plan from the step parameters; the busy cursor events raised at the very start of
        /// loading still carry this default instance.
        /// </summary>
        private TestPlan _testPlan = new TestPlan();
        /// <summary>
        /// The same helper instance parses and executes the queries and is also told to cancel, so
        /// cancelButton_Click reaches whatever execution ExecuteQueryAction started through this
        /// field.
        /// </summary>
        private DBHelper_New Dbhelper_new = new DBHelper_New();
        


        public ProgressBarItem CurrentStep_Mapping
        {
            get { return _CurrentStep_Mapping; }
            set
            {
                _CurrentStep_Mapping = value;
                // A null step is accepted; only the selection flag and header background are
                // skipped, and the change notification is still raised.
                if (value != null)
                {
                    value.IsSelected = true;
                    value.HeaderBackground = "#FFD9D9D9";
                }
                OnPropertyChanged(() => CurrentStep_Mapping);
            }
        }
        #endregion

        #region TestPlan

        /// <summary>
        /// Reassigned from the step parameters on load. Setting it raises no change notification,
        /// unlike the other properties here.
        /// </summary>
        public TestPlan Test_Plan
        {
            get { return _testPlan; }
            set { _testPlan = value; }
        }
        #endregion

        private CancellationTokenSource _Task_Canceller;

        /// <summary>
        /// Lazily created, so reading it never yields null and VerifyCancellationToken's null check
        /// always passes. OnViewModelLoaded swaps in a fresh source, and EventsHandler_OnTPClosed
        /// cancels it when the owning plan closes.
        /// </summary>
        public CancellationTokenSource Task_Canceller
        {
            get
            {
                if (_Task_Canceller == null)
                {
                    _Task_Canceller = new CancellationTokenSource();
                }
                return _Task_Canceller;
            }
            set
            {
                _Task_Canceller = value;
                OnPropertyChanged(() => Task_Canceller);
            }
        }

        #region IsBusyModel
        private IsBusyModel _Is_busyModel;

        /// <summary>
        /// Lazily created busy state behind the loading overlay. The long actions set it with a
        /// message on entry and clear it in their finally blocks, so a thrown exception there does
        /// not leave the overlay showing.
        /// </summary>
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
        #endregion

        #region DataCompareSettings
        private DataCompareSettings _settings;

        /// <summary>
        /// The getter creates default settings on first read. The setter mirrors every new value
        /// into the step parameters, so assigning it needs a non-null CurrentStep_Mapping;
        /// NavigationAction relies on this when it gives new Tableau or CSV plans fresh settings.
        /// </summary>
        public DataCompareSettings Settings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = new DataCompareSettings();
                }
                return _settings;
            }
            set
            {
                _settings = value;
                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.Settings, value);
                OnPropertyChanged(() => Settings);
            }
        }
        #endregion

        #region DataCompare_Model

        private DataCompareModel _DataCompare_Model;

        /// <summary>
        /// Lazily created, and replaced on load by the model from the step parameters. If that
        /// parameter is not a DataCompareModel, the as-cast stores null and the next read creates a
        /// fresh empty model instead, which OnViewModelLoaded then goes on to use.
        /// </summary>
        public DataCompareModel DataCompare_Model
        {
            get
            {
                if (_DataCompare_Model == null)
                {
                    _DataCompare_Model = new DataCompareModel();
                }
                return _DataCompare_Model;
            }
            set
            {
                _DataCompare_Model = value;
                OnPropertyChanged(() => DataCompare_Model);
            }
        }
        #endregion

        private bool _isSourceDirty = false;
        /// <summary>
        /// Read only in NavigationAction's Next branch when the query is marked changed. A true
        /// value makes that branch rebuild the source table, and the flag is cleared once the
        /// rebuild reports success. Nothing in this class sets it to true.
        /// </summary>
        public bool IsSourceDirty
        {
            get { return _isSourceDirty; }
            set { _isSourceDirty = value; OnPropertyChanged(() => IsSourceDirty); }
        }

        private bool _isTargetDirty = false;
        /// <summary>
        /// Target counterpart of IsSourceDirty: it makes Next rebuild the target table and is
        /// cleared after a successful rebuild.
        /// </summary>
        public bool IsTargetDirty
        {
            get { return _isTargetDirty; }
            set { _isTargetDirty = value; OnPropertyChanged(() => IsTargetDirty); }
        }

        #region ICommand

        DelegateCommand<string> _navigationCommand;
        /// <summary>
        /// Each command here is built on its first read and cached, so every binding gets the same
        /// instance. The string argument is the view's command parameter, for example Back, Next,
        /// Back_validation or Next_Validation for navigation.
        /// </summary>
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

        DelegateCommand<string> _SourceQBCommand;
        public DelegateCommand<string> SourceQBCommand
        {
            get
            {
                if (_SourceQBCommand == null)
                {
                    _SourceQBCommand = new DelegateCommand<string>(SourceQBAction);
                }
                return _SourceQBCommand;
            }
        }
        DelegateCommand<string> _TargetQBCommand;
        public DelegateCommand<string> TargetQBCommand
        {
            get
            {
                if (_TargetQBCommand == null)
                {
                    _TargetQBCommand = new DelegateCommand<string>(TargetQBAction);
                }
                return _TargetQBCommand;
            }
        }


        DelegateCommand<string> _cancelButton_Command;
        public DelegateCommand<string> cancelButton_Command
        {
            get
            {
                if (_cancelButton_Command == null)
                {
                    _cancelButton_Command = new DelegateCommand<string>(cancelButton_Click);
                }
                return _cancelButton_Command;
            }
        }

        DelegateCommand<string> _ExecuteQueryCommand;
        /// <summary>
        /// The command parameter picks the side: SOURCE, in any case and with surrounding spaces,
        /// runs the source query, and any other value runs the target query.
        /// </summary>
        public DelegateCommand<string> ExecuteQueryCommand
        {
            get
            {
                if (_ExecuteQueryCommand == null)
                {
                    _ExecuteQueryCommand = new DelegateCommand<string>(ExecuteQueryAction);
                }
                return _ExecuteQueryCommand;
            }
        }
        DelegateCommand<string> _BuildModelQueryCommand;
        public DelegateCommand<string> BuildModelQueryCommand
        {
            get
            {
                if (_BuildModelQueryCommand == null)
                {
                    _BuildModelQueryCommand = new DelegateCommand<string>(BuildModelQueryAction);
                }
                return _BuildModelQueryCommand;
            }
        }
        DelegateCommand _closeCommand;
        /// <summary>
        /// Parameterless close command, also reached through EventsHandler_OnDCTestCaseClose.
        /// </summary>
        public DelegateCommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new DelegateCommand(CloseAction);
                }
                return _closeCommand;
            }
        }

        /// <summary>
        /// Unsubscribes this instance from the global events, then hands DataCompare_Model to the
        /// listeners of the test case save event. On a server instance it does neither and returns
        /// at once, but the finally block still clears the busy state.
        /// </summary>
        private async void CloseAction()
        {
            bool stop_progress = true;
            try
            {
                if (GlobalSharedData.Instance.IsServer) return;
                UnInitializeData();
                EventsHandler.RaiseOnDCTCSave(Test_Plan, new CommonEventArgs { Data = DataCompare_Model });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // stop_progress is never set to false, so the busy indicator and busy cursor are
                // cleared on every exit, including after an exception.
                if (stop_progress)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
                }
            }
        }
        #endregion ICommand
        /// <summary>
        /// Asks the shared helper to stop its current execution. The worker thread in
        /// ExecuteQueryAction logs an OperationCanceledException as an aborted run and shows no
        /// alert.
        /// </summary>
        private void cancelButton_Click(string obj)
        {
            Dbhelper_new.Cancel_Execution();

        }

        /// <summary>
        /// Runs the source or the target query on a separate thread so the command handler returns
        /// at once. The worker builds a DBModel from the current workschema, executes the query
        /// with a row cap and passes the outcome to the application dispatcher. The dispatcher
        /// either shows the first result table, alerts the recorded error, or falls through; in
        /// every case except an alert it marks the plan unsaved and writes the plan and model back
        /// to the step parameters.
        /// </summary>
        public void ExecuteQueryAction(string obj)
        {
            // The busy state is raised on the calling thread before the worker starts, so the
            // overlay shows even before the worker's first line runs.
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
            // A positive DisplayRowsCount is the cap; otherwise the configured MaxRowsCount is
            // parsed. For example, DisplayRowsCount 0 and MaxRowsCount "500" give 500, and a value
            // that fails to parse leaves 0, because TryParse writes 0 on failure.
            int row_count = DataCompare_Model.Settings.DisplayRowsCount; if (row_count <= 0) int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out row_count);
            Thread excuteQuery = new Thread(delegate ()
            {
                try
                {
                    // Starts as an empty DataSet rather than null, so an empty query, or an
                    // execute that throws before assigning, leaves no tables here, and an
                    // execution error can still be recorded on it.
                    DataSet dr_data = new DataSet();
                    // Culture settings are applied on the worker thread itself, before any query
                    // is parsed or executed.
                    ConfigurationHelper.SetCultureSettings();
                    Is_BusyModel.SetBusyIndicator(true, "Executing Query ...");
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });

                    // Each run builds a fresh DBModel from the workschema selected at that moment,
                    // so switching workschema between runs changes the connection used.
                    WorkschemaModel workschema = TreeModelData.Instance.CurrentWorkschema;
                    DBModel db_model_source = new DBModel();
                    db_model_source.CreateDBModel(workschema);
                    // Oracle, SQL Server and Snowflake connections go through DBManager and the
                    // Dbhelper_new helper with row limiting. Every other connection type runs
                    // against the SQLite file for this plan and test case, with no row cap.
                    if (workschema.DBType_Connection == SupportedDBType_Connection.Oracle ||
                        workschema.DBType_Connection == SupportedDBType_Connection.SqlServer || workschema.DBType_Connection == SupportedDBType_Connection.SnowFlake)
                    {
                        // Registers the workschema with DBManager and looks its entry up by
                        // Display_name before any query is run.
                        DBManager.AddDatabase(workschema);
                        var dbEntry = DBManager.Databases[workschema.Display_name];
                        // The side is chosen by an upper-cased, trimmed comparison, so " source "
                        // counts as source and anything else, including "TARGET" or an empty
                        // string, counts as target. A null parameter throws here and ends in the
                        // generic alert below.
                        if (obj.ToUpper().Trim() == "SOURCE")
                        {
                            // The previous source result is cleared first, so an empty query or a
                            // failed run never leaves old rows on screen.
                            DataCompare_Model.SourceQueryResults = new DataTable();
                            // A blank query skips execution entirely. The empty DataSet then has
                            // no tables and no error, so the dispatcher block neither shows
                            // results nor alerts; it only marks the plan unsaved.
                            if (DataCompare_Model.Source_Query_Builder.Trim() != string.Empty)
                            {
                                // For My_SQL the query is tried three times with different
                                // limiting modes: first "limit", then "top", then "none". Each
                                // failure is logged as a warning. Only the last attempt records
                                // its error message on the DataSet; the earlier ones fall through
                                // to the next mode.
                                if (db_model_source.DBType_Connection == SupportedDBType_Connection.My_SQL)
                                {
                                    try
                                    {
                                        // Parse_Query rewrites the user's query for the given
                                        // connection type, row cap and limiting mode before
                                        // execution; "TABLE" is passed through to the execute call
                                        // unchanged.
                                        var main_query = Dbhelper_new.Parse_Query(db_model_source.DBType_Connection, DataCompare_Model.Source_Query_Builder.ToString(), row_count, "limit");
                                        dr_data = Dbhelper_new.ExecuteTargetQuery(db_model_source, main_query, "TABLE");
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);

                                        Logger4Net.Write(LogLevel.Warn, "Unable to apply Limit");
                                        try
                                        {
                                            var main_query1 = Dbhelper_new.Parse_Query(db_model_source.DBType_Connection, DataCompare_Model.Source_Query_Builder.ToString(), row_count, "top");
                                            dr_data = Dbhelper_new.ExecuteTargetQuery(db_model_source, main_query1, "TABLE");
                                        }
                                        catch (Exception ex1)
                                        {
                                            Logger4Net.WriteException(ex1);

                                            Logger4Net.Write(LogLevel.Warn, "Unable to apply TOP");
                                            var main_query2 = Dbhelper_new.Parse_Query(db_model_source.DBType_Connection, DataCompare_Model.Source_Query_Builder.ToString(), row_count, "none");
                                            try
                                            {
                                                dr_data = Dbhelper_new.ExecuteTargetQuery(db_model_source, main_query2, "TABLE");
                                            }
                                            catch (Exception ex2)
                                            {
                                                // The exception text is stored under the "Error" key
                                                // of ExtendedProperties, which the dispatcher block
                                                // reads to build the alert. This is the only way a
                                                // query failure reaches the user on this path.
                                                if (dr_data != null)
                                                    dr_data.ExtendedProperties.Add("Error", ex2.Message);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Other connection types get a single attempt with "limit".
                                    // Parsing happens outside the try, so a parse failure reaches
                                    // the outer catch and shows the generic alert instead of the
                                    // recorded error.
                                    var main_query = Dbhelper_new.Parse_Query(db_model_source.DBType_Connection, DataCompare_Model.Source_Query_Builder.ToString(), row_count, "limit");
                                    try
                                    {
                                        dr_data = Dbhelper_new.ExecuteTargetQuery(db_model_source, main_query, "TABLE");
                                    }
                                    catch (Exception ex)
                                    {
                                        if (dr_data != null)
                                            dr_data.ExtendedProperties.Add("Error", ex.Message);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The target branch mirrors the source branch step for step, using
                            // Target_Query_Builder and TargetQueryResults, including the
                            // three-mode My_SQL fallback.
                            DataCompare_Model.TargetQueryResults = new DataTable();
                            if (DataCompare_Model.Target_Query_Builder.Trim() != string.Empty)
                            {
                                if (db_model_source.DBType_Connection == SupportedDBType_Connection.My_SQL)
                                {
                                    try
                                    {
                                        var main_query = Dbhelper_new.Parse_Query(db_model_source.DBType_Connection, DataCompare_Model.Target_Query_Builder.ToString(), row_count, "limit");
                                        dr_data = Dbhelper_new.ExecuteTargetQuery(db_model_source, main_query, "TABLE");
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);

                                        Logger4Net.Write(LogLevel.Warn, "Unable to apply Limit");
                                        try
                                        {
                                            var main_query1 = Dbhelper_new.Parse_Query(db_model_source.DBType_Connection, DataCompare_Model.Target_Query_Builder.ToString(), row_count, "top");
                                            dr_data = Dbhelper_new.ExecuteTargetQuery(db_model_source, main_query1, "TABLE");
                                        }
                                        catch (Exception ex1)
                                        {
                                            Logger4Net.WriteException(ex1);

                                            Logger4Net.Write(LogLevel.Warn, "Unable to apply TOP");

                                            var main_query2 = Dbhelper_new.Parse_Query(db_model_source.DBType_Connection, DataCompare_Model.Target_Query_Builder.ToString(), row_count, "none");
                                            try
                                            {
                                                dr_data = Dbhelper_new.ExecuteTargetQuery(db_model_source, main_query2, "TABLE");
                                            }
                                            catch (Exception ex2)
                                            {

                                                if (dr_data != null)
                                                    dr_data.ExtendedProperties.Add("Error", ex2.Message);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    var main_query = Dbhelper_new.Parse_Query(db_model_source.DBType_Connection, DataCompare_Model.Target_Query_Builder.ToString(), row_count, "limit");
                                    try
                                    {
                                        dr_data = Dbhelper_new.ExecuteTargetQuery(db_model_source, main_query, "TABLE");
                                    }
                                    catch (Exception ex)
                                    {
                                        if (dr_data != null)
                                            dr_data.ExtendedProperties.Add("Error", ex.Message);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // The SQLite file name combines the test plan id and the test case id. For
                        // example, plan 12 and case 5 give Database\SelvivikSQLLite12_5.db under
                        // the application directory. New=False opens an existing file rather than
                        // creating one.
                        string path = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + Test_Plan.Id + "_" + DataCompare_Model.TestCaseId + ".db").ToString();
                        string defaultconnectionstring = @"Data Source=" + path.ToString() + ";Version=3;New=False;Compress=True;";
                        // Replacing the connection string points this model at the SQLite file
                        // built above instead of the workschema's own database.
                        db_model_source.ConnectionString = defaultconnectionstring;
                        if (obj.ToUpper().Trim() == "SOURCE")
                        {
                            DataCompare_Model.SourceQueryResults = new DataTable();
                            if (DataCompare_Model.Source_Query_Builder.Trim() != string.Empty)
                            {
                                // The SQLite helper receives the repository and the plan and test
                                // case ids. row_count is not passed, so results on this path are
                                // not capped.
                                dr_data = DBHelper.ExceuteSQLLIteQuery_runQuery(db_model_source.Repository, DataCompare_Model.Source_Query_Builder.ToString(), Test_Plan.Id, DataCompare_Model.TestCaseId);
                            }
                        }
                        else
                        {
                            DataCompare_Model.TargetQueryResults = new DataTable();
                            if (DataCompare_Model.Target_Query_Builder.Trim() != string.Empty)
                                dr_data = DBHelper.ExceuteSQLLIteQuery_runQuery(db_model_source.Repository, DataCompare_Model.Target_Query_Builder.ToString(), Test_Plan.Id, DataCompare_Model.TestCaseId);
                        }
                    }

                    // Result handling runs through the application dispatcher because it changes
                    // bound model properties and opens alert windows. Every DataSet read below
                    // happens inside this callback.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        // Outcome table: tables with rows give results; no rows but an error, or
                        // no tables but an error, give an alert and stop; no rows and no error
                        // fall through and still mark the plan unsaved.
                        if (dr_data != null && dr_data.Tables.Count > 0)
                        {
                            if (obj.ToUpper().Trim() == "SOURCE")
                            {
                                if (dr_data.Tables[0].Rows.Count > 0)
                                {
                                    // Only the first table of the DataSet is shown; any further
                                    // tables are ignored.
                                    DataCompare_Model.SourceQueryResults = dr_data.Tables[0];
                                    DataCompare_Model.SourceResultsVisibility = Visibility.Visible;
                                }
                                else if (dr_data.ExtendedProperties != null && dr_data.ExtendedProperties.Count > 0)
                                {
                                    RadWindow.Alert(new DialogParameters
                                    {
                                        Content = new TextBlock
                                        {
                                            MaxWidth = 350,
                                            TextWrapping = TextWrapping.Wrap,
                                            Text = dr_data.ExtendedProperties["Error"].ToString()
                                        },
                                        Header = "ERROR",
                                        Owner = System.Windows.Application.Current.MainWindow
                                    });
                                    // This return leaves only the dispatched callback.
                                    // Has_UnsavedData stays as it was, and the worker's finally
                                    // block still refreshes the binding and clears the busy state.
                                    return;
                                }
                            }
                            else
                            {
                                if (dr_data.Tables[0].Rows.Count > 0)
                                {
                                    DataCompare_Model.TargetQueryResults = dr_data.Tables[0];
                                    DataCompare_Model.TargetResultsVisibility = Visibility.Visible;
                                }
                                else if (dr_data.ExtendedProperties != null && dr_data.ExtendedProperties.Count > 0)
                                {
                                    // The target alert is dispatched once more from inside the
                                    // already dispatched callback; its text is converted with
                                    // Convert.ToString.
                                    ApplicationDispatcher.Instance.Dispatch(() => RadWindow.Alert(new DialogParameters
                                    {
                                        Content = new TextBlock
                                        {
                                            MaxWidth = 350,
                                            TextWrapping = TextWrapping.Wrap,
                                            Text = Convert.ToString(dr_data.ExtendedProperties["Error"]).ToString()
                                        },
                                        Header = "ERROR",
                                        Owner = System.Windows.Application.Current.MainWindow
                                    }));
                                    return;
                                }
                            }
                        }
                        else if (dr_data.ExtendedProperties != null && dr_data.ExtendedProperties.Count > 0)

                        {
                            ApplicationDispatcher.Instance.Dispatch(() => RadWindow.Alert(new DialogParameters
                            {
                                Content = new TextBlock
                                {
                                    MaxWidth = 350,
                                    TextWrapping = TextWrapping.Wrap,
                                    Text = Convert.ToString(dr_data.ExtendedProperties["Error"]).ToString()
                                },
                                Header = "ERROR",
                                Owner = System.Windows.Application.Current.MainWindow
                            }));
                            return;

                        }
                        // Any non-alert outcome, even an empty result, marks the plan unsaved and
                        // pushes the current plan and model back into the step parameters for the
                        // other steps.
                        Test_Plan.Has_UnsavedData = true;
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.TestPlan, Test_Plan);
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
                    });
                }
                catch (OperationCanceledException ex)
                {
                    // A cancelled run is logged as an aborted test plan execution and shows no
                    // alert.
                    Logger4Net.Write(LogLevel.Warn, string.Format("{0} Test Plan Execution Aborted", Test_Plan.Name));
                    Logger4Net.WriteException(ex);
                }
                catch (Exception e)
                {
                    // Any other exception is logged and its message shown in an alert, both
                    // through the dispatcher.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Logger4Net.WriteException(e);
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = e.Message.ToString()
                            },
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                    });
                }
                finally
                {
                    // The binding to DataCompare_Model is refreshed and the busy indicator cleared
                    // through the dispatcher, while the busy cursor event is raised directly from
                    // the worker thread. Both run whether the query succeeded, failed or was
                    // cancelled.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        OnPropertyChanged(() => DataCompare_Model);
                        Is_BusyModel.SetBusyIndicator(false);
                    });
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
                }
            }, 262144)
            { IsBackground = true };
            // The thread is marked as a background thread, so an unfinished query does not keep
            // the process alive at exit. Start returns at once and the command completes before
            // the query does.
            excuteQuery.Start();
        }

        /// <summary>
        /// Runs the same query logic as ExecuteQueryAction, but on the caller's thread and without
        /// a finally block. An error alert sets queryissue instead of returning. NavigationAction's
        /// Next branch calls it for both sides to check the queries before moving on, and then
        /// clears the busy state itself.
        /// </summary>
        public async void ExecuteQueryAction_Check(string obj)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            // trigger progressBar
            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
            // The same row cap as ExecuteQueryAction: a positive DisplayRowsCount, otherwise the
            // configured MaxRowsCount, or 0 if that fails to parse.
            int row_count = DataCompare_Model.Settings.DisplayRowsCount; if (row_count <= 0) int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out row_count);
            try
            {
                DataSet dr_data = new DataSet();
                ConfigurationHelper.SetCultureSettings();
                // trigger progressBar
                Is_BusyModel.SetBusyIndicator(true, "Executing Query ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
                WorkschemaModel workschema = TreeModelData.Instance.CurrentWorkschema;
                DBModel db_model_source = new DBModel();
                db_model_source.CreateDBModel(workschema);
                // The connection branches, the My_SQL limit/top/none fallback and the SQLite path
                // are the same as in ExecuteQueryAction.
                if (workschema.DBType_Connection == SupportedDBType_Connection.Oracle ||
                    workschema.DBType_Connection == SupportedDBType_Connection.SqlServer || workschema.DBType_Connection == SupportedDBType_Connection.SnowFlake)
                {
                    DBManager.AddDatabase(workschema);
                    var dbEntry = DBManager.Databases[workschema.Display_name];
                    if (obj.ToUpper().Trim() == "SOURCE")
                    {
                        DataCompare_Model.SourceQueryResults = new DataTable();
                        if (DataCompare_Model.Source_Query_Builder.Trim() != string.Empty)
                        {
                            if (db_model_source.DBType_Connection == SupportedDBType_Connection.My_SQL)
                            {
                                try
                                {
                                    var main_query = Dbhelper_new.Parse_Query(db_model_source.DBType_Connection, DataCompare_Model.Source_Query_Builder.ToString(), row_count, "limit");
                                    dr_data = Dbhelper_new.ExecuteTargetQuery(db_model_source, main_query, "TABLE");
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);

                                    Logger4Net.Write(LogLevel.Warn, "Unable to apply Limit");
                                    try
                                    {
                                        var main_query1 = Dbhelper_new.Parse_Query(db_model_source.DBType_Connection, DataCompare_Model.Source_Query_Builder.ToString(), row_count, "top");
                                        dr_data = Dbhelper_new.ExecuteTargetQuery(db_model_source, main_query1, "TABLE");
                                    }
                                    catch (Exception ex1)
                                    {
                                        Logger4Net.WriteException(ex1);

                                        Logger4Net.Write(LogLevel.Warn, "Unable to apply TOP");
                                        var main_query2 = Dbhelper_new.Parse_Query(db_model_source.DBType_Connection, DataCompare_Model.Source_Query_Builder.ToString(), row_count, "none");
                                        try
                                        {
                                            dr_data = Dbhelper_new.ExecuteTargetQuery(db_model_source, main_query2, "TABLE");
                                        }
                                        catch (Exception ex2)
                                        {
                                            if (dr_data != null)
                                                dr_data.ExtendedProperties.Add("Error", ex2.Message);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                var main_query = Dbhelper_new.Parse_Query(db_model_source.DBType_Connection, DataCompare_Model.Source_Query_Builder.ToString(), row_count, "limit");
                                try
                                {
                                    dr_data = Dbhelper_new.ExecuteTargetQuery(db_model_source, main_query, "TABLE");
                                }
                                catch (Exception ex)
                                {
                                    if (dr_data != null)
                                        dr_data.ExtendedProperties.Add("Error", ex.Message);
                                }
                            }
                        }
                    }
                    else
                    {
                        DataCompare_Model.TargetQueryResults = new DataTable();
                        if (DataCompare_Model.Target_Query_Builder.Trim() != string.Empty)
                        {
                            if (db_model_source.DBType_Connection == SupportedDBType_Connection.My_SQL)
                            {
                                try
                                {
                                    var main_query = Dbhelper_new.Parse_Query(db_model_source.DBType_Connection, DataCompare_Model.Target_Query_Builder.ToString(), row_count, "limit");
                                    dr_data = Dbhelper_new.ExecuteTargetQuery(db_model_source, main_query, "TABLE");
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);

                                    Logger4Net.Write(LogLevel.Warn, "Unable to apply Limit");
                                    try
                                    {
                                        var main_query1 = Dbhelper_new.Parse_Query(db_model_source.DBType_Connection, DataCompare_Model.Target_Query_Builder.ToString(), row_count, "top");
                                        dr_data = Dbhelper_new.ExecuteTargetQuery(db_model_source, main_query1, "TABLE");
                                    }
                                    catch (Exception ex1)
                                    {
                                        Logger4Net.WriteException(ex1);

                                        Logger4Net.Write(LogLevel.Warn, "Unable to apply TOP");

                                        var main_query2 = Dbhelper_new.Parse_Query(db_model_source.DBType_Connection, DataCompare_Model.Target_Query_Builder.ToString(), row_count, "none");
                                        try
                                        {
                                            dr_data = Dbhelper_new.ExecuteTargetQuery(db_model_source, main_query2, "TABLE");
                                        }
                                        catch (Exception ex2)
                                        {

                                            if (dr_data != null)
                                                dr_data.ExtendedProperties.Add("Error", ex2.Message);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                var main_query = Dbhelper_new.Parse_Query(db_model_source.DBType_Connection, DataCompare_Model.Target_Query_Builder.ToString(), row_count, "limit");
                                try
                                {
                                    dr_data = Dbhelper_new.ExecuteTargetQuery(db_model_source, main_query, "TABLE");
                                }
                                catch (Exception ex)
                                {
                                    if (dr_data != null)
                                        dr_data.ExtendedProperties.Add("Error", ex.Message);
                                }
                            }
                        }
                    }
                }
                else
                {
                    string path = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + Test_Plan.Id + "_" + DataCompare_Model.TestCaseId + ".db").ToString();
                    string defaultconnectionstring = @"Data Source=" + path.ToString() + ";Version=3;New=False;Compress=True;";
                    db_model_source.ConnectionString = defaultconnectionstring;
                    if (obj.ToUpper().Trim() == "SOURCE")
                    {
                        DataCompare_Model.SourceQueryResults = new DataTable();
                        if (DataCompare_Model.Source_Query_Builder.Trim() != string.Empty)
                        {
                            dr_data = DBHelper.ExceuteSQLLIteQuery_runQuery(db_model_source.Repository, DataCompare_Model.Source_Query_Builder.ToString(), Test_Plan.Id, DataCompare_Model.TestCaseId);
                        }
                    }
                    else
                    {
                        DataCompare_Model.TargetQueryResults = new DataTable();
                        if (DataCompare_Model.Target_Query_Builder.Trim() != string.Empty)
                            dr_data = DBHelper.ExceuteSQLLIteQuery_runQuery(db_model_source.Repository, DataCompare_Model.Target_Query_Builder.ToString(), Test_Plan.Id, DataCompare_Model.TestCaseId);
                    }
                }

                // The same outcome handling as ExecuteQueryAction, except that the alert branches
                // set queryissue and then continue instead of returning.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    if (dr_data != null && dr_data.Tables.Count > 0)
                    {
                        if (obj.ToUpper().Trim() == "SOURCE")
                        {
                            if (dr_data.Tables[0].Rows.Count > 0)
                            {
                                DataCompare_Model.SourceQueryResults = dr_data.Tables[0];
                                DataCompare_Model.SourceResultsVisibility = Visibility.Visible;
                            }
                            else if (dr_data.ExtendedProperties != null && dr_data.ExtendedProperties.Count > 0)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() => RadWindow.Alert(new DialogParameters
                                {
                                    Content = new TextBlock
                                    {
                                        MaxWidth = 350,
                                        TextWrapping = TextWrapping.Wrap,
                                        Text = dr_data.ExtendedProperties["Error"].ToString()
                                    },
                                    Header = "ERROR",
                                    Owner = System.Windows.Application.Current.MainWindow
                                }));
                                // Signals NavigationAction that this side produced an error, so
                                // navigation stops after both checks have run.
                                queryissue = true;
                            }
                        }
                        else
                        {
                            if (dr_data.Tables[0].Rows.Count > 0)
                            {
                                DataCompare_Model.TargetQueryResults = dr_data.Tables[0];
                                DataCompare_Model.TargetResultsVisibility = Visibility.Visible;
                            }
                            else if (dr_data.ExtendedProperties != null && dr_data.ExtendedProperties.Count > 0)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() => RadWindow.Alert(new DialogParameters
                                {
                                    Content = new TextBlock
                                    {
                                        MaxWidth = 350,
                                        TextWrapping = TextWrapping.Wrap,
                                        Text = Convert.ToString(dr_data.ExtendedProperties["Error"]).ToString()
                                    },
                                    Header = "ERROR",
                                    Owner = System.Windows.Application.Current.MainWindow
                                }));
                                queryissue = true;
                            }
                        }
                    }
                    else if (dr_data.ExtendedProperties != null && dr_data.ExtendedProperties.Count > 0)

                    {
                        ApplicationDispatcher.Instance.Dispatch(() => RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = Convert.ToString(dr_data.ExtendedProperties["Error"]).ToString()
                            },
                            Header = "ERROR",
                            Owner = System.Windows.Application.Current.MainWindow
                        }));
                        queryissue = true;

                    }
                    // The plan is marked unsaved and the parameters are written even when
                    // queryissue was set above, because no branch here returns early.
                    Test_Plan.Has_UnsavedData = true;
                    CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.TestPlan, Test_Plan);
                    CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
                });
            }
            catch (OperationCanceledException ex)
            {
                Logger4Net.Write(LogLevel.Warn, string.Format("{0} Test Plan Execution Aborted", Test_Plan.Name));
                Logger4Net.WriteException(ex);
            }
            catch (Exception e)
            {
                // Exceptions are logged and alerted but do not set queryissue, so the busy state
                // is left to the caller to clear.
                Logger4Net.WriteException(e);
                ApplicationDispatcher.Instance.Dispatch(() => RadWindow.Alert(new DialogParameters
                {
                    Content = new TextBlock
                    {
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                        Text = e.Message.ToString()
                    },
                    Header = "Alert",
                    Owner = System.Windows.Application.Current.MainWindow
                }));
            }
        }

        private void SourceQBAction(string obj)
        {



        }
        private void TargetQBAction(string obj)
        {

        }
        /// <summary>
        /// This is used to re-create the build model query table.
        /// </summary>
        /// <param name="obj"></param>
        private async void BuildModelQueryAction(string obj)
        {
            try
            {
                // Opens the model editor and the rules dialog on the test case's source and target
                // tables. If the dialog is confirmed, it stores the generated SQL as the new
                // queries and rebuilds both staging tables. The busy state is cleared in the
                // finally block on every path.
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                // trigger progressBar
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
                // Each list holds the single table whose columns are to be loaded. The same list
                // is later passed to the model editor as the master table selection.
                List<string> master_src = new List<string>();
                List<string> master_trg = new List<string>();
                master_src.Add(DataCompare_Model.Source_Table_Name); // For query we need to create a source table even if it exists
                master_trg.Add(DataCompare_Model.Target_Table_Name); // For query we need to create a target table even if it exists
                ModelEditorForm meform = null;
                // ModelId is read from a new form before any model is built; a value of 0 switches
                // the third argument of the constructor calls below to true.
                meform = new ModelEditorForm();
                WorkschemaModel workschema = TreeModelData.Instance.CurrentWorkschema;
                var db_model_source = new DBModel();
                db_model_source.CreateDBModel(workschema);
                // The connection type is copied onto both models after CreateDBModel, so the type
                // used below always matches the current workschema.
                db_model_source.DBType_Connection = workschema.DBType_Connection;
                var db_model_target = new DBModel();
                db_model_target.CreateDBModel(workschema);
                db_model_target.DBType_Connection = workschema.DBType_Connection;

                int modelid = meform.ModelId;
                // Server connections are registered with DBManager. For any other type, both
                // models are pointed at the SQLite file for this plan and test case with owner
                // "main", which is SQLite's name for the primary database schema.
                if (workschema.DBType_Connection == SupportedDBType_Connection.Oracle ||
                    workschema.DBType_Connection == SupportedDBType_Connection.SqlServer || workschema.DBType_Connection == SupportedDBType_Connection.SnowFlake)
                {
                    DBManager.AddDatabase(workschema);
                    var dbEntry = DBManager.Databases[workschema.Display_name];
                }
                else
                {
                    string path = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + Test_Plan.Id + "_" + DataCompare_Model.TestCaseId + ".db").ToString();
                    string defaultconnectionstring = @"Data Source=" + path.ToString() + ";Version=3;New=False;Compress=True;";
                    db_model_source.ConnectionString = defaultconnectionstring;
                    db_model_target.ConnectionString = defaultconnectionstring;
                    db_model_source.Owner_Name = "main";
                    db_model_target.Owner_Name = "main";
                }
                List<string> schemanames = new List<string>();
                schemanames = new List<string>();
                // Only the workschema's schema name is passed to the model editor as the schema
                // list.
                schemanames.Add(workschema.SchemaName);
                List<DBModel> children = new List<DBModel>();
                // The database's objects are listed on a worker task with an empty filter, and
                // only the master table gets its own children loaded.
                children = await Task.Run(() => TreeModelData.Instance.GetDBModelChildren(db_model_source, ""));
                foreach (var child in children)
                {
                    // List.Contains compares whole strings, so the stored table name must already
                    // be upper case. For example, a Source_Table_Name of "Orders" never matches
                    // the upper-cased child name "ORDERS", and that table's columns are not
                    // loaded.
                    if (master_src.Contains(child.Name.ToUpper()))
                    {
                        child.Children = new DBModelCollection(await Task.Run(() => TreeModelData.Instance.GetDBModelChildren(child, "")));
                    }
                }
                if (children != null && children.Count > 0)
                {
                    if (db_model_source.Children == null)
                    {
                        db_model_source.Children = new DBModelCollection();
                    }
                    // The listed objects are appended to the model's Children, which is created
                    // first if it is still null.
                    children.ForEach(f => db_model_source.Children.Add(f));
                }
                List<DBModel> childrens = new List<DBModel>();
                // The target model is built the same way, with its own listing and its own master
                // table lookup.
                childrens = await Task.Run(() => TreeModelData.Instance.GetDBModelChildren(db_model_target, ""));
                foreach (var child in childrens)
                {
                    if (master_trg.Contains(child.Name.ToUpper()))
                    {
                        child.Children = new DBModelCollection(await Task.Run(() => TreeModelData.Instance.GetDBModelChildren(child, "")));
                    }
                }
                if (childrens != null && childrens.Count > 0)
                {
                    if (db_model_target.Children == null)
                    {
                        db_model_target.Children = new DBModelCollection();
                    }
                    childrens.ForEach(f => db_model_target.Children.Add(f));
                }
                string src_model_xml = string.Empty, trg_model_xml = string.Empty;
                // Both models go through the same editor set-up with the "DBCOMP" mode. modelid !=
                // 0 ? false : true is simply modelid == 0.
                await meform.ModelEditorFormConstructorMethod(true, db_model_source, master_src, modelid != 0 ? false : true, schemanames, false, "DBCOMP");
                await meform.ModelEditorFormConstructorMethod(true, db_model_target, master_trg, modelid != 0 ? false : true, schemanames, false, "DBCOMP");

                // The rules control takes the target model before the source model, zero ids and
                // empty model XML strings.
                var EtlRulesWindow = new Rules.EtlRulesControl(db_model_target, db_model_source, 0, 0, 0, 0, "Alert", src_model_xml, trg_model_xml, false);

                // The rule name is derived from the test case, for example "Expression7" for
                // TestCaseId 7.
                EtlRulesWindow.RuleName = "Expression" + DataCompare_Model.TestCaseId;



                EtlRulesWindow.Owner = Application.Current.MainWindow;
                // ShowDialog blocks until the user closes the rules window, so the code below sees
                // the final queries.
                EtlRulesWindow.ShowDialog();

                // Only a confirmed dialog changes anything. Cancelling or closing leaves the
                // queries, the flags and the tables as they were.
                if (EtlRulesWindow.DialogResult == true)
                {
                    // Is_queryChanged makes NavigationAction's Next branch take the table rebuild
                    // path instead of re-running the query checks.
                    DataCompare_Model.Is_queryChanged = true;
                    DataCompare_Model.IsDirty = true;
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {

                        string query = EtlRulesWindow.SourceQuery.Result.SQL;
                        string query1 = EtlRulesWindow.TargetQuery.Result.SQL;
                        if (!string.IsNullOrEmpty(query))
                        {
                            // The table-name qualifier is stripped from the generated SQL. For
                            // example, with Source_Table_Name SALES, "SELECT SALES.AMT FROM SALES"
                            // becomes "SELECT AMT FROM SALES". Replace is case-sensitive, so a
                            // qualifier in another case stays in the query.
                            DataCompare_Model.Source_Query_Builder = query.Replace(DataCompare_Model.Source_Table_Name + ".", "");
                        }
                        else
                        {
                            // A null or empty result is stored as it is, which leaves the source
                            // query empty.
                            DataCompare_Model.Source_Query_Builder = query;
                        }
                        if (!string.IsNullOrEmpty(query1))
                        {
                            DataCompare_Model.Target_Query_Builder = query1.Replace(DataCompare_Model.Target_Table_Name + ".", "");
                        }
                        else
                        {
                            DataCompare_Model.Target_Query_Builder = query1;
                        }

                        // The text boxes are written directly as well as through the model
                        // properties, so the view shows the new queries even where it does not
                        // rebind.
                        if (this.MyProperty != null)
                        {
                            QueryView view = this.MyProperty as QueryView;
                            view.txtSource.Text = DataCompare_Model.Source_Query_Builder;
                            view.txtTarget.Text = DataCompare_Model.Target_Query_Builder;
                        }
                    });
                    // The source and target tables are rebuilt one after the other, with the
                    // empty-column alert turned off. A failed create still shows its own alert and
                    // returns false, and the target rebuild runs regardless.
                    await ReCreateTable(DataCompareModelType.SourceReport);
                    await ReCreateTable(DataCompareModelType.TargetReport);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
            }
        }

        /// <summary>
        /// Error flag shared between ExecuteQueryAction_Check, which sets it, and NavigationAction,
        /// which clears it before the checks and stops navigation when it is true.
        /// </summary>
        public bool queryissue
        {
            get { return _queryissue; }
            set
            {
                _queryissue = value;
            }
        }
        private bool _queryissue = false;
        /// <summary>
        /// Function to re-create source or target table if the query is changed
        /// </summary>
        /// <param name="reportType"></param>
        /// <returns></returns>
        private async Task<bool> ReCreateTable(DataCompareModelType reportType, bool showAlertMsg = false)
        {
            // Drops the staging table for one side and recreates it from that side's query. It
            // then reads the new table back to build a serialized column list that replaces the
            // side's Columns, keeping the previous list in the matching _Old or _old property. It
            // returns CreateTable's status; false stops NavigationAction on the current step.
            bool status = false;
            string tableName = DataCompare_Model.Source_Table_Name;
            string Query = DataCompare_Model.Source_Query_Builder;
            // TargetReport and TargetQuery select the target table and query; every other report
            // type uses the source side.
            if (reportType.Equals(DataCompareModelType.TargetReport) || reportType.Equals(DataCompareModelType.TargetQuery))
            {
                tableName = DataCompare_Model.Target_Table_Name;
                Query = DataCompare_Model.Target_Query_Builder;
            }
            // A trailing "_M" is cut off at its last occurrence, so "ORDERS_SRC_M" becomes
            // "ORDERS_SRC", while a name without that suffix is kept whole.
            if (tableName.EndsWith("_M"))
            {
                tableName = tableName.Substring(0, tableName.LastIndexOf("_M"));
            }

            Logger4Net.Write(LogLevel.Verbose, string.Format("Change in {0} query detected, re-creating source table '{1}'", reportType.ToString(), tableName));
            try
            {
                // Any exception from the drop is swallowed, so the create below still runs.
                await Task.Run(() => DataCompareLib.Instance.DropTable(tableName, TreeModelData.Instance.CurrentWorkschema, DataCompare_Model.TestCaseId, Test_Plan.Id));
            }
            catch
            {

            }
            WorkschemaModel workschema = TreeModelData.Instance.CurrentWorkschema;
            StringBuilder createSCriptBuilder = new StringBuilder();
            if (workschema.DBType_Connection == SupportedDBType_Connection.SqlServer)
            {
                // SQL Server turns the query into SELECT ... INTO by inserting the table before
                // FROM. For example, "SELECT A FROM T" with table X becomes "SELECT A  INTO X FROM
                // T". The replacement is case-sensitive and touches every upper-case FROM in the
                // query, including any in subqueries.
                createSCriptBuilder.Append(Query.Replace("FROM", " INTO " + tableName + " FROM "));
            }
            else if (workschema.DBType_Connection == SupportedDBType_Connection.Oracle || workschema.DBType_Connection == SupportedDBType_Connection.SnowFlake || workschema.DBType_Connection == SupportedDBType_Connection.PostgreSql)
            {
                // Oracle, Snowflake and PostgreSQL wrap the query in CREATE TABLE ... AS. Any other connection
                // type leaves the script empty.
                createSCriptBuilder.Append("CREATE TABLE " + tableName + " AS (" + Query + ")");
            }
            Logger4Net.Write(LogLevel.Verbose, "Create Table script: " + createSCriptBuilder.ToString());
            status = await Task.Run(() => DataCompareLib.Instance.CreateTable(createSCriptBuilder.ToString(), TreeModelData.Instance.CurrentWorkschema, DataCompare_Model.TestCaseId, Test_Plan.Id));
            // A failed create always alerts, whatever showAlertMsg is, and returns false before
            // any column list changes.
            if (!status)
            {
                RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = string.Format("Unable to create {0} table. Please check log for details.", reportType.ToString()) }, Header = "Alert", Owner = System.Windows.Application.Current.MainWindow });
                Logger4Net.Write(LogLevel.Verbose, string.Format("Table creation failed for '{0}'.", tableName));
                return status;
            }

            DataSet dr_data = new DataSet();
            // The new table's columns are learned by selecting all of its rows; only the
            // DataColumn list of the first table is used.
            dr_data = DBHelper.ExecuteQuery(workschema, "Select * from " + tableName);

            var ColumnCollection = new MappingColumnCollection();
            MappingColumn mc = null;
            int idx = 0;
            if (dr_data.Tables.Count > 0)
            {
                foreach (DataColumn dc in dr_data.Tables[0].Columns)
                {
                    mc = new MappingColumn();
                    // Col_Index follows the order of the result columns, starting at 0; for
                    // example, columns A, B, C get 0, 1, 2.
                    mc.Col_Index = idx; idx++;
                    mc.Column_Name = dc.ColumnName;
                    // The data type is picked by matching the .NET type name against each entry's
                    // MAPPED_TYPE. For example, an Int32 column looks for "SYSTEM.INT32" inside
                    // the upper-cased MAPPED_TYPE values and takes the first entry that contains
                    // it; with no match the type is STRING.
                    var data_type = mc.Column_DataTypeCollection.Where(r => r.MAPPED_TYPE.ToUpper().Trim().Contains(dc.DataType.ToString().ToUpper().Trim())).FirstOrDefault();
                    if (data_type != null)
                    {
                        mc.DataType = data_type.DATATYPE;
                    }
                    else
                    {
                        mc.DataType = "STRING";
                    }
                    mc.Column_Format = "NONE";
                    ColumnCollection.Add(mc);
                }
            }

            // The previous list is kept in the _Old or _old property before the new XML replaces
            // it. Next_Validation compares these two lists to detect a change of columns.
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                string ColumnmainCollection = XmlHelper.Serialize(ColumnCollection);
                if (reportType.Equals(DataCompareModelType.TargetReport) || reportType.Equals(DataCompareModelType.TargetQuery))
                {
                    DataCompare_Model.Target_Columns_Old = DataCompare_Model.Target_Columns;
                    DataCompare_Model.Target_Columns = ColumnmainCollection;
                    // The empty-column alert appears only when the caller asks for it;
                    // NavigationAction's Next branch does, and BuildModelQueryAction does not.
                    if (ColumnCollection.Count <= 0 && showAlertMsg)
                        RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Unable to get target columns.Please execute the target query".ToString() }, Header = "Alert", Owner = System.Windows.Application.Current.MainWindow });
                }

                else
                {

                    DataCompare_Model.Source_Columns_old = DataCompare_Model.Source_Columns;
                    DataCompare_Model.Source_Columns = ColumnmainCollection;
                    if (ColumnCollection.Count <= 0 && showAlertMsg)
                        RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Unable to get source columns.Please execute the source query".ToString() }, Header = "Alert", Owner = System.Windows.Application.Current.MainWindow });

                }
            });

            return status;
        }

        /// <summary>
        /// Function to re-create source and target tables if the query is changed
        /// </summary>
        /// <returns></returns>
        private async Task ReCreateTables()
        {
            // Rebuilds both staging tables in one pass, using the same "_M" trimming, drop, create
            // and column read-back as ReCreateTable. CreateTable's result is not checked, so the
            // column lists are rebuilt even after a failed create.
            string src_tab_name = DataCompare_Model.Source_Table_Name;
            string trg_tab_name = DataCompare_Model.Target_Table_Name;
            if (src_tab_name.EndsWith("_M")) { src_tab_name = src_tab_name.Substring(0, src_tab_name.LastIndexOf("_M")); }
            if (trg_tab_name.EndsWith("_M")) { trg_tab_name = trg_tab_name.Substring(0, trg_tab_name.LastIndexOf("_M")); }

            // Both drops share one try block, so an exception from the source drop also skips the
            // target drop.
            try
            {
                await Task.Run(() => DataCompareLib.Instance.DropTable(src_tab_name, TreeModelData.Instance.CurrentWorkschema, DataCompare_Model.TestCaseId, Test_Plan.Id));
                await Task.Run(() => DataCompareLib.Instance.DropTable(trg_tab_name, TreeModelData.Instance.CurrentWorkschema, DataCompare_Model.TestCaseId, Test_Plan.Id));
            }
            catch
            {

            }

            WorkschemaModel workschema = TreeModelData.Instance.CurrentWorkschema;
            string src_create_table = string.Empty;
            string trg_create_table = string.Empty;
            // The scripts follow the same rules as ReCreateTable: SELECT ... INTO for SQL Server,
            // CREATE TABLE ... AS for Oracle, Snowflake and PostgreSQL, and empty strings for any
            // other connection type.
            if (workschema.DBType_Connection == SupportedDBType_Connection.SqlServer)
            {
                src_create_table = DataCompare_Model.Source_Query_Builder.Replace("FROM", " INTO " + src_tab_name + " FROM ");
                trg_create_table = DataCompare_Model.Target_Query_Builder.Replace("FROM", " INTO " + trg_tab_name + " FROM ");
            }
            else if (workschema.DBType_Connection == SupportedDBType_Connection.Oracle || workschema.DBType_Connection == SupportedDBType_Connection.SnowFlake || workschema.DBType_Connection == SupportedDBType_Connection.PostgreSql)
            {
                src_create_table = "CREATE TABLE " + src_tab_name + " AS (" + DataCompare_Model.Source_Query_Builder + ")";
                trg_create_table = "CREATE TABLE " + trg_tab_name + " AS (" + DataCompare_Model.Target_Query_Builder + ")";
            }

            //Create for Source
            await Task.Run(() => DataCompareLib.Instance.CreateTable(src_create_table, TreeModelData.Instance.CurrentWorkschema, DataCompare_Model.TestCaseId, Test_Plan.Id));
            DataSet dr_data = new DataSet();
            dr_data = DBHelper.ExecuteQuery(workschema, "Select * from " + src_tab_name);

            var ColumnCollection = new MappingColumnCollection();
            MappingColumn mc = null;
            int idx = 0;
            if (dr_data.Tables.Count > 0)
            {
                foreach (DataColumn dc in dr_data.Tables[0].Columns)
                {
                    mc = new MappingColumn();
                    mc.Col_Index = idx; idx++;
                    mc.Column_Name = dc.ColumnName;
                    var data_type = mc.Column_DataTypeCollection.Where(r => r.MAPPED_TYPE.ToUpper().Trim().Contains(dc.DataType.ToString().ToUpper().Trim())).FirstOrDefault();
                    if (data_type != null)
                    {
                        mc.DataType = data_type.DATATYPE;
                    }
                    else
                    {
                        mc.DataType = "STRING";
                    }
                    mc.Column_Format = "NONE";
                    ColumnCollection.Add(mc);
                }
            }
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                DataCompare_Model.Source_Columns_old = DataCompare_Model.Source_Columns;
                DataCompare_Model.Source_Columns = XmlHelper.Serialize(ColumnCollection);
            });
            //Create for Target
            await Task.Run(() => DataCompareLib.Instance.CreateTable(trg_create_table, TreeModelData.Instance.CurrentWorkschema, DataCompare_Model.TestCaseId, Test_Plan.Id));
            DataSet dr_data1 = new DataSet();
            // The target table is read through the SQLite helper for IBM DB2 and SQLite
            // workschemas, and through the general query helper for all others.
            if (workschema.DBType == SupportedDBType.IBMDB2 || workschema.DBType == SupportedDBType.SQLite)
            {
                dr_data1 = DBHelper.ExceuteSQLLIteQuery(workschema, "Select * from " + trg_tab_name, Test_Plan.Id, DataCompare_Model.TestCaseId);
            }
            else
            {
                dr_data1 = DBHelper.ExecuteQuery(workschema, "Select * from " + trg_tab_name);
            }
            var ColumnCollection_tg = new MappingColumnCollection();
            MappingColumn mc_tg = null;
            if (dr_data1.Tables.Count > 0)
            {
                foreach (DataColumn dc in dr_data1.Tables[0].Columns)
                {
                    mc_tg = new MappingColumn();
                    mc_tg.Column_Name = dc.ColumnName;
                    var data_type = mc_tg.Column_DataTypeCollection.Where(r => r.MAPPED_TYPE.ToUpper().Trim().Contains(dc.DataType.ToString().ToUpper().Trim())).FirstOrDefault();
                    if (data_type != null)
                    {
                        mc_tg.DataType = data_type.DATATYPE;
                    }
                    else
                    {
                        mc_tg.DataType = "STRING";
                    }
                    mc_tg.Column_Format = "NONE";
                    ColumnCollection_tg.Add(mc_tg);
                }
            }
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                DataCompare_Model.Target_Columns_Old = DataCompare_Model.Target_Columns;
                DataCompare_Model.Target_Columns = XmlHelper.Serialize(ColumnCollection_tg);
            });
        }

        private void EventsHandler_OnDCQueryBuilderClick(object sender, CommonEventArgs e)
        {
            // Handles only events with Id 2 that belong to this plan and this test case; every
            // other instance ignores them.
            if (e.Id == 2)
            {
                // e.Data must be a TestPlan and e.Plan a DataCompareModel; any other payload
                // throws an invalid cast here, inside the event raise.
                if (((TestPlan)e.Data).Id == Test_Plan.Id && ((TestPlan)e.Data).Name == Test_Plan.Name && ((DataCompareModel)e.Plan).TestCaseId == DataCompare_Model.TestCaseId)
                {
                    // The event Tag is passed through as the command argument.
                    BuildModelQueryAction(e.Tag.ToString());
                }
            }
        }

        #endregion Properties

        #region Events

        private void EventsHandler_OnDCTestCaseClose(object sender, CommonEventArgs e)
        {
            // The same Id, plan and test case filter; a match closes this test case through
            // CloseAction.
            if (e.Id == 2)
            {
                if (((TestPlan)e.Data).Id == Test_Plan.Id && ((TestPlan)e.Data).Name == Test_Plan.Name && ((DataCompareModel)e.Plan).TestCaseId == DataCompare_Model.TestCaseId)
                {
                    CloseAction();
                }
            }
        }
        private void EventsHandler_OnDCTestCaseSave(object sender, CommonEventArgs e)
        {
            // The same filter; a match runs SaveAction with the default type, which requires both
            // queries.
            if (e.Id == 2)
            {
                if (((TestPlan)e.Data).Id == Test_Plan.Id && ((TestPlan)e.Data).Name == Test_Plan.Name && ((DataCompareModel)e.Plan).TestCaseId == DataCompare_Model.TestCaseId)
                {
                    SaveAction();
                }
            }
        }
        private void EventsHandler_OnDCTestCaseNavigate(object sender, CommonEventArgs e)
        {
            // The same filter; a match navigates with the event Tag as the direction, such as
            // "Next" or "Back".
            if (e.Id == 2)
            {
                if (((TestPlan)e.Data).Id == Test_Plan.Id && ((TestPlan)e.Data).Name == Test_Plan.Name && ((DataCompareModel)e.Plan).TestCaseId == DataCompare_Model.TestCaseId)
                {
                    NavigationAction(e.Tag);
                }
            }
        }
        /// <summary>
        /// Subscribes this instance to the global events. Each call adds another subscription, so
        /// it has to be paired with UnInitializeData to keep the instance from being invoked more
        /// than once, or after it is closed.
        /// </summary>
        private void InitializeData()
        {
            EventsHandler.OnChanged += new System.EventHandler<CommonEventArgs>(EventsHandler_OnChanged);
            EventsHandler.OnTPClosed += new System.EventHandler<CommonEventArgs>(EventsHandler_OnTPClosed);
            EventsHandler.OnDCSave += new System.EventHandler<CommonEventArgs>(EventsHandler_OnDCSave);
            EventsHandler.OnDCSave += new EventHandler<CommonEventArgs>(EventsHandler_OnDCTestCaseClose);
            EventsHandler.OnDCSave += new EventHandler<CommonEventArgs>(EventsHandler_OnDCTestCaseClose);

            EventsHandler.OnDCTestCaseSave += new EventHandler<CommonEventArgs>(EventsHandler_OnDCTestCaseSave);
            EventsHandler.OnDCTestCaseClose += new EventHandler<CommonEventArgs>(EventsHandler_OnDCTestCaseClose);
            EventsHandler.OnDCTestCaseNavigate += new EventHandler<CommonEventArgs>(EventsHandler_OnDCTestCaseNavigate);
            EventsHandler.OnDCQueryBuilderClick += new EventHandler<CommonEventArgs>(EventsHandler_OnDCQueryBuilderClick);
        }

        /// <summary>
        /// Each removal builds a new delegate, which still works because delegates compare equal
        /// when they have the same target and method. Removing a handler that is not subscribed has
        /// no effect.
        /// </summary>
        void UnInitializeData()
        {
            EventsHandler.OnChanged -= new System.EventHandler<CommonEventArgs>(EventsHandler_OnChanged);
            EventsHandler.OnTPClosed -= new System.EventHandler<CommonEventArgs>(EventsHandler_OnTPClosed);
            EventsHandler.OnDCSave -= new System.EventHandler<CommonEventArgs>(EventsHandler_OnDCSave);
            EventsHandler.OnDCTestCaseSave -= new EventHandler<CommonEventArgs>(EventsHandler_OnDCTestCaseSave);
            EventsHandler.OnDCTestCaseClose -= new EventHandler<CommonEventArgs>(EventsHandler_OnDCTestCaseClose);
            EventsHandler.OnDCTestCaseNavigate -= new EventHandler<CommonEventArgs>(EventsHandler_OnDCTestCaseNavigate);
            EventsHandler.OnDCQueryBuilderClick -= new EventHandler<CommonEventArgs>(EventsHandler_OnDCQueryBuilderClick);

        }

        /// <summary>
        /// Function to verify while closing the testcase view whether the task canceller is done it's work
        /// </summary>
        /// <returns>Boolean value</returns>
        bool VerifyCancellationToken()
        {
            // Because Task_Canceller is lazily created, this returns whether cancellation has been
            // requested; it is false for a fresh source.
            bool status = false;
            if (Task_Canceller != null)
                return Task_Canceller.IsCancellationRequested;
            return status;
        }

        /// <summary>
        /// Event Happens while closing the Test Plan view
        /// </summary>
        private void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
        {
            // Reacts only to the closing of this plan, matched by Id and Name. Other plans' close
            // events pass through untouched.
            if (e.Data != null && e.Data is TestPlan)
            {
                TestPlan tp = (TestPlan)e.Data;
                if (tp.Id == Test_Plan.Id && tp.Name == Test_Plan.Name)
                {
                    // The close is allowed by default and is vetoed only by the unsaved data
                    // handling below.
                    e.Close = true;
                    if (Test_Plan.Has_UnsavedData)
                    {
                        if (!(e.isApplicationClose))
                        {
                            var par = new DialogParameters();
                            par.Owner = System.Windows.Application.Current.MainWindow;
                            par.DialogStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                            par.Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV383").ToString();//"Test Plan has unsaved data. Are you sure to close now?";
                            // The confirmation callback writes the user's answer into the event
                            // arguments: confirming allows the close and clears the unsaved flag,
                            // and declining vetoes the close and keeps the flag.
                            par.Closed = (s, args) =>
                            {
                                var dialogResult = args.DialogResult;
                                // GetValueOrDefault is true only when the result has a value and
                                // that value is true, so a dialog closed without a choice counts
                                // as declining.
                                if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
                                {
                                    e.Close = true;
                                    Test_Plan.Has_UnsavedData = false;
                                }
                                else
                                {
                                    e.Close = false;
                                    Test_Plan.Has_UnsavedData = true;
                                }
                            }; //parameters: sender, WindowClosedEventArgs
                            RadWindow.Confirm(par);
                        }
                        else
                        {
                            // When the whole application is closing, no dialog is shown. The close
                            // is vetoed and HasUnsavedData is set on the arguments so the sender
                            // can deal with the unsaved plan.
                            Test_Plan.Has_UnsavedData = true;
                            e.Close = false;
                            e.HasUnsavedData = true;
                        }
                    }
                    if (e.Close)
                    {
                        // Cleanup order on close: running work is cancelled, the global
                        // subscriptions are removed so the closed instance no longer receives
                        // events, and the model and step are disposed.
                        Task_Canceller.Cancel();
                        UnInitializeData();
                        Dispose();
                    }
                }
            }
        }

        #endregion Events


        /// <summary>
        /// Public dispose entry point; the finalizer is suppressed after the managed cleanup.
        /// </summary>
        public void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }
        bool disposed = false;
        /// <summary>
        /// Technique to dispose query view
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {

            // The disposed flag makes the model and step disposal run once, but the base class
            // Dispose is called on every call.
            if (!disposed)
            {

                if (disposing)
                {

                    // The data compare model and the step item are disposed here, so nothing may
                    // use them after this view model is disposed.
                    DataCompare_Model.Dispose();
                    CurrentStep_Mapping.Dispose();
                }
            }
            disposed = true;
            base.Dispose(disposing);
        }



        #region Events
        /// <summary>
        /// Event Happens while executing Test Plan
        /// </summary>
        private void EventsHandler_OnChanged(object sender, CommonEventArgs e)
        {
            try
            {
                // Events for another plan, or with no name, return early; the finally block still
                // clears the busy state.
                if (e.TypeId == EventArgType.TestPlan)
                {
                    if (string.IsNullOrEmpty(e.Name)) return;
                    if (!Test_Plan.Name.Equals(e.Name, StringComparison.InvariantCultureIgnoreCase))
                        return;
                }
                else
                {
                    // Events of any other type clear the busy state here as well as in the finally
                    // block.
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Every path through this handler ends with the busy indicator and busy cursor
                // cleared.
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
            }
        }


        /// <summary>
        /// Event happens while executing the Test Plan
        /// </summary>
        private void EventsHandler_OnDCSave(object sender, CommonEventArgs e)
        {
            // The sender must be a TestPlan; the handler reacts only to events for this plan's Id.
            if (((TestPlan)sender).Id == this.Test_Plan.Id)
            {
                try
                {
                    // This handler does no work of its own: on a server instance and otherwise it
                    // only ends by clearing the busy state in the finally block.
                    if (GlobalSharedData.Instance.IsServer) return;
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                finally
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
                }
            }
        }

        #endregion Events
        /// <summary>
        /// Method to navigate to next page
        /// </summary>
        /// <param name="item"></param>
        public async void NavigationAction(object item)
        {
            // Handles four directions: Back and Back_validation pick the previous step from the
            // test case type, Next moves to mapping, and Next_Validation moves to rules. The
            // forward directions first validate the queries, rebuild tables or re-check the
            // queries, and save. Any return inside the try leaves the view on the current step
            // without publishing or unsubscribing, while the finally block clears the busy state.
            ConfigurationHelper.SetCultureSettings();
            // While another action is busy, navigation is refused with an alert, except on a
            // server instance.
            if (Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
            {
                RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() }, Header = "Alert", Owner = System.Windows.Application.Current.MainWindow });
                return;
            }
            try
            {
                // Set to false only when the user declines the column-change confirmation in
                // Next_Validation, which suppresses the settings copy and the step publish.
                bool msgbox_confirmation = true;
                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
                if (item != null)
                {
                    // Back always goes to the previous step for the test case type and marks the
                    // move with IsBack.
                    if (item.ToString().Equals("Back"))
                    {
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
                        CurrentStep_Mapping.Is_ReopenTc = false;
                        // Query test cases go back to "QUERY", DATASET test cases to "DATASET",
                        // and every other type to "REPORT B".
                        if (DataCompare_Model.TC_Type == DataCompareTypes.Query)
                        {
                            CurrentStep_Mapping.NavigateToName = "QUERY";
                        }
                        else if (DataCompare_Model.TC_Type == DataCompareTypes.DATASET)
                        {
                            CurrentStep_Mapping.NavigateToName = "DATASET";
                        }
                        else
                        {
                            CurrentStep_Mapping.NavigateToName = "REPORT B";
                        }
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.IsBack, true);
                    }
                    else if (item.ToString().Equals("Back_validation"))
                    {
                        // Back_validation picks the same targets as Back, but sets neither IsBack
                        // nor Is_ReopenTc.
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
                        if (DataCompare_Model.TC_Type == DataCompareTypes.Query)
                        {
                            CurrentStep_Mapping.NavigateToName = "QUERY";
                        }
                        else if (DataCompare_Model.TC_Type == DataCompareTypes.DATASET)
                        {
                            CurrentStep_Mapping.NavigateToName = "DATASET";
                        }
                        else
                        {
                            CurrentStep_Mapping.NavigateToName = "REPORT B";
                        }
                    }
                    else if (item.ToString().Equals("Next"))
                    {
                        // Next requires both queries, saves the test cases, and then either
                        // rebuilds the changed tables or re-runs both queries as a check.
                        // Navigation to "MAPPING" happens only after a final save.
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
                        // New Tableau and CSV plans start with fresh settings limited to one
                        // parallel report.
                        if (Test_Plan.IsNew && (Test_Plan.BIModel.BI_Type.softwareType == BISoftware.TABLEAU || Test_Plan.BIModel.BI_Type.softwareType == BISoftware.CSV)) Settings = new DataCompareSettings();
                        // Tableau and CSV plans that are new get ParallelReports set to 1.
                        if (Test_Plan.BIModel.BI_Type.softwareType == BISoftware.TABLEAU || Test_Plan.BIModel.BI_Type.softwareType == BISoftware.CSV)
                        {
                            if (Test_Plan.IsNew) Settings.ParallelReports = 1;
                        }
                        // Whitespace-only queries count as empty here, because both are trimmed
                        // before the check.
                        if ((DataCompare_Model.Source_Query_Builder.Trim() == string.Empty)
                        || (DataCompare_Model.Target_Query_Builder.Trim() == string.Empty))
                        {
                            RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV432").ToString() }, Header = "Alert", Owner = System.Windows.Application.Current.MainWindow });
                            return;
                        }
                        // Settings are serialized into the plan before any save, so the saved plan
                        // carries the current settings.
                        Test_Plan.Settings = Settings.ToString();
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.TestPlan, this.Test_Plan);
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
                        // A failed update is logged and leaves the plan marked unsaved; the step
                        // goes on, as after the save below.
                        try
                        {
                            await Task.Run(() => SaveTestCases());
                        }
                        catch (System.Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                        // When the query was changed through the rules dialog, only the sides
                        // flagged dirty are rebuilt, with alerts turned on. A failed rebuild
                        // returns and keeps the view on this step, with Is_queryChanged still set.
                        if (DataCompare_Model.Is_queryChanged == true)
                        {
                            if (IsSourceDirty == true)
                            {
                                {
                                    Is_BusyModel.SetBusyIndicator(true, "creating source table ...");

                                    var status = await ReCreateTable(DataCompareModelType.SourceReport, true);
                                    if (status)
                                    {
                                        IsSourceDirty = false;
                                    }
                                    else
                                    {
                                        // Returning here leaves IsSourceDirty and Is_queryChanged
                                        // set, so the next Next attempt tries the rebuild again.
                                        return;
                                    }
                                }
                            }
                            if (IsTargetDirty == true)
                            {
                                {
                                    Is_BusyModel.SetBusyIndicator(true, "creating target table ...");

                                    var status = await ReCreateTable(DataCompareModelType.TargetReport, true);
                                    if (status)
                                    {
                                        IsTargetDirty = false;
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                            }
                            // Cleared only after every flagged rebuild succeeded.
                            DataCompare_Model.Is_queryChanged = false;
                        }
                        else
                        {
                            try
                            {
                                // With an unchanged query, both sides are run again as a check.
                                // queryissue is cleared first, so only errors from these two runs
                                // can stop navigation; an exception from either run also stops it.
                                queryissue = false;
                                await Task.Run(() => ExecuteQueryAction_Check("SOURCE"));
                                await Task.Run(() => ExecuteQueryAction_Check("TARGET"));

                                if (queryissue)
                                {
                                    return;
                                }
                            }
                            catch (System.Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                                return;
                            }
                        }
                        // The busy message is reset because the rebuild and check steps above
                        // replaced it.
                        Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                        Test_Plan.Settings = Settings.ToString();
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.TestPlan, this.Test_Plan);
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.IsBack, false);
                        // The final save uses the default type, so both queries must be non-empty
                        // for it to store anything.
                        await Task.Run(() => SaveAction());
                        DataCompare_Model.IsDirty = false;
                        // Setting the next step name takes effect when the step is published after
                        // this branch.
                        CurrentStep_Mapping.NavigateToName = "MAPPING";
                    }
                    else if (item.ToString().Equals("Next_Validation"))
                    {
                        // Next_Validation requires only the source query. It rebuilds the source
                        // table and its data model when needed, saves with the "Validation" type
                        // and moves to "RULES".
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
                        if (Test_Plan.IsNew && (Test_Plan.BIModel.BI_Type.softwareType == BISoftware.TABLEAU || Test_Plan.BIModel.BI_Type.softwareType == BISoftware.CSV)) Settings = new DataCompareSettings();
                        if (Test_Plan.BIModel.BI_Type.softwareType == BISoftware.TABLEAU || Test_Plan.BIModel.BI_Type.softwareType == BISoftware.CSV)
                        {
                            if (Test_Plan.IsNew) Settings.ParallelReports = 1;
                        }
                        if ((DataCompare_Model.Source_Query_Builder.Trim() == string.Empty))
                        {
                            RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV432").ToString() }, Header = "Alert", Owner = System.Windows.Application.Current.MainWindow });
                            return;
                        }

                        // With an unchanged query and an existing source model, the table is
                        // rebuilt only if the column list differs from the snapshot and the user
                        // agrees. Otherwise, the else branch below always rebuilds.
                        if ((!DataCompare_Model.Is_queryChanged) && !string.IsNullOrEmpty(DataCompare_Model.Source_Model_Xml))
                        {
                            var src_previous_cols = new MappingColumnCollection();
                            if (!string.IsNullOrEmpty(DataCompare_Model.Source_Columns_old))
                            {
                                src_previous_cols = XmlHelper.Deserialize<MappingColumnCollection>(DataCompare_Model.Source_Columns_old);
                            }
                            var src_columns_list = new MappingColumnCollection();
                            if (!string.IsNullOrEmpty(DataCompare_Model.Source_Columns))
                            {
                                src_columns_list = XmlHelper.Deserialize<MappingColumnCollection>(DataCompare_Model.Source_Columns);
                            }

                            // CompareTo is compared with true; any other result counts as changed
                            // columns and asks for confirmation.
                            var different_src_columns = src_columns_list.CompareTo(src_previous_cols);
                            if (different_src_columns != true)
                            {
                                // Confirming rebuilds the source table and model. Declining keeps
                                // the old table, skips the settings copy and the step publish, but
                                // still saves and sets the next step name below.
                                msgbox_confirmation = RadWindowConfirmation.Confirm("You have changed the Query.Columns are different from previous query.\r\n validation will be get deleted If you Proceed");
                                if (msgbox_confirmation == true)
                                {
                                    string src_tab_name = DataCompare_Model.Source_Table_Name;
                                    if (src_tab_name.EndsWith("_M")) { src_tab_name = src_tab_name.Substring(0, src_tab_name.LastIndexOf("_M")); }
                                    try
                                    {
                                        await Task.Run(() => DataCompareLib.Instance.DropTable(src_tab_name, TreeModelData.Instance.CurrentWorkschema, DataCompare_Model.TestCaseId, Test_Plan.Id));
                                    }
                                    catch
                                    {

                                    }
                                    WorkschemaModel workschema = TreeModelData.Instance.CurrentWorkschema;
                                    string src_create_table = string.Empty;
                                    // SQL Server gets SELECT ... INTO and the other three types
                                    // CREATE TABLE ... AS. Any other connection type leaves the
                                    // script empty.
                                    if (workschema.DBType_Connection == SupportedDBType_Connection.SqlServer)
                                    {
                                        src_create_table = DataCompare_Model.Source_Query_Builder.Replace("FROM", " INTO " + src_tab_name + " FROM ");
                                    }
                                    if (workschema.DBType_Connection == SupportedDBType_Connection.Oracle || workschema.DBType_Connection == SupportedDBType_Connection.SnowFlake || workschema.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                                    {
                                        src_create_table = "CREATE TABLE " + src_tab_name + " AS (" + DataCompare_Model.Source_Query_Builder + ")";
                                    }
                                    await Task.Run(() => DataCompareLib.Instance.CreateTable(src_create_table, TreeModelData.Instance.CurrentWorkschema, DataCompare_Model.TestCaseId, Test_Plan.Id));
                                    DataSet dr_data = new DataSet();
                                    dr_data = DBHelper.ExecuteQuery(workschema, "Select * from " + src_tab_name);

                                    var ColumnCollection = new MappingColumnCollection();
                                    MappingColumn mc = null;
                                    if (dr_data.Tables.Count > 0)
                                    {
                                        foreach (DataColumn dc in dr_data.Tables[0].Columns)
                                        {
                                            mc = new MappingColumn();
                                            // For Oracle, column names are stored in double
                                            // quotes, for example AMOUNT becomes "AMOUNT" with the
                                            // quotes included; other types keep the bare name.
                                            if (workschema.DBType_Connection == SupportedDBType_Connection.Oracle)
                                            {
                                                mc.Column_Name = "\"" + dc.ColumnName + "\"";
                                            }
                                            else
                                            {
                                                mc.Column_Name = dc.ColumnName;
                                            }
                                            var data_type = mc.Column_DataTypeCollection.Where(r => r.MAPPED_TYPE.ToUpper().Trim().Contains(dc.DataType.ToString().ToUpper().Trim())).FirstOrDefault();
                                            if (data_type != null)
                                            {
                                                mc.DataType = data_type.DATATYPE;
                                            }
                                            else
                                            {
                                                mc.DataType = "STRING";
                                            }
                                            mc.Column_Format = "NONE";
                                            ColumnCollection.Add(mc);
                                        }
                                    }
                                    var db_model_source = new DBModel();
                                    db_model_source.CreateDBModel(workschema);
                                    db_model_source.DBType_Connection = workschema.DBType_Connection;

                                    ModelEditorForm meform = null;
                                    meform = new ModelEditorForm();

                                    List<string> master_src = new List<string>();
                                    int modelid = meform.ModelId;

                                    if (workschema.DBType_Connection == SupportedDBType_Connection.Oracle ||
                                        workschema.DBType_Connection == SupportedDBType_Connection.SqlServer || workschema.DBType_Connection == SupportedDBType_Connection.SnowFlake)
                                    {
                                        DBManager.AddDatabase(workschema);
                                        var dbEntry = DBManager.Databases[workschema.Display_name];
                                    }
                                    else
                                    {
                                        string path = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + Test_Plan.Id + "_" + DataCompare_Model.TestCaseId + ".db").ToString();
                                        string defaultconnectionstring = @"Data Source=" + path.ToString() + ";Version=3;New=False;Compress=True;";
                                        db_model_source.ConnectionString = defaultconnectionstring;
                                        db_model_source.Owner_Name = "main";
                                    }
                                    List<string> schemanames = new List<string>();
                                    // Snowflake uses the workschema's schema name; every other
                                    // type uses the repository user name as the only schema.
                                    if (workschema.DBType_Connection == SupportedDBType_Connection.SnowFlake)
                                    {
                                        schemanames = new List<string>();
                                        schemanames.Add(workschema.SchemaName);
                                    }
                                    else if (!schemanames.Contains(db_model_source.Repository.UserName))
                                    {
                                        schemanames.Add(db_model_source.Repository.UserName);
                                    }

                                    List<DBModel> children = new List<DBModel>();
                                    children = await Task.Run(() => TreeModelData.Instance.GetDBModelChildren(db_model_source, ""));
                                    foreach (var child in children)
                                    {
                                        // This is a substring test on the table name, not a list
                                        // lookup. A src_tab_name of "ORDERS_SRC" matches children
                                        // named "ORDERS" and "SRC" as well, so each of those gets
                                        // its columns loaded.
                                        if (src_tab_name.Contains(child.Name.ToUpper()))
                                        {
                                            child.Children = new DBModelCollection(await Task.Run(() => TreeModelData.Instance.GetDBModelChildren(child, "")));
                                        }
                                    }
                                    if (children != null && children.Count > 0)
                                    {
                                        if (db_model_source.Children == null)
                                        {
                                            db_model_source.Children = new DBModelCollection();
                                        }
                                        children.ForEach(f => db_model_source.Children.Add(f));
                                    }
                                    master_src.Add(src_tab_name);

                                    // The rebuilt source model is passed through the editor
                                    // set-up, and its resulting DataModelXml becomes the test
                                    // case's Source_Model_Xml.
                                    await meform.ModelEditorFormConstructorMethod(true, db_model_source, master_src, modelid != 0 ? false : true, schemanames, false, "DBCOMP");
                                    DataCompare_Model.Source_Model_Xml = db_model_source.DataModelXml;
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        DataCompare_Model.Source_Columns_old = DataCompare_Model.Source_Columns;
                                        DataCompare_Model.Source_Columns = XmlHelper.Serialize(ColumnCollection);
                                    });
                                    // The column list has already been replaced by the time this
                                    // check runs, so an empty result leaves an empty list stored
                                    // and stops navigation with an alert.
                                    if (ColumnCollection.Count <= 0)
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(() => RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Unable to get source columns.Please execute the source query".ToString() }, Header = "Alert", Owner = System.Windows.Application.Current.MainWindow }));
                                        return;
                                    }
                                    // Is_queryChanged is cleared only after a rebuild with
                                    // columns, so the next Next_Validation goes through the
                                    // comparison branch.
                                    ApplicationDispatcher.Instance.Dispatch(() => DataCompare_Model.Is_queryChanged = false);
                                }
                            }
                        }
                        else
                        {
                            // Taken when the query was changed or there is no source model yet;
                            // the source table and model are always rebuilt here, without asking.
                            var src_previous_cols = new MappingColumnCollection();
                            if (!string.IsNullOrEmpty(DataCompare_Model.Source_Columns_old))
                            {
                                src_previous_cols = XmlHelper.Deserialize<MappingColumnCollection>(DataCompare_Model.Source_Columns_old);
                            }
                            var src_columns_list = new MappingColumnCollection();
                            if (!string.IsNullOrEmpty(DataCompare_Model.Source_Columns))
                            {
                                src_columns_list = XmlHelper.Deserialize<MappingColumnCollection>(DataCompare_Model.Source_Columns);
                            }
                            // The comparison result is not used on this path.
                            src_columns_list.CompareTo(src_previous_cols);

                            string src_tab_name = DataCompare_Model.Source_Table_Name;
                            if (src_tab_name.EndsWith("_M")) { src_tab_name = src_tab_name.Substring(0, src_tab_name.LastIndexOf("_M")); }
                            try
                            {
                                await Task.Run(() => DataCompareLib.Instance.DropTable(src_tab_name, TreeModelData.Instance.CurrentWorkschema, DataCompare_Model.TestCaseId, Test_Plan.Id));
                            }
                            catch
                            {

                            }
                            WorkschemaModel workschema = TreeModelData.Instance.CurrentWorkschema;
                            string src_create_table = string.Empty;
                            if (workschema.DBType_Connection == SupportedDBType_Connection.SqlServer)
                            {
                                src_create_table = DataCompare_Model.Source_Query_Builder.Replace("FROM", " INTO " + src_tab_name + " FROM ");
                            }
                            if (workschema.DBType_Connection == SupportedDBType_Connection.Oracle || workschema.DBType_Connection == SupportedDBType_Connection.SnowFlake || workschema.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                            {
                                src_create_table = "CREATE TABLE " + src_tab_name + " AS (" + DataCompare_Model.Source_Query_Builder + ")";
                            }
                            await Task.Run(() => DataCompareLib.Instance.CreateTable(src_create_table, TreeModelData.Instance.CurrentWorkschema, DataCompare_Model.TestCaseId, Test_Plan.Id));
                            DataSet dr_data = new DataSet();
                            dr_data = DBHelper.ExecuteQuery(workschema, "Select * from " + src_tab_name);

                            var ColumnCollection = new MappingColumnCollection();
                            MappingColumn mc = null;
                            if (dr_data.Tables.Count > 0)
                            {
                                foreach (DataColumn dc in dr_data.Tables[0].Columns)
                                {
                                    mc = new MappingColumn();
                                    if (workschema.DBType_Connection == SupportedDBType_Connection.Oracle)
                                    {
                                        mc.Column_Name = "\"" + dc.ColumnName + "\"";
                                    }
                                    else
                                    {
                                        mc.Column_Name = dc.ColumnName;
                                    }
                                    var data_type = mc.Column_DataTypeCollection.Where(r => r.MAPPED_TYPE.ToUpper().Trim().Contains(dc.DataType.ToString().ToUpper().Trim())).FirstOrDefault();
                                    if (data_type != null)
                                    {
                                        mc.DataType = data_type.DATATYPE;
                                    }
                                    else
                                    {
                                        mc.DataType = "STRING";
                                    }
                                    mc.Column_Format = "NONE";
                                    ColumnCollection.Add(mc);
                                }
                            }
                            var db_model_source = new DBModel();
                            db_model_source.CreateDBModel(workschema);
                            db_model_source.DBType_Connection = workschema.DBType_Connection;

                            ModelEditorForm meform = null;
                            meform = new ModelEditorForm();

                            List<string> master_src = new List<string>();
                            int modelid = meform.ModelId;

                            if (workschema.DBType_Connection == SupportedDBType_Connection.Oracle ||
                                workschema.DBType_Connection == SupportedDBType_Connection.SqlServer || workschema.DBType_Connection == SupportedDBType_Connection.SnowFlake)
                            {
                                DBManager.AddDatabase(workschema);
                                var dbEntry = DBManager.Databases[workschema.Display_name];
                            }
                            else
                            {
                                string path = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + Test_Plan.Id + "_" + DataCompare_Model.TestCaseId + ".db").ToString();
                                string defaultconnectionstring = @"Data Source=" + path.ToString() + ";Version=3;New=False;Compress=True;";
                                db_model_source.ConnectionString = defaultconnectionstring;
                                db_model_source.Owner_Name = "main";
                            }
                            List<string> schemanames = new List<string>();
                            if (workschema.DBType_Connection == SupportedDBType_Connection.SnowFlake)
                            {
                                schemanames = new List<string>();
                                schemanames.Add(workschema.SchemaName);
                            }
                            else if (!schemanames.Contains(db_model_source.Repository.UserName))
                            {
                                schemanames.Add(db_model_source.Repository.UserName);
                            }

                            List<DBModel> children = new List<DBModel>();
                            // Unlike the branch above, the object listing here is filtered by the
                            // trimmed source table name.
                            children = await Task.Run(() => TreeModelData.Instance.GetDBModelChildren(db_model_source, src_tab_name));
                            foreach (var child in children)
                            {
                                if (src_tab_name.Contains(child.Name.ToUpper()))
                                {
                                    child.Children = new DBModelCollection(await Task.Run(() => TreeModelData.Instance.GetDBModelChildren(child, "")));
                                }
                            }
                            if (children != null && children.Count > 0)
                            {
                                if (db_model_source.Children == null)
                                {
                                    db_model_source.Children = new DBModelCollection();
                                }
                                children.ForEach(f => db_model_source.Children.Add(f));
                            }
                            master_src.Add(src_tab_name);

                            await meform.ModelEditorFormConstructorMethod(true, db_model_source, master_src, modelid != 0 ? false : true, schemanames, false, "DBCOMP");
                            DataCompare_Model.Source_Model_Xml = db_model_source.DataModelXml;
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                DataCompare_Model.Source_Columns_old = DataCompare_Model.Source_Columns;
                                DataCompare_Model.Source_Columns = XmlHelper.Serialize(ColumnCollection);
                            });
                            if (ColumnCollection.Count <= 0)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() => RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Unable to get source columns.Please execute the source query".ToString() }, Header = "Alert", Owner = System.Windows.Application.Current.MainWindow }));
                                return;
                            }
                            ApplicationDispatcher.Instance.Dispatch(() => DataCompare_Model.Is_queryChanged = false);
                        }
                        // Settings are copied into the plan only when the rebuild was confirmed or
                        // not needed.
                        if (msgbox_confirmation == true)
                            Test_Plan.Settings = Settings.ToString();
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.TestPlan, this.Test_Plan);
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
                        // The "Validation" type makes the save require only the source query and
                        // source main columns.
                        await Task.Run(() => SaveAction("Validation"));
                        CurrentStep_Mapping.NavigateToName = "RULES";
                    }
                }
                // The model is written to the step parameters on every path that reaches this
                // point, including when no item was given.
                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
                // The step item is published to the event aggregator to trigger the actual move to
                // the NavigateToName step, unless the user declined the column-change
                // confirmation.
                if (msgbox_confirmation == true)
                    EventAggManager.Publish<ProgressBarItem>(CurrentStep_Mapping, ApplicationEventAggregator.Instance.EventAggregator);
                // After a completed navigation this instance stops listening to the global events;
                // loading it again subscribes it anew.
                UnInitializeData();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
            }
        }

        private void NavigationProcess()
        {

        }

        #region ICommand

        DelegateCommand<string> _saveCommand;

        /// <summary>
        /// The command parameter becomes SaveAction's type: empty requires both queries, and any
        /// other value requires only the source query.
        /// </summary>
        public DelegateCommand<string> SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new DelegateCommand<string>(SaveAction);
                }
                return _saveCommand;
            }
        }
        #endregion ICommand

        /// <summary>
        /// Method to trigger save action process
        /// </summary>
        /// <param name="type"></param>
        private async void SaveAction(string type = "")
        {
            try
            {
                // Server instances save nothing; the finally block still clears the busy state.
                if (GlobalSharedData.Instance.IsServer) return;
                Logger4Net.Write(LogLevel.Verbose, "Save selected pages on save action.");
                Is_BusyModel.SetBusyIndicator(true, "Saving pages on save action.. Please wait...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
                {
                    Data = Test_Plan,
                    IsBusy = true
                });

                // IsNullOrEmpty is used without trimming here, so a whitespace-only query passes
                // this check, unlike in NavigationAction.
                if (string.IsNullOrEmpty(type))
                {
                    if (string.IsNullOrEmpty(DataCompare_Model.Source_Query_Builder)
                    || string.IsNullOrEmpty(DataCompare_Model.Target_Query_Builder))
                    {
                        RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV432").ToString() }, Header = "Alert", Owner = System.Windows.Application.Current.MainWindow });
                        return;
                    }
                }
                else if (string.IsNullOrEmpty(DataCompare_Model.Source_Query_Builder))
                {
                    RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV432").ToString() }, Header = "Alert", Owner = System.Windows.Application.Current.MainWindow });
                    return;
                }
                // The plan is saved before the test case pages, and each save runs on a worker
                // task.
                await Task.Run(() => SaveTestPlanData());
                await Task.Run(() => SaveTestCases(type.ToString()));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
                {
                    Data = Test_Plan,
                    IsBusy = false
                });
            }
        }
        /// <summary>
        /// Method to save test plan data
        /// </summary>
        private async Task SaveTestPlanData()
        {
            ConfigurationHelper.SetCultureSettings();

            // IsSaved stays false until both the plan save and the parameter update below have
            // finished, so an exception leaves the step marked unsaved.
            CurrentStep_Mapping.IsSaved = false;
            if (Test_Plan != null && !GlobalSharedData.Instance.IsServer)
            {
                this.Is_BusyModel.ChangeMessage("Validating test plan data.. Please wait...");
                Test_Plan.Settings = Settings.ToString();
                Logger4Net.Write(LogLevel.Verbose, "Saving test plan Data.");
                this.Is_BusyModel.ChangeMessage("Saving test plan data.. Please wait...");

                var action_detail = new TestPlanActionDetails();

                action_detail.TPAction = TestPlanAction.None;
                action_detail.TestPlan = Test_Plan;

                // The plan's parent entry is looked up by TestPlanId and must exist in
                // TestPlanCollection, or the Children access throws. The plan itself is then
                // looked up by Id among the children.
                var savedItem = TreeModelData.Instance.TestPlanCollection.Where(p => p.TestPlanId == Test_Plan.TestPlanId).FirstOrDefault().Children.Where(s => s.Id.Equals(Test_Plan.Id)).FirstOrDefault();

                // A plan missing from the tree is announced as an Add and inserted, while one
                // already present is announced as an Update and updated.
                if (savedItem == null)
                {
                    action_detail.TPAction = TestPlanAction.Add;
                    EventsHandler.RaiseOnSave(Test_Plan, new CommonEventArgs { Data = action_detail });
                    TestPlanManager.SaveToDataBase(Test_Plan);
                }
                else
                {
                    action_detail.TPAction = TestPlanAction.Update;
                    EventsHandler.RaiseOnSave(Test_Plan, new CommonEventArgs { Data = action_detail });
                    TestPlanManager.UpdateToDatabase(Test_Plan);
                }

                CurrentStep_Mapping.IsSaved = true;
                this.Is_BusyModel.ChangeMessage("Saved test plan data..");
                // Settings are reloaded from the string just stored on the plan and pushed back
                // into the step parameters, so the step and the plan hold the same serialized
                // settings.
                Settings.LoadSettings(Test_Plan.Settings.ToString());
                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.TestPlan, Test_Plan);
                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
            }
        }

        private async Task SaveTestCases(string type = "")
        {
            ConfigurationHelper.SetCultureSettings();
            if (string.IsNullOrEmpty(type))
            {
                // Pages are saved only when the main column lists are not empty. A TestCaseId of 0
                // inserts the pages, a positive id updates them, and any other id writes nothing.
                // Has_UnsavedData is cleared in every case but a failed update, which throws.
                if (DataCompare_Model.Source_Columns_Main.Trim() != string.Empty && DataCompare_Model.Target_Columns_Main.Trim() != string.Empty)
                {
                    if (DataCompare_Model.TestCaseId == 0)
                    {
                        DBHelper.SavePages(Test_Plan, DataCompare_Model);
                    }
                    else if (DataCompare_Model.TestCaseId > 0)
                    {
                        DBHelper.UpdatePages(Test_Plan, DataCompare_Model);
                    }
                }
            }
            else
            {
                // The "Validation" save needs only non-empty source main columns, with the same
                // TestCaseId rule for insert and update.
                if (DataCompare_Model.Source_Columns_Main.Trim() != string.Empty)
                {
                    if (DataCompare_Model.TestCaseId == 0)
                    {
                        DBHelper.SavePages(Test_Plan, DataCompare_Model);
                    }
                    else if (DataCompare_Model.TestCaseId > 0)
                    {
                        DBHelper.UpdatePages(Test_Plan, DataCompare_Model);
                    }
                }
            }

            Test_Plan.Has_UnsavedData = false;


        }

        /// <summary>
        /// Method to load query view based on user navigations
        /// </summary>
        /// 
        public void RefreshModelLoaded()
        {
            // Reloads the plan, settings and model from the step parameters and subscribes to the
            // global events. Unlike OnViewModelLoaded, it checks no nulls, keeps the current
            // cancellation source and column snapshots, and does not attach the logging handler.
            Test_Plan = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;

            Settings.LoadSettings(Test_Plan.Settings.ToString());
            DataCompare_Model = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.DataCompareModel) as DataCompareModel;
            InitializeData();
        }
        /// <summary>
        /// Method to load query view based on user navigations
        /// </summary>
        /// 
        public async void OnViewModelLoaded()
        {
            // Load sequence: show busy, read the plan, settings and model from the step
            // parameters, subscribe to the events, take the column snapshots and hook query
            // logging. A missing step or parameter set only clears the busy state and returns.
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
            if (CurrentStep_Mapping == null || CurrentStep_Mapping.Parameters == null)
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
                return;
            }
            Test_Plan = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
            try
            {
                // Settings come from the parameters when present; otherwise the default settings
                // are stored there, so later steps always find a value.
                if (CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.Settings) != null)
                {
                    Settings.LoadSettings(CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.Settings).ToString());
                }
                else
                {
                    CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
                }
                // An exception while loading settings or subscribing is logged, and loading goes
                // on with the model.
                InitializeData();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            // Each load gets a fresh cancellation source, so a cancellation from an earlier
            // session does not carry over.
            Task_Canceller = new CancellationTokenSource();
            DataCompare_Model = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.DataCompareModel) as DataCompareModel;
            // The column lists at load time become the "old" snapshots, so Next_Validation detects
            // column changes made since the view was opened.
            DataCompare_Model.Source_Columns_old = DataCompare_Model.Source_Columns;
            DataCompare_Model.Target_Columns_Old = DataCompare_Model.Target_Columns;
            Is_BusyModel.SetBusyIndicator(false);
            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
            // The handler only logs query text changes at verbose level; it changes no state.
            DataCompare_Model.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(DataCompare_Model_PropertyChanged);
        }
        private void DataCompare_Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Source_Query_Builder")
            {
                Logger4Net.Write(LogLevel.Verbose, "Source_Query : " + DataCompare_Model.Source_Query_Builder);
            }
            else if (e.PropertyName == "Target_Query_Builder")
            {
                Logger4Net.Write(LogLevel.Verbose, "Target_Query_Builder : " + DataCompare_Model.Target_Query_Builder);
            }
        }

        public void DisposeViewModel()
        {
            // Hosting code disposes through this method, which runs the full dispose path once.
            Dispose();
        }
    }
}
