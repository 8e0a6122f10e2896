/*
 * Builds the grid columns for stress-test run results and fills a Telerik ScheduleView with past
 * test-plan runs. LoadScheduleViewData works on a background thread. It fetches the run history
 * for every child test plan and turns each run into a half-hour appointment tagged with a
 * plan-group resource. Each add is handed to the UI thread through ApplicationDispatcher. Each
 * load also assigns the navigation and time-marker commands anew; the marker commands edit
 * appointments through EditableCollectionView, and the date commands move CurrentDate. Most
 * handlers log exceptions through Logger4Net instead of rethrowing them.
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
        /// Builds the stress results columns in a fixed order: four identity columns, then one
        /// column per run entry, then an editable Description column. The run columns are modelled
        /// on the row with the most runs. When include is false, columns whose group is
        /// WebResponseDetails are left out.
        /// </summary>
        private ObservableCollection<ColumnDefinition> UpdateColumnCollectionStress(PBITestRunResultCollection collection, bool include)
        {
            ObservableCollection<ColumnDefinition> columns = new ObservableCollection<ColumnDefinition>();

            // An empty collection yields no columns at all, not even the fixed ones. This guard
            // must come before the Max calls below, because Max over an empty sequence of int
            // throws.
            if (collection.Count == 0)
            {
                return columns;
            }

            // The highest RunIndex is read from the runs of the first row that has any. It sets the
            // minimum width of the run columns below.
            var maxRunResult = collection.Select(c => c.RunCollection).FirstOrDefault(rc => rc.Count > 0);
            // If no row has any runs, maxrunid stays 0, which selects the widest minimum width
            // below.
            int maxrunid = maxRunResult == null ? 0 : maxRunResult.Max(r => (int)r.RunIndex);
            // The template row is the first row whose run count equals the largest count. For
            // example, rows with 3, 5 and 5 runs pick the second row. If every row has zero runs,
            // the first row is picked and the loop below adds nothing.
            int countOfRun = collection.Max(x => x.RunCollection.Count);
            RunInformationCollection firstRunResult = collection.Where(c => c.RunCollection.Count == countOfRun).Select(s => s.RunCollection).FirstOrDefault();

            columns.Add(new ColumnDefinition() { Header = "Id", DataMemberBinding = new Binding("DashboardModel.TestCaseId") });
            columns.Add(new ColumnDefinition() { Header = "Page Type", DataMemberBinding = new Binding("DashboardModel.ModelType") });
            columns.Add(new ColumnDefinition() { Header = "Report", DataMemberBinding = new Binding("DashboardModel.Parent.Name") });
            columns.Add(new ColumnDefinition() { Header = "Page", DataMemberBinding = new Binding("DashboardModel.Name") });

            // Sorting by GroupId and then GroupName keeps the run columns of one group next to
            // each other. The index i used in each binding is the position in this sorted copy.
            firstRunResult = new RunInformationCollection(firstRunResult.OrderBy(r => r.GroupId).ThenBy(r => r.GroupName));

            for (int i = 0; i < firstRunResult.Count; i++)
            {
                string groupName = firstRunResult[i].GroupName;
                // Each run column binds to RunCollection[i].Value of the row item. It takes its
                // header from the run's Key and its column group from GroupName.
                var definition = new ColumnDefinition() { Header = firstRunResult[i].Key, ColumnGroupName = groupName, DataMemberBinding = new Binding(string.Format("RunCollection[{0}].Value", i)) };

                // Small run sets get wider columns. A maxrunid of 2 gives 80. A maxrunid of 0 or 1
                // gives 100, because the second check overrides the first. A maxrunid of 3 or more
                // keeps the default width.
                if (maxrunid < 3)
                    definition.MinWidth = 80;

                if (maxrunid < 2)
                    definition.MinWidth = 100;

                // WebResponseDetails columns are added only when include is true. They are then
                // made editable and get a cell template built from the run index and key.
                if (firstRunResult[i].GroupType == eGroup.WebResponseDetails)
                {
                    if (include)
                    {
                        definition.IsReadOnly = false;
                        definition.CellDataTemplate = CreateWebResponseTemplate(i, firstRunResult[i].Key);
                        columns.Add(definition);
                    }
                   
                }
                else
                {
                    columns.Add(definition);
                }
            }


            // Description is always the last column; it wraps its text, is capped at 200 wide and
            // 50 high, and uses an edit template.
            columns.Add(new ColumnDefinition() { Header = "Description", DataMemberBinding = new Binding("DashboardModel.Description"), MinWidth = 150, TextWrapping = TextWrapping.Wrap, MaxWidth = 200, MaxHeight = 50, CellDataTemplate = CreateEditDescriptionTemplate() });
            return columns;
        }

        /// <summary>
        /// Raises the new-wizard notification, carrying the selected history type as Tag and the
        /// current test plan. The item argument is not used. A failure is logged and not rethrown.
        /// </summary>
        private void NewWizardAction(object item)
        {
            try
            {
                EventsHandler.RaiseOnNotifyNewWizard(this, new CommonEventArgs() { Tag = Selected_TpHistType, Plan = CurrentTestPlan });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Assigns new DelegateCommand instances on every call, replacing any earlier ones. The
        /// five time-marker commands share CanExecuteSetTimeMarker.
        /// </summary>
        private void InitializeCommandEvents()
        {
            GotoTodayCommand = new DelegateCommand((object parameter) => { GotoTodayCommandExecuted(parameter); }, (object parameter) => { return GotoTodayCommandCanExecute(parameter); });
            NextDateCommand = new DelegateCommand((object parameter) => { NextDateCommandExecuted(parameter); }, (object parameter) => { return NextDateCommandCanExecute(parameter); });
            PrevDateCommand = new DelegateCommand((object parameter) => { PrevDateCommandExecuted(parameter); }, (object parameter) => { return PrevDateCommandCanExecute(parameter); });

            SetFreeCommand = new DelegateCommand((object parameter) => { SetFreeCommandExecuted(parameter); }, (object parameter) => { return CanExecuteSetTimeMarker(parameter); });
            SetBusyCommand = new DelegateCommand((object parameter) => { SetBusyCommandExecuted(parameter); }, (object parameter) => { return CanExecuteSetTimeMarker(parameter); });
            SetOutOfOfficeCommand = new DelegateCommand((object parameter) => { SetOutOfOfficeCommandExecuted(parameter); }, (object parameter) => { return CanExecuteSetTimeMarker(parameter); });
            SetTentativeCommand = new DelegateCommand((object parameter) => { SetTentativeCommandExecuted(parameter); }, (object parameter) => { return CanExecuteSetTimeMarker(parameter); });
            ClearTimeMarkerCommand = new DelegateCommand((object parameter) => { ClearTimeMarkerCommandExecuted(parameter); }, (object parameter) => { return CanExecuteSetTimeMarker(parameter); });
        }
        /// <summary>
        /// Returns as soon as the worker thread starts, so RunHistoryData is still being filled
        /// when this method returns. The thread is started only after the commands are initialized.
        /// </summary>
        public void LoadScheduleViewData()
        {
            try
            {
                InitializeCommandEvents();
                Thread th = null;
                // Work that touches UI-bound state, such as the busy indicator and collection
                // adds, is dispatched. The finally block turns the busy indicator off even after a
                // failure.
                ThreadStart ts = new ThreadStart(delegate
                {
                    try
                    {
                        ApplicationDispatcher.Instance.Dispatch(delegate
                        {
                            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                        });
                        // The collection is replaced before anything is fetched. As a result the
                        // schedule empties at once, and each refresh starts fresh instead of
                        // adding duplicates to earlier results.
                        TreeModelData.Instance.RunHistoryData = new ObservableCollection<RunHistoryAppointment>();
                        OnPropertyChanged(() => TreeModelData.Instance.RunHistoryData);
                        var data = TreeModelData.Instance.TestPlanCollection;
                        var testPlanModels = new TestPlan_Collection(data.SelectMany(r => r.Children).AsEnumerable());
                        var dashboardTestPlan = new TestPlan_Collection(data.SelectMany(r => r.Children).AsEnumerable());
                        // Child plans from all top-level nodes are flattened and their ids joined
                        // with commas. For example, ids 4, 9 and 12 become "4,9,12". That text
                        // goes with the selected repository into a single history query.
                        var testPlanIds = data.SelectMany(r => r.Children).Select(r => r.Id).ToList();
                        var testPlanIdsCsv = string.Join(",", testPlanIds);
                        var runhistory_Collection = HistoryModel.Instance.LoadAllRunHistory(TreeModelData.Instance.SelectedRepository, testPlanIdsCsv);

                        try
                        {
                            // Each run has its own try block, so one bad record is logged and
                            // skipped while the rest still load.
                            foreach (var item in runhistory_Collection)
                            {
                                try
                                {
                                    var matchingTestPlan = new TestPlan();
                                    // Runs whose TP_Id matches no child plan are dropped without
                                    // any message.
                                    matchingTestPlan = testPlanModels.Where(r => r.Id == item.TP_Id).FirstOrDefault();
                                    if (matchingTestPlan != null)
                                    {
                                        // planGroup starts as Dashboard. It changes only when the
                                        // plan has a BIModel and its TaskName equals one of the
                                        // history type names listed. A plan with no BIModel or an
                                        // unlisted TaskName stays Dashboard, and so does
                                        // SSASValidation.
                                        var planGroup = TPType.Dashboard.ToString();
                                        if (matchingTestPlan.TaskName == TPHistType.SSASValidation.ToString() && matchingTestPlan.BIModel != null)
                                        {
                                            planGroup = TPType.Dashboard.ToString();
                                        }
                                        else if (matchingTestPlan.TaskName == TPHistType.PowerBIStress.ToString() && matchingTestPlan.BIModel != null)
                                        {
                                            planGroup = TPType.PowerBIStress.ToString();
                                        }
                                        else if (matchingTestPlan.TaskName == TPHistType.PowerBIUsage.ToString() && matchingTestPlan.BIModel != null)
                                        {
                                            planGroup = TPType.PowerBIUsage.ToString();
                                        }
                                        else if (matchingTestPlan.TaskName == TPHistType.PowerBIValidation.ToString() && matchingTestPlan.BIModel != null)
                                        {
                                            planGroup = TPType.PowerBIValidation.ToString();
                                        }
                                        else if (matchingTestPlan.TaskName == TPHistType.PowerBICompatibility.ToString() && matchingTestPlan.BIModel != null)
                                        {
                                            planGroup = TPType.PowerBICompatibility.ToString();
                                        }
                                        else if (matchingTestPlan.TaskName == TPHistType.PowerBIComparison.ToString() && matchingTestPlan.BIModel != null)
                                        {
                                            planGroup = TPType.PowerBIComparison.ToString();
                                        }
                                        else if (matchingTestPlan.TaskName == TPHistType.PowerBIDependency.ToString() && matchingTestPlan.BIModel != null)
                                        {
                                            planGroup = TPType.PowerBIDependency.ToString();
                                        }
                                        else if (matchingTestPlan.TaskName == TPHistType.PowerBIEntToUser.ToString() && matchingTestPlan.BIModel != null)
                                        {
                                            planGroup = TPType.PowerBIEntToUser.ToString();
                                        }
                                        else if (matchingTestPlan.TaskName == TPHistType.PowerBIDevOps.ToString() && matchingTestPlan.BIModel != null)
                                        {
                                            planGroup = TPType.PowerBIDevOps.ToString();
                                        }
                                        else if (matchingTestPlan.TaskName == TPHistType.PowerBIReportConversion.ToString() && matchingTestPlan.BIModel != null)
                                        {
                                            planGroup = TPType.PowerBIReportConversion.ToString();
                                        }
                                        else if (matchingTestPlan.TaskName == TPHistType.JMeter.ToString() && matchingTestPlan.BIModel != null)
                                        {
                                            planGroup = TPType.JMeter.ToString();
                                        }
                                        else if (matchingTestPlan.TaskName == TPHistType.PowerBIRegression.ToString() && matchingTestPlan.BIModel != null)
                                        {
                                            planGroup = TPType.PowerBIRegression.ToString();
                                        }
                                        else if (matchingTestPlan.TaskName == TPHistType.PowerBIPerformance.ToString() && matchingTestPlan.BIModel != null)
                                        {
                                            planGroup = TPType.PowerBIPerformance.ToString();
                                        }
                                        // Each run becomes a 30-minute appointment that starts at
                                        // the run time. For example, plan Sales with run 42 at
                                        // 10:00 gets a subject of Sales(42)-- followed by the time
                                        // text, and it ends at 10:30.
                                        RunHistoryAppointment Custom_app = new RunHistoryAppointment
                                        {
                                            Start = item.Time,
                                            End = item.Time.AddMinutes(30),
                                            Subject = matchingTestPlan.Name + "(" + item.Id + ")--" + item.Time.ToString(),
                                            PlanName = matchingTestPlan.Name,
                                            PlanGroup = planGroup.ToString(),
                                            LecturePart = matchingTestPlan.Name + "," + planGroup.ToString(),
                                            BackgroundBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0x16, 0xab, 0xa9)),
                                            PathData = "",
                                            TP_Plan = matchingTestPlan,
                                            RunHistory_Id = item.Id,
                                            RunHistory_TP_Id = item.TP_Id
                                        };
                                        // The brush is created on the worker thread. Freezing it
                                        // lets the UI thread use it when the appointment is drawn.
                                        Custom_app.BackgroundBrush.Freeze();
                                        // Gives every appointment a resource of type TestPlan
                                        // named after its plan group. A ResourceGroupDescription
                                        // for that type, as added by ToggleGroupBy, can then group
                                        // appointments by plan group.
                                        Custom_app.Resources.Add(new Resource()
                                        {
                                            DisplayName = planGroup,
                                            ResourceName = planGroup,
                                            ResourceType = "TestPlan"
                                        });
                                        // RunHistoryData is an ObservableCollection raised for
                                        // binding, so each add and its change notification are
                                        // dispatched to the UI thread one appointment at a time.
                                        ApplicationDispatcher.Instance.Dispatch((Action)delegate
                                        {
                                            TreeModelData.Instance.RunHistoryData.Add(Custom_app);
                                            OnPropertyChanged(() => TreeModelData.Instance.RunHistoryData);
                                        });
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                    }
                    catch (Exception ex)
                    {
                        // This outer catch logs only the exception message, unlike the per-run
                        // catches, which log the whole exception.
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
                // IsBackground lets the application exit without waiting for a load that is still
                // running.
                th = new Thread(ts) { IsBackground = true };
                th.Start();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }

        /// <summary>
        /// A refresh reruns the full load, which also recreates the commands and clears the current
        /// appointments.
        /// </summary>
        private void RefreshAction(object item)
        {
            try
            {
                LoadScheduleViewData();
            }
            catch(Exception ex)
            {
                Logger4Net.Write(LogLevel.Error, string.Format("Error occurred while refreshing schedules. exception {0}", Environment.NewLine + ex.Message));
            }
        }

        /// <summary>
        /// Returns true only when the parameter is an enumerable that holds at least one
        /// Appointment. A null parameter, a non-enumerable parameter or a collection with no
        /// appointments disables all five marker commands.
        /// </summary>
        private bool CanExecuteSetTimeMarker(object parameter)
        {
            var items = parameter as IEnumerable;
            return items != null && items.OfType<Appointment>().Any();
        }

        /// <summary>
        /// Asks the marker commands and GotoToday to re-evaluate whether they can run. Next and
        /// Prev are not included because their CanExecute always returns true.
        /// </summary>
        private void CommandsInvalidateCanExecute()
        {
            SetFreeCommand.InvalidateCanExecute();
            SetBusyCommand.InvalidateCanExecute();
            SetOutOfOfficeCommand.InvalidateCanExecute();
            SetTentativeCommand.InvalidateCanExecute();
            ClearTimeMarkerCommand.InvalidateCanExecute();
            GotoTodayCommand.InvalidateCanExecute();
        }

        /// <summary>
        /// Toggles grouping by a resource type. An existing ResourceGroupDescription for that type
        /// is removed; otherwise a new one is added. showNullGroup only matters when a description
        /// is added.
        /// </summary>
        private void ToggleGroupBy(string resourceName, bool showNullGroup)
        {
            var existing = GroupDescriptions.OfType<ResourceGroupDescription>().FirstOrDefault(d => d.ResourceType == resourceName);
            if (existing != null)
            {
                GroupDescriptions.Remove(existing);
            }
            else
            {
                GroupDescriptions.Add(new ResourceGroupDescription() { ResourceType = resourceName, ShowNullGroup = showNullGroup });
            }

            OnPropertyChanged(() => GroupDescriptions);
        }

        private void GotoTodayCommandExecuted(object parameter)
        {
            GoToDate(DateTime.Now);
        }

        private bool GotoTodayCommandCanExecute(object parameter)
        {
            // Compares only the date part, so the command stays disabled at any time of today and
            // becomes enabled once CurrentDate is on another day.
            return CurrentDate.Date != DateTime.Today;
        }

        private void NextDateCommandExecuted(object parameter)
        {
            // The parameter must be a DateTimeInterval, and any other type makes the cast throw.
            // Its Days value sets the step; for example, a 7-day interval moves CurrentDate
            // forward one week.
            var timeInterval = (DateTimeInterval)parameter;
            GoToDate(CurrentDate.AddDays(timeInterval.Days));
        }

        private bool NextDateCommandCanExecute(object parameter)
        {
            return true;
        }

        private void PrevDateCommandExecuted(object parameter)
        {
            var timeInterval = (DateTimeInterval)parameter;
            // Uses the same cast as NextDate but negates Days, so a 7-day interval moves
            // CurrentDate back one week.
            GoToDate(CurrentDate.AddDays(-((DateTimeInterval)parameter).Days));
        }

        private bool PrevDateCommandCanExecute(object parameter)
        {
            return true;
        }

        private void SetFreeCommandExecuted(object parameter)
        {
            SetTimeMarker(parameter, TimeMarker.Free);
        }

        private void SetBusyCommandExecuted(object parameter)
        {
            SetTimeMarker(parameter, TimeMarker.Busy);
        }

        private void SetOutOfOfficeCommandExecuted(object parameter)
        {
            SetTimeMarker(parameter, TimeMarker.OutOfOffice);
        }

        private void SetTentativeCommandExecuted(object parameter)
        {
            SetTimeMarker(parameter, TimeMarker.Tentative);
        }

        private void ClearTimeMarkerCommandExecuted(object parameter)
        {
            SetTimeMarker(parameter, null);
        }

        /// <summary>
        /// Wraps each appointment change in EditItem and CommitEdit so the collection view records
        /// it as an edit. A null marker clears the appointment's marker. Items that are not
        /// appointments are skipped. If one edit throws, the loop stops and the appointments
        /// already edited stay committed.
        /// </summary>
        private void SetTimeMarker(object parameter, TimeMarker timeMarker)
        {
            var items = parameter as IEnumerable;
            try
            {
                if (items != null)
                {
                    foreach (var appointment in items.OfType<Appointment>())
                    {
                        EditableCollectionView.EditItem(appointment);
                        appointment.TimeMarker = timeMarker;
                        EditableCollectionView.CommitEdit();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void GoToDate(DateTime date)
        {
            CurrentDate = date;
        }
        #region Command

        /// <summary>
        /// Created the first time it is read and reused on every later read.
        /// </summary>
        public DelegateCommand DashboardViewErrorMessageCommand
        {
            get
            {
                if (_DashboardViewErrorMessageCommand == null)
                {
                    _DashboardViewErrorMessageCommand = new DelegateCommand((object parameter) => { DashboardViewErrorMessageAction(parameter); });
                }

                return _DashboardViewErrorMessageCommand;
            }
        }
        /// <summary>
        /// Shows the message attached to a run model, a dashboard model or a plain string. An empty
        /// message raises an alert for any non-string item, including unknown item types, because
        /// Message stays empty for them. An empty string item is ignored without an alert. The busy
        /// indicator is cleared in finally, even when showing the message fails.
        /// </summary>
        private void DashboardViewErrorMessageAction(object item)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            try
            {

                string Message = string.Empty;
                if (item is DashboardsRunModel)
                {
                    DashboardsRunModel selectItem = (DashboardsRunModel)item;
                    Message = selectItem.Message;
                }

                else if (item is DashboardModel)
                {
                    DashboardModel selectItem = (DashboardModel)item;
                    Message = selectItem.Messages;
                }
                else if (item is string)
                {
                    Message = item.ToString();
                }

                if (string.IsNullOrEmpty(Message))
                {
                    if (item is string)
                    {
                        //do nothing
                    }
                    else
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Header = "Alert",
                            Content = "No message found for selected item.",
                            Owner = Application.Current.MainWindow
                        });
                    }


                }
                else
                {

                    ViewXml(true, Message, "Message");

                }

            }
            catch (Exception x)
            {
                Logger4Net.WriteException(x);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
        #endregion
    }
}
