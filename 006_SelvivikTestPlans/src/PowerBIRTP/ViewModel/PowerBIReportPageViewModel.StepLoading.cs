/*
 * Loads a Power BI report test-plan step. When the step's base load event fires, the test plan,
 * its settings and the selected BI connection are read from the step's parameter dictionary, and
 * the plan is saved. Saved test cases are then loaded off the UI thread and applied to the
 * workspace tree on the dispatcher. The loaded tree is written back into the same dictionary, and
 * handlers for filter and visual-rule saves are attached. Both loaders wrap their work in the busy
 * indicator and a busy-cursor event and clear them in finally.
 */
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using Selvivik.Common.Behaviors;
using Microsoft.Win32;
using System.Web.UI.WebControls;
using DataTable = System.Data.DataTable;
using Selvivik.Controls.Browser;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    using Task = System.Threading.Tasks.Task;

    public partial class PowerBIReportPageViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Runs as an async void event handler, so exceptions are caught here. The outer catch logs
        /// them, and the finally block clears the busy state even on the early return.
        /// </summary>
        private async void Base_OnLoad(object sender, CommonEventArgs e)
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Loading test plan...");

                var testPlan = TestPlan;
                var eventData = new CommonEventArgs
                {
                    Data = TestPlan,
                    IsBusy = true
                };

                // The busy-cursor event carries the plan held before the step parameters are read,
                // which may not be the one loaded below.
                EventsHandler.RaiseOnBusyCursorChanged(testPlan, eventData);

                // With no step or parameter dictionary there is nothing to load; returning still
                // runs the finally block.
                if (CurrentStep == null || CurrentStep.Parameters == null)
                {
                    return;
                }

                // The as-cast leaves TestPlan null when the parameter is missing or of another
                // type, which the null checks below test for.
                TestPlan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;

                if (TestPlan != null)
                {
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, TestPlan.Settings);
                }
                // Errors from copying the security collection or loading settings are swallowed,
                // so loading goes on with whatever Settings already holds, including when TestPlan
                // is null.
                try
                {
                    Settings.SecurityPowerbiCollection = TreeData.SecurityPowerbiCollection;
                    Settings.LoadSettings(TestPlan.Settings);
                }
                catch
                {
                }

                if (TestPlan != null)
                {
                    // A plan that is not new counts as already saved for the step before
                    // SaveTestPlanData runs.
                    CurrentStep.IsSaved = !TestPlan.IsNew;
                    await SaveTestPlanData();
                }

                if (TestPlan != null)
                {
                    // Written again after the save so the dictionary holds the current plan and
                    // its settings.
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, TestPlan.Settings);
                }

                BIModel = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection) as BIModel;

                // PDF export is enabled only for Chrome and Edge; any other browser value leaves
                // it false.
                Get_Page_PDF_Enabled = false;

                if (BIModel.SelectedBrowser == Browser.Chrome)
                {
                    Get_Page_PDF_Enabled = true;
                }
                else if (BIModel.SelectedBrowser == Browser.Edge)
                {
                    Get_Page_PDF_Enabled = true;
                }

                // Must finish before the collection is stored below, because LoadSavedTestCases
                // replaces WorkspaceCollection.
                await LoadSavedTestCases();
                // Either way, the key ends up pointing at the current WorkspaceCollection
                // instance.
                if (!CurrentStep.Parameters.ContainsKey(ConstantNames.PBITestCaseBaseModel_Collection))
                {
                    CurrentStep.Parameters.Add(ConstantNames.PBITestCaseBaseModel_Collection, WorkspaceCollection);
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.PBITestCaseBaseModel_Collection, WorkspaceCollection);
                }
                else
                {
                    CurrentStep.Parameters[ConstantNames.PBITestCaseBaseModel_Collection] = WorkspaceCollection;
                }

                Change_Connections_Tree();
                // Subscribed after the plan is loaded; EventsHandler_onFiltersSave compares the
                // sender's Id with this TestPlan.
                EventsHandler.OnPBIFiltersSave += EventsHandler_onFiltersSave;
                EventsHandler.OnVisualRulesSave += EventsHandler_OnVisualRulesSave;

                // The stored value's string form is parsed as a bool, so "True" enables the
                // branch, and a string that does not parse throws and is logged by the outer
                // catch.
                if (CurrentStep.Parameters.ContainsKey(ConstantNames.ApplySettingstoAll) && bool.Parse(CurrentStep.Parameters.GetParameterValue(ConstantNames.ApplySettingstoAll).ToString()))
                {
                    // Picks the ReportPage and SsasPage nodes from what FindItem yields for the
                    // root's children and gives each the same Settings instance, so later changes
                    // to Settings are seen by every page.
                    var pbiWorkspace = WorkspaceCollection[0].Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.ReportPage)||p.ModelType.Equals(BIModelType.SsasPage)).ToList();
                    pbiWorkspace.ForEach(p => { p.Settings = Settings; });
                    await Task.Run(() =>
                    {
                        try
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                var Collection = (CommonControls.Model.PowerBI.PBITestCaseBaseCollection)WorkspaceCollection[0].Children.FindItem(p => p.Children).ToList()[0].Children;
                            });
                        }
                        catch
                        { }
                    });
                }
            }
            catch (Exception ex)
            {
                // Only logged; the load stops at the failing step without rethrowing.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan,
                    new CommonEventArgs { Data = TestPlan, IsBusy = false });
            }
        }

        /// <summary>
        /// Fills WorkspaceCollection with saved test cases. Load_Data runs on a thread-pool thread,
        /// and its tree is applied on the dispatcher, where the root is named and expanded,
        /// Settings is shared with its nodes, Report_Tree_Collection is rebuilt and the root is
        /// selected.
        /// </summary>
        private async Task LoadSavedTestCases()
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Loading...");
                Logger4Net.Write(LogLevel.Info, "Loading test case details.");
                BusyModel.ChangeMessage("Loading test case details.. Please wait...");
                var testPlan = TestPlan;
                var eventData = new CommonEventArgs
                {
                    Data = TestPlan,
                    IsBusy = true
                };

                EventsHandler.RaiseOnBusyCursorChanged(testPlan, eventData);

                PBITestCaseBaseCollection collection;

                collection = await Task.Run(() => Load_Data());

                // Exceptions escaping Dispatch are swallowed without logging, unlike the outer
                // catch.
                try
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        // Branches on the tree held before replacement. A non-empty old root only
                        // swaps in the new collection and raises the change notification. An empty
                        // one also expands and selects the new root and builds the report tree.
                        if (WorkspaceCollection[0].Children.Count() > 0 )
                        {
                            WorkspaceCollection = collection;
                            OnPropertyChanged(() => WorkspaceCollection);
                        }
                        else
                        {
                            WorkspaceCollection = collection;
                            WorkspaceCollection[0].IsExpanded = true;
                            Change_Grid_Selection(PBI_selected);

                            var model = new PBIWorkspace
                            {
                                Name = "All Reports",
                                Test_CaseId = WorkspaceCollection[0].Test_CaseId,
                                ModelType = BIModelType.WorkSpace,
                                BIModel = BIModel
                            };
                            //Added Pbi node to the Workspace Tree Collection
                            Report_Tree_Collection = new PBITestCaseBaseCollection();
                            Report_Tree_Collection.Add(model);
                            // The report tree gets one "All Reports" workspace node whose children
                            // are only the Report and RdlReport nodes, so page nodes stay out of
                            // it.
                            Report_Tree_Collection[0].Children = new PBITestCaseBaseCollection(WorkspaceCollection[0].Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Report) || p.ModelType.Equals(BIModelType.RdlReport)));

                            PBI_selected = WorkspaceCollection[0];
                            Change_Grid_Selection(PBI_selected);
                        }

                        // Runs after either branch, so when the new root has children the report
                        // tree built above is replaced again, this time with no Test_CaseId on its
                        // workspace node.
                        if (WorkspaceCollection[0] != null && WorkspaceCollection[0].Children.Count > 0)
                        {
                            List<PBITestCaseBase> Pbi = WorkspaceCollection[0].Children.FindItem(p => p.Children).ToList();
                            Pbi.ForEach(p => { p.Settings = Settings; });
                            WorkspaceCollection[0].Name = "All Reports";
                            WorkspaceCollection[0].IsExpanded = true;
                            // Expands the first child so the first report is shown; the Count
                            // check above guarantees that child exists.
                            WorkspaceCollection[0].Children[0].IsExpanded = true;
                            Change_Grid_Selection(PBI_selected);
                            var model = new PBIWorkspace
                            {
                                Name = "All Reports",
                                ModelType = BIModelType.WorkSpace,
                                BIModel = BIModel
                            };
                            //Added Pbi node to the Workspace Tree Collection
                            Report_Tree_Collection = new PBITestCaseBaseCollection();
                            Report_Tree_Collection.Add(model);
                            Report_Tree_Collection[0].Children = new PBITestCaseBaseCollection(WorkspaceCollection[0].Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Report) || p.ModelType.Equals(BIModelType.RdlReport)));

                            PBI_selected = WorkspaceCollection[0];
                            Change_Grid_Selection(PBI_selected);
                        }
                    });
                }
                catch
                { }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan,
                    new CommonEventArgs { Data = TestPlan, IsBusy = false });
            }
        }

        /// <summary>
        /// Reacts to filter saves raised for any plan. Only a TestPlan sender whose Id equals the
        /// current plan's, with a PBITestCaseBase payload, leads to a save.
        /// </summary>
        private async void EventsHandler_onFiltersSave(object sender, CommonEventArgs e)
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Saving...");

                if (sender is TestPlan testPlan)
                {
                    var testPlanId = testPlan.Id;
                    if (testPlanId.Equals(TestPlan.Id))
                    {
                        if (e.Data is PBITestCaseBase testCase)
                        {
                            // The test case is marked unsaved before the whole plan is saved on a
                            // thread-pool thread.
                            testCase.IsSaved = false;
                            await Task.Run(() => TestPlan.Save());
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
                // Clears the busy indicator; unlike the loaders, no busy-cursor event is raised
                // here.
                BusyModel.SetBusyIndicator(false, "Saving...");
            }
        }
    }
}
