/*
 * Loads and maintains the plan's pages for this view model. IntializeData reads the plan, settings
 * and connection from the current step's parameters and saves a plan that has no Id yet. It then
 * loads the pages through AddDashboardsOrReports and writes the collection back to the step.
 * LoadDashboards reloads the pages later and replaces the list only when the reload is not
 * smaller. OnPlanIndexChanged writes an edited page description straight to the database.
 * IntializeData and LoadDashboards both clear the busy indicator and busy cursor in their finally
 * blocks.
 */
#region Namespaces.
using Selvivik.CommonControls.Model.Performance;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BIPerformance.Data;
using Selvivik.TestPlans.BIPerformance.Views;
using System;
using System.Linq;
using System.ComponentModel;
using System.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Selvivik.TestPlans.BIPerformance.ViewModel;
using Telerik.Windows.Data;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using Selvivik.CommonControls.Model;
using System.Threading;
using System.Windows.Interactivity;
using Selvivik.ArchitectedInterfaces;
using System.Windows.Controls.Primitives;
using Selvivik.CommonControls;
using Selvivik.Controls.Browser;
#endregion
namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    /// <summary>
    /// Represents VeiwModel class for Import screen control
    /// </summary>
    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Updates the description of the edited page.
        /// </summary>
        /// <param name="sender">Parent object.</param>
        /// <param name="e">Event arguments.</param>
        protected override void OnPlanIndexChanged(object sender, CommonEventArgs e)
        {
            try
            {
                // Only events for this plan that have the description flag set and a non-null Tag
                // are applied; Tag holds the new description text.
                if (((TestPlan)e.Plan).Id == TestPlan_Details.Id)
                {
                    if (e.Is_description && e.Tag != null)
                    {
                        // The page is found by PerformanceModelID; when none matches, model is
                        // null, the next line throws and the catch below logs it.
                        PerformanceModel model = PerformanceModel_Collection.Where(p => p.PerformanceModelID == e.Id).FirstOrDefault();
                        model.Description = e.Tag.ToString().Trim();
                        model.IsDirty = true;
                        // The edited page is written for this plan and connection at once, not
                        // deferred to a later save.
                        DBHelper.UpdatePages(TestPlan_Details, BIModel, model);
                        OnPropertyChanged(() => PerformanceModel_Collection);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// listens for messages for Load Dashboard/Explorations .
        /// </summary>
        /// <param name="sender">Parent object.</param>
        /// <param name="e">Event arguments.</param>
        internal async void IntializeData(object sender, CommonEventArgs e)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");

                //Disable Plan Menu irrespective of Load Status.
                TestPlan data = TestPlan_Details;
                // The incoming args are replaced, so this busy event carries the plan held before
                // the step parameters are read, while the finally block reports the newly read
                // plan.
                e = new CommonEventArgs();
                e.Data = TestPlan_Details;
                e.IsBusy = true;
                EventsHandler.RaiseOnBusyCursorChanged(data, e);

                if (CurrentStep != null && CurrentStep.Parameters != null)
                {
                    // Both properties are read from the same parameter, so they refer to the same
                    // TestPlan object.
                    Test_Plan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                    TestPlan_Details = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                    try
                    {
                        // Settings stored in the step as a string are loaded into Settings; when
                        // none are stored, the current Settings object is put into the step
                        // instead.
                        if (CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings) != null)
                        {
                            Settings.LoadSettings(CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings).ToString());
                        }
                        else CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Settings);

                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                    // A plan with Id 0 is saved through SaveTestPlanData before its pages are
                    // loaded.
                    if (Test_Plan.Id == 0)
                    {
                        if (Test_Plan.IsNew && Test_Plan.BIModel.BI_Type.softwareType == BISoftware.Windows_Client)
                        {
                            // For a new Windows client plan, the default format becomes the first
                            // export extension other than "default", ignoring case; e.g.
                            // ["Default", "pdf"] gives "pdf", and a list holding only "default"
                            // gives null.
                            Settings.DefaultFormat = TreeModelData.Instance.Export_Format_collection.Where(f => f.Extension.ToLower() != "default").Select(f => f.Extension).FirstOrDefault();                   
                        }
                        SaveTestPlanData();
                    }
                    // A fresh cancellation source and an empty collection are set before loading,
                    // so VerifyCancellationToken starts out false and no earlier pages remain.
                    Task_Canceller = new CancellationTokenSource();
                    PerformanceModel_Collection = new PerformanceModelCollection();
                    BIModel = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser) as BIModel;
                    // The pages are loaded and assigned on a worker thread, so the property's
                    // change notification is raised from that thread.
                    await Task.Run(async () => { PerformanceModel_Collection = await AddDashboardsOrReports(BIModel); });

                    CurrentStep.Parameters.SetParameterValue(ConstantNames.performanceModel_Collection, PerformanceModel_Collection);
                    // Outside server mode the menu is switched to Home for this plan once loading
                    // ends.
                    if (!GlobalSharedData.Instance.IsServer)
                        EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs
                        {
                            Tag = "Home",
                            Data = TestPlan_Details
                        });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);

                //Enable Plan Menu irrespective of Load Status.
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs() { Data = TestPlan_Details, IsBusy = false });
            }
        }

        internal async void LoadDashboards()
        {
            // While a load is in progress, the user is told to wait and nothing is reloaded; in
            // server mode the busy flag is ignored and the reload goes ahead. This early return
            // leaves the busy state unchanged.
            if (Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                    {
                        Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Please wait, The test plan is loading. Once loaded, you can proceed with loading pages again." },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                });
                return;
            }
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            try
            {
                PerformanceModelCollection performanceModel_Collection = new PerformanceModelCollection();
                // The reload runs on a worker thread, where .Result waits for
                // AddDashboardsOrReports to finish.
                performanceModel_Collection = await Task.Run(() => AddDashboardsOrReports(BIModel).Result);

                // A reload with fewer pages than are shown is refused and the current list is
                // kept; e.g. with 12 shown, loading 10 gives the alert, while loading 12 or 15
                // replaces the list.
                if (PerformanceModel_Collection.Count > performanceModel_Collection.Count)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>  Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                    {
                        Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Please refresh the webi and try loading again." },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    }));
                    return;
                }
                // The old collection is emptied before the property points at the new one, and the
                // setter raises the change notification.
                PerformanceModel_Collection.Clear();
                PerformanceModel_Collection = performanceModel_Collection;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                // The stack trace is logged again as a separate Error entry after the exception
                // itself.
                Logger4Net.Write(LogLevel.Error, ex.StackTrace);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);

                //Enable Plan Menu irrespective of Load Status.
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs() { Data = TestPlan_Details, IsBusy = false });
            }

        }
    }
}
