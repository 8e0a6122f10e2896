/*
 * Loads the run view for a Power BI test plan and keeps test case and run descriptions in step
 * with edits. LoadData subscribes to plan events, builds the save and refresh timers from
 * configuration, and takes the plan, BI connection, security defaults, settings and workspace tree
 * from the current step's parameters. LoadDetails fetches a fresh test case tree on a worker
 * thread, merges it into the existing workspace root, and then selects and registers its nodes.
 * The description handler writes edited text back to a test case or a run result, but only for
 * this plan while its tab is selected. Both loaders raise a busy-cursor event first and clear it
 * in their finally blocks.
 */
using System;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Microsoft.Practices.Prism.Commands;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {
        private async Task LoadDetails()
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Loading...");
                Logger4Net.Write(LogLevel.Debug, "Loading test case details.");
                BusyModel.ChangeMessage("Loading test case details.. Please wait...");
                CommonEventArgs commonEventArgs = new CommonEventArgs();
                commonEventArgs.Data = TestPlan;
                commonEventArgs.IsBusy = true;
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, commonEventArgs);
                // GetPBICollection runs on the thread pool so the caller is not blocked while it
                // works. Only index 0 is used, so an empty result throws, and the outer catch logs
                // it.
                PBITestCaseBaseCollection pbiTestCaseBases = await System.Threading.Tasks.Task.Run(() => GetPBICollection());
                // Before the merge, the new root is marked selected and every one of its direct
                // children is marked unselected.
                var childCollection = pbiTestCaseBases[0].Children.ToList();
                childCollection.ForEach(e => { e.IsSelected = false; });
                pbiTestCaseBases[0].IsSelected = true;
                try
                {
                    // When the root already has children, the existing root object is kept and
                    // only its Children are replaced with a copy of the new ones. Otherwise the
                    // whole collection is swapped for the fetched one.
                    if (WorkspaceCollection[0].Children.Count() > 0)
                    {
                        WorkspaceCollection[0].Children.Clear();
                        WorkspaceCollection[0].Children = new PBITestCaseBaseCollection();
                        WorkspaceCollection[0].Children = new PBITestCaseBaseCollection(pbiTestCaseBases[0].Children);
                        // The WorkspaceCollection reference has not changed here, so the change
                        // notification has to be raised by hand.
                        OnPropertyChanged(() => WorkspaceCollection);
                    }
                    else
                    {
                        WorkspaceCollection = pbiTestCaseBases;
                    }
                    if (WorkspaceCollection[0] != null && WorkspaceCollection[0].Children.Count > 0)
                    {
                        // Each node that FindItem yields through the Children selector is marked
                        // selected and passed to UpdateSelectedModel. The surrounding empty catch
                        // discards any failure in this block without logging it, and the finally
                        // block still clears the busy cursor.
                        var currentNodes = WorkspaceCollection[0].Children.FindItem(r => r.Children).ToList();
                        currentNodes.ForEach(e => { e.IsSelected = true; UpdateSelectedModel(e); });
                    }

                }
                catch { }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }           
            finally
            {
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
            }

        }
        /// <summary>
        /// This is async void, so the caller cannot await it and any exception is only logged. Each
        /// call adds the three event handlers again.
        /// </summary>
        protected async void LoadData()
        {
            try
            {
                EventsHandler.OnTPClosed += EventsHandler_OnTPClosed;
                EventsHandler.OnDescriptionSave += EventsHandler_OnDescriptionSave;
                EventsHandler.OnStopTestRun += EventsHandler_OnStopTestRun;
                BusyModel.SetBusyIndicator(true,"Loading ...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy=true});
                int run_timer = 0;
                // A missing or non-numeric setting leaves the value at 0. The setting is in
                // seconds, so "30" gives a 30000 ms interval. System.Timers.Timer rejects an
                // interval of 0, so the interval and the save are set only for a positive value.
                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["RunDataSaveTimer"], out run_timer);
                // Neither timer is started here. Elapsed is attached only when the configured
                // interval is positive.
                timer = new System.Timers.Timer();
                if (run_timer > 0)
                {
                    timer.Interval = run_timer * 1000;
                    timer.Elapsed += new ElapsedEventHandler(OnTimer_Elapsed);
                }

                int data_refreshTime = 0;
                // The refresh setting is in seconds, so "5" gives a 5000 ms interval. A missing or
                // non-numeric value leaves the refresh timer without a handler.
                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["StressDataRefreshTimer"], out data_refreshTime);
                refreshtimer = new System.Timers.Timer();
                if (data_refreshTime > 0)
                {
                    refreshtimer.Interval = data_refreshTime * 1000;
                    refreshtimer.Elapsed += new ElapsedEventHandler(OnRefreshTimer);
                }
                // Without step parameters, nothing below runs, though both timers have already
                // been built.
                if (CurrentStep != null && CurrentStep.Parameters != null)
                {
                    // The 'as' casts give null when a parameter holds another type.
                    TestPlan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                    BIModel = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection) as BIModel;
                    #region Load Security Model
                    
                        Settings.SecurityPowerbiCollection = TreeModelData.Instance.SecurityPowerbiCollection;
                        if (Settings.SecurityPowerbiCollection.Count() > 0)
                        {
                            // The first security model and its first user become the default
                            // selection, and only when each list is non-empty.
                            Settings.Selected_SecurityModel = Settings.SecurityPowerbiCollection.FirstOrDefault();
                            if (Settings.Selected_SecurityModel.UsersList.Count() > 0)
                            {
                                Settings.UserandRoles = Settings.Selected_SecurityModel.UsersList.FirstOrDefault();

                            }
                        }
                   
                    #endregion
                    try
                    {
                        // A failure while loading the settings, including a null TestPlan, is
                        // discarded, and loading carries on.
                        Settings.LoadSettings(TestPlan.Settings);
                    }
                    catch { }
                    // This is a direct cast, so a parameter of another type throws. The outer
                    // catch logs it, and the remaining steps are skipped.
                    WorkspaceCollection = (PBITestCaseBaseCollection)CurrentStep.Parameters.GetParameterValue(ConstantNames.PBITestCaseBaseModel_Collection);
                    ConnectionMappingVisibility = Visibility.Collapsed;
                    // The menu switch to "Run" is raised only when the code is not running as the
                    // server.
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs { Tag = "Run", Data = TestPlan });
                    }
                   
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                // This runs even after a failure, so the indicator and busy cursor are always
                // cleared.
                this.BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy=false});
            }
        }
        async void EventsHandler_OnDescriptionSave(object sender, CommonEventArgs e)
        {
            try
            {
                // This is a direct cast, so a Plan of another type throws and the exception is
                // logged.
                var actualTP = (TestPlan)e.Plan;
                TabModel selectedTab = TreeModelData.Instance.TabsData.Where(t => t.TestPlan.IsSelected == true).FirstOrDefault();

                // An event is acted on only when its plan Id matches this plan and the selected
                // tab shows a plan of the same name.
                if (actualTP.Id == TestPlan.Id && selectedTab != null && selectedTab.TestPlan.Name == TestPlan.Name)
                {
                    int model_id = e.Id;
                    // Tag carries the new text, so a null Tag does nothing. e.Id is matched
                    // against TestCaseId when Is_description is true, and against TcRunId
                    // otherwise.
                    if (e.Tag != null)
                    {
                        if (e.Is_description == true)
                        {
                            PBITestCaseBaseCollection pbiTestCaseBases = new PBITestCaseBaseCollection();
                            // The tree is read again from the step parameters rather than from
                            // WorkspaceCollection.
                            pbiTestCaseBases = CurrentStep.Parameters.GetParameterValue(ConstantNames.PBITestCaseBaseModel_Collection) as PBITestCaseBaseCollection;

                            var data = pbiTestCaseBases[0].Children.FindItem(r => r.Children).Where(r => r.TestCaseId == model_id).FirstOrDefault();
                            if (data == null)
                            {
                                data = pbiTestCaseBases[0].Children.FindItem(r => r.Children).Where(r => r.TestCaseId == model_id).FirstOrDefault();

                            }
                            // Text such as "  Slow page " is stored as "Slow page". If no node
                            // matched, data is null, and the resulting exception is logged.
                            data.Description = e.Tag.ToString().Trim();
                            DBHelper.UpdateReports(TestPlan, BIModel, data);
                        }
                        else
                        {
                            PBITestCaseBaseRunModel runResult = RunModelCollection[0].Children.FindItem(r => r.Children).Where(r => r.TcRunId == model_id).FirstOrDefault();
                            if (runResult == null)
                            {
                                runResult = RunModelCollection[0].Children.FindItem(r => r.Children).Where(r => r.TcRunId == model_id).FirstOrDefault();
                            }
                            runResult.Description = e.Tag.ToString().Trim();
                            DBHelper.UpdateTestCaseRun(runResult, BIModel, TestPlan);
                            // Only the run-result branch raises a change notification for the
                            // collection it edited.
                            OnPropertyChanged(() => RunModelCollection);
                        }
                    }
                }                
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
