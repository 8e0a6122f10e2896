/*
 * Validates the items checked one level below the selected tree node, then refreshes the report
 * tree. Set_ValidationReport collects the checked items. It stops with an alert when there are
 * none, or when the user declines the confirmation. Otherwise it validates each item's children in
 * parallel, up to a limit set by SaveRecordsInParallel, then passes the list to
 * DBHelper.Drop_Report_Json. Finally it drops workspace groups left without children and rebuilds
 * the first report tree node. Every exit, including errors, clears the busy indicator and raises
 * the busy-cursor event.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.Providers;
using Selvivik.Controls.HeadlessBrowser;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.Lib.Helpers;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.PowerBIRTP.Views;
using Selvivik.TestPlans.ProviderEngine.BIModel.Helpers;
using Selvivik.TestPlans.ProviderEngine.PowerBI;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Application = System.Windows.Application;
using Selvivik.Controls.EdgeBrowser;
using Selvivik.ArchitectedInterfaces;
using Selvivik.TestPlans.ProviderEngine.BIModel;
using Selvivik.TestPlans.ProviderEngine;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class PowerBIReportPageViewModel : SchedulerViewModelBase, IViewModel
    {
        private void Set_ValidationReport()
        {
            try
            {
                // Starts empty, so a selected Visual node, or any type the switch does not list,
                // falls through to the no-selection alert below.
                List<PBITestCaseBase> reportLevelObjectsList = new List<PBITestCaseBase>();
                switch (PBI_selected.ModelType)
                {
                    case BIModelType.Report:
                        // A report or workspace node validates its checked reports of either
                        // report kind from ReportCollection; both cases pick the same list.
                        reportLevelObjectsList = ReportCollection.Where(r => (r.ModelType.Equals(BIModelType.ReportNative) || r.ModelType.Equals(BIModelType.ReportVisualization)) && r.IsSelected == true).ToList();
                        break;
                    case BIModelType.WorkSpace:
                        reportLevelObjectsList = ReportCollection.Where(r => (r.ModelType.Equals(BIModelType.ReportNative) || r.ModelType.Equals(BIModelType.ReportVisualization)) && r.IsSelected == true).ToList();
                        break;
                    case BIModelType.ReportNative:
                    case BIModelType.ReportVisualization:
                        // A report node validates its checked pages.
                        reportLevelObjectsList = PageCollection.Where(r => r.ModelType.Equals(BIModelType.ReportPage) && r.IsSelected == true).ToList();
                        break;
                    case BIModelType.ReportPage:
                        // On a page, tab index 0 takes the checked visuals from VisualCollection;
                        // any other tab takes them from VisualWithNoDataCollection.
                        if (ReportPageSelectedIndex == 0)
                        {
                            reportLevelObjectsList = VisualCollection.Where(r => r.ModelType.Equals(BIModelType.Visual) && r.IsSelected == true).ToList();
                        }
                        else
                        {
                            reportLevelObjectsList = VisualWithNoDataCollection.Where(r => r.ModelType.Equals(BIModelType.Visual) && r.IsSelected == true).ToList();
                        }
                        break;
                    case BIModelType.Visual:
                        break;
                }
                if (reportLevelObjectsList == null || reportLevelObjectsList.Count == 0)
                {
                    // Nothing to validate: on the UI dispatcher, shows an alert with message
                    // 0xBIV028 from the error-message collection, logs it and clears the busy
                    // indicator.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString());
                        BusyModel.SetBusyIndicator(false);
                    });
                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new Selvivik.Common.Events.CommonEventArgs() { Data = TestPlan, IsBusy = false });
                    // This return still runs the finally block, so the busy state is cleared a
                    // second time there.
                    return;
                }
                bool isConfirmed = false;
                // The confirmation is asked on the UI dispatcher, and its answer is read from the
                // captured isConfirmed right after; false, the initial value, stops the run.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    isConfirmed = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
                    Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
                });
                if (!isConfirmed)
                {
                    BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new Selvivik.Common.Events.CommonEventArgs() { Data = TestPlan, IsBusy = false });
                    return;
                }



                #region Save only checked ones in parallel mode
                int recordsInParallel = 0;
                // A missing or non-numeric setting leaves 0, which becomes one report at a time;
                // for example "4" validates up to four reports at once.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out recordsInParallel);

                var parallelSaveOptions = new ParallelOptions();
                parallelSaveOptions.MaxDegreeOfParallelism = (recordsInParallel == 0) ? 1 : recordsInParallel;
                // ForEach returns only after every report has been processed, so the JSON drop
                // below sees all results.
                Parallel.ForEach(reportLevelObjectsList, parallelSaveOptions, report =>
                {
                    // Validates only the report's checked children; when none is checked, all its
                    // children are validated, each with the plan's selected test entity.
                    var targetItems = report.GetIsSelectedChildren();
                    if(targetItems.Count() == 0)
                    {
                        targetItems = report.Children;
                    }
                    foreach (var sourceObject in targetItems)
                    {
                        DriverHelper.PerformValidation<PBITestCaseBase, PowerBITestEntityBase>(ProviderType.PowerBI, sourceObject as PBITestCaseBase, null, TestPlan, TestPlan.Template.SelectedTestEntity as PowerBITestEntityBase);
                    }
                });
                #endregion

                // Runs once, after the parallel loop, with the full list of validated items.
                DBHelper.Drop_Report_Json(reportLevelObjectsList, BIModel, TestPlan);


                #region clear old
                //Load Tree and rebind the tree
                var NonReportCategoryWorkSpaceItmes = WorkspaceCollection[0].Children.FindItem(p => p.Children).Where(r => !r.ModelType.Equals(BIModelType.Report) && r.ModelType.Equals(BIModelType.WorkSpace));

                var parallelSaveOptions1 = new ParallelOptions();
                parallelSaveOptions1.MaxDegreeOfParallelism = (recordsInParallel == 0) ? 1 : recordsInParallel;
                // Uses the same parallel limit. A workspace group with no children left is removed
                // from the root on the UI dispatcher, the header is cleared and the root becomes
                // the selection; any failure in that selection is ignored.
                Parallel.ForEach(NonReportCategoryWorkSpaceItmes.ToList(), parallelSaveOptions1, group =>
                {
                    {
                        if (group.Children.Count() == 0)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() => {
                                WorkspaceCollection[0].Children.Remove(group);
                            });

                            Header_Name = "";
                            try
                            {
                                PBI_selected = WorkspaceCollection[0];
                            }
                            catch
                            {

                            }
                        }
                    }
                });
                // The first report tree node is emptied and then refilled with every report of
                // either kind found anywhere below the root after the pruning.
                Report_Tree_Collection[0].Children = new PBITestCaseBaseCollection();
                Report_Tree_Collection[0].Children = new PBITestCaseBaseCollection(WorkspaceCollection[0].Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.ReportNative) || p.ModelType.Equals(BIModelType.ReportVisualization)));
                #endregion
            }
            catch
            {
                // Any exception from the steps above ends in an alert and a log entry with message
                // 0xBIV045; the exception itself is neither logged nor rethrown.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString());

                });
            }
            finally
            {
                // Runs on every exit, including the early returns and the catch, so the busy
                // indicator and busy cursor are released in all cases.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    BusyModel.SetBusyIndicator(false);
                });
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new Selvivik.Common.Events.CommonEventArgs() { Data = TestPlan, IsBusy = false });
            }
        }
    }
}
