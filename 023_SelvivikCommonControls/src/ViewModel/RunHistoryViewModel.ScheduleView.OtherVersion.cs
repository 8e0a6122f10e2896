/*
 * Loads every test plan's run history on a background thread and turns each run with a readable
 * start time into a half-hour schedule appointment. The shared
 * TreeModelData.Instance.RunHistoryData collection is first replaced with an empty one. Up to ten
 * test plans are then queried in parallel. Each appointment is built on a worker thread but added
 * to the collection through the application dispatcher. The busy indicator is also switched
 * through the dispatcher, and switching it off sits in a finally block, so it runs whether loading
 * succeeds or fails.
 */
using Selvivik.Entities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace Selvivik.CommonControls.ViewModel
{
    using Selvivik.Common.Behaviors;
    using Selvivik.Common.Controls;
    using Selvivik.Common.Events;
    using Selvivik.Common.Logging;
    using Selvivik.CommonControls.Model;
    using Selvivik.CommonControls.Model.Dashboard;
    using Selvivik.CommonControls.Model.PowerBI;
    using Selvivik.CommonControls.RunHistory;
    using Selvivik.Data;
    using Selvivik.Entities;
    
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Media;

    public partial class RunHistoryViewModel : SelvivikViewModelBase, IViewModel
    {

        /// <summary>
        /// Returns as soon as the worker thread is started; the appointments arrive afterwards, one
        /// dispatched add at a time.
        /// </summary>
        public void LoadScheduleViewData_old()
        {
            try
            {
                // Command wiring happens here on the caller's thread, before the worker thread
                // starts.
                InitializeCommandEvents();
                Thread th = null;
                ThreadStart ts = new ThreadStart(delegate
                {
                    try
                    {
                        ApplicationDispatcher.Instance.Dispatch(delegate
                        {
                            // UI-bound state is changed only through the dispatcher, because this
                            // delegate runs on the worker thread.
                            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                        });
                        // A fresh collection on each load, so appointments from an earlier load
                        // are dropped rather than duplicated; the property-changed call lets
                        // bindings pick up the new instance.
                        TreeModelData.Instance.RunHistoryData = new ObservableCollection<RunHistoryAppointment>();
                        OnPropertyChanged(() => TreeModelData.Instance.RunHistoryData);
                        var data = TreeModelData.Instance.TestPlanCollection;
                        // Flattens the children of each top-level entry in the test plan
                        // collection; only these children become appointments.
                        var testPlanModels = new TestPlan_Collection(data.SelectMany(r => r.Children).AsEnumerable());
                        int counter = 0;
                        // At most ten history queries run at once, and ForEach returns only after
                        // every plan has been processed, so the finally below runs after the last
                        // one.
                        ParallelOptions parallelOptions = new ParallelOptions() { MaxDegreeOfParallelism = 10 };
                        Parallel.ForEach(testPlanModels, parallelOptions, delegate (TestPlan tp, ParallelLoopState state)
                        {
                            var items = HistoryModel.Instance.LoadRunHistoryByTestPlanId(tp.Id);

                            counter += items.history.Count;
                            if (items != null && items.history.Count > 0)
                            {
                                // Runs with an empty start text are skipped before any parsing.
                                foreach (var item in items.history.Where(s => s.DateTimeStart != ""))
                                {
                                    try
                                    {
                                        if (tp != null)
                                        {
                                            DateTime temp;
                                            // Start texts that don't parse as a date are skipped
                                            // silently; only parsed ones become appointments.
                                            if (DateTime.TryParse(item.DateTimeStart, out temp))
                                            {
                                                // The plan group defaults to Dashboard. A task name
                                                // picks its own group only when the plan also has a
                                                // BIModel. For example, TaskName PowerBIStress with
                                                // a BIModel gives PowerBIStress, but without one it
                                                // stays Dashboard. SSASValidation maps to Dashboard
                                                // as well, and any other task name keeps the
                                                // default.
                                                var planGroup = TPType.Dashboard.ToString();
                                                if (tp.TaskName == TPHistType.SSASValidation.ToString() && tp.BIModel != null)
                                                {
                                                    planGroup = TPType.Dashboard.ToString();
                                                }
                                                else if (tp.TaskName == TPHistType.PowerBIStress.ToString() && tp.BIModel != null)
                                                {
                                                    planGroup = TPType.PowerBIStress.ToString();
                                                }

                                                else if (tp.TaskName == TPHistType.PowerBIUsage.ToString() && tp.BIModel != null)
                                                {
                                                    planGroup = TPType.PowerBIUsage.ToString();
                                                }
                                                else if (tp.TaskName == TPHistType.PowerBIValidation.ToString() && tp.BIModel != null)
                                                {
                                                    planGroup = TPType.PowerBIValidation.ToString();
                                                }
                                                else if (tp.TaskName == TPHistType.PowerBICompatibility.ToString() && tp.BIModel != null)
                                                {
                                                    planGroup = TPType.PowerBICompatibility.ToString();
                                                }
                                                else if (tp.TaskName == TPHistType.PowerBIComparison.ToString() && tp.BIModel != null)
                                                {
                                                    planGroup = TPType.PowerBIComparison.ToString();
                                                }
                                                else if (tp.TaskName == TPHistType.PowerBIDependency.ToString() && tp.BIModel != null)
                                                {
                                                    planGroup = TPType.PowerBIDependency.ToString();
                                                }
                                                else if (tp.TaskName == TPHistType.PowerBIEntToUser.ToString() && tp.BIModel != null)
                                                {
                                                    planGroup = TPType.PowerBIEntToUser.ToString();
                                                }
                                                else if (tp.TaskName == TPHistType.PowerBIDevOps.ToString() && tp.BIModel != null)
                                                {
                                                    planGroup = TPType.PowerBIDevOps.ToString();
                                                }
                                                else if (tp.TaskName == TPHistType.PowerBIReportConversion.ToString() && tp.BIModel != null)
                                                {
                                                    planGroup = TPType.PowerBIReportConversion.ToString();
                                                }
                                                else if (tp.TaskName == TPHistType.JMeter.ToString() && tp.BIModel != null)
                                                {
                                                    planGroup = TPType.JMeter.ToString();
                                                }

                                                // Each appointment spans 30 minutes from the parsed
                                                // start. For a plan named Sales with run id 7, the
                                                // subject reads Sales(7)-- followed by the raw start
                                                // text. A run id that isn't an integer makes
                                                // int.Parse throw; the catch below logs it and skips
                                                // only that run.
                                                RunHistoryAppointment Custom_app = new RunHistoryAppointment
                                                {
                                                    Start = DateTime.Parse(item.DateTimeStart),
                                                    End = DateTime.Parse(item.DateTimeStart).AddMinutes(30),
                                                    Subject = tp.Name + "(" + item.RunId + ")--" + item.DateTimeStart,
                                                    PlanName = tp.Name,
                                                    PlanGroup = planGroup.ToString(),
                                                    LecturePart = tp.Name + "," + planGroup.ToString(),
                                                    BackgroundBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0x16, 0xab, 0xa9)),
                                                    PathData = "",
                                                    TP_Plan = tp,
                                                    RunHistory_Id = int.Parse(item.RunId),
                                                    RunHistory_TP_Id = item.TP_Id
                                                };
                                                // The plan group doubles as the resource name, with
                                                // resource type TestPlan, so appointments of one
                                                // group share one resource in the schedule view.
                                                Custom_app.Resources.Add(new Resource()
                                                {
                                                    DisplayName = planGroup,
                                                    ResourceName = planGroup,
                                                    ResourceType = "TestPlan"
                                                });
                                                // The collection is bound to the UI, so each add is
                                                // marshalled to the dispatcher instead of being made
                                                // from the parallel worker.
                                                ApplicationDispatcher.Instance.Dispatch((Action)delegate
                                                {
                                                    TreeModelData.Instance.RunHistoryData.Add(Custom_app);
                                                    OnPropertyChanged(() => TreeModelData.Instance.RunHistoryData);
                                                });
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure for one run is logged, and the loop moves on
                                        // to the next run of the same plan.
                                        Logger4Net.WriteException(ex);
                                    }
                                }
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        // A failure outside the per-run try, such as in a history query, ends the
                        // whole load and is logged with its message only.
                        Logger4Net.Write(LogLevel.Error, string.Format("schedule loading exception {0}", ex.Message));
                    }
                    finally
                    {
                        ApplicationDispatcher.Instance.Dispatch(delegate
                        {
                            Is_BusyModel.SetBusyIndicator(false);
                        });
                    }
                });
                // A background thread, so it doesn't keep the process alive if the application
                // closes mid-load.
                th = new Thread(ts) { IsBackground = true };
                th.Start();
            }
            catch (Exception ex)
            {
                // Only failures while setting up or starting the thread reach this catch; loading
                // errors are handled inside the thread.
                Logger4Net.WriteException(ex);
            }

        }
    }
}
