/*
 * Builds a compare collection of BI reports for the test plan on a background thread. When auto
 * benchmark or verify is on, it then benchmarks (Tableau only) and verifies the reports. It then
 * either saves them (server mode) or shows them, and it also opens a software-specific
 * page-parameter editor for one report. Each public method raises the shared busy indicator first
 * and dispatches its completion callback to the application dispatcher in a finally block, so that
 * callback runs after success, cancellation and error alike. A report must have a positive test
 * case id before its editor opens, so a report not yet saved is first inserted through DBHelper.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.CommonControls.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using System;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using EStatus = Selvivik.CommonControls.Model.Upgrade.EStatus;
using PageParameters = Selvivik.CommonControls.Views.PageParameters;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Callers cannot await this method, so the only completion signal is AddReportsFinished,
        /// dispatched in the finally block; every exception is caught and logged here rather than
        /// rethrown.
        /// </summary>
        public async void AddReports(BIModel model)
        {
            try
            {
                UpgradeCompareModelCollection collection;
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                ConfigurationHelper.SetCultureSettings();
                // AddReportsToCollection runs on the thread pool so the calling thread is not
                // blocked while the reports are gathered.
                collection = await System.Threading.Tasks.Task.Run(() => AddReportsToCollection(model));
                if (TreeModelData.Instance.AutoBenchmarkOrVerify)
                {
                    // Benchmarking applies only to Tableau connections, while verification below
                    // runs for every software type once the auto flag is set.
                    if (BIConnectionOne.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        await BenchmarkModels(collection.ToList());
                    }
                    await Verify(collection.ToList(), false);
                    int count = 0;
                    // Counts reports whose status is Fail or Error: for example, ten reports with
                    // two Fail and one Error pass 3 to ShowVerifySummary.
                    count = collection.ToList().Where(r => r.Status == EStatus.Fail || r.Status == EStatus.Error).Count();
                    await System.Threading.Tasks.Task.Run(() => ShowVerifySummary(count));
                }
                // In server mode the reports are saved directly and never shown; otherwise they
                // are shown and left unsaved.
                if (GlobalSharedData.Instance.IsServer)
                {
                    SaveReportsCollection(collection.ToList());
                }
                else
                {
                    await System.Threading.Tasks.Task.Run(() => ShowReportsAsync(collection));
                }
                // Reached only when no step above threw, so a failed or cancelled load leaves the
                // unsaved flag untouched.
                TestPlan.Has_UnsavedData = true;
            }
            catch (OperationCanceledException ex)
            {
                // Cancellation is logged at info level as an abort, naming the plan, before the
                // exception details.
                Logger4Net.Write(LogLevel.Info, string.Format("{0} Test Plan Execution Aborted", TestPlan.Name));
                Logger4Net.WriteException(ex);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(AddReportsFinished);
            }
        }

        /// <summary>
        /// Performs the same load as AddReports but skips benchmarking, verification, saving and
        /// showing, and hands the collection back to the caller.
        /// </summary>
        public async System.Threading.Tasks.Task<UpgradeCompareModelCollection> LoadReports(BIModel model)
        {
            // If the background load throws, this empty collection is what the method returns, so
            // callers get an empty result rather than null.
            UpgradeCompareModelCollection collection = new UpgradeCompareModelCollection();
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                ConfigurationHelper.SetCultureSettings();
                collection = await System.Threading.Tasks.Task.Run(() => AddReportsToCollection(model));
                TestPlan.Has_UnsavedData = true;
            }
            catch (OperationCanceledException ex)
            {
                Logger4Net.Write(LogLevel.Info, string.Format("{0} Test Plan Execution Aborted", TestPlan.Name));
                Logger4Net.WriteException(ex);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(LoadReportsFinished);
            }
            return collection;
        }

        public async void Edit_Report_Parameters(object item)
        {
            try
            {
                // Refuses to start while another operation holds the busy indicator: the alert for
                // message 0xBIV039 is shown and logged on the dispatcher. The early return still
                // passes through finally, so EditParametersFinished is dispatched.
                if (Is_BusyModel.IsBusy)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039").ToString());
                    });
                    return;
                }
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                UpgradeCompareModel model = item as UpgradeCompareModel;
                // A report without a positive id has no database row yet, so it is saved on a
                // background thread before any editor can be opened for it.
                if (model.TestCaseId <= 0)
                {
                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        try
                        {
                            Is_BusyModel.SetBusyIndicator(true, "Saving ...");
                            // Any id at or below zero is inserted as a new test case (id 0), so
                            // the editor below can open once the save assigns a real id.
                            if (model.TestCaseId <= 0)
                            {
                                model.TestCaseId = 0;
                                DBHelper.SaveReports(TestPlan, model);
                                model.IsSaved = true;
                                Logger4Net.Write(LogLevel.Info, model.ReportPath + " saved.");
                            }
                            else if (model.IsDirty && model.TestCaseId > 0)
                            {
                                DBHelper.UpdateReports(TestPlan, model);
                                model.IsSaved = true;
                                Logger4Net.Write(LogLevel.Info, "Changes to " + model.ReportPath + " saved.");
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                        finally
                        {
                            // Clears the indicator once the save attempt ends, whether it
                            // succeeded or failed; the editor setup below raises it again.
                            Is_BusyModel.SetBusyIndicator(false);
                        }
                    });
                }
                // If the save threw, the exception was only logged and the id stays at 0, so no
                // window is opened and the method just finishes.
                if (model.TestCaseId > 0)
                {
                    // Every editor window is 680 by 580, centred on the main window and not
                    // resizable; the Cognos and Microsoft reports branches raise the height to
                    // 600.
                    RadWindow window = new RadWindow();
                    window.Header = "Edit Page Parameters";
                    window.Height = 580;
                    window.Width = 680;
                    window.Owner = Application.Current.MainWindow;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.ResizeMode = ResizeMode.NoResize;
                    window.VerticalAlignment = VerticalAlignment.Top;
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    // The parameter collection is built before an editor exists, because each
                    // editor takes this view model as its DataContext and binds to that data.
                    await CreateParameterCollection(model);
                    // The editor is chosen by the software type of the report's own first
                    // connection, together with its model type.
                    BISoftware software = model.ConnectionOneModel.BI_Type.softwareType;
                    if (software == BISoftware.OBIEE || software == BISoftware.TABLEAU)
                    {
                        // Every editor receives the same four values: this view model, the saved
                        // test case id, the plan and the model type.
                        PageParameters parameters = new PageParameters { DataContext = this, Id = model.TestCaseId, Plan = TestPlan, Model_Type = model.ModelType };
                        window.Content = parameters;
                    }
                    else if (software == BISoftware.BUSINESS_OBJECTS)
                    {
                        // Both Webi model types (an imported document, a document of the
                        // connection tree) share one editor per SDK, as the run reads both as
                        // Webi documents; the SDK setting picks between the SDK and REST pages.
                        bool isWebi = model.ModelType == BIModelType.WebI || model.ModelType == BIModelType.Report;
                        if (isWebi && model.ConnectionOneModel.sap_bi_sdk_type.softwareType == SAPSdkType.SAPBOSdk)
                        {
                            SAPPageParameters parameters = new SAPPageParameters { DataContext = this, Id = model.TestCaseId, Plan = TestPlan, Model_Type = model.ModelType };
                            window.Content = parameters;
                        }
                        else if (isWebi && model.ConnectionOneModel.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                        {
                            SAPRestPageParameters parameters = new SAPRestPageParameters { DataContext = this, Id = model.TestCaseId, Plan = TestPlan, Model_Type = model.ModelType };
                            window.Content = parameters;
                        }
                        else if (model.ModelType == BIModelType.CrystalReport)
                        {
                            SAPCrystalPageParameters parameters = new SAPCrystalPageParameters { DataContext = this, Id = model.TestCaseId, Plan = TestPlan, Model_Type = model.ModelType };
                            window.Content = parameters;
                        }
                    }
                    else if (software == BISoftware.COGNOS)
                    {
                        CognosPageParameters parameters = new CognosPageParameters { DataContext = this, Id = model.TestCaseId, Plan = TestPlan, Model_Type = model.ModelType };
                        window.Height = 600;
                        window.Content = parameters;
                    }
                    else if (software == BISoftware.BI_PUBLISHER)
                    {
                        BIPPageParameters parameters = new BIPPageParameters { DataContext = this, Id = model.TestCaseId, Plan = TestPlan, Model_Type = model.ModelType };
                        window.Content = parameters;
                    }
                    else if (software == BISoftware.msreports)
                    {
                        MSPageParameters parameters = new MSPageParameters { DataContext = this, Id = model.TestCaseId, Plan = TestPlan, Model_Type = model.ModelType };
                        window.Height = 600;
                        window.Content = parameters;
                    }
                    // ShowDialog blocks until the user closes the window; only then does the
                    // finally block dispatch EditParametersFinished.
                    window.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(EditParametersFinished);
            }
        }
    }
}
