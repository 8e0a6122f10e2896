/*
 * Loads a data source's tables into the subject-area tree and reruns the current subject-area
 * step. ReloadTables wraps ReloadTablesAction, which rebuilds SubjectArea_Collection_Main on a
 * background task and keeps the selection and counts already held in SubjectArea_Collection.
 * SaveAction stops a running step after asking the user, resets and relaunches it, and reloads the
 * tables through ReloadTables. It may compare results against benchmark data, and it hands the
 * collection and Settings to a SubjectAreaRunner. LoadSavedBenchmarkData fetches stored benchmark
 * data for selected tables and builds each table's benchmark column list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Events;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Microsoft.Practices.Prism.Events;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Selvivik.Common.Configuration;
using Selvivik.Data.Service_10G;
using Selvivik.Data.Service_12C;
using Selvivik.TestPlans.Services;
using System.Windows.Media;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.CommonControls.Views;
using System.Windows.Threading;
using Selvivik.TestPlans.FlowSteps;
using Selvivik.Data.Service_11G;
using Selvivik.Common.Context;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class SubjectAreaViewModel
    {
        /// <summary>
        /// Backing field for ReloadTables; it stays null until the property is first read.
        /// </summary>
        private DelegateCommand<object> _ReloadTables;
        public DelegateCommand<object> ReloadTables
        {
            get
            {
                // The command is created on first read, and every later read returns that same
                // instance.
                return _ReloadTables ?? (_ReloadTables = new DelegateCommand<object>(ReloadTablesAction));
            }
        }

        /// <summary>
        /// Because the work is handed to Task.Run, the method returns to its caller at the await,
        /// and SubjectArea_Collection_Main is replaced later on a pool thread.
        /// </summary>
        async private void ReloadTablesAction(object obj)
        {
            await Task.Run(() =>
            {
                // The argument must be an object[] holding the source settings at index 0 and the
                // plan file name at index 1, as SaveAction packs it. Any other shape throws inside
                // the task.
                object[] arr_objs = obj as object[];
                DataSource_settings source_Settings = (DataSource_settings)arr_objs[0];
                string filename = (string)arr_objs[1];
                MappingErrorBase[] list_of_errors = new MappingErrorBase[1];
                var GenericList = TreeService.GetTableDBList(filename, source_Settings, list_of_errors);
                // The list's element type depends on which service answered. A 12C column
                // collection is handled here, and any other result is cast to a 10G collection in
                // the else branch.
                if (GenericList is ObservableCollection<Selvivik.Data.Service_12C.SAColumn>)
                {
                    var SubjectArea_Collection1 = (ObservableCollection<Selvivik.Data.Service_12C.SAColumn>)GenericList;
                    List<SubjectAreaItem> tableItems = SubjectArea_Collection1.Select(e =>
                    {
                        // Selection and Data_Count are carried over from SubjectArea_Collection by
                        // matching both Name and Object_Type. For example, an entry
                        // "SALES"/"TABLE" that was selected with count 40 comes back selected with
                        // 40. An entry with no match comes back unselected with the default count.
                        return new SubjectAreaItem()
                        {
                            Name = e.Column_Name,
                            Object_Type = e.Object_Type,
                            Schema = e.Schema_Name,
                            Is_Selected = SubjectArea_Collection.Any(r => r.Name == e.Column_Name && r.Object_Type == e.Object_Type),
                            Data_Count = SubjectArea_Collection.Where(r => r.Name == e.Column_Name && r.Object_Type == e.Object_Type).Select(s => s.Data_Count).FirstOrDefault()
                        };
                    }).ToList();
                    // The whole collection is replaced rather than edited, so bindings see one new
                    // list.
                    SubjectArea_Collection_Main = new SubjectAreaItemCollection(tableItems);
                }
                else
                {
                    // Same mapping as the 12C branch, applied to the 10G column type.
                    var SubjectArea_Collection1 = (ObservableCollection<Selvivik.Data.Service_10G.SAColumn>)GenericList;
                    List<SubjectAreaItem> tableItems = SubjectArea_Collection1.Select(e =>
                    {
                        return new SubjectAreaItem()
                        {
                            Name = e.Column_Name,
                            Object_Type = e.Object_Type,
                            Schema = e.Schema_Name,
                            Is_Selected = SubjectArea_Collection.Any(r => r.Name == e.Column_Name && r.Object_Type == e.Object_Type),
                            Data_Count = SubjectArea_Collection.Where(r => r.Name == e.Column_Name && r.Object_Type == e.Object_Type).Select(s => s.Data_Count).FirstOrDefault()
                        };
                    }).ToList();
                    SubjectArea_Collection_Main = new SubjectAreaItemCollection(tableItems);
                }
                
            });
        }

        private Selvivik.Common.Command.DelegateCommand _saveCommand;
        public Selvivik.Common.Command.DelegateCommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new Selvivik.Common.Command.DelegateCommand(SaveAction));
            }
        }

        /// <summary>
        /// Reruns the current step in a fixed order: stop it if running, reset it, restart logging,
        /// mark it alive, reload tables, optionally compare with the benchmark, then execute the
        /// runner.
        /// </summary>
        private async void SaveAction()
        {
            // A running step is only interrupted after the user confirms. Answering No leaves the
            // step and all its state untouched.
            if (CurrentStep.IsAlive)
            {
                var result = MessageBox.Show("Do you want to Stop running and Re-Run the Test Plan item ?", "Question",
                                              MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.No) return;
                // The stop flags are raised first, so the running step can see them. The loop then
                // polls IsAlive and asks the compare model's jdbc object to cancel its refresh on
                // each pass.
                CurrentStep.IsComparing = false;
                CurrentStep.IsStopped = true;
                if (CurrentStep.Log != null && CurrentStep.Log.Log != null)
                {
                    CurrentStep.Log.StopLog();
                }
                Thread.Yield();
                while (CurrentStep.IsAlive)
                {
                    if (CurrentStep.CompareModel != null && CurrentStep.CompareModel.jdbc != null)
                    {
                        CurrentStep.CompareModel.jdbc.CancelRefresh();
                    }
                    await Task.Delay(5000);
                    Thread.Sleep(500);
                }
            }

            // Values are reset and the log restarted only after the earlier run has reported that
            // it is no longer alive.
            CurrentStep.ResetSubjectAreaStepValues();
            CurrentStep.IsTargetEnabled = true;

            if (CurrentStep.Log != null)
            {
                CurrentStep.Log.StartLog(true);
            }
            CurrentStep.IsComparing = true;
            CurrentStep.IsStopped = false;
            CurrentStep.IsAlive = false;

            // IsAlive is set true before the rest runs, so the Status assignment further down
            // becomes "Running".
            CurrentStep.IsAlive = true;
            RefreshAction("Comparing");
            // The plan file name and source settings are read once. They go both into the array
            // that ReloadTablesAction expects and into the runner.
            string filename = CurrentStep.mParameters.GetParameterValue(ConstantNames.TestPlanFileName) as string;
            DataSource_settings source_Settings = (DataSource_settings)CurrentStep.mParameters.GetParameterValue(ConstantNames.Source);
            var arr_Objs = new object[2];
            arr_Objs[0] = source_Settings;
            arr_Objs[1] = filename;
            ReloadTables.Execute(arr_Objs);
            var subjectAreaRunner = new SubjectAreaRunner(filename, source_Settings, CurrentStep.flowItem_parameters, CurrentStep);
            subjectAreaRunner.Initializelog(CurrentStep.CompareModel, CurrentStep.Save_LogContent);
            SubjectAreaRunItemCollection benchmark_Collection = CurrentStep.Parameters.GetParameterValue(ConstantNames.SavedBenchmarkData) as SubjectAreaRunItemCollection;
            // The benchmark comparison runs only when the Benchmark_Opt parameter equals
            // ConstantNames.Run. When there are difference rows, a report is generated and the
            // differences are shown; otherwise the user is told the data match.
            if (CurrentStep.mParameters.GetParameterValue(ConstantNames.Benchmark_Opt) == ConstantNames.Run)
            {
                CurrentStep.CsvCompareResults = subjectAreaRunner.ExecuteBenchmark(Settings);
                if (CurrentStep.CsvCompareResults != null && CurrentStep.CsvCompareResults.dtDifferences != null && CurrentStep.CsvCompareResults.dtDifferences.Rows.Count > 0)
                {
                    subjectAreaRunner.GenerateBenchmarkReport(CurrentStep.CsvCompareResults, ReportingType.BENCHMARK_COMPARE);
                    ShowDifferencesData(CurrentStep.CsvCompareResults);
                }
                else
                {
                    MessageBox.Show("Result Data and Benchmark Data are same");
                }
            }

            Thread.Yield();


            Settings.Is_TestPlanRunning = true;



            // The flag is set when the results type and benchmark type parameters differ. This
            // method never sets it back to false.
            if (CurrentStep.flowItem_parameters.GetParameterValue(ConstantNames.RESULTS_TYPE) != CurrentStep.flowItem_parameters.GetParameterValue(ConstantNames.BENCHMARK_TYPE))
            {
                Settings.IsComparedWithDifferentResultsTypes = true;
            }
            // Status and tooltip change only while the step is alive; otherwise both keep their
            // current values.
            CurrentStep.Status = CurrentStep.IsAlive ? "Running" : CurrentStep.Status;
            CurrentStep.StatusToolTip = CurrentStep.IsAlive ? string.Empty : CurrentStep.StatusToolTip;
            RedirectDetails(null);

            CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Settings);

            // The step receives its own SubjectAreaItemCollection built from the current
            // SubjectArea_Collection.
            CurrentStep.SubjectAreaCollection = new SubjectAreaItemCollection(SubjectArea_Collection);

            subjectAreaRunner.setParams(SubjectArea_Collection, Settings);
            // show_view is true when at least one item in SubjectArea_Collection_Main is selected
            // and Settings lists at least one benchmark item. In that case the runner executes
            // only if the user answers Yes; when show_view is false it executes without asking.
            var show_view = System.Linq.Enumerable.Any(SubjectArea_Collection_Main, r => r.Is_Selected) && Settings.Benchmark_SelectedItems.Count > 0;
            if (!show_view || MessageBox.Show($"Do you want to stop the current running TP item(s) and start a new one with specified reference data?", "Run new TP item with reference data?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                subjectAreaRunner.Execute(CurrentStep);
            }

            // The benchmark window opens only with assessment results, show_view true and a
            // non-empty coverage path. It is opened through the dispatcher, and any exception is
            // shown in a message box instead of being thrown.
            if (CurrentStep.assessmentResults != null && show_view && !string.IsNullOrEmpty(CurrentStep.htmlCoveragepath))
            {
                try
                {
                    subjectAreaRunner.Log.Debug(@"Displaying benchmark comparison window: " + CurrentStep.htmlCoveragepath);

                    DispatcherHelper.Invoke(() => SelviVikContext.DisplayBenchmarkWindow(CurrentStep));
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Comparison DataTable exception: " + ex.Message);
                }
            }

            DispatcherHelper.Invoke(() => Settings = Settings);
        }

        public async System.Threading.Tasks.Task LoadSavedBenchmarkData()
        {
            // The flag is set true and not changed, so the finally block always clears the busy
            // indicator and raises the not-busy event.
            bool doNotCatchExceptions = true;
            Is_BusyModel.ChangeMessage("Loading benchmark data ...");
            try
            {
                // Nothing is fetched unless the plan has positive data source and schema ids. The
                // busy state is still cleared in finally.
                if (Test_Plan.SubjectArea_DataSourceId > 0 && Test_Plan.SubjectArea_SchemaId > 0)
                {
                    BIModel model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);
                    foreach (SubjectAreaItem table in Test_Plan.SubjectArea_Collection)
                    {
                        // Only selected tables whose export status is empty or starts with
                        // "failed" in any case are fetched. For example, "Failed: timeout" is
                        // fetched and "Done" is skipped.
                        if (table != null && table.Is_Selected && (table.Export_BenchmarkDataStatus.Length == 0 || table.Export_BenchmarkDataStatus.ToLower().StartsWith("failed")))
                        {
                            DataTable dt = await DBHelper.GetBiBenchmark(model, Test_Plan, table.Id);
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                // Each fetched table's benchmark list is replaced with one item
                                // per DataColumn. The caption turns underscores and dollar signs
                                // into spaces and trims, so "ORDER_DATE$" becomes "ORDER DATE".
                                // CaptionType holds the .NET type name, such as "System.String".
                                table.Benchmark_Collection = new SubjectAreaItemCollection();
                                foreach (DataColumn col in dt.Columns)
                                {
                                    table.Benchmark_Collection.Add(new SubjectAreaItem { Id = table.Id, Parent_Id = table.Id, Name = col.ColumnName, Caption_Name = col.ColumnName.Replace("_", " ").Replace("$", " ").Trim(), CaptionType = col.DataType.ToString(), Is_UseAsBenchmark = true });
                                }

                                ShowData(dt, Test_Plan.Name + " - " + table.Name + " - Benchmark Data");
                            }
                            else
                            {
                                // A null or empty result raises an alert on the dispatcher and
                                // writes the same coded message to the log.
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters
                                    {
                                        Header = "Alert",
                                        Owner = Application.Current.MainWindow,
                                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() }
                                    });
                                    Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Exceptions are logged and swallowed. Because the loop is inside the try, tables
                // after the failing one are not fetched.
                Logger4Net.WriteException(exception);
            }
            finally
            {
                if (doNotCatchExceptions)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
                }
            }
        }
    }
}
