/*
 * Handles one stress-testing plan tab: it subscribes the view model to the shared EventsHandler,
 * sets up timers, status colours and a four-entry menu, and reacts to broadcast events for
 * closing, initialising, model changes, grid text replacement and email. The events are raised for
 * every open plan, so each handler first checks that the event's plan id or name matches this
 * TestPlan, and usually that the selected tab shows it, before acting. InitializeData must run
 * before any of these handlers can fire. The close handler ends the object's life by cancelling
 * pending work, calling UnInitializeData and disposing. Parameters_Collection is a view built
 * lazily from Param_Collection.
 */
using Selvivik.CommonControls.Model.Stress;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Lib;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;
using PageParameters = Selvivik.Entities.PageParameters;
using Selvivik.Data;
using System.Windows.Media;
using Selvivik.Common.Helper;
using Telerik.Windows.Controls;
using Selvivik.Common.Behaviors;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Media.TextFormatting;
using Telerik.Charting;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls.GridView;
using System.Web;
using System.Data;
using Telerik.Windows.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Subscribes this view model to the shared event hub, reads the two timer intervals from
        /// configuration, assigns a brush to every run and run-status value, and builds the
        /// navigation menu tree.
        /// </summary>
        private void InitializeData()
        {
            // The hub is shared by all plan tabs, so each handler subscribed here also receives
            // events meant for other plans and has to filter them itself.
            EventsHandler.OnTPClosed += EventsHandler_OnTPClosed;
            EventsHandler.OnChanged += EventsHandler_OnChanged;
            EventsHandler.OnInitalize += EventsHandler_OnInitalize;
            EventsHandler.OnParametersSave += EventsHandler_OnParametersSave;
            EventsHandler.OnReplaceGridTextChanged += EventsHandler_OnReplaceGridTextChanged;
            EventsHandler.OnRefreshParameters += EventsHandler_OnRefreshParameters;
            EventsHandler.OnDescriptionSave += EventsHandler_OnDescriptionSave;
            EventsHandler.OnAddTestCase += EventsHandler_OnAddTestCase;
            EventsHandler.OnRemoveTestCase += EventsHandler_OnRemoveTestCase;
            EventsHandler.OnSearchTestCase += EventsHandler_OnSearchTestCase;
            EventsHandler.OnImportTestCase += EventsHandler_OnImportTestCase;
            EventsHandler.OnExportTestCase += EventsHandler_OnExportTestCase;
            EventsHandler.OnStopTestRun += EventsHandler_OnStopTestRun;
            EventsHandler.OnSendEmail += EventsHandler_OnSendEmail;
            // Starts on the first progress step. With no steps SelectedProgressItem is null, and
            // EventsHandler_OnChanged then throws on its Id check, which is only logged.
            SelectedProgressItem = TestPlanSteps.FirstOrDefault();
            int timervalue = 0;
            // A missing or non-numeric "RunDataSaveTimer" leaves timervalue at 0. The setting is
            // in seconds, so 30 gives a 30000 ms interval for the run-data save timer.
            // System.Timers.Timer only accepts an interval greater than zero, so the interval and
            // the save are set only for a positive value.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["RunDataSaveTimer"], out timervalue);
            // Both timers are created whatever the setting holds, so the fields are non-null; only
            // the interval and the Elapsed handler depend on the value.
            timer = new System.Timers.Timer();
            if (timervalue > 0)
            {
                timer.Interval = timervalue * 1000;
                timer.Elapsed += OnTimer;
            }
            int refreshtimervalue = 0;
            // Same rule as the save timer: "StressDataRefreshTimer" is in seconds, so 10 gives
            // 10000 ms, and a missing, non-numeric, zero or negative value leaves the refresh
            // timer with no interval set by this code and no handler.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["StressDataRefreshTimer"], out refreshtimervalue);
            refreshtimer = new System.Timers.Timer();
            if (refreshtimervalue > 0)
            {
                refreshtimer.Interval = refreshtimervalue * 1000;
                refreshtimer.Elapsed += OnRefreshTimer;
            }
            // The enum values are stored in fields in declaration order, and that order decides
            // which colour each value gets below.
            eRunArray = Enum.GetValues(typeof(eRun)).OfType<eRun>();
            eRunStatusArray = Enum.GetValues(typeof(eRunStatus)).OfType<eRunStatus>();
            // Colours are taken from coloritems by position, so the first eRun value gets
            // coloritems[0], the second coloritems[1], and so on. coloritems needs at least as
            // many entries as eRun has values, or the indexer throws.
            int i = 0;
            foreach (var item in eRunArray)
            {
                var brush = new SolidColorBrush(HexToColor.GetColorFromHexString(coloritems[i]));
                colors.Add(item, brush);
                i++;
            }
            // The status dictionary reads the same list again from index 0, so the first
            // eRunStatus value shares its colour with the first eRun value. colorsStatus is
            // created fresh here, while colors must already exist before the loop above adds to
            // it.
            int j = 0;
            colorsStatus = new Dictionary<eRunStatus, SolidColorBrush>();
            foreach (var item in eRunStatusArray)
            {
                var brush = new SolidColorBrush(HexToColor.GetColorFromHexString(coloritems[j]));
                colorsStatus.Add(item, brush);
                j++;
            }
            EventsHandler.OnMenuSelectionChanged += EventsHandler_OnMenuSelectionChanged;
                // The root "Home" holds four children in this order: Run, Run History, Properties,
                // Statistics. Selections are handled by EventsHandler_OnMenuSelectionChanged,
                // which is subscribed just above.
                Root = new STMenuItem();
                Root.Header = "Home";
                Root.Children = new ObservableCollection<STMenuItem>();

                STMenuItem runitem = new STMenuItem();
                runitem.Header = "Run";

                STMenuItem runHistroryItem = new STMenuItem();
                runHistroryItem.Header = "Run History";

                STMenuItem editor = new STMenuItem();
                editor.Header = "Properties";

                STMenuItem statistics = new STMenuItem();
                statistics.Header = "Statistics";
                Root.Children.Clear();
                Root.Children = new ObservableCollection<STMenuItem>() { runitem , runHistroryItem, editor, statistics };
        }

        /// <summary>
        /// Created on first read and cached in _SendEmailCommand, so every binding shares one
        /// command instance that runs SendEmailAction.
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
        /// Opens a modal, resizable window centred on the main window. It hosts an EmailViewer in
        /// email mode for the selected run history entry and this plan. A null SelectedRunHistory
        /// throws when the viewer is built, and the exception is only logged.
        /// </summary>
        private void SendEmailAction(object obj)
        {
            try
            {
                ScrollViewer ScrollViewer = new ScrollViewer();
                RadWindow sEmailWindow = new RadWindow();
                sEmailWindow.Header = "Add Email Id";
                sEmailWindow.Owner = Application.Current.MainWindow;
                sEmailWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                sEmailWindow.ResizeMode = ResizeMode.CanResizeWithGrip;
                EmailViewer SEw = new EmailViewer() { Is_Email = true,Id=SelectedRunHistory.Id,Plan=TestPlan};
                ScrollViewer.Content = SEw;
                sEmailWindow.Content = SEw;
                sEmailWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Sends the run report by email when OnSendEmail is raised. It acts only when the event's
        /// plan has this plan's id, the selected tab shows a plan of the same name, Tag carries the
        /// address and IsEmail is set.
        /// </summary>
        private void EventsHandler_OnSendEmail(object sender, CommonEventArgs e)
        {
            try
            {
                // If Plan is not a TestPlan the cast throws, and the outer catch logs it.
                TestPlan model = (TestPlan)e.Plan;
                TabModel SelectTabModel = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                if (model.Id == TestPlan.Id)
                {
                    if (SelectTabModel != null && SelectTabModel.TestPlan.Name == TestPlan.Name)
                    {
                        // The run id comes from the event, in the same way as the Id the
                        // EmailViewer receives in SendEmailAction.
                        int runid = e.Id;
                        if (e.Tag != null && e.IsEmail)
                        {
                            // Tag holds the recipient text. It is only trimmed before being handed
                            // on, so its format is whatever SendNotificationEmail accepts.
                            string emailId = e.Tag.ToString().Trim();
                            try
                            {
                                Is_BusyModel.SetBusyIndicator(true, "Sending Email Notifications");
                                // The run history is flattened into a table by Format_Run_Data and
                                // sent together with the plan, the recipient and the run id.
                                var dtable = Format_Run_Data(RunHistoryData);
                                TreeModelData.Instance.SendNotificationEmail(dtable, TestPlan, emailId, runid);
                                Logger4Net.Write(Common.Logging.LogLevel.Debug, string.Format("[report] {0} Email Notifications sent.", TestPlan.Name));
                            }
                            catch (Exception Ex)
                            {
                                // A send failure is logged twice, as an exception and as an
                                // error-level message, and never reaches the outer catch.
                                Logger4Net.WriteException(Ex);
                                Logger4Net.Write(Common.Logging.LogLevel.Error, Ex.Message.ToString());
                            }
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
                // The busy indicator is cleared on every path, including when the event was for
                // another plan and nothing was shown.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
        /// <summary>
        /// Opens the Replace Text dialog for one grid column and rewrites that column in every
        /// selected row. Tag must equal this plan's name ignoring case. Name is the column header,
        /// matched after trimming and upper-casing against "PAGE PATH", "PAGE" or "PARAMETERS"; any
        /// other header does nothing.
        /// </summary>
        private void EventsHandler_OnReplaceGridTextChanged(object sender, CommonEventArgs e)
        {
            try
            {
                if (TestPlan.Name.ToString().Equals(e.Tag.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    var value = e.Name.Trim().ToString();
                    if (value.ToUpper() == "PAGE PATH" || value.ToUpper() == "PAGE" || value.ToUpper() == "PARAMETERS")
                    {
                        RadWindow replacewindow = new RadWindow();
                        // The dialog's DataContext is this view model, so FindWhat, ReplaceWith
                        // and MatchCase read below hold whatever the dialog's bindings wrote into
                        // them.
                        var replaceviewer = new TextReplace() { DataContext = this };
                        replacewindow.Content = replaceviewer;
                        replacewindow.Height = 300;
                        replacewindow.Width = 440;
                        replacewindow.ResizeMode = ResizeMode.NoResize;
                        replacewindow.Header = "Replace Text";
                        replacewindow.Owner = Application.Current.MainWindow;
                        replacewindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        replacewindow.ShowDialog();
                        replacewindow.Closed += (object s, WindowClosedEventArgs f) =>
                        {
                        };
                        // Only a DialogResult of true applies the replacement; any other result
                        // leaves the rows unchanged.
                        if (replacewindow.DialogResult == true)
                        {
                            string oldvalue = FindWhat.ToString();
                            string newvalue = ReplaceWith.ToString();
                            var iscase = MatchCase;
                            // The replacement touches only rows whose IsSelected is set, collected
                            // into a list before any row changes.
                            var collsection = StressDataCollection.Where(d => d.IsSelected).ToList();
                            // "PAGE PATH" and "PAGE" both rewrite PagePath and tableau_content_url
                            // together, so the two stay in step. MatchCase selects
                            // Replacesensitive, otherwise ReplaceInsensitive is used.
                            if (value.ToUpper() == "PAGE PATH")
                            {
                                foreach (var col in collsection)
                                {
                                    if (iscase)
                                    {
                                        col.PagePath = StringExtensionsMethods.Replacesensitive(col.PagePath, FindWhat, ReplaceWith);
                                        col.tableau_content_url = StringExtensionsMethods.Replacesensitive(col.tableau_content_url, FindWhat, ReplaceWith);
                                    }
                                    else
                                    {
                                        col.PagePath = StringExtensionsMethods.ReplaceInsensitive(col.PagePath, FindWhat, ReplaceWith);
                                        col.tableau_content_url = StringExtensionsMethods.ReplaceInsensitive(col.tableau_content_url, FindWhat, ReplaceWith);
                                    }
                                    // Each selected row is marked dirty, even if FindWhat did not
                                    // occur in it.
                                    col.IsDirty = true;


                                }
                            }
                            else if (value.ToUpper() == "PAGE")
                            {
                                foreach (var col in collsection)
                                {
                                    if (iscase)
                                    {
                                        col.PagePath = StringExtensionsMethods.Replacesensitive(col.PagePath, FindWhat, ReplaceWith);
                                        col.tableau_content_url = StringExtensionsMethods.Replacesensitive(col.tableau_content_url, FindWhat, ReplaceWith);
                                    }
                                    else
                                    {
                                        col.PagePath = StringExtensionsMethods.ReplaceInsensitive(col.PagePath, FindWhat, ReplaceWith);
                                        col.tableau_content_url = StringExtensionsMethods.ReplaceInsensitive(col.tableau_content_url, FindWhat, ReplaceWith);
                                    }
                                    col.IsDirty = true;
                                }
                            }
                            else if (value.ToUpper() == "PARAMETERS")
                            {
                                // For this column only the Parameters text is rewritten, with the
                                // same MatchCase rule, and each row is again marked dirty.
                                foreach (var col in collsection)
                                {
                                    if (iscase)
                                        col.Parameters = StringExtensionsMethods.Replacesensitive(col.Parameters, FindWhat, ReplaceWith);
                                    else
                                        col.Parameters = StringExtensionsMethods.ReplaceInsensitive(col.Parameters, FindWhat, ReplaceWith);
                                    col.IsDirty = true;
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Decides whether this plan's tab may close. It acts when Data is a TestPlan with this
        /// plan's id and the selected tab shows it. Closing is allowed by default. Unsaved data
        /// either makes the handler ask the user or, during application shutdown, refuses the
        /// close.
        /// </summary>
        private void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
        {
            if (e.Data != null && e.Data is TestPlan)
            {
                TestPlan model = (TestPlan)e.Data;
                TabModel SelectTabModel = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                if (model.Id == TestPlan.Id)
                {
                    if (SelectTabModel != null && SelectTabModel.TestPlan.Name == TestPlan.Name)
                    {
                        e.Close = true;
                        if (TestPlan.Has_UnsavedData)
                        {
                            if (e.isApplicationClose == false)
                            {
                                // For an interactive close, a confirmation holding the message
                                // stored under code 0xBIV383 is shown, and its Closed callback
                                // sets e.Close and Has_UnsavedData from the answer.
                                DialogParameters p = new DialogParameters();

                                p.Owner = Application.Current.MainWindow;
                                p.DialogStartupLocation = WindowStartupLocation.CenterOwner;

                                p.Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV383").ToString();
                                p.Closed = (object s, WindowClosedEventArgs args) =>
                                {

                                    // Only an explicit true result allows the close and clears the
                                    // unsaved flag. False or no result keeps the tab open and the
                                    // flag set.
                                    if (args.DialogResult.GetValueOrDefault() && args.DialogResult.HasValue)
                                    {
                                        e.Close = true;
                                        TestPlan.Has_UnsavedData = false;
                                    }
                                    else
                                    {
                                        e.Close = false;
                                        TestPlan.Has_UnsavedData = true;
                                    }
                                };
                                RadWindow.Confirm(p);
                            }
                            else
                            {
                                // During application shutdown no dialog is shown. The unsaved
                                // state is reported back through e.HasUnsavedData and the close is
                                // refused, so the caller decides what to do with the plan.
                                TestPlan.Has_UnsavedData = true;
                                e.HasUnsavedData = true;
                                e.Close = false;

                            }
                        }
                        if (e.Close)
                        {
                            //reset & dispose objects
                            this.Task_Canceller?.Cancel();
                            // Any operation holding Task_Canceller's token is signalled before
                            // UnInitializeData and Dispose clear the collections. The ?. handles a
                            // plan where no load ever created a token source.
                            UnInitializeData();
                            this.Dispose();
                        }
                    }
                }
            }
        }
        #region dispose
        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue 
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer and you should not reference
        // other objects. Only unmanaged resources can be disposed.
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    // Managed cleanup empties the data, run and chart collections. It gives the
                    // current Settings an empty UserCollection before replacing Settings and
                    // SelectedRunHistory with new empty objects, and it drops each progress step's
                    // Control reference.
                    StressDataCollection.Clear();
                    if (resultsCollection != null)
                        resultsCollection.Clear();
                    StressRunsCollection.Clear();
                    RunHistoryCollection.Clear();
                    StressRunsCollection.Clear();
                    ChartCollection.Clear();
                    ChartModeCollection.Clear();
                    BarChartData.Clear();
                    BarChartCollection.Clear();
                    RunData.Clear();
                    Settings.UserCollection = new BIModelCollection() { };
                    Settings = new StressSettings();
                    SelectedRunHistory = new StressTestRunHistory();
                    foreach (ProgressBarItem item in TestPlanSteps)
                        item.Control = null;
                    SelectedProgressItem = null;
                }
            }
            // The flag is set after the check, so a second call skips the cleanup, while
            // base.Dispose still runs on every call with the same disposing value.
            disposed = true;
            base.Dispose(disposing);
        }

        #endregion

        #region "Initialize"

        /// <summary>
        /// Chooses the BI model when the plan is initialised, with the busy indicator shown.
        /// </summary>
        private void EventsHandler_OnInitalize(object sender, CommonEventArgs e)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                if (BIModel != null)
                {
                    // A BIModel without a name counts as unset. A change is raised for
                    // BICollection and its first entry is taken, or null if it is empty.
                    if (string.IsNullOrEmpty(BIModel.Name))
                    {
                        OnPropertyChanged(() => BICollection);
                        BIModel = BICollection.FirstOrDefault();
                    }
                    // When the plan already stores a BI model, the collection entry with the same
                    // Mapping is chosen, or the first entry if none matches. This runs only when
                    // BIModel was not null on entry.
                    if (TestPlan.BIModel != null)
                    {
                        BIModel model = BICollection.Where(b => b.Mapping == TestPlan.BIModel.Mapping).FirstOrDefault();
                        if (model != null)
                        {
                            BIModel = model;
                        }
                        else
                        {
                            BIModel = BICollection.FirstOrDefault();
                        }
                    }
                }

            }
            catch (Exception Ex)
            {
                Logger4Net.WriteException(Ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
            return;
        }

        /// <summary>
        /// Reloads the dashboards when the BI model changes for this plan. It handles only events
        /// of type BIModel with a non-empty Name equal to this plan's name ignoring case and a
        /// BIModel in Data, and only while the selected progress step has Id 2.
        /// </summary>
        private async void EventsHandler_OnChanged(object sender, CommonEventArgs e)
        {
            try
            {
                if (e.TypeId == EventArgType.BIModel)
                {
                    if (string.IsNullOrEmpty(e.Name))
                        return;
                    if (!TestPlan.Name.Equals(e.Name, StringComparison.InvariantCultureIgnoreCase))
                        return;
                    if (e.Data != null && e.Data is BIModel)
                    {
                        if (SelectedProgressItem.Id != 1)
                        {
                            if (SelectedProgressItem.Id == 2)
                            {
                                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                                Task_Canceller = new System.Threading.CancellationTokenSource();
                                var model = (BIModel)e.Data;
                                // A model whose Mapping differs from the current one is not
                                // loaded. Instead, an alert made from message 0xBIV026 and the
                                // current mapping is shown through ApplicationDispatcher, and the
                                // same text is logged.
                                if (BIModel.Mapping != model.Mapping)
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        RadWindow.Alert(new DialogParameters
                                        {
                                            Content = new TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV026") + " " + BIModel.Mapping },
                                            Header = "Alert",
                                            Owner = Application.Current.MainWindow
                                        });
                                        Logger4Net.Write(Common.Logging.LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV026").ToString() + " " + BIModel.Mapping);
                                    });
                                }
                                else
                                {
                                // Task_Canceller gets a new CancellationTokenSource just before
                                // the load, and the close handler cancels that same source. The
                                // loaded result replaces StressDataCollection as a whole.
                                Task_Canceller = new System.Threading.CancellationTokenSource();
                                // The method is async void, so an exception from the awaited load
                                // is caught by the surrounding try and logged rather than reaching
                                // the event raiser.
                                StressDataCollection = await LoadDashboards(model);

                            }

                            }
                        }
                    }

                }
                else
                {
                    // Events of any other type only clear the busy indicator.
                    Is_BusyModel.SetBusyIndicator(false);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // The busy indicator is cleared once the dashboards are loaded, or at once when
                // the change is not loaded.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
        #endregion
        public ObservableCollection<Parameter_Collection_Values> Param_Collection
        {
            // Created empty on first read, so callers never get null; assigning a new collection
            // raises the change notification.
            get => _Param_Collection ?? (_Param_Collection = new ObservableCollection<Parameter_Collection_Values>());
            set
            {
                _Param_Collection = value;
                OnPropertyChanged(() => Param_Collection);
            }
        }
        public ICollectionView Parameters_Collection
        {
            get
            {
                // Built once, on the first read: each Param_Collection entry is copied into a new
                // PageParameters, and the copies are wrapped in a Telerik QueryableCollectionView.
                // Later changes to Param_Collection do not show until a new view is assigned or
                // the field is set back to null.
                if (_Parameters_Collection == null)
                {
                    var Param_Collection_values = Param_Collection;
                    var param_collection = new ObservableCollection<PageParameters>();
                    foreach (var item in Param_Collection_values)
                    {
                        PageParameters pagemodel = new PageParameters();
                        param_collection.Add(new PageParameters(item.Parameter_Name, item.Parameter_Value, item.Parameter_Type, item.Prompt_Data_List,item.Cognos_Parameter_Value, item.Selected_Cognos_PromptValueType, item.Parameter_Crystal_Type, item.Parameter_Attribute_Type, item.BIP_Parameter_Type, item.Prompt_Data_List_MS, item.MS_Parameter_Value, item.Selected_MS_PromptValueType, item.Prompt_Data_List_MS_Key,item.Is_Required));
                    }
                    _Parameters_Collection = new QueryableCollectionView(param_collection);
                }
                return _Parameters_Collection;
            }
             set
            {
                // Setting the view raises its change notification. Assigning null makes the next
                // read rebuild the view from Param_Collection.
                _Parameters_Collection = value;
                OnPropertyChanged(() => Parameters_Collection);
            }
        }
    }

}
