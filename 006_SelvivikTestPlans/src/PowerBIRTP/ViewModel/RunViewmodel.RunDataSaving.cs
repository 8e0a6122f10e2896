/*
 * Saves test plan runs to the database, builds a run tree that mirrors a plan's selected items,
 * refreshes aggregated chart data and triggers plan saves. UpdateRunDataToDB writes the plan run
 * first and then the per-case runs, choosing the client or server save path from
 * GlobalSharedData.Instance.IsServer. GenerateRunDataFromPlan walks the test case, report, visual
 * and interaction levels and copies benchmark values into new run models. CheckDataCount
 * aggregates resultsCollection while holding the monitor on this instance. SaveTestPlan and
 * SaveResult do nothing in server mode.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Serialization;
using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;
using Selvivik.CommonControls;
using System.Threading.Tasks;
using Selvivik.TestPlans.ViewModel;
using Selvivik.ArchitectedInterfaces;
using Newtonsoft.Json;
using System.Media;
using ToolTip = System.Windows.Controls.ToolTip;
using System.Collections.Concurrent;
using System.Threading;
using Microsoft.Practices.Prism.Commands;
using Application = System.Windows.Application;
using System.Windows.Shapes;
using System.Data;
using Telerik.Windows.Controls.ChartView;
using Path = System.Windows.Shapes.Path;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {

        /// <summary>
        /// Saves the plan run record first and the test case runs second, inside one try block, so
        /// a failure in the first step skips the second.
        /// </summary>
        public async Task UpdateRunDataToDB(int currentRunId)
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Saving ...");

                // Settings are serialized into TestPlan.Settings before the update, so the record
                // written on the next line carries the current run settings.
                TestPlan.Settings = Settings.ToString();
                // ReportRuns() supplies the run list stored with the plan run for currentRunId;
                // the literal arguments are passed through unchanged.
                DBHelper.UpdateTestPlanRun(TestPlan.BIModel, TestPlan, ReportRuns(), currentRunId, "", "", "0");
                // Client and server each have their own case-run save method, and exactly one of
                // them runs per call.
                if (!GlobalSharedData.Instance.IsServer)
                {
                    SaveOrUpdateTcRuns();
                }
                else
                {
                    SaveOrUpdateTcRunsR();
                }

                Logger4Net.Write(LogLevel.Debug, "[report]  final Save;");
            }
            catch (Exception er)
            {
                // Any exception from the settings copy, the database update or the case-run save
                // lands here. It is always logged as a warning under message code 0xBIV036
                // together with the exception, and the alert owned by the main window is shown
                // only outside server mode.
                if (!GlobalSharedData.Instance.IsServer)
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock()
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                }
                Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString());
                Logger4Net.WriteException(er);
            }
            finally
            {
                // The busy indicator set at the start is cleared whether the save succeeded or
                // threw.
                BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Builds a run-model tree from the plan's case collection: a root per top-level case, then
        /// test cases, reports, visuals and interactions. Only branches that hold selected items
        /// are kept. Each level has its own try/catch, so an error in one item is logged and the
        /// loop moves on to the next sibling.
        /// </summary>
        private async Task<PBITestCaseRunModelCollection> GenerateRunDataFromPlan(PBITestCaseBaseCollection PBITestCaseBase_Collection, int currentRunId)
        {
            var result = new PBITestCaseRunModelCollection();
            try
            {
                foreach (var tcase in PBITestCaseBase_Collection)
                {

                    PBITestCaseBaseRunModel TestRunTcRoot = new PBITestCaseBaseRunModel() { TestCaseId = tcase.TestCaseId, Test_Plan = TestPlan, ModelType = Selvivik.Entities.BIModelType.Test_Plan_Root };
                    TestRunTcRoot.Model = tcase;
                    TestRunTcRoot.Name = tcase.Name;
                    // Every plan node visited gets the current Settings.Data_ResultSet, so the
                    // plan model and the run models built from it see the same result set.
                    tcase.Data_ResultSet = Settings.Data_ResultSet;
                    // result is replaced for each top-level case. Test case runs built below are
                    // attached to result[0], the root created here.
                    result = new PBITestCaseRunModelCollection(TestRunTcRoot);

                    foreach (var testcase in tcase.Children)
                    {
                        PBITestCaseBaseRunModel TestRunTc;
                        testcase.Data_ResultSet = Settings.Data_ResultSet;
                        try
                        {

                            // A test case is skipped when what FindItem gathers from its
                            // children's Children contains no selected item. In that case no run
                            // node is created for it.
                            if (testcase.Children.FindItem(p => p.Children).Where(p => p.IsSelected).Count() == 0)
                            {
                                continue;
                            }
                            TestRunTc = new PBITestCaseBaseRunModel()
                            {
                                Name = testcase.Name,
                                Test_CaseId = testcase.Test_CaseId,
                                Test_Plan = TestPlan,
                                RunStatus = ArchitectedInterfaces.RunStatus.None,
                                TestplanRunId = currentRunId,
                                ModelType = testcase.ModelType,
                                Description = testcase.Description,
                            };
                            TestRunTc.Model = testcase;

                            // Only selected reports are visited. Such a report can still be
                            // dropped later if it fails the keep condition below.
                            foreach (var report in testcase.Children.Where(p => p.IsSelected))
                            {
                                report.Data_ResultSet = Settings.Data_ResultSet;
                                try
                                {
                                    var TestRunReport = new PBITestCaseBaseRunModel();
                                    TestRunReport = new PBITestCaseBaseRunModel()
                                    {
                                        Name = report.Name,
                                        Id = report.Id,
                                        Parent = TestRunTc,
                                        Test_CaseId = report.Test_CaseId,
                                        TestCaseId = report.TestCaseId,
                                        Test_Plan = TestPlan,
                                        RunStatus = ArchitectedInterfaces.RunStatus.None,
                                        TestplanRunId = currentRunId,
                                        Model = report,
                                        ModelType = report.ModelType,
                                        Description = report.Description

                                    };

                                    TestRunReport.Model = report;
                                    // Benchmark times, load time and data come from the plan
                                    // report. TargetData, Message and final_runStatus start
                                    // cleared for the new run.
                                    TestRunReport.BenchmarkStartTime = report.BenchmarkStartTime;
                                    TestRunReport.BenchmarkEndTime = report.BenchmarkEndTime;
                                    TestRunReport.BenchmarkLoadTime = report.LoadTime;
                                    TestRunReport.BenchmarkData = report.BenchmarkData;
                                    TestRunReport.TargetData = null;
                                    TestRunReport.Message = string.Empty;
                                    TestRunReport.final_runStatus = ArchitectedInterfaces.RunStatus.None;
                                    TestRunReport.Settings = report.Settings;

                                    // Visual runs are built only when the report's nested search
                                    // finds a selected item. Otherwise the report run keeps no
                                    // children.
                                    if (report.Children.FindItem(p => p.Children).Where(p => p.IsSelected).Count() > 0)
                                    {
                                        foreach (var visual in report.Children.Where(p => p.IsSelected))
                                        {
                                            try
                                            {
                                                visual.Data_ResultSet = Settings.Data_ResultSet;
                                                var TestRunVisual = new PBITestCaseBaseRunModel();
                                                // Each visual run gets a new GUID as Tc_RunId. Its
                                                // interaction runs store that value as Parent_Run_Id
                                                // to reference it.
                                                TestRunVisual = new PBITestCaseBaseRunModel()
                                                {
                                                    Tc_RunId = System.Guid.NewGuid().ToString(),
                                                    Id = visual.Id,
                                                    Name = visual.Name,
                                                    Parent = TestRunReport,
                                                    Test_CaseId = visual.Test_CaseId,
                                                    TestCaseId = visual.TestCaseId,
                                                    Test_Plan = TestPlan,
                                                    RunStatus = ArchitectedInterfaces.RunStatus.None,
                                                    TestplanRunId = currentRunId,
                                                    ModelType = visual.ModelType,
                                                    Description = visual.Description
                                                };
                                                TestRunVisual.Model = visual;
                                                TestRunVisual.BenchmarkStartTime = visual.BenchmarkStartTime;
                                                TestRunVisual.BenchmarkEndTime = visual.BenchmarkEndTime;
                                                TestRunVisual.BenchmarkLoadTime = visual.LoadTime;
                                                TestRunVisual.BenchmarkData = visual.BenchmarkData;
                                                TestRunVisual.TargetData = null;
                                                TestRunVisual.Message = string.Empty;
                                                // Visual and interaction runs take the enclosing
                                                // report's Settings, not the Settings of their own
                                                // plan item.
                                                TestRunVisual.Settings = report.Settings;
                                                TestRunVisual.final_runStatus = ArchitectedInterfaces.RunStatus.None;

                                                if (visual.Children.FindItem(p => p.Children).Where(p => p.IsSelected).Count() > 0)
                                                {
                                                    TestRunVisual.BenchmarkData = visual.BenchmarkData;
                                                    foreach (var interaction in visual.Children.Where(p => p.IsSelected))
                                                    {
                                                        interaction.Data_ResultSet = Settings.Data_ResultSet;
                                                        var TestRunInteraction = new PBITestCaseBaseRunModel()
                                                        {
                                                            Tc_RunId = System.Guid.NewGuid().ToString(),
                                                            Id = interaction.Id,
                                                            Parent_Run_Id = TestRunVisual.Tc_RunId,
                                                            Name = interaction.VisualId,
                                                            Parent = TestRunVisual,
                                                            Test_CaseId = interaction.Test_CaseId,
                                                            TestCaseId = interaction.TestCaseId,
                                                            Test_Plan = TestPlan,
                                                            RunStatus = ArchitectedInterfaces.RunStatus.None,
                                                            TestplanRunId = currentRunId,
                                                            ModelType = interaction.ModelType
                                                        };
                                                        TestRunInteraction.Model = interaction;
                                                        // Interactions are cast to PBIVisual for the title,
                                                        // data count and table fields. An item of another
                                                        // type throws here. The visual-level catch logs that
                                                        // exception, and the visual run is dropped along
                                                        // with any remaining interactions.
                                                        TestRunInteraction.Visual_Title = ((PBIVisual)interaction).Title;
                                                        TestRunInteraction.Run_Data_Count = ((PBIVisual)interaction).Run_Data_Count;
                                                        TestRunInteraction.BenchmarkData = interaction.BenchmarkData;
                                                        TestRunInteraction.Visual_Type = interaction.VisualType;
                                                        TestRunInteraction.Data_ResultSet = interaction.Data_ResultSet;
                                                        // Table_Name is copied only when the plan item
                                                        // reports its table as created. Otherwise the run
                                                        // keeps its default value.
                                                        if (((PBIVisual)interaction).Is_Table_Created)
                                                        {
                                                            TestRunInteraction.Table_Name = ((PBIVisual)interaction).Table_Name;
                                                        }
                                                        TestRunInteraction.TargetData = null;
                                                        TestRunInteraction.Message = string.Empty;
                                                        TestRunInteraction.final_runStatus = ArchitectedInterfaces.RunStatus.None;
                                                        TestRunInteraction.Settings = report.Settings;
                                                        TestRunVisual.Children.Add(TestRunInteraction);
                                                    }

                                                }

                                                // A visual run is kept when the visual itself is
                                                // selected or at least one interaction run was
                                                // added. For example, an unselected visual with two
                                                // selected interactions is kept with those two
                                                // children.
                                                if (visual.IsSelected || TestRunVisual.Children.Count > 0)
                                                {
                                                    TestRunReport.Children.Add(TestRunVisual);
                                                }
                                                else
                                                {
                                                    TestRunVisual = new PBITestCaseBaseRunModel();
                                                }

                                            }
                                            catch (Exception er)
                                            {
                                                Logger4Net.WriteException(er);
                                            }
                                        }
                                    }

                                    // A report run is kept when the report is selected, or when it
                                    // has a positive TestCaseId and at least one visual child. An
                                    // unselected report with TestCaseId 0 is dropped even if it
                                    // has children.
                                    if (report.IsSelected || (TestRunReport.TestCaseId > 0 && TestRunReport.Children.Count > 0))
                                    {
                                        TestRunTc.Children.Add(TestRunReport);
                                    }
                                    else
                                    {
                                        TestRunReport = new PBITestCaseBaseRunModel();
                                    }

                                }
                                catch (Exception er)
                                {
                                    Logger4Net.WriteException(er);
                                }
                            }
                            // A test case with no kept report is not attached to the root.
                            if (TestRunTc.Children.Count > 0)
                            {
                                result[0].Children.Add(TestRunTc);
                            }
                        }
                        catch (Exception er)
                        {
                            Logger4Net.WriteException(er);
                        }
                    }
                }
            }
            catch (Exception er)
            {
                Logger4Net.WriteException(er);
            }
            // After an outer failure, the collection built so far is returned. It may still be the
            // empty collection created at the start.
            return result;

        }

        /// <summary>
        /// Trims the chart series and refreshes the aggregated results from resultsCollection.
        /// Because the method is async void, any exception is logged with its stack trace here
        /// rather than reaching a caller.
        /// </summary>
        private async void CheckDataCount()
        {
            try
            {
                // While dataSaving is set, the calling thread is blocked for ten seconds before
                // the chart is touched.
                if (dataSaving == true)
                {
                    System.Threading.Thread.Sleep(10000);
                }

                LineChartCollection.SuspendNotifications();
                // Keeps only the newest 20 chart points by removing from the front. With 23
                // points, index 0 is removed three times, which leaves the last 20.
                while (LineChartCollection.Count > 20)
                {
                    LineChartCollection.RemoveAt(0);
                }
                ConfigurationHelper.SetCultureSettings();
                PBITestRunResultCollection RunResultCollection = null;
                bool resultsTaken = false;
                try
                {
                    // Monitor.Enter with a ref flag records whether the lock was taken. The
                    // finally block then releases it only if it was actually acquired, even when
                    // AggregateResults throws.
                    Monitor.Enter(this, ref resultsTaken);
                    RunResultCollection = AggregateResults(resultsCollection);
                }
                finally
                {
                    if (resultsTaken)
                    {
                        Monitor.Exit(this);
                    }
                }
                // A null aggregate leaves the displayed data unchanged.
                if (RunResultCollection == null)
                    return;
                RefreshAggregateData(RunResultCollection);


            }
            catch (Exception er)
            {
                Logger4Net.WriteException(er);
                Logger4Net.Write(LogLevel.Error, er.StackTrace);
            }
        }

        /// <summary>
        /// Saves the plan on the client only; in server mode it returns at once. As an async void
        /// method it cannot be awaited by callers, and save errors are only logged.
        /// </summary>
        private async void SaveTestPlan()
        {
            try
            {
                if (GlobalSharedData.Instance.IsServer)
                {
                    return;
                }
                await SaveTestPlanData();
            }
            catch (Exception er)
            {
                Logger4Net.WriteException(er);
                Logger4Net.Write(LogLevel.Error, er.Message.ToString());
            }
        }

        /// <summary>
        /// Saves the plan and then raises the notify-save event, with Notify as the Tag and the
        /// plan attached. If the save throws, the event is not raised. In server mode it returns
        /// before saving.
        /// </summary>
        private async void SaveResult(object action)
        {
            CommonEventArgs e;
            try
            {
                if (GlobalSharedData.Instance.IsServer)
                {
                    return;
                }
                await SaveTestPlanData();
                e = new CommonEventArgs();
                e.Tag = Notify;
                e.Plan = (Object)TestPlan;
                EventsHandler.RaiseOnNotifySave(this, e);
            }
            catch (Exception er)
            {

                Logger4Net.WriteException(er);
                Logger4Net.Write(LogLevel.Error, er.Message.ToString());
            }

        }


    }
}
