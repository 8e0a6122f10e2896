/*
 * Wires the save, run and properties commands of a report test-plan view model, and stores and
 * reloads its report models. A save runs Savecommand, then the test plan settings, then the groups
 * on a client at progress item 1. SaveRecords inserts or updates each report model in parallel and
 * then refreshes the saved-report overview through the dispatcher. LoadSavedRecords merges the
 * reports read from the database with in-memory reports that are not yet saved, and publishes the
 * result on the dispatcher. Run and properties both stop while the busy indicator is set, and show
 * an alert only on a client.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.Xml.Serialization;
using System.Data;

using Selvivik.CommonControls.Model.Report;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Lib;
using Selvivik.Entities;
using Selvivik.Common.Behaviors;
using Selvivik.CommonControls;
using Selvivik.TestPlans.Data;
#endregion

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        #region Save
        protected override async void InitializeSaveCommand()
        {
            // CanSave decides when the command is enabled, and OnSave does the work.
            _saveCommand = new DelegateCommand((t) => OnSave(t), (t) => CanSave(t));
        }
        async void OnSave(object parameter)
        {
            // Savecommand runs first; only when it passes are the test plan settings and, on a
            // client at progress item 1, the groups saved.
            if (!Savecommand(null)) return;
            // Settings are awaited before groups, so the groups are written only after the
            // settings save completes.
            await SaveTestPlanSettings();
            if (this.SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
            {
                await SaveTestPlanGroups();
            }
        }

        protected override async Task SaveRecords(System.Collections.Generic.List<Selvivik.CommonControls.Model.Report.ReportModel> collection)
        {
            // On a server that is not a benchmark, nothing is stored, Has_UnsavedData keeps its
            // value and the overview is not refreshed.
            if (GlobalSharedData.Instance.IsServer && !GlobalSharedData.Instance.IsBenchmark)
                return;
            // These flags are written from parallel iterations, but only ever set to true.
            bool save_status = false, update_status = false;
            // Set when any item's insert or update throws.
            bool has_failure = false;
            int noofExecutionInParallel = 0;
            // A value that doesn't parse, or is 0, gives 1, so the loop runs one item at a time;
            // for example "4" allows up to four items to be saved at once.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out noofExecutionInParallel);
            var parallelOptions = new ParallelOptions
            {
                MaxDegreeOfParallelism = noofExecutionInParallel == 0 ? 1 : noofExecutionInParallel
            };

            // Parallel.ForEach blocks until every item is done, so the summary and flag logic
            // below sees all results.
            Parallel.ForEach(collection, parallelOptions, model =>
            {
                try
                {
                    // A TestCaseId of 0 means the report is not stored yet and is inserted; a
                    // positive id is updated; a negative id matches neither branch and is skipped
                    // without error.
                    if (model.TestCaseId == 0)
                    {
                        DBHelper.SaveReports(TestPlan, BIModel, model);
                        model.IsSaved = true;
                        save_status = true;
                        // The success message is written through the dispatcher rather than
                        // directly from the worker thread.
                        ApplicationDispatcher.Instance.Dispatch(() => Logger4Net.Write(LogLevel.Info, model.ReportPath + " saved."));
                    }
                    else if (model.TestCaseId > 0)
                    {
                        DBHelper.UpdateReports(TestPlan, BIModel, model);
                        model.IsDirty = false;
                        update_status = true;
                        ApplicationDispatcher.Instance.Dispatch(() => Logger4Net.Write(LogLevel.Info, model.ReportPath + " updated."));
                    }
                }
                catch (Exception ex)
                {
                    has_failure = true;
                    Logger4Net.WriteException(ex);
                }
            });

            // When IsNext is set, no summary message is logged; otherwise the save message wins
            // when both inserts and updates happened.
            if (!IsNext)
            {
                if (save_status)
                {
                    ApplicationDispatcher.Instance.Dispatch(() => Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV267").ToString()));
                }
                else if (update_status)
                {
                    ApplicationDispatcher.Instance.Dispatch(() => Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV268").ToString()));
                }
            }
            // This is cleared only when no item failed, so failed changes stay marked as unsaved.
            if (!has_failure)
                TestPlan.Has_UnsavedData = false;
            // The refresh runs even when some items failed.
            ApplicationDispatcher.Instance.Dispatch(() => RefreshSavedReports("REPORT_OVERVIEW"));
        }

        protected override async Task LoadSavedRecords()
        {
            try
            {
                Logger4Net.Write(LogLevel.Info, "Loading test case details.");
                Is_BusyModel.ChangeMessage("Loading test case details.. Please wait...");
                // The stored reports form the base of the new collection.
                ReportModelCollection collection = DBHelper.LoadReports(TestPlan, BIModel);

                // Reports still marked unsaved are kept from the current collection and appended
                // after the stored ones, once their benchmark final status is reloaded.
                var sheetsCollection = ReportModelCollection.Where(s => !s.IsSaved).ToList();
                foreach (var s in sheetsCollection)
                {
                    ReloadBenchmarkFinalStatus(s);
                    collection.Add(s);
                }
                // The collection is assigned here on the calling thread and again inside the
                // dispatched block.
                ReportModelCollection = collection;
                ApplicationDispatcher.Instance.Dispatch(() =>
                {

                    (from r in ReportModelCollection.ToList() select r).ToList().ForEach(r =>
                      {
                          r.SheetModelCollection = r.SheetModelCollection;
                      });
                    // The change notice is raised before the reassignment and before IsDirty is
                    // cleared, inside the same dispatched block.
                    OnPropertyChanged(() => this.ReportModelCollection);
                    this.ReportModelCollection = collection;
                    IsDirty = false;
                });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // The busy indicator is cleared even when loading throws.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
        #endregion Save

        #region Run
        protected override async void InitializeRunCommand()
        {
            RunCommand = new DelegateCommand((t) => OnRun(t), (t) => CanRun(t));
        }
        async void OnRun(object t)
        {
            try
            {
                // While busy, the run is refused; a server returns silently and a client sees an
                // alert.
                if (Is_BusyModel.IsBusy)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() => RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock()
                            {
                                MaxWidth = 350,
                                TextWrapping = System.Windows.TextWrapping.Wrap,
                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        }));
                    }
                    return;
                }
                // The "Run" menu selection event carries the test plan and is raised before
                // RunTask is awaited.
                EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Run", Data = TestPlan });
                await RunTask();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }
        #endregion Run
        #region Properties
        #region commands
        protected override async void InitializePropertiesCommand()
        {
            PropertiesCommand = new Selvivik.Common.Command.DelegateCommand((t) => OnProperties(t), (t) => CanProperties(t));
        }
        async void OnProperties(object t)
        {
            try
            {
                // Properties does nothing on a server, so the client check inside the busy branch
                // below always holds.
                if (GlobalSharedData.Instance.IsServer)
                    return;
                if (Is_BusyModel.IsBusy)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() => RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock()
                            {
                                MaxWidth = 350,
                                TextWrapping = System.Windows.TextWrapping.Wrap,
                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        }));
                    }
                    return;
                }
                bool success = await Task.Run(() =>
                {
                    return true;
                });
                // The same settings-then-groups save as OnSave follows here, without the
                // Savecommand step first.
                await SaveTestPlanSettings();
                if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
                {
                    await SaveTestPlanGroups();
                }
                // From_properties is true only while the "Properties" event is raised; the finally
                // block resets it even if saving or the event throws.
                From_properties = true;
                EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Properties", Data = TestPlan });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                From_properties = false;
            }
        }
        #endregion commands

        #endregion Properties
    }
}
