/*
 * Loads reports picked in a modal search dialog into this view model's report collection and saves
 * them, and applies description, disposition and clone events to the open test plan.
 * GetReportsFromDatabase checks the BI model's connection, shows the dialog, builds and saves one
 * collection per selected report on a worker thread, and publishes the result on the dispatcher.
 * It can then run benchmarks and wait for them, saves once more and marks the plan as having
 * unsaved data. UpdateReport and CloneReport act only when the event's plan is this view model's
 * plan and the selected tab shows a plan of the same name. All three methods log exceptions
 * instead of rethrowing them.
 */
using Selvivik.CommonControls.Model.Report;
using EStatus = Selvivik.CommonControls.Model.Report.EStatus;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using Newtonsoft.Json;
using Microsoft.Win32;
using System.Windows.Controls;
using Selvivik.ArchitectedInterfaces;
using BusinessObjects.DSWS.Session;
using Microsoft.CSharp.RuntimeBinder;
using Selvivik.Common.Helper;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Selvivik.CommonControls;
using System.Data;
using Selvivik.TestPlans.Views;
using System.Windows.Controls.Primitives;
using System.Security.Cryptography;

namespace Selvivik.TestPlans.ViewModel
{
    using Task = System.Threading.Tasks.Task;

    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Being async void, callers cannot await this method, so every failure is caught and
        /// logged here, and the finally block clears the busy indicator on the dispatcher whichever
        /// way the method ends.
        /// </summary>
        public async void GetReportsFromDatabase()
        {
            try
            {
                // The connection check takes a list, so the single BIModel is wrapped in a
                // one-element list.
                var Report_List = new List<BIModel>() { BIModel };
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                await CheckConnections(Report_List);

                Is_BusyModel.SetBusyIndicator(true, "Loading ...");

                RadWindow rad = new RadWindow();
                rad.Header = "Tableau Search";
                rad.Height = 500;
                rad.Width = 750;
                rad.Owner = Application.Current.MainWindow;
                rad.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                rad.ResizeMode = ResizeMode.NoResize;
                rad.VerticalAlignment = VerticalAlignment.Top;

                TableauSearch tableausearch = new TableauSearch(TPType.Report, BIModel, "DATA");
                rad.Content = tableausearch;
                // ShowDialog blocks until the dialog closes, so Selected_List is read only after
                // the user has finished choosing.
                rad.ShowDialog();

                Is_BusyModel.SetBusyIndicator(true, "Loading...");

                var _collection = new ReportModelCollection();
                // With nothing selected, _collection stays empty, yet it still replaces
                // ReportModelCollection and is saved below.
                if (tableausearch.Selected_List.Count() > 0)
                {
                    foreach (var Selected_Report in tableausearch.Selected_List)
                    {
                        // Each selected report is built and saved on a worker thread, but every
                        // run is awaited before the next begins, so reports are handled one at a
                        // time in selection order.
                        ReportModelCollection collection = await Task.Run(async () =>
                        {
                            var report_collection = await AddReportsToCollection(Selected_Report);
                            await SaveReportsCollection(report_collection.ToList());
                            return report_collection;
                        });
                        _collection.Add(collection);
                    }
                }

                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    // The property is set and its change raised through the dispatcher so that
                    // bound controls are updated on the UI thread.
                    ReportModelCollection = _collection;
                    OnPropertyChanged("ReportModelCollection");
                });

                // bm_timer runs from the start of benchmarking until the status wait below has
                // finished.
                if (TreeModelData.Instance.AutoBenchmarkOrVerify)
                {
                    bm_timer.Start();
                    await BenchmarkSelectedModels(_collection.ToList(), true);
                    Is_BusyModel.SetBusyIndicator(true, "Saving ...");
                    Logger4Net.Write(LogLevel.Info, "Completed benchmark for all Reports");
                    // Waits until no report is left in Normal status, polling every five seconds.
                    // Failed is a final status, so a failed report does not hold the wait. If any
                    // report stays Normal, this loop never ends and the busy indicator is never
                    // cleared.
                    int count = _collection.ToList().Where(r => r.final_status == EStatus.Normal).Count();
                    await Task.Run(() =>
                    {
                        while (count > 0)
                        {
                            Thread.Sleep(5000);
                            count = _collection.ToList().Where(r => r.final_status == EStatus.Normal).Count();
                        }
                    });
                    bm_timer.Stop();
                }
                // On a server the save is started without being awaited, so Has_UnsavedData is set
                // while it may still be running; otherwise the save is awaited on a worker thread.
                if (GlobalSharedData.Instance.IsServer)
                    SaveReportsCollection(_collection.ToList());
                else
                    await Task.Run(async () => await SaveReportsCollection(_collection.ToList()));
                TestPlan.Has_UnsavedData = true;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(false));
            }

        }

        /// <summary>
        /// Is_description selects the target: true writes e.Tag as the description of the report
        /// with TestCaseId equal to e.Id, false writes it as the disposition of the run with
        /// TcRunId equal to e.Id. Each lookup tries the top level first, then the nested items
        /// through SelectMany.
        /// </summary>
        private async void UpdateReport(CommonEventArgs e)
        {
            try
            {
                var _plan = (TestPlan)e.Plan;
                var tab = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                if (_plan.Id == TestPlan.Id && tab != null && tab.TestPlan.Name == TestPlan.Name)
                {
                    if (e.Tag != null)
                    {
                        int model_id = e.Id;
                        if (e.Is_description)
                        {
                            var model = ReportModelCollection.Where(r => r.TestCaseId == model_id).FirstOrDefault();
                            if (model == null)
                                model = ReportModelCollection.SelectMany(r => r).Where(r => r.TestCaseId == model_id).FirstOrDefault();
                            // If neither level holds a match, model is null, this assignment
                            // throws, and the catch below logs the exception.
                            model.Description = e.Tag.ToString().Trim();
                            model.IsDirty = true;
                            // The description change is written to the database at once rather
                            // than waiting for a plan save.
                            DBHelper.UpdateReports(TestPlan, BIModel, model);
                            ApplicationDispatcher.Instance.Dispatch(() => OnModelDescriptionChanged());
                        }
                        else
                        {
                            var model = RunModelCollection.Where(r => r.TcRunId == model_id).FirstOrDefault();
                            if (model == null)
                                model = RunModelCollection.SelectMany(r => r).Where(r => r.TcRunId == model_id).FirstOrDefault();
                            model.Disposition = e.Tag.ToString().Trim();
                            DBHelper.UpdateTestCaseRun(model, BIModel, TestPlan);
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

        /// <summary>
        /// Looks up the report by TestCaseId at the top level only, so a nested report is never
        /// matched. Is_New stays true only while CreateParameterCollection runs; if that call
        /// throws, the reset is skipped and the flag remains true.
        /// </summary>
        private async void CloneReport(CommonEventArgs e)
        {
            try
            {
                var _plan = (TestPlan)e.Plan;
                var tab = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                if (_plan.Id == TestPlan.Id && tab != null && tab.TestPlan.Name == TestPlan.Name)
                {
                    int model_id = e.Id;
                    var model = ReportModelCollection.Where(r => r.TestCaseId == model_id).FirstOrDefault();
                    if (model != null)
                    {
                        model.Is_New = true;
                        await CreateParameterCollection(model);
                        model.Is_New = false;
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
