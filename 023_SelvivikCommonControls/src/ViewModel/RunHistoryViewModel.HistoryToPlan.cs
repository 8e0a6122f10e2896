/*
 * Turns the stored run history of one test plan into schedule-view appointments.
 * Runhistory_list_to_plan counts the call, then compares the plan's TaskName with the name of each
 * TPHistType member in turn. When a name matches and BIModel is set, it asks HistoryModel.Instance
 * for that kind of history and builds one RunHistoryAppointment per record, each thirty minutes
 * long from the record's time. Records are loaded and appointments built on the calling thread,
 * but this method changes Schedule_Collection only through ApplicationDispatcher. Failures are
 * logged with Logger4Net at two levels, per record and per history list, and nothing is rethrown.
 */
#pragma warning disable 1591

namespace Selvivik.CommonControls.ViewModel
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.Remoting.Messaging;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media;
    using Selvivik.Entities;
    using Selvivik.Data;    
    using Selvivik.Common.Behaviors;
    using Selvivik.CommonControls.RunHistory;
    using Telerik.Windows.Controls;    
    using Telerik.Windows.Controls.ScheduleView;
    using Selvivik.CommonControls.Model.Dashboard;
    using Selvivik.CommonControls.Model.DataCompare;
    using Selvivik.CommonControls.Model.PowerBI;
    using Selvivik.CommonControls.Model.Report;
    using Selvivik.CommonControls.Model.Stress;
    using Selvivik.CommonControls.Model.Functional;
    using Selvivik.CommonControls.Model.Upgrade;
    using Selvivik.CommonControls.Model.Catalog;
    using Selvivik.CommonControls.Model.PhysicalQuery;
    using Selvivik.CommonControls.Model.SubjectArea;
    using Selvivik.CommonControls.Model.Performance;
    using Selvivik.CommonControls.Model.Security;
    using Selvivik.Common.Logging;

    public partial class RunHistoryViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Counts calls to Runhistory_list_to_plan. It is raised on every call before any TaskName
        /// test, so plans that match no kind, or whose BIModel is null, are counted too.
        /// </summary>
        private int handledPlanCount;

        /// <summary>
        /// Builds and queues the appointments for one plan. Its parameters have the shape of a
        /// Parallel.ForEach body that also receives a ParallelLoopState. tp_child must not be null,
        /// because its TaskName is read outside any try block and the resulting exception would
        /// reach the caller.
        /// </summary>
        public void Runhistory_list_to_plan(TestPlan tp_child, ParallelLoopState loopstate)
        {
            // Raised before any test, so the count tracks plans handled, not plans that produced
            // appointments.
            handledPlanCount++;

            // Each kind has its own if, not else-if, so every test runs on every call. The == on
            // strings is ordinal and case-sensitive, and a null TaskName matches nothing. BIModel
            // must be non-null because it is passed to the loader.
            if ((tp_child.TaskName == TPHistType.Dashboard.ToString()) && (tp_child.BIModel != null))
            {
                // The outer try covers the load call and the enumeration, including the cast in
                // the foreach, so any failure there skips the remaining records of this kind.
                try
                {
                    // AsEnumerable only changes the static type and returns its source as is. If
                    // the loader returns null, the foreach throws NullReferenceException, which
                    // the outer catch logs.
                    var run_history_list = HistoryModel.Instance.LoadDashboardRunHistory(tp_child, tp_child.BIModel).AsEnumerable();

                    // Naming the element type in the foreach casts each element. An element of
                    // another type throws InvalidCastException here, outside the inner try, which
                    // ends this list at that record.
                    foreach (DashboardRunHistory rh in run_history_list)
                    {
                        // The inner try holds the work for a single record, so one record that
                        // fails to convert is logged and the loop moves on to the next.
                        try
                        {
                            // A fresh Resource is made for every appointment. ResourceType is
                            // "TestPlan" in every kind, while DisplayName and ResourceName carry
                            // the kind; for dashboards that kind name is TestPlan itself.
                            Resource resource = new Resource
                            {
                                DisplayName = TPType.TestPlan.ToString(),
                                ResourceName = TPType.TestPlan.ToString(),
                                ResourceType = "TestPlan",

                            };

                            // One new appointment per history record. No state carries over
                            // between records apart from tp_child.
                            RunHistoryAppointment custom_app = new RunHistoryAppointment();
                            custom_app.Start = rh.Time;
                            // The length is fixed and not read from the record. For example, a run
                            // recorded at 14:00 gives an appointment ending at 14:30.
                            custom_app.End = rh.Time.AddMinutes(30);
                            // Subject is the plan name, the record Id in parentheses, two dashes,
                            // then the time formatted in the current culture. For a plan "Nightly"
                            // and Id 7 it starts "Nightly(7)--".
                            custom_app.Subject = tp_child.Name + "(" + rh.Id + ")--" + rh.Time.ToString();
                            custom_app.PlanName = tp_child.Name;
                            // Dashboard runs are grouped under the TestPlan name, the same text
                            // used for their resource.
                            custom_app.PlanGroup = TPType.TestPlan.ToString();
                            // LecturePart joins plan name and kind with a comma. With the plan
                            // "Nightly" this gives "Nightly,TestPlan".
                            custom_app.LecturePart = tp_child.Name + "," + TPType.TestPlan.ToString();
                            // The brush is created on the calling thread, possibly a worker
                            // thread, and is frozen so the UI thread can use it once the
                            // appointment reaches it.
                            custom_app.BackgroundBrush = new SolidColorBrush(Color.FromArgb(255, 22, 171, 169));
                            // Once frozen, any later attempt to change this brush throws
                            // InvalidOperationException; to recolour an appointment, assign a new
                            // brush instead.
                            custom_app.BackgroundBrush.Freeze();
                            custom_app.PathData = "";
                            // Every appointment from this call refers to the same tp_child object,
                            // not to a copy.
                            custom_app.TP_Plan = tp_child;
                            // The record's Id is stored on the appointment, so the appointment can
                            // be matched back to its run history row.
                            custom_app.RunHistory_Id = rh.Id;
                            // TP_Id is copied from the record itself, not from tp_child.
                            custom_app.RunHistory_TP_Id = rh.TP_Id;

                            // The resource is attached before dispatch, so the appointment is
                            // complete by the time it is handed over.
                            custom_app.Resources.Add(resource);

                            // Each iteration declares its own custom_app, so each lambda adds the
                            // appointment built in that iteration, even if the dispatcher runs it
                            // later. An exception thrown by the Dispatch call itself lands in the
                            // inner catch.
                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => { this.Schedule_Collection.Add(custom_app); });
                        }
                        catch (Exception ex_current_rh)
                        {
                            // The failure is logged and the loop continues with the next record.
                            // Appointments already dispatched stay in the schedule.
                            Logger4Net.WriteException(ex_current_rh);
                        }

                    }
                }
                catch (Exception ex)
                {
                    // Catches a failed load, a null list or a bad cast for the whole kind. Nothing
                    // is rethrown, so the caller cannot tell from this method that a load failed.
                    Logger4Net.WriteException(ex);
                }
            }

            // PowerBIReport is matched by its TPHistType name, just as the dashboard kind is.
            if ((tp_child.TaskName == TPHistType.PowerBIReport.ToString()) && (tp_child.BIModel != null))
            {
                try
                {
                    // The same loader is called again in the PowerBIStress test further down. The
                    // two kinds differ only in the labels put on the appointments.
                    var run_history_list = HistoryModel.Instance.LoadPBIRunHistory(tp_child, tp_child.BIModel).AsEnumerable();


                    // Elements are cast to PBITestCaseRunHistory; an element of another type ends
                    // this list through the outer catch.
                    foreach (PBITestCaseRunHistory rh in run_history_list)
                    {
                        try
                        {
                            // The resource carries the PowerBIReport name, while the plan group
                            // below is Report.
                            Resource resource = new Resource
                            {
                                DisplayName = TPType.PowerBIReport.ToString(),
                                ResourceName = TPType.PowerBIReport.ToString(),
                                ResourceType = "TestPlan",

                            };

                            RunHistoryAppointment custom_app = new RunHistoryAppointment();
                            // As in every kind, the record time becomes the start and the end is
                            // thirty minutes later.
                            custom_app.Start = rh.Time;
                            custom_app.End = rh.Time.AddMinutes(30);
                            custom_app.Subject = tp_child.Name + "(" + rh.Id + ")--" + rh.Time.ToString();
                            custom_app.PlanName = tp_child.Name;
                            // Uses the Report group, the same group as the BIReport kind, so both
                            // kinds of report fall into one group while their resources stay
                            // apart.
                            custom_app.PlanGroup = TPType.Report.ToString();
                            custom_app.LecturePart = tp_child.Name + "," + TPType.PowerBIReport.ToString();
                            // The hex string is parsed by a new BrushConverter for each record.
                            // ConvertFrom returns object, and a "#rrggbb" string yields a
                            // SolidColorBrush, which makes the cast valid.
                            custom_app.BackgroundBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#ff9900");
                            // Frozen right after conversion, for the same thread reason as the
                            // brush in the dashboard code above.
                            custom_app.BackgroundBrush.Freeze();
                            custom_app.PathData = "";
                            custom_app.TP_Plan = tp_child;
                            custom_app.RunHistory_Id = rh.Id;
                            custom_app.RunHistory_TP_Id = rh.TP_Id;


                            // Attached before dispatch, as in the dashboard code.
                            custom_app.Resources.Add(resource);

                            // Queued through the dispatcher, like every other appointment in this
                            // method.
                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => { this.Schedule_Collection.Add(custom_app); });
                        }
                        catch (Exception ex_current_rh)
                        {
                            // Logs the failure for this record only; the next PBI record is still
                            // processed.
                            Logger4Net.WriteException(ex_current_rh);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logs a failed PBI load or enumeration; the later kind tests still run.
                    Logger4Net.WriteException(ex);
                }
            }

            // BIReport in TPHistType maps to the Report name in TPType for every label.
            if ((tp_child.TaskName == TPHistType.BIReport.ToString()) && (tp_child.BIModel != null))
            {
                try
                {
                    // LoadReportRunHistory is given the plan and its BIModel, the same argument
                    // pair every loader here receives.
                    var run_history_list = HistoryModel.Instance.LoadReportRunHistory(tp_child, tp_child.BIModel).AsEnumerable();

                    // Each element must be a ReportRunHistory for the cast to succeed.
                    foreach (ReportRunHistory rh in run_history_list)
                    {
                        try
                        {
                            Resource resource = new Resource
                            {
                                DisplayName = TPType.Report.ToString(),
                                ResourceName = TPType.Report.ToString(),
                                ResourceType = "TestPlan",

                            };

                            RunHistoryAppointment custom_app = new RunHistoryAppointment();
                            custom_app.Start = rh.Time;
                            custom_app.End = rh.Time.AddMinutes(30);
                            custom_app.Subject = tp_child.Name + "(" + rh.Id + ")--" + rh.Time.ToString();
                            custom_app.PlanName = tp_child.Name;
                            // Report is the group name, shared with the PowerBIReport
                            // appointments.
                            custom_app.PlanGroup = TPType.Report.ToString();
                            custom_app.LecturePart = tp_child.Name + "," + TPType.Report.ToString();
                            // ARGB with alpha 255, so fully opaque. It is the same colour as the
                            // dashboard appointments.
                            custom_app.BackgroundBrush = new SolidColorBrush(Color.FromArgb(255, 22, 171, 169));
                            custom_app.BackgroundBrush.Freeze();
                            custom_app.PathData = "";
                            custom_app.TP_Plan = tp_child;
                            custom_app.RunHistory_Id = rh.Id;
                            custom_app.RunHistory_TP_Id = rh.TP_Id;

                            custom_app.Resources.Add(resource);
                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => { this.Schedule_Collection.Add(custom_app); });
                        }
                        catch (Exception ex_current_rh)
                        {
                            // The failure is logged and the remaining report records are still
                            // processed.
                            Logger4Net.WriteException(ex_current_rh);
                        }

                    }
                }
                catch (Exception ex)
                {
                    // A failed report load is logged; control falls through to the BIUpgrade test.
                    Logger4Net.WriteException(ex);
                }
            }

            // The TPHistType member is BIUpgrade, but the labels use the TPType member Upgrade.
            if ((tp_child.TaskName == TPHistType.BIUpgrade.ToString()) && (tp_child.BIModel != null))
            {
                try
                {
                    // Upgrade records come back as UpgradeRunHistoryModel, cast element by element
                    // in the foreach.
                    var run_history_list = HistoryModel.Instance.LoadUpgradeRunHistory(tp_child, tp_child.BIModel).AsEnumerable();

                    foreach (UpgradeRunHistoryModel rh in run_history_list)
                    {
                        try
                        {
                            Resource resource = new Resource
                            {
                                DisplayName = TPType.Upgrade.ToString(),
                                ResourceName = TPType.Upgrade.ToString(),
                                ResourceType = "TestPlan",

                            };

                            RunHistoryAppointment custom_app = new RunHistoryAppointment();
                            custom_app.Start = rh.Time;
                            custom_app.End = rh.Time.AddMinutes(30);
                            custom_app.Subject = tp_child.Name + "(" + rh.Id + ")--" + rh.Time.ToString();
                            custom_app.PlanName = tp_child.Name;
                            // Upgrade runs get their own group, named the same as their resource.
                            custom_app.PlanGroup = TPType.Upgrade.ToString();
                            custom_app.LecturePart = tp_child.Name + "," + TPType.Upgrade.ToString();
                            custom_app.BackgroundBrush = new SolidColorBrush(Color.FromArgb(255, 22, 171, 169));
                            custom_app.BackgroundBrush.Freeze();
                            custom_app.PathData = ""; 
                            custom_app.TP_Plan = tp_child;
                            custom_app.RunHistory_Id = rh.Id;
                            custom_app.RunHistory_TP_Id = rh.TP_Id;

                            // Attached before dispatch, as in the other kinds.
                            custom_app.Resources.Add(resource);
                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => { this.Schedule_Collection.Add(custom_app); });
                        }
                        catch (Exception ex_current_rh)
                        {
                            // Per-record failure: logged, then the loop goes on with the next
                            // upgrade record.
                            Logger4Net.WriteException(ex_current_rh);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Per-list failure for upgrade history, logged and not rethrown.
                    Logger4Net.WriteException(ex);
                }
            }

            // BIStressTesting maps to the TPType member Stress for the resource, group and label.
            if ((tp_child.TaskName == TPHistType.BIStressTesting.ToString()) && (tp_child.BIModel != null))
            {
                try
                {
                    // Stress records are read with LoadStressRunHistory and cast to
                    // StressTestRunHistory.
                    var run_history_list = HistoryModel.Instance.LoadStressRunHistory(tp_child, tp_child.BIModel).AsEnumerable();

                    foreach (StressTestRunHistory rh in run_history_list)
                    {
                        try
                        {
                            Resource resource = new Resource
                            {
                                DisplayName = TPType.Stress.ToString(),
                                ResourceName = TPType.Stress.ToString(),
                                ResourceType = "TestPlan",

                            };

                            RunHistoryAppointment custom_app = new RunHistoryAppointment();
                            custom_app.Start = rh.Time;
                            custom_app.End = rh.Time.AddMinutes(30);
                            // Concatenation calls ToString on rh.Time implicitly, so this Subject
                            // has the same text as in the kinds that call ToString explicitly.
                            custom_app.Subject = tp_child.Name + "(" + rh.Id + ")--" + rh.Time;
                            custom_app.PlanName = tp_child.Name;
                            // Stress runs form their own group, named Stress.
                            custom_app.PlanGroup = TPType.Stress.ToString();
                            custom_app.LecturePart = tp_child.Name + "," + TPType.Stress.ToString();
                            custom_app.BackgroundBrush = new SolidColorBrush(Color.FromArgb(255, 22, 171, 169));
                            custom_app.BackgroundBrush.Freeze();
                            custom_app.PathData = "";
                            custom_app.TP_Plan = tp_child;
                            custom_app.RunHistory_Id = rh.Id;
                            custom_app.RunHistory_TP_Id = rh.TP_Id;

                            custom_app.Resources.Add(resource);
                            // The appointment is added through the dispatcher, after its resource
                            // has been attached.
                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => { this.Schedule_Collection.Add(custom_app); });
                        }
                        catch (Exception ex_current_rh)
                        {
                            // One failing stress record is logged and skipped.
                            Logger4Net.WriteException(ex_current_rh);
                        }

                    }
                }
                catch (Exception ex)
                {
                    // A failed stress load is logged; the caller is not told.
                    Logger4Net.WriteException(ex);
                }
            }

            // BICrossEnvironment maps to the Catalog names, and its history comes from
            // LoadCatalogRunHistory.
            if ((tp_child.TaskName == TPHistType.BICrossEnvironment.ToString()) && (tp_child.BIModel != null))
            {
                try
                {
                    var run_history_list = HistoryModel.Instance.LoadCatalogRunHistory(tp_child, tp_child.BIModel).AsEnumerable();


                    // Each element is cast to EnvRunHistory.
                    foreach (EnvRunHistory rh in run_history_list)
                    {
                        try
                        {
                            Resource resource = new Resource
                            {
                                DisplayName = TPType.Catalog.ToString(),
                                ResourceName = TPType.Catalog.ToString(),
                                ResourceType = "TestPlan",

                            };

                            RunHistoryAppointment custom_app = new RunHistoryAppointment();
                            custom_app.Start = rh.Time;
                            custom_app.End = rh.Time.AddMinutes(30);
                            custom_app.Subject = tp_child.Name + "(" + rh.Id + ")--" + rh.Time.ToString();
                            custom_app.PlanName = tp_child.Name;
                            // Appointments of this kind are grouped under Catalog, not under the
                            // TPHistType name.
                            custom_app.PlanGroup = TPType.Catalog.ToString();
                            custom_app.LecturePart = tp_child.Name + "," + TPType.Catalog.ToString();
                            custom_app.BackgroundBrush = new SolidColorBrush(Color.FromArgb(255, 22, 171, 169));
                            custom_app.BackgroundBrush.Freeze();
                            custom_app.PathData = ""; 
                            custom_app.TP_Plan = tp_child;
                            custom_app.RunHistory_Id = rh.Id;
                            custom_app.RunHistory_TP_Id = rh.TP_Id;

                            custom_app.Resources.Add(resource);

                            // Added through the dispatcher, like every other appointment.
                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => { this.Schedule_Collection.Add(custom_app); });
                        }
                        catch (Exception ex_current_rh)
                        {
                            // A failing catalog record is logged and the loop moves on.
                            Logger4Net.WriteException(ex_current_rh);
                        }

                    }
                }
                catch (Exception ex)
                {
                    // A failed catalog load is logged; control falls through to the
                    // BIPhysicalQuery test.
                    Logger4Net.WriteException(ex);
                }
            }

            // BIPhysicalQuery maps to the TPType member PhysicalQuery.
            if ((tp_child.TaskName == TPHistType.BIPhysicalQuery.ToString()) && (tp_child.BIModel != null))
            {
                try
                {
                    // LoadPhyQueryRunHistory supplies PhysicalQueryHistoryModel records.
                    var run_history_list = HistoryModel.Instance.LoadPhyQueryRunHistory(tp_child, tp_child.BIModel).AsEnumerable();

                    foreach (PhysicalQueryHistoryModel rh in run_history_list)
                    {
                        try
                        {
                            Resource resource = new Resource
                            {
                                DisplayName = TPType.PhysicalQuery.ToString(),
                                ResourceName = TPType.PhysicalQuery.ToString(),
                                ResourceType = "TestPlan",
                            };

                            RunHistoryAppointment custom_app = new RunHistoryAppointment();
                            custom_app.Start = rh.Time;
                            custom_app.End = rh.Time.AddMinutes(30);
                            custom_app.Subject = tp_child.Name + "(" + rh.Id + ")--" + rh.Time.ToString();
                            custom_app.PlanName = tp_child.Name;
                            // PhysicalQuery is used as both group and resource name.
                            custom_app.PlanGroup = TPType.PhysicalQuery.ToString();
                            custom_app.LecturePart = tp_child.Name + "," + TPType.PhysicalQuery.ToString();
                            custom_app.BackgroundBrush = new SolidColorBrush(Color.FromArgb(255, 22, 171, 169));
                            custom_app.BackgroundBrush.Freeze();
                            custom_app.PathData = "";
                            custom_app.TP_Plan = tp_child;
                            custom_app.RunHistory_Id = rh.Id;
                            custom_app.RunHistory_TP_Id = rh.TP_Id;

                            custom_app.Resources.Add(resource);

                            // Dispatched one appointment at a time, in the order the records are
                            // enumerated.
                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => { this.Schedule_Collection.Add(custom_app); });
                        }
                        catch (Exception ex_current_rh)
                        {
                            // A failing physical-query record is logged and skipped.
                            Logger4Net.WriteException(ex_current_rh);
                        }

                    }
                }
                catch (Exception ex)
                {
                    // Failure of the whole physical-query list is logged, not rethrown.
                    Logger4Net.WriteException(ex);
                }
            }

            // SubjectArea has the same member name in TPHistType and TPType.
            if ((tp_child.TaskName == TPHistType.SubjectArea.ToString()) && (tp_child.BIModel != null))
            {
                try
                {
                    // Records come from LoadSubjectAreaRunHistory as SubjectAreaHistoryItem.
                    var run_history_list = HistoryModel.Instance.LoadSubjectAreaRunHistory(tp_child, tp_child.BIModel).AsEnumerable();

                    foreach (SubjectAreaHistoryItem rh in run_history_list)
                    {
                        try
                        {
                            Resource resource = new Resource
                            {
                                DisplayName = TPType.SubjectArea.ToString(),
                                ResourceName = TPType.SubjectArea.ToString(),
                                ResourceType = "TestPlan",
                            };

                            RunHistoryAppointment custom_app = new RunHistoryAppointment();
                            custom_app.Start = rh.Time;
                            custom_app.End = rh.Time.AddMinutes(30);
                            custom_app.Subject = tp_child.Name + "(" + rh.Id + ")--" + rh.Time.ToString();
                            custom_app.PlanName = tp_child.Name;
                            // Subject-area runs are grouped under SubjectArea.
                            custom_app.PlanGroup = TPType.SubjectArea.ToString();
                            custom_app.LecturePart = tp_child.Name + "," + TPType.SubjectArea.ToString();
                            custom_app.BackgroundBrush = new SolidColorBrush(Color.FromArgb(255, 22, 171, 169));
                            custom_app.BackgroundBrush.Freeze();
                            custom_app.PathData = "";
                            custom_app.TP_Plan = tp_child;
                            custom_app.RunHistory_Id = rh.Id;
                            custom_app.RunHistory_TP_Id = rh.TP_Id;

                            custom_app.Resources.Add(resource);

                            // Queued through the dispatcher like every other appointment.
                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => { this.Schedule_Collection.Add(custom_app); });
                        }
                        catch (Exception ex_current_rh)
                        {
                            // A failing subject-area record is logged and skipped.
                            Logger4Net.WriteException(ex_current_rh);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed subject-area load is logged; the Performance test still runs.
                    Logger4Net.WriteException(ex);
                }
            }

            // Performance also has the same name in both enums.
            if ((tp_child.TaskName == TPHistType.Performance.ToString()) && (tp_child.BIModel != null))
            {
                try
                {
                    // LoadPerformanceRunHistory supplies PerformanceHistoryModel records.
                    var run_history_list = HistoryModel.Instance.LoadPerformanceRunHistory(tp_child, tp_child.BIModel).AsEnumerable();

                    foreach (PerformanceHistoryModel rh in run_history_list)
                    {
                        try
                        {
                            Resource resource = new Resource
                            {
                                DisplayName = TPType.Performance.ToString(),
                                ResourceName = TPType.Performance.ToString(),
                                ResourceType = "TestPlan",
                            };

                            RunHistoryAppointment custom_app = new RunHistoryAppointment();
                            custom_app.Start = rh.Time;
                            custom_app.End = rh.Time.AddMinutes(30);
                            custom_app.Subject = tp_child.Name + "(" + rh.Id + ")--" + rh.Time.ToString();
                            custom_app.PlanName = tp_child.Name;
                            // Performance runs form their own group.
                            custom_app.PlanGroup = TPType.Performance.ToString();
                            custom_app.LecturePart = tp_child.Name + "," + TPType.Performance.ToString();
                            custom_app.BackgroundBrush = new SolidColorBrush(Color.FromArgb(255, 22, 171, 169));
                            custom_app.BackgroundBrush.Freeze();
                            custom_app.PathData = ""; 
                            custom_app.TP_Plan = tp_child;
                            custom_app.RunHistory_Id = rh.Id;
                            custom_app.RunHistory_TP_Id = rh.TP_Id;

                            custom_app.Resources.Add(resource);

                            // Added through the dispatcher after the resource is attached.
                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => { this.Schedule_Collection.Add(custom_app); });
                        }
                        catch (Exception ex_current_rh)
                        {
                            // A failing performance record is logged and skipped.
                            Logger4Net.WriteException(ex_current_rh);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed performance load is logged and not rethrown.
                    Logger4Net.WriteException(ex);
                }
            }

            // Security history uses the Security name in both enums.
            if ((tp_child.TaskName == TPHistType.Security.ToString()) && (tp_child.BIModel != null))
            {
                try
                {
                    // LoadSecurityRunHistory supplies SecurityRunHistory records.
                    var run_history_list = HistoryModel.Instance.LoadSecurityRunHistory(tp_child, tp_child.BIModel).AsEnumerable();

                    foreach (SecurityRunHistory rh in run_history_list)
                    {
                        try
                        {
                            Resource resource = new Resource
                            {
                                DisplayName = TPType.Security.ToString(),
                                ResourceName = TPType.Security.ToString(),
                                ResourceType = "TestPlan",
                            };

                            RunHistoryAppointment custom_app = new RunHistoryAppointment();
                            custom_app.Start = rh.Time;
                            custom_app.End = rh.Time.AddMinutes(30);
                            custom_app.Subject = tp_child.Name + "(" + rh.Id + ")--" + rh.Time.ToString();
                            custom_app.PlanName = tp_child.Name;
                            // Security runs are grouped under Security.
                            custom_app.PlanGroup = TPType.Security.ToString();
                            custom_app.LecturePart = tp_child.Name + "," + TPType.Security.ToString();
                            custom_app.BackgroundBrush = new SolidColorBrush(Color.FromArgb(255, 22, 171, 169));
                            custom_app.BackgroundBrush.Freeze();
                            custom_app.PathData = "";
                            custom_app.TP_Plan = tp_child;
                            custom_app.RunHistory_Id = rh.Id;
                            custom_app.RunHistory_TP_Id = rh.TP_Id;

                            custom_app.Resources.Add(resource);

                            // Queued through the dispatcher like the others.
                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => { this.Schedule_Collection.Add(custom_app); });
                        }
                        catch (Exception ex_current_rh)
                        {
                            // A failing security record is logged and skipped.
                            Logger4Net.WriteException(ex_current_rh);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed security load is logged; the DataCompare test still runs.
                    Logger4Net.WriteException(ex);
                }
            }

            // DataCompare has the same name in both enums.
            if ((tp_child.TaskName == TPHistType.DataCompare.ToString()) && (tp_child.BIModel != null))
            {
                try
                {
                    // LoadDataCompareRunHistory supplies DataCompareHistoryModel records.
                    var run_history_list = HistoryModel.Instance.LoadDataCompareRunHistory(tp_child, tp_child.BIModel).AsEnumerable();

                    foreach (DataCompareHistoryModel rh in run_history_list)
                    {
                        try
                        {
                            Resource resource = new Resource
                            {
                                DisplayName = TPType.DataCompare.ToString(),
                                ResourceName = TPType.DataCompare.ToString(),
                                ResourceType = "TestPlan",
                            };

                            RunHistoryAppointment custom_app = new RunHistoryAppointment();
                            custom_app.Start = rh.Time;
                            custom_app.End = rh.Time.AddMinutes(30);
                            custom_app.Subject = tp_child.Name + "(" + rh.Id + ")--" + rh.Time.ToString();
                            custom_app.PlanName = tp_child.Name;
                            // Data-compare runs are grouped under DataCompare.
                            custom_app.PlanGroup = TPType.DataCompare.ToString();
                            custom_app.LecturePart = tp_child.Name + "," + TPType.DataCompare.ToString();
                            custom_app.BackgroundBrush = new SolidColorBrush(Color.FromArgb(255, 22, 171, 169));
                            custom_app.BackgroundBrush.Freeze();
                            custom_app.PathData = "";
                            custom_app.TP_Plan = tp_child;
                            custom_app.RunHistory_Id = rh.Id;
                            custom_app.RunHistory_TP_Id = rh.TP_Id;

                            custom_app.Resources.Add(resource);

                            // Added through the dispatcher.
                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => { this.Schedule_Collection.Add(custom_app); });
                        }
                        catch (Exception ex_current_rh)
                        {
                            // A failing data-compare record is logged and skipped.
                            Logger4Net.WriteException(ex_current_rh);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed data-compare load is logged and not rethrown.
                    Logger4Net.WriteException(ex);
                }
            }

            // PowerBIStress reads from the same PBI loader as PowerBIReport but labels its
            // appointments PowerBIStress.
            if ((tp_child.TaskName == TPHistType.PowerBIStress.ToString()) && (tp_child.BIModel != null))
            {
                try
                {
                    // Called with this plan and its BIModel, the same arguments the PowerBIReport
                    // code passes to this loader.
                    var run_history_list = HistoryModel.Instance.LoadPBIRunHistory(tp_child, tp_child.BIModel).AsEnumerable();


                    foreach (PBITestCaseRunHistory rh in run_history_list)
                    {
                        try
                        {
                            Resource resource = new Resource
                            {
                                DisplayName = TPType.PowerBIStress.ToString(),
                                ResourceName = TPType.PowerBIStress.ToString(),
                                ResourceType = "TestPlan",

                            };

                            RunHistoryAppointment custom_app = new RunHistoryAppointment();
                            custom_app.Start = rh.Time;
                            custom_app.End = rh.Time.AddMinutes(30);
                            custom_app.Subject = tp_child.Name + "(" + rh.Id + ")--" + rh.Time.ToString();
                            custom_app.PlanName = tp_child.Name;
                            // Unlike PowerBIReport, which uses the Report group, this kind uses
                            // its own PowerBIStress group.
                            custom_app.PlanGroup = TPType.PowerBIStress.ToString();
                            custom_app.LecturePart = tp_child.Name + "," + TPType.PowerBIStress.ToString();
                            // The same hex brush as the PowerBIReport appointments, parsed by a
                            // new converter for each record.
                            custom_app.BackgroundBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#ff9900");
                            custom_app.BackgroundBrush.Freeze();
                            custom_app.PathData = "";
                            custom_app.TP_Plan = tp_child;
                            custom_app.RunHistory_Id = rh.Id;
                            custom_app.RunHistory_TP_Id = rh.TP_Id;


                            custom_app.Resources.Add(resource);

                            // Added through the dispatcher.
                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => { this.Schedule_Collection.Add(custom_app); });
                        }
                        catch (Exception ex_current_rh)
                        {
                            // A failing PBI stress record is logged and skipped.
                            Logger4Net.WriteException(ex_current_rh);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed PBI stress load is logged; the Functional test still runs.
                    Logger4Net.WriteException(ex);
                }
            }

            // Functional is the last kind tested. A plan that matched no earlier test produces
            // appointments only if it matches this one.
            if ((tp_child.TaskName == TPHistType.Functional.ToString()) && (tp_child.BIModel != null))
            {
                try
                {
                    // LoadFunctionalRunHistory supplies FunctionalHistoryModel records.
                    var run_history_list = HistoryModel.Instance.LoadFunctionalRunHistory(tp_child, tp_child.BIModel).AsEnumerable();

                    foreach (FunctionalHistoryModel rh in run_history_list)
                    {
                        try
                        {
                            Resource resource = new Resource
                            {
                                DisplayName = TPType.Functional.ToString(),
                                ResourceName = TPType.Functional.ToString(),
                                ResourceType = "TestPlan",

                            };

                            RunHistoryAppointment custom_app = new RunHistoryAppointment();
                            custom_app.Start = rh.Time;
                            custom_app.End = rh.Time.AddMinutes(30);
                            custom_app.Subject = tp_child.Name + "(" + rh.Id + ")--" + rh.Time.ToString();
                            custom_app.PlanName = tp_child.Name;
                            // Functional runs are grouped under Functional.
                            custom_app.PlanGroup = TPType.Functional.ToString();
                            custom_app.LecturePart = tp_child.Name + "," + TPType.Functional.ToString();
                            custom_app.BackgroundBrush = new SolidColorBrush(Color.FromArgb(255, 22, 171, 169));
                            custom_app.BackgroundBrush.Freeze();
                            custom_app.PathData = "";
                            custom_app.TP_Plan = tp_child;
                            custom_app.RunHistory_Id = rh.Id;
                            custom_app.RunHistory_TP_Id = rh.TP_Id;

                            custom_app.Resources.Add(resource);

                            // The last dispatch site in the method; its add may still run after
                            // the method has returned.
                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => { this.Schedule_Collection.Add(custom_app); });
                        }
                        catch (Exception ex_current_rh)
                        {
                            // A failing functional record is logged and skipped.
                            Logger4Net.WriteException(ex_current_rh);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logs a failed functional load. The method then returns with no result, so
                    // callers learn of failures only through the log.
                    Logger4Net.WriteException(ex);
                }
            }


        }
    }
}
