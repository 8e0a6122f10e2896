/*
 * Handles the main view model's application-close and test-plan commands: closing the application,
 * deleting, duplicating and preparing test plans for editing, and loading a model. Closing raises
 * a close event that can be cancelled. It then closes open connections and starts a background
 * thread that tears down the Selenium driver pools and chromedriver processes. It clears the
 * shared tree, tab and BI collections, stops the scheduler for some repository types and restarts
 * the process. Delete and duplicate run their database work off the UI thread with Task.Run, then
 * refresh the shared TreeModelData collections. Failures are logged through Logger4Net and, in
 * most handlers, reported with a RadWindow alert built from a message code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.CommonControls.Model.Report;
using Selvivik.CommonControls.Model.Security;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using Application = System.Windows.Application;
using System.Diagnostics;
using BIModel = Selvivik.Entities.BIModel;

namespace Selvivik.Controls.ViewModel
{
    public partial class MainControlViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// The busy indicator set here is cleared in the finally block when the close is vetoed or
        /// an exception stops the method before Environment.Exit ends the process.
        /// </summary>
        private async void CloseApplication(object item)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Closing Opened Connections and Test Plans ...");

                CommonEventArgs args = new CommonEventArgs
                {
                    Data = item,
                    isApplicationClose = true,
                    Close = true
                };
                // Listeners may veto the close by setting args.Close to false. This check has to come
                // before any teardown, so a cancelled close leaves connections and tabs untouched.
                EventsHandler.RaiseOnApplicationClosed(item, args);
                if (!args.Close)
                {
                    return;
                }
                try
                {
                    // Failures while closing connections are swallowed so the remaining shutdown
                    // steps still run.
                    try
                    {
                        // ToList copies TreeData.Collection, so the collection handed to
                        // CloseExistingConnections is a separate object from the shared one
                        // cleared further down.
                        BIModelCollection collection = new BIModelCollection(TreeData.Collection.ToList());
                        await CloseExistingConnections(collection);
                    }
                    catch
                    {
                    }

                    // Driver cleanup runs on a thread that is started but not awaited; because it
                    // is a background thread, it does not keep the process alive at
                    // Environment.Exit.
                    Thread startThread = new Thread(() => StopAllOpenTestPlan())
                    {
                        IsBackground = true
                    };
                    startThread.Start();
                }
                catch
                {
                }

                // Test-plan tabs are gathered into a list first, because removing from TabsData
                // while enumerating it directly would throw.
                List<TabModel> openTestPlanCollection = TreeData.TabsData.Where(UtilityMethods.IsTestPlanTab).ToList();
                foreach (var testPlan in openTestPlanCollection)
                {
                    TreeData.TabsData.Remove(testPlan);
                }

                // Prefers the open-recent tab; this yields null when there is none, and the first
                // remaining tab then replaces it below if any tab is left.
                CurrentTab = TreeData.TabsData.Where(UtilityMethods.IsOpenRecentTab).FirstOrDefault();

                // Shared tree connections are cleared only when the tree's first entry exists and
                // is not null.
                if (TreeData.Collection != null && TreeData.Collection.FirstOrDefault() != null)
                {
                    BIServiceContext.Instance.BICollection.Clear();
                    TreeModelData.Instance.Collection.Clear();
                }
                if (TreeData.TestPlanCollection != null)
                {
                    TreeModelData.Instance.TestPlanCollection.Clear();
                }
                if (BIServiceContext.Instance.BICollection != null)
                {
                    BIServiceContext.Instance.BICollection.Clear();
                }
                if (TreeData.TabsData.Count > 0)
                {
                    CurrentTab = TreeData.TabsData[0];
                }
                GlobalSharedData.Instance.CanNavigate = true;
                TreeData.LoginCredentials.Message = string.Empty;

                // The scheduler is stopped for every repository type except H2 and PostgreSql.
                if (TreeData.SelectedRepository.DBType != SupportedDBType.H2 && TreeData.SelectedRepository.DBType != SupportedDBType.PostgreSql)
                    JobScheduler.Instance.StopScheduler();
                // Navigate gets the item's string form, so a null item would throw here and end up
                // in the catch block.
                Navigate(item.ToString());

                // Restart starts a new instance of the application and Exit(0) ends this one, so
                // on success nothing after these calls runs.
                System.Windows.Forms.Application.Restart();
                Environment.Exit(0);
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
        /// Disposes every Selenium driver pool, then kills any process named chromedriver together
        /// with its child processes.
        /// </summary>
        private async Task StopAllOpenTestPlan()
        {
            SeleniumDriverPoolManager.Instance.DisposeAllPools();
            // Suppress the SeleniumDriverPoolManager.Instance
            GC.SuppressFinalize(SeleniumDriverPoolManager.Instance);
            try
            {
                foreach (Process process in Process.GetProcessesByName("chromedriver"))
                {
                    try
                    {
                        // If killing the tree or the process throws, it falls back to ending the
                        // process tree by name; an exception from that fallback reaches the outer
                        // catch, which stops the loop over the remaining processes.
                        ProcessUtilities.KillProcessTree(process);
                        process.Kill();
                    }
                    catch
                    {
                        ProcessUtilities.EndProcessTree(process.ProcessName);
                    }
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Deletes the test plans ticked in TestPlan_Collection_List after the user confirms;
        /// BusyCursor is reset on both early returns and after the refresh.
        /// </summary>
        private async void DeleteTestplansHandler()
        {
            BusyCursor = true;
            List<TestPlan> selectedTestPlans = TreeData.TestPlan_Collection_List.Where(b => b.IsSelected).ToList();

            // With nothing selected, shows message 0xBIV364 and stops before asking for
            // confirmation.
            if (selectedTestPlans.Count == 0)
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV364"),
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                BusyCursor = false;
                return;
            }

            var confirmDeleteResult = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
            if (!confirmDeleteResult)
            {
                BusyCursor = false;
                return;
            }

            // Deletion runs on a thread-pool thread so the UI stays responsive; the refresh steps
            // below run once it completes.
            await Task.Run(() => Delete_Testplans(selectedTestPlans));

            TreeModelData.Instance.RefreshTestPlans(TreeModelData.Instance.SelectedRepository);
            // The recent-plans list is emptied before the home grid is refilled from the selected
            // repository.
            TreeModelData.Instance.RecentTestPlansCollection.Clear();
            TreeModelData.Instance.FillHomeGridTestPlans(TreeModelData.Instance.SelectedRepository);
            RefreshTestPlansGridCollection();
            BusyCursor = false;
        }

        /// <summary>
        /// Duplicates one test plan through DBManager off the UI thread. Oracle repositories get an
        /// alert instead, as do plans whose TaskName reads FUNCTIONAL in any letter case.
        /// </summary>
        private async void DuplicateTestPlanHandler(TestPlan _testPlan)
        {
            try
            {
                if (SelectedRepository.DBType == SupportedDBType.Oracle)
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = "Test Plan duplicate feature is currently not available for Oracle and SqlServer repository.",
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                }
                else if (_testPlan.TaskName.ToUpper() == "FUNCTIONAL")
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = "Test Plan duplicate feature is currently not available for functional Test Plan.",
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                }
                else
                {
                    // The returned dictionary is read below for a bool under Result and text under
                    // Message.
                    Dictionary<string, object> values = await Task.Run(() => DBManager.Duplicate_TestPlan(SelectedRepository, _testPlan));

                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        // A null or empty result shows the failure alert and skips the refresh.
                        if (values == null || values.Count == 0)
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV435"),
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                        }
                        else
                        {
                            // A missing or false Result shows the failure alert and logs Message,
                            // but the refresh below still runs in this branch.
                            if (!values.ContainsKey("Result") || !(bool)values["Result"])
                            {
                                RadWindow.Alert(new DialogParameters
                                {
                                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV435"),
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Error, $"Testplan Duplication failed with following info => {values["Message"].ToString()}");
                            }

                            TreeModelData.Instance.RefreshTestPlans(SelectedRepository);
                            TreeModelData.Instance.LoadLabelsTreeCollection(SelectedRepository);
                            // Assigning a fresh instance first makes the property move to a
                            // different object before it takes the shared collection again.
                            TestPlanCollection = new TestPlan_Collection();
                            TestPlanCollection = TreeData.TestPlanCollection;
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the checks or the database call are reported on the dispatcher
                // with 0xBIV435, the same message code used for a failed result.
                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV435"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.WriteException(ex);
                }));
            }
        }



        /// <summary>
        /// Builds a typed settings object from the plan's raw Settings, chosen by group name, and
        /// stores it in TestPlanSettings. For example, a plan in group Stress gets a StressSettings
        /// loaded from menu.Settings, and an unrecognised group falls back to dashboard settings.
        /// </summary>
        private async void EditDashboard_TestPlan_Settings(TestPlan menu)
        {
            try
            {
                switch (menu.GetGroupName())
                {
                    case "Dashboard":
                        DashboardSettings dashboardSettings = new DashboardSettings();
                        dashboardSettings.LoadSettings(menu.Settings);
                        menu.TestPlanSettings = dashboardSettings;
                        break;
                    case "Report":
                        ReportSettings reportSettings = new ReportSettings();
                        reportSettings.LoadSettings(menu.Settings);
                        menu.TestPlanSettings = reportSettings;
                        break;
                    case "Upgrade":
                        UpgradeSettings upgradeSettings = new UpgradeSettings();
                        upgradeSettings.LoadSettings(menu.Settings);
                        menu.TestPlanSettings = upgradeSettings;
                        break;
                    case "Stress":
                        StressSettings stressSettings = new StressSettings();
                        stressSettings.LoadSettings(menu.Settings);
                        menu.TestPlanSettings = stressSettings;
                        break;
                    case "Catalog":
                        CatalogSettings catalogSettings = new CatalogSettings();
                        catalogSettings.LoadSettings(menu.Settings);
                        menu.TestPlanSettings = catalogSettings;
                        break;
                    case "PhysicalQuery":
                        PhysicalQuerySettings physicalquerySettings = new PhysicalQuerySettings();
                        physicalquerySettings.LoadSettings(menu.Settings);
                        menu.TestPlanSettings = physicalquerySettings;
                        break;
                    case "SubjectArea":
                        SubjectAreaSettings subjectareaSettings = new SubjectAreaSettings();
                        subjectareaSettings.LoadSettings(menu.Settings);
                        menu.TestPlanSettings = subjectareaSettings;
                        break;
                    case "Performance":
                        PerformanceSettings performanceSettings = new PerformanceSettings();
                        performanceSettings.LoadSettings(menu.Settings);
                        menu.TestPlanSettings = performanceSettings;
                        break;
                    case "Security":
                        SecuritySettings securitySettings = new SecuritySettings();
                        securitySettings.LoadSettings(menu.Settings);
                        menu.TestPlanSettings = securitySettings;
                        break;
                    case "DataCompare":
                        DataCompareSettings dataCompareSettings = new DataCompareSettings();
                        dataCompareSettings.LoadSettings(menu.Settings);
                        menu.TestPlanSettings = dataCompareSettings;
                        break;
                    default:
                        // Reuses the dashboardSettings variable declared in the Dashboard case,
                        // because a variable declared in one switch section is in scope across the
                        // whole switch.
                        dashboardSettings = new DashboardSettings();
                        dashboardSettings.LoadSettings(menu.Settings);
                        menu.TestPlanSettings = dashboardSettings;
                        break;
                }

                var preJson = JsonConvert.SerializeObject(menu); // Don't delete this part. This is required for Settings to converted from json properly
                preJson = preJson ?? "";
            }
            catch (Exception ex)
            {
                // Any failure while loading settings or serializing the plan is reported with
                // message 0xBIV442 and logged.
                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV442"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.WriteException(ex);
                }));
            }
        }

        /// <summary>
        /// Round-trips the model through JSON into a new BIModel and reads its DisplayName. For a
        /// null menu, SerializeObject gives the text null, deserialization returns null and reading
        /// DisplayName throws, which shows alert 0xBIV443 and logs the exception.
        /// </summary>
        private async void LoadBIModelHandler(BIModel menu)
        {
            try
            {
                var json = JsonConvert.SerializeObject(menu);
                json = json ?? "";
                BIModel toSendmodel = JsonConvert.DeserializeObject<BIModel>(json);
                var test = toSendmodel.DisplayName;
            }
            catch (Exception ex)
            {

                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV443"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.WriteException(ex);
                }));
            }
        }
    }
}
