/*
 * Supports one BI test plan's screen with several tasks: find-and-replace over the selected report
 * rows, editing a row's URL-style page parameters, closing and disposing the plan's tab, opening
 * plan steps, choosing an ALM connection, and expanding a dashboard page into its reports. The
 * parameter edit works as a chain: EditParametersAction saves or updates the row, then
 * CreateParameterCollection splits its Parameters string into Param_Collection. Resetting
 * Parameters_Collection then gives the dialog a new view. When the dialog saves,
 * EventsHandler_OnParametersSave encodes that view back into the row. The shared event handlers
 * compare the plan's Id or Name, and the selected tab where they check it, so only the instance
 * for the plan in question reacts. TestPlan, PhyQuery_ModelCollection and Is_BusyModel are the
 * state these members share.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using PageParameters = Selvivik.Entities.PageParameters;
#endregion

namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// View model class for busines intelligence physical Query
    /// </summary>
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// EditParameters 
        /// </summary>
        public DelegateCommand<object> EditParameters
        {
            get
            {
                // The command is created on first read and cached, so every binding gets the same
                // instance.
                if (_EditParameters == null)
                    _EditParameters = new DelegateCommand<object>(EditParametersAction);
                return _EditParameters;
            }
        }

        #region Event  Handlers

        /// <summary>
        /// EventsHandler_OnReplaceGridTextChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EventsHandler_OnReplaceGridTextChanged(object sender, CommonEventArgs e)
        {
            try
            {
                // The event is broadcast to every open plan, and the plan name carried in Tag
                // picks the one that should react, compared without regard to case.
                if (!TestPlan.Name.Equals(e.Tag.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    return;

                var colname = e.Name.Trim().ToString();

                // Only these five grid columns hold editable text, so a request for any other
                // column opens no dialog.
                if (colname.ToUpper() == "REPORT PATH" || colname.ToUpper() == "PAGE" || colname.ToUpper() == "REPORT NAME" || colname.ToUpper() == "DASHBOARD" || colname.ToUpper() == "PARAMETERS")
                {
                    RadWindow window = new RadWindow();
                    // The dialog is bound to this view model, so the FindWhat, ReplaceWith and
                    // MatchCase values it edits are read back from here after it closes.
                    window.Content = new TextReplace()
                    {
                        DataContext = this
                    };

                    window.Height = 300;
                    window.Width = 440;
                    window.ResizeMode = ResizeMode.NoResize;
                    window.Header = "Replace Text";
                    window.Owner = System.Windows.Application.Current.MainWindow;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.ShowDialog();

                    window.Closed += (s, args) =>
                    {
                    };

                    // Nothing changes unless the dialog closed with an accepted result.
                    if (window.DialogResult.Value)
                    {
                        var find = FindWhat.ToString();
                        var replace = ReplaceWith.ToString();
                        var isChecked = MatchCase;

                        // The replacement applies only to rows ticked in the grid. With no ticked
                        // rows the dialog still opens, but no row changes.
                        var filtered = PhyQuery_ModelCollection.Where(d => d.IsSelected).ToList();

                        if (colname.ToUpper() == "DASHBOARD")
                        {
                            foreach (var item in filtered)
                            {
                                // MatchCase picks the case-sensitive helper. For example, with
                                // find "Sales" and replace "Ops", "sales/Sales" becomes
                                // "sales/Ops" when MatchCase is set and "Ops/Ops" when it is not.
                                if (isChecked)
                                    item.Dashboard = item.Dashboard.Replacesensitive(FindWhat, ReplaceWith);
                                else
                                    item.Dashboard = item.Dashboard.ReplaceInsensitive(FindWhat, ReplaceWith);

                                // Marking the row dirty is what tells the rest of the screen that
                                // it holds unsaved edits.
                                item.IsDirty = true;
                            }
                            return;
                        }
                        else if (colname.ToUpper() == "REPORT PATH")
                        {
                            foreach (var item in filtered)
                            {
                                if (isChecked)
                                    item.ReportPath = item.ReportPath.Replacesensitive(FindWhat, ReplaceWith);
                                else
                                    item.ReportPath = item.ReportPath.ReplaceInsensitive(FindWhat, ReplaceWith);

                                item.IsDirty = true;
                            }
                            return;
                        }

                        else if (colname.ToUpper() == "PAGE")
                        {
                            foreach (var item in filtered)
                            {
                                if (isChecked)
                                    item.Page = item.Page.Replacesensitive(FindWhat, ReplaceWith);
                                else
                                    item.Page = item.Page.ReplaceInsensitive(FindWhat, ReplaceWith);

                                item.IsDirty = true;
                            }
                            return;
                        }
                        else if (colname.ToUpper() == "REPORT NAME")
                        {
                            foreach (var item in filtered)
                            {
                                if (isChecked)
                                    item.Name = item.Name.Replacesensitive(FindWhat, ReplaceWith);
                                else
                                    item.Name = item.Name.ReplaceInsensitive(FindWhat, ReplaceWith);

                                item.IsDirty = true;
                            }
                        }
                        else if (colname.ToUpper() == "PARAMETERS")
                        {
                            foreach (var item in filtered)
                            {
                                if (isChecked)
                                    item.Parameters = item.Parameters.Replacesensitive(FindWhat, ReplaceWith);
                                else
                                    item.Parameters = item.Parameters.ReplaceInsensitive(FindWhat, ReplaceWith);

                                item.IsDirty = true;
                            }
                        }
                    }
                }




            }
            catch (Exception ex)
            {
                // Any failure, including in the dialog or in a replace helper, is only logged, and
                // rows already handled keep their new text.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// EventsHandler_OnTPClosed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
        {
            // Only a close request carrying a TestPlan is handled here. Other payloads leave e
            // untouched.
            if (e.Data != null && e.Data is TestPlan)
            {
                var tp = (TestPlan)e.Data;
                TabModel tabModel = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                // The Id check and the selected-tab name check together make sure that only the
                // instance showing the plan being closed answers.
                if (tp.Id == TestPlan.Id && tabModel != null && tabModel.TestPlan.Name == TestPlan.Name)
                {
                    // Closing is the default, and the unsaved-data branch below may withdraw it.
                    e.Close = true;
                    if (TestPlan.Has_UnsavedData)
                    {
                        // A single tab close asks the user. When the whole application is closing,
                        // the else branch refuses the close instead and raises HasUnsavedData so
                        // the caller can report it.
                        if (e.isApplicationClose == false)
                        {
                            var dialogParam = new DialogParameters();
                            dialogParam.Owner = System.Windows.Application.Current.MainWindow;
                            dialogParam.DialogStartupLocation = WindowStartupLocation.CenterOwner;
                            dialogParam.Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV383").ToString();
                            // Confirming closes the tab and drops the unsaved flag. Any other
                            // answer keeps the tab open and the flag set.
                            dialogParam.Closed = new EventHandler<WindowClosedEventArgs>((s, args) =>
                            {
                                if (args.DialogResult == true)
                                {
                                    e.Close = true;
                                    TestPlan.Has_UnsavedData = false;

                                }
                                else
                                {
                                    e.Close = false;
                                    TestPlan.Has_UnsavedData = true;
                                }
                            });
                            RadWindow.Confirm(dialogParam);
                        }
                        else
                        {
                            TestPlan.Has_UnsavedData = true;
                            e.Close = false;
                            e.HasUnsavedData = true;
                        }
                    }
                    // Background work is cancelled before the data is torn down, so running tasks
                    // stop before their collections are cleared and the view model is disposed.
                    if (e.Close)
                    {
                        Task_Canceller.Cancel();
                        UnInitializeData();
                        Dispose();
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Dispose all memory
        /// </summary>
        public void Dispose()
        {
            // The usual dispose pattern: release managed state, then stop the finalizer from
            // running again.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose all memory
        /// </summary>
        /// <param name="disposing"> parameter</param>
        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag keeps a second call from clearing the collections again. The base
            // class is still called on every pass.
            if (!disposed)
            {
                if (disposing)
                {
                    // release custom code
                    PhyQuery_ModelCollection.Clear();
                    PhyQuery_HistoryModelCollection.Clear();
                    PhyQuery_RunModelCollection.Clear();
                    PieChartCollection.Clear();

                    // An empty history model is put in place of null, so bindings that read it,
                    // such as ALMVisibilty, find no ALM message rather than a null object.
                    SelectedRunHistory = new PhysicalQueryHistoryModel();
                    foreach (var progressItem in TestPlanSteps)
                    {
                        // Detaching each step's control releases the views held by the step bar.
                        progressItem.Control = null;
                    }
                    SelectedProgressItem = null;
                }
            }

            disposed = true;

            // call base class dispose
            base.Dispose(disposing);
        }

        /// <summary>
        /// EditParametersAction
        /// </summary>
        /// <param name="item"></param>
        private void EditParametersAction(object item)
        {
            // Tracks whether this call turned the busy indicator on, so the finally block clears
            // only an indicator it set itself and leaves another operation's indicator alone.
            var busySet = false;
            try
            {
                // Only one busy operation runs at a time. While another is running, the user gets
                // an alert and nothing is saved or opened.
                if (Is_BusyModel.IsBusy)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(
                    new DialogParameters()
                    {
                        Content = new TextBlock()
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039").ToString(),
                        },
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow,
                    });
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039").ToString());
                    });
                    return;
                }
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                busySet = true;
                // A null or non-PhysicalQueryModel argument makes the line below throw, which the
                // catch only logs.
                var model = item as PhysicalQueryModel;
                // A row that has never been saved is inserted first. A saved row with a positive
                // TestCaseId is updated, so the dialog edits parameters stored against current
                // data.
                if (!model.IsSaved)
                {
                    DBHelper.SaveReports(TestPlan, BIModel, model);
                    model.IsSaved = true;
                    model.IsDirty = false;
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Logger4Net.Write(LogLevel.Error, model.ReportPath + " saved.");
                    });
                }
                else if (model.TestCaseId > 0)
                {
                    DBHelper.UpdateReports(TestPlan, BIModel, model);
                    model.IsDirty = false;
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Logger4Net.Write(LogLevel.Error, model.ReportPath + " updated.");
                    });
                }

                // The dialog is keyed by TestCaseId, so it opens only when the row has a positive
                // id after the save or update above. Otherwise nothing is shown.
                if (model.TestCaseId > 0)
                {
                    RadWindow window = new RadWindow();
                    window.Header = "Edit Page Parameters";
                    window.Height = 490;
                    window.Width = 630;
                    window.Owner = System.Windows.Application.Current.MainWindow;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.ResizeMode = ResizeMode.NoResize;
                    window.VerticalAlignment = VerticalAlignment.Top;

                    var page = new Selvivik.CommonControls.Views.PageParameters
                    {
                        DataContext = this,
                        Id = model.TestCaseId,
                        Plan = TestPlan
                    };

                    // Param_Collection is filled and Parameters_Collection reset before the dialog
                    // is shown, so the dialog's first binding reads this row's parameters and not
                    // a previous row's.
                    CreateParameterCollection(model);

                    window.Content = page;
                    window.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                // The reset goes through the dispatcher so the indicator is cleared on the UI
                // thread, even when the code above threw.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    if (busySet)
                        Is_BusyModel.SetBusyIndicator(false);
                });
            }
        }

        #region Parameters
        /// <summary>
        /// Lazily created holder of the parsed name/value pairs. It is filled by
        /// CreateParameterCollection and read by Parameters_Collection.
        /// </summary>
        public ObservableCollection<Parameter_Collection_Values> Param_Collection
        {
            get
            {
                if (_Param_Collection == null)
                    _Param_Collection = new ObservableCollection<Parameter_Collection_Values>();
                return _Param_Collection;
            }
            set
            {
                _Param_Collection = value;
                OnPropertyChanged(() => Param_Collection);
            }
        }

        /// <summary>
        /// A lazily built view over PageParameters copies of Param_Collection. Edits in the dialog
        /// change these copies, not Param_Collection, and reach the row only through
        /// EventsHandler_OnParametersSave.
        /// </summary>
        public ICollectionView Parameters_Collection
        {
            get
            {
                // The view is a snapshot: it is built only when the field is null. Setting the
                // property to null raises a change notice, so the next read rebuilds it from the
                // current Param_Collection.
                if (_Parameters_Collection == null)
                {
                    var x = Param_Collection;
                    var pageParameters = new ObservableCollection<PageParameters>();
                    foreach (var item in x)
                    {
                        PageParameters param = new PageParameters();
                        pageParameters.Add(new PageParameters(item.Parameter_Name, item.Parameter_Value));
                        
                    }
                    _Parameters_Collection = new Telerik.Windows.Data.QueryableCollectionView(pageParameters);
                }
                return _Parameters_Collection;
            }
            set
            {
                _Parameters_Collection = value;
                OnPropertyChanged(() => Parameters_Collection);

            }
        }

        /// <summary>
        /// CreateParameterCollection
        /// </summary>
        /// <param name="model"></param>
        private void CreateParameterCollection(PhysicalQueryModel model)
        {
            // The clear comes first, so a null model or a parse failure still leaves an empty
            // list, not the previous row's pairs.
            Param_Collection.Clear();
            try
            {
                if (model != null)
                {
                    string[] parameter_split = { "&" };
                    string[] param_details_split = { "=" };

                    // Parameters uses query-string form. For example,
                    // "region=North%20East&year=2020" splits into "region=North%20East" and
                    // "year=2020". Empty pieces from "&&" or a trailing "&" are dropped, and a
                    // null Parameters throws and is logged.
                    var param_strings = model.Parameters.Split(parameter_split, StringSplitOptions.RemoveEmptyEntries);

                    foreach (var param_string in param_strings)
                    {
                        // Empty pieces are dropped here as well, so "=5" gives a name of "5" and
                        // no value, and "a=b=c" keeps only "a" and "b".
                        var param_details = param_string.Split(param_details_split, StringSplitOptions.RemoveEmptyEntries);
                        var descr = new Parameter_Collection_Values();
                        descr.model_id = model.TestCaseId;
                        if (param_details.Length >= 1)
                            descr.Parameter_Name = HttpUtility.UrlDecode(param_details[0]);
                        if (param_details.Length >= 2)
                            descr.Parameter_Value = HttpUtility.UrlDecode(param_details[1]);

                        Param_Collection.Add(descr);
                    }
                    // Resetting the view makes the dialog see the pairs just parsed.
                    Parameters_Collection = null;
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                Parameters_Collection = null;
            }
        }

        /// <summary>
        /// EventsHandler_OnParametersSave
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EventsHandler_OnParametersSave(object sender, CommonEventArgs e)
        {
            try
            {
                // e.Plan must be a TestPlan. Any other type throws, and the catch only logs it.
                TestPlan plan = (TestPlan)e.Plan;
                TabModel tabModel = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                if (plan.Id == TestPlan.Id && tabModel != null && tabModel.TestPlan.Name == TestPlan.Name)
                {

                    if (e.Tag != null)
                    {
                        var id = e.Id;
                        // Tag carries the dialog's collection view, whose source is expected to be
                        // the ObservableCollection<PageParameters> built by Parameters_Collection.
                        ICollectionView collection_View = (ICollectionView)e.Tag;
                        var descrCollection = (ObservableCollection<PageParameters>)collection_View.SourceCollection;
                        var queryParams = string.Empty;
                        foreach (var param in descrCollection)
                        {
                            // Each pair is URL-encoded and joined with "&". For example, name "a
                            // b" and value "1/2" give "a+b=1%2f2&", which
                            // CreateParameterCollection decodes back to the same pair.
                            queryParams += HttpUtility.UrlEncode(param.Parameter_Name) + "=" + HttpUtility.UrlEncode(param.Parameter_Value) + "&";
                        }
                        queryParams = queryParams.Trim();
                        // Only the one separator after the last pair is removed, so two pairs give
                        // "x=1&y=2". An empty collection gives an empty string.
                        if (queryParams.EndsWith("&"))
                        {
                            queryParams = queryParams.Substring(0, queryParams.Length - 1);
                        }
                        // The row is found by the TestCaseId that the dialog was opened with. If
                        // no row matches, the string is built but not stored.
                        var descr = PhyQuery_ModelCollection.Where(r => r.TestCaseId == id).FirstOrDefault();
                        if (descr != null)
                        {
                            descr.Parameters = queryParams;
                        }
                        // The collection-level notice prompts bindings on the whole collection to
                        // read the grid rows again.
                        OnPropertyChanged(() => PhyQuery_ModelCollection);
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV344").ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }
        #endregion
        /// <summary>
        /// TestPlanStepAction: opens the step chosen on the step bar or in the plan's menu. For a
        /// saved plan, the test cases are read when a later step opens without them, and the run
        /// history when its step opens.
        /// </summary>
        /// <param name="item"></param>
        private async void TestPlanStepAction(object item)
        {
            ProgressBarItem step = item as ProgressBarItem;
            if (step == null)
                return;
            SelectedProgressItem = step;
            // A new plan is held on its properties until it is saved.
            if (SelectedProgressItem != step || TestPlan == null || TestPlan.Id <= 0)
                return;
            try
            {
                // Step 4 is tested first, so the history step never triggers the test-case load.
                // Step 1 loads nothing, and later steps load test cases only when none are held
                // yet.
                if (step.Id == 4)
                    LoadRunHistoryWithBusyIndicator();
                else if (step.Id > 1 && PhyQuery_ModelCollection.Count == 0)
                    await LoadPhysicalQueryModelNewAsync();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        #region ALM Integration

        /// <summary>
        /// Gets or sets the visibility for the alm.
        /// </summary>
        public System.Windows.Visibility ALMVisibilty
        {
            get
            {
                // The value depends only on the selected run having an ALM message. The backing
                // field set below is never read here.
                if (SelectedRunHistory != null && !string.IsNullOrEmpty(SelectedRunHistory.ALM_Message))
                {
                    return System.Windows.Visibility.Visible;
                }
                else
                {
                    return System.Windows.Visibility.Collapsed;
                }
            }
            set
            {
                _ALMVisibilty = value;
                // Setting any value only raises the change notice, which makes bindings re-read
                // the computed getter.
                OnPropertyChanged(() => ALMVisibilty);
            }
        }

        /// <summary>
        /// Gets or sets ALM_Connections .
        /// </summary>
        public AlmConnectionModelCollection ALM_Connections
        {
            get
            {
                // Reading the list also chooses SelectedALMConnection: the first connection when
                // the plan has no id (0), or else the one whose Id matches. Through that setter
                // the choice is written back into TestPlan.ALM_Con_Id.
                if (TreeModelData.Instance.AlmConnectionCollection.Count > 0)
                {
                    if (TestPlan.ALM_Con_Id == 0)
                    {
                        SelectedALMConnection = TreeModelData.Instance.AlmConnectionCollection.FirstOrDefault();
                    }
                    else
                    {
                        // When no connection matches the stored id, the selection becomes null and
                        // the plan keeps its stored id, because the setter writes only non-null
                        // values.
                        SelectedALMConnection = TreeModelData.Instance.AlmConnectionCollection.Where(p => p.Id == TestPlan.ALM_Con_Id).FirstOrDefault();
                    }
                    return TreeModelData.Instance.AlmConnectionCollection;
                }
                // With no connections, a new empty collection is returned and the selection is
                // left unchanged.
                return new AlmConnectionModelCollection();
            }
        }

        /// <summary>
        /// Gets or sets the almConnection_Visibilty.
        /// </summary>
        public System.Windows.Visibility AlmConnection_Visibility
        {
            get
            {
                // Each read of ALM_Connections here repeats its selection side effect. Any
                // connection present makes the picker visible.
                if (ALM_Connections != null && ALM_Connections.Count() > 0)
                    _almConnection_Visibilty = System.Windows.Visibility.Visible;
                else
                    _almConnection_Visibilty = System.Windows.Visibility.Collapsed;
                return _almConnection_Visibilty;
            }
        }

        /// <summary>
        /// Gets or sets SelectedALMConnection .
        /// </summary>
        public ALMConnectionModel SelectedALMConnection
        {
            get { return _SelectedALMConnection; }
            set
            {
                _SelectedALMConnection = value;
                // Choosing a connection immediately binds the plan to its Id, so the selection and
                // TestPlan.ALM_Con_Id stay in step.
                if (value != null)
                    TestPlan.ALM_Con_Id = _SelectedALMConnection.Id;
                OnPropertyChanged(() => SelectedALMConnection);
            }
        }

        /// <summary>
        /// Gets or sets BrowseCommand .
        /// </summary>
        public DelegateCommand BrowseCommand
        {
            get
            {
                // Created once and cached, like EditParameters.
                if (_browseCommand == null)
                {
                    _browseCommand = new DelegateCommand(() => BrowseCommandAction());
                }
                return _browseCommand;
            }
        }

        /// <summary>
        /// Browse for TestLab
        /// </summary>
        private void BrowseCommandAction()
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "loading ...");
                // Without a selected connection the busy indicator is shown and cleared, but no
                // dialog opens.
                if (SelectedALMConnection != null)

                {
                    AlmConnectionDialog ALM_Connection = new AlmConnectionDialog(SelectedALMConnection);
                    ALM_Connection.Owner = Application.Current.MainWindow;
                    ALM_Connection.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    // The plan's ALM run, connection id and test path are copied only when the
                    // dialog is accepted. Cancelling leaves the plan unchanged.
                    if (ALM_Connection.ShowDialog().Value)
                    {

                        TestPlan.ALM_Run_Info = ALM_Connection.SelectedTestcaseRun.ToString();
                        TestPlan.ALM_Con_Id = SelectedALMConnection.Id;
                        TestPlan.ALM_Test_Plan_Path = ALM_Connection.Full_TestCase_Path;
                    }
                }

            }
            catch (Exception ex)
            {
                // A failure in the dialog or while copying its result is logged and reported to
                // the user with a fixed message, not the exception text.
                Logger4Net.WriteException(ex);
                RadWindow.Alert(
                                        new DialogParameters()
                                        {
                                            Content = new TextBlock()
                                            {
                                                MaxWidth = 350,
                                                TextWrapping = TextWrapping.Wrap,
                                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV401").ToString()
                                            },
                                            Header = "ERROR",
                                            Owner = Application.Current.MainWindow
                                        });
            }
            finally
            {
                // Clearing in finally ensures the indicator goes off on success, on cancel and
                // after an error.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// ExtractDashboardReports
        /// </summary>
        /// <param name="reportModel"></param>
        /// <returns></returns>
        private async System.Threading.Tasks.Task<PhysicalQueryModelCollection> ExtractDashboardReports(PhysicalQueryModel reportModel)
        {
            var list = new PhysicalQueryModelCollection();
            try
            {
                // A clone with its children cleared is used as a query object, so the report's own
                // BIModel keeps its tree.
                var CMSModel = (BIModel)reportModel.BIModel.Clone();
                CMSModel.Children.Clear();
                CMSModel.Name = reportModel.Page;
                var path = string.Empty;
                var pageName = reportModel.Page;
                // Backslashes are doubled before slashes are escaped, so the backslash added in
                // front of each "/" is not doubled again. For example, "Q1/Q2" becomes "Q1\/Q2"
                // and "a\b" becomes "a\\b".
                if (pageName.Contains("\\")) // CASE 1: Path contains "\" 
                    pageName = pageName.Replace("\\", "\\\\");
                if (pageName.Contains("/")) // CASE 2: Path contains "/" 
                    pageName = pageName.Replace("/", "\\/");
                // The escaped name stays local, so the row keeps its original Page.
                // Avoids a double separator. For example, "/shared/dash" plus page "p" gives
                // "/shared/dash/p", and "/shared/dash/" gives the same result.
                if (reportModel.Dashboard.EndsWith("/"))
                    path = reportModel.Dashboard + pageName;
                else
                    path = reportModel.Dashboard + "/" + pageName;
                CMSModel.Paths = path;
                if (CMSModel.Children.Count <= 0)
                {
                    // The extraction service fills the clone's Children with the reports found
                    // under the built path.
                    BIServiceContext.Instance.ExtractDashboardReportList(CMSModel);
                }

                if (CMSModel.HasChildren)
                {
                    foreach (BIModel model in CMSModel.Children)
                    {
                        // Each report found becomes a new row that inherits the source row's
                        // dashboard and parameters and carries the escaped page name.
                        var reportModel1 = new PhysicalQueryModel
                        {
                            ReportPath = model.Paths,
                            Name = model.Name,
                            Dashboard = reportModel.Dashboard,
                            Page = pageName,
                            UserCollection = TreeModelData.Instance.GetUserCollection(reportModel.BIModel.Mapping),
                            Parameters = reportModel.Parameters
                        };
                        // The row's BIModel is the user entry whose ActualUserName matches the
                        // clone's, or null when none matches.
                        reportModel1.BIModel = reportModel1.UserCollection.Where(u => u.ActualUserName == CMSModel.ActualUserName).FirstOrDefault();
                        list.Add(reportModel1);
                    }
                }
                return list;

            }
            catch (Exception ex)
            {
                // Errors are logged and shown on the UI thread. The rows collected before the
                // failure are still returned, so the caller may get a partial list.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(ex);
                    RadWindow.Alert(
                        new DialogParameters()
                        {
                            Content = new TextBlock()
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = ex.Message.ToString(),
                            },
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow,
                        });
                });
            }
            return list;
        }
        #endregion
    }
}
