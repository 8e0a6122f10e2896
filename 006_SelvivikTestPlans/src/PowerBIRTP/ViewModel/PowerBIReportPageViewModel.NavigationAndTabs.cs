/*
 * Handles the report page's step navigation, tab switches and description edits for one test plan,
 * sharing TestPlan, WorkspaceCollection, CurrentStep, BusyModel and the selected case
 * PBI_selected. Navigation turns on the busy indicator and cursor, saves the plan on Next, checks
 * the workspaces, then publishes CurrentStep; its finally block always turns the busy state off.
 * Tab switches dispose any PDF viewer first, then build the view for the chosen tab according to
 * the selected case's model type. Description events update the matching case, write the reports
 * and then save the plan.
 */
using System;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Selvivik.CommonControls.Model;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Controls.Browser.Controllers;
using Selvivik.Controls.Browser.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.PowerBIRTP.Views;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using Selvivik.CommonControls.Views;
using Selvivik.CommonControls.Model.PowerBI;
using System.Windows.Controls.Primitives;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class PowerBIReportPageViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Reacts to a description event only for this view model's plan. The event's plan Id must
        /// match, and the selected tab in the shared tab data must show a plan with the same name,
        /// so other open plans ignore the event. Any exception is logged and not rethrown.
        /// </summary>
        private async void DataBufferOfQueryActivity(CommonEventArgs e)
        {
            try
            {
                // A Plan of another type throws here, and the error ends up in the log below.
                TestPlan planmodel = (TestPlan)e.Plan;
                // With no tab selected this is null, and the name check below then skips the
                // event.
                TabModel tab = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                if (planmodel.Id == TestPlan.Id && tab != null && tab.TestPlan.Name == TestPlan.Name)
                {
                    Selvivik.CommonControls.Model.PowerBI.PBITestCaseBase pbivisual;

                    // The event Id is compared with TestCaseId and not with a model key.
                    int model_id = e.Id;
                    // Only description updates carrying a value are handled; the case is found by
                    // TestCaseId in the tree under the first workspace, then under all workspaces.
                    if (e.Tag != null && e.Is_description)
                    {
                        pbivisual = WorkspaceCollection[0].Children.FindItem(p => p.Children).Where(r => r.TestCaseId == model_id).FirstOrDefault();
                        if (pbivisual == null)
                        {
                            pbivisual = WorkspaceCollection.SelectMany(w => w.Children.FindItem(p => p.Children)).Where(r => r.TestCaseId == model_id).FirstOrDefault();
                        }
                        // The tag's trimmed text becomes the description, and IsSaved false marks
                        // the case as changed.
                        pbivisual.Description = e.Tag.ToString().Trim();
                        pbivisual.IsSaved = false;
                        // The reports are written first, then the full plan save is queued through
                        // the dispatcher without being awaited.
                        DBHelper.UpdateReports(TestPlan, BIModel, pbivisual);
                        ApplicationDispatcher.Instance.Dispatch(() => SaveTestPlanData());
                    }
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }
        
        /// <summary>
        /// Handles the step commands "Back" and "Next", compared by the item's string form. A null
        /// item or any other value publishes CurrentStep unchanged. On a client that is already
        /// busy, only an alert is shown, using the message stored under that code. The server skips
        /// this busy check.
        /// </summary>
        private async void NavigateCommandMethod(object item)
        {
            if (!GlobalSharedData.Instance.IsServer && BusyModel.IsBusy)
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content = new TextBlock
                    {
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                        Text = (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273")).ToString(),

                    },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
            }
            else
            {
                try
                {
                    // From here on the finally block clears the indicator and the cursor on every
                    // path, early returns included.
                    BusyModel.SetBusyIndicator(true, "Navigating ...");
                    var plan_model = TestPlan;
                    CommonEventArgs args = new CommonEventArgs();
                    args.Data = TestPlan;
                    args.IsBusy = true;
                    EventsHandler.RaiseOnBusyCursorChanged(plan_model, args);
                    if (item != null)
                    {
                        if (item.ToString().Equals("Back"))
                        {
                            CurrentStep.NavigateToName = "Start";
                        }

                        else if (item.ToString().Equals("Next"))
                        {
                            // Settings are serialized into the plan before it is saved, so the
                            // saved plan holds the current values.
                            TestPlan.Settings = Settings.ToString();
                            // A client saves on a background task and waits for it, while the
                            // server calls SaveAction with no argument instead.
                            if (!GlobalSharedData.Instance.IsServer)
                                await Task.Run(() => { SaveTestPlanData(); });
                            else
                                SaveAction(null);

                            // With no workspaces, a client shows an alert and returns without
                            // navigating. On the server this branch does nothing, and the code
                            // goes on to the Run step.
                            if (WorkspaceCollection.Count == 0)
                            {
                                if (!GlobalSharedData.Instance.IsServer)
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() => MessageBoxWindow.Alert());
                                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = false });
                                    return;
                                }
                            }
                            else if (WorkspaceCollection.Where(x => x.IsSelected == true).Count() == 0)
                            {
                                // With workspaces but none selected, both client and server stop
                                // here. Only a client shows the message, logs the text for that
                                // code and clears the indicator.
                                if (!GlobalSharedData.Instance.IsServer)
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() => MessageBoxWindow.NoVisualCaseSelected());
                                    Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString());
                                    BusyModel.SetBusyIndicator(false);
                                }
                                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = false });
                                return;
                            }
                            // The run step receives the workspace collection and the plan, whose
                            // settings were serialized into TestPlan.Settings before the save, so
                            // the run sees the latest values.
                            CurrentStep.NavigateToName = "Run";
                            CurrentStep.Parameters.SetParameterValue(ConstantNames.PBITestCaseBaseModel_Collection, WorkspaceCollection);
                            CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
                        }
                    }

                    // Publishing the step makes the navigation happen: Back sends "Start" and Next
                    // sends "Run". Any other item is published with whatever name the step already
                    // holds.
                    EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                }
                finally
                {
                    // On the early-return paths this clearing event has already been raised once,
                    // so it runs a second time.
                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = false });
                    BusyModel.SetBusyIndicator(false);
                }

            }
        }
        
        /// <summary>
        /// Builds the content of the tab at the given index. The meaning of each index depends on
        /// the selected case's model type. For example, index 0 with a Visual case shows its
        /// benchmark PDF, while index 4 shows the PDF only for a Report. Any earlier PDF viewer is
        /// disposed and cleared first, so each switch starts without one.
        /// </summary>
        async Task Selected_Item_Changed(int ReportSelectedIndex)
        {
            if (PdfBrowserControl != null)
            {
                ((PdfBrowserControl as PdfViewBrowserControl)).Dispose();
                PdfBrowserControl = null;
            }
            // An index outside 0 to 4 only performs the disposal above.
            switch (ReportSelectedIndex)
            {
                case 0:
                    if (PBI_selected.ModelType.Equals(BIModelType.Visual))
                    {
                        await LoadPDFDocument(PBI_selected.BenchmarkData);
                    }
                    break;
                case 1:
                    if (PBI_selected.ModelType.Equals(BIModelType.Visual))
                    {
                        // The row-level security model comes from the settings. Without a stored
                        // user name the method returns early and SelectedUser is left as it was.
                        rLS_PowerBI_Model = Settings.Selected_SecurityModel;
                        if (string.IsNullOrEmpty(PBI_selected.UsersRoleList.UserName))
                            return;
                        // This takes the first user whose name matches exactly, or null when none
                        // matches. A non-Visual case shows the report filters instead.
                        SelectedUser = rLS_PowerBI_Model.UsersList.Where(x => x.UserName.Equals(PBI_selected.UsersRoleList.UserName) == true).FirstOrDefault();
                    }
                    else
                        Show_Report_Filters();
                    break;
                case 2:
                    if (PBI_selected.ModelType.Equals(BIModelType.VisualComparison))
                    {
                        PBITCModel = PBI_selected;
                        ReportModel_Selected = PBI_selected as PBIVisual;
                        // A comparison case gets a run-settings view bound to this view model.
                        Variance_Control = new RunSettingView(this) { DataContext = this };
                    }
                    // Report and ReportPage cases load their benchmark PDF here only while the PDF
                    // tab is visible.
                    if (PBI_selected.ModelType.Equals(BIModelType.Report) && Pdf_Tab_Visibility.Equals(Visibility.Visible))
                        await LoadPDFDocument(PBI_selected.BenchmarkData);

                    if(PBI_selected.ModelType.Equals(BIModelType.ReportPage) && Pdf_Tab_Visibility.Equals(Visibility.Visible))
                        await LoadReportPagePDFDocument(PBI_selected.BenchmarkData);
                    break;
                case 3:
                    // The plan save is started, but not awaited, before the assertions view is
                    // built.
                    SaveTestPlanData();
                    if (PBI_selected.ModelType.Equals(BIModelType.VisualComparison))
                    {
                        PBITCModel = PBI_selected;
                        ReportModel_Selected = PBI_selected as PBIVisual;
                        // The assertions view receives the case, the plan, the repository and the
                        // model.
                        Visual_Assertions_Control = new DataRules_View() { TestCase = PBI_selected as PBIVisual, Testplan = TestPlan, Repository = BIModel.Repository ,bimodel = BIModel};
                    }
                    if (PBI_selected.ModelType.Equals(BIModelType.Report))
                    {
                        rLS_PowerBI_Model = Settings.Selected_SecurityModel;
                        // Unlike index 1, an empty user name here just leaves SelectedUser
                        // unchanged instead of returning.
                        if (!string.IsNullOrEmpty(PBI_selected.UsersRoleList.UserName))
                            SelectedUser = rLS_PowerBI_Model.UsersList.Where(x => x.UserName.Equals(PBI_selected.UsersRoleList.UserName) == true).FirstOrDefault();

                    }
                    break;
                case 4:
                    if (PBI_selected.ModelType.Equals(BIModelType.Report))
                        await LoadPDFDocument(PBI_selected.BenchmarkData);
                    break;
            }
        }

        /// <summary>
        /// Does nothing on the server or without a plan. Copies the plan settings into the step
        /// parameters, raises the save event (the main screen stores the plan, inserted when new,
        /// updated otherwise, and keeps it in the test-plan tree) and marks the step saved; the
        /// busy messages only report progress.
        /// </summary>
        protected async Task SaveTestPlanData()
        {

            if (this.TestPlan != null && !GlobalSharedData.Instance.IsServer)
            {
                BusyModel.ChangeMessage("Validating test plan data.. Please wait...");

                CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, TestPlan.Settings);
                Logger4Net.Write(LogLevel.Debug, "Saving test plan Data.");
                BusyModel.ChangeMessage("Saving test plan data.. Please wait...");
                EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs());
                CurrentStep.IsSaved = true;
                BusyModel.ChangeMessage("Saved test plan data..");
            }
        }
        /// <summary>
        /// Writes the PDF bytes to a file through CreatePdfFile, keeps its path in Src_Path and
        /// opens a viewer on it. If this fails, the error is logged and PdfBrowserControl stays
        /// null after the disposal in Selected_Item_Changed. The finally block ends the busy state
        /// whether or not the load succeeded.
        /// </summary>
        async Task LoadPDFDocument(byte[] pdfdata)
        {

            try
            {
                try
                {
                    this.Src_Path = CreatePdfFile(pdfdata);
                    PdfBrowserControl = new PdfViewBrowserControl(this.Src_Path);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            finally
            {
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = false });
                BusyModel.SetBusyIndicator(false);
            }


        }
        /// <summary>
        /// Runs the same steps as LoadPDFDocument and is used for ReportPage cases on index 2.
        /// Src_Path is overwritten with each new file path.
        /// </summary>
        async Task LoadReportPagePDFDocument(byte[] pdfdata)
        {
            try
            {

                try
                {
                    this.Src_Path = CreatePdfFile(pdfdata);
                    PdfBrowserControl = new PdfViewBrowserControl(this.Src_Path);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            finally
            {
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = false });
                BusyModel.SetBusyIndicator(false);
            }


        }
    }
}
