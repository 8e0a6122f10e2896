/*
 * Adds pages to the plan and rebuilds page parameters. SelectPage first checks the connection
 * sessions, then lets the user pick Tableau items in a modal search window. It expands each pick
 * into its pages on a worker thread and appends them to PerformanceModel_Collection, then marks
 * the plan unsaved and writes it back to the step parameters. SelectPage raises busy state for
 * each phase and clears it in its finally block. ModelData_AssetTreeSelectedItemChanged rebuilds
 * the parameters of the page chosen in the asset tree.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.Lib.Models;
using Selvivik.TestPlans.Views;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using static Selvivik.Lib.NativeImports;

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        private async void SelectPage(object obj)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = true });
                // With no list given, CheckConnections checks every user of the plan's connection;
                // its result is not used here, so the search window opens either way.
                await CheckConnections();

                Is_BusyModel.SetBusyIndicator(true);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = true });

                RadWindow window_l = new RadWindow();
                window_l.Header = "Tableau Search";
                window_l.Height = 500;
                window_l.Width = 750;
                window_l.Owner = Application.Current.MainWindow;
                window_l.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window_l.ResizeMode = ResizeMode.NoResize;
                window_l.VerticalAlignment = VerticalAlignment.Top;

                TableauSearch searchView = new TableauSearch(TPType.Performance, this.BIModel, this.Settings.DefaultFormat);
                window_l.Content = searchView;
                // ShowDialog blocks until the search window closes, so Selected_List is read only
                // after the user has finished choosing.
                window_l.ShowDialog();

                Is_BusyModel.SetBusyIndicator(true, "Loading...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = true });

                PerformanceModelCollection collection = new PerformanceModelCollection();
                if (searchView.Selected_List.Count() > 0)
                    foreach (BIModel item in searchView.Selected_List)
                    {
                        // The chosen items are expanded one after another by
                        // TableauHelper.GetAllPages on a worker thread, and their pages are
                        // gathered into one collection.
                        PerformanceModelCollection temp = await Task.Run(() =>
                        {
                            return TableauHelper.GetAllPages(item);
                        });
                        collection.Add(temp);
                    }
                else
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                    });

                // When nothing was chosen, collection stays empty and only the error message
                // stored under that code is logged.
                if (collection != null && collection.Count > 0)
                {
                    Logger4Net.Write(LogLevel.Debug, string.Format("Found : {0} pages.", collection.Count));
                    try
                    {
                        PerformanceModel_Collection.Add(collection);

                        OnPropertyChanged(() => PerformanceModel_Collection);
                        Logger4Net.Write(LogLevel.Debug, string.Format("Added : {0} pages.", collection.Count));
                        // Verification runs only when AutoBenchmarkOrVerify is on, and it covers
                        // only the newly added pages.
                        if (Selvivik.Data.TreeModelData.Instance.AutoBenchmarkOrVerify)
                        {
                            OnPropertyChanged(() => PerformanceModel_Collection);
                            await Verify(collection.ToList(), false);
                        }
                        TestPlan_Details.Has_UnsavedData = true;
                        CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan_Details);
                        Logger4Net.Write(LogLevel.Debug, string.Format("Benchmarked : {0} pages.", collection.Count));

                        // ProcessResults runs on a worker thread after the plan has been marked
                        // unsaved and stored in the step.
                        await Task.Run(async () =>
                        {
                            await ProcessResults(CurrentResult);
                        });
                    }
                    catch (Exception ex)
                    {

                    }
                }
                else
                {
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString());

                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // DisableInnerLoader runs through the dispatcher, and the busy cursor is cleared
                // on every path, including failures swallowed above.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    DisableInnerLoader();
                });
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = false });

            }
        }

        private async void ModelData_AssetTreeSelectedItemChanged(CommonEventArgs e)
        {
            // Events carrying another plan's Id are ignored.
            if (((TestPlan)e.Plan).Id != TestPlan_Details.Id)
                return;
            try
            {
                int model_id = e.Id;
                // The first page whose TestCaseId equals the event Id is taken; when none matches,
                // nothing happens.
                var model = PerformanceModel_Collection.Where(r => r.TestCaseId == model_id).FirstOrDefault();
                if (model != null)
                {
                    // Is_New is set only around CreateParameterCollection; if that call throws,
                    // the catch logs the exception and the flag stays true.
                    model.Is_New = true;
                    await CreateParameterCollection(model);
                    model.Is_New = false;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
