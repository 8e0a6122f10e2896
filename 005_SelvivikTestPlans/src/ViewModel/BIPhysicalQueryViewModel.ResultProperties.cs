/*
 * Holds the bindable result state and commands for a physical-query test plan screen. Lazily
 * created collections hold query, run and history models. The pie chart collection's setter
 * derives per-status counts and an overall Pass/Fail status from the chart slices. Simple
 * properties store a backing field and then raise OnPropertyChanged so bound controls refresh.
 * Commands are built on first read and cached, so later reads return the same instance. Some
 * commands only raise EventsHandler events carrying the current TestPlan, while others hand off to
 * named handler methods of the view model.
 */
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;


namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Backing field for PhyQuery_ModelCollection; stays null until the getter first runs.
        /// </summary>
        PhysicalQueryModelCollection _PhyQuery_ModelCollection;

        /// <summary>
        /// The getter creates an empty collection on first read, so bindings never receive null. If
        /// null is assigned through the setter, the next read quietly replaces it with a new empty
        /// collection and raises no change notification.
        /// </summary>
        public PhysicalQueryModelCollection PhyQuery_ModelCollection
        {
            get
            {
                if (_PhyQuery_ModelCollection == null)
                {
                    _PhyQuery_ModelCollection = new PhysicalQueryModelCollection();
                }
                return _PhyQuery_ModelCollection;
            }
            set
            {
                _PhyQuery_ModelCollection = value;
                OnPropertyChanged(() => PhyQuery_ModelCollection);
            }
        }

        /// <summary>
        /// Backing field and property for run models. They use the same lazy-creation rule as
        /// PhyQuery_ModelCollection: a null field is replaced by an empty collection on read.
        /// </summary>
        PhysicalQueryRunModelCollection _PhyQuery_RunModelCollection;
        public PhysicalQueryRunModelCollection PhyQuery_RunModelCollection
        {
            get
            {
                if (_PhyQuery_RunModelCollection == null)
                {
                    _PhyQuery_RunModelCollection = new PhysicalQueryRunModelCollection();
                }
                return _PhyQuery_RunModelCollection;
            }
            set
            {
                _PhyQuery_RunModelCollection = value;
                OnPropertyChanged(() => PhyQuery_RunModelCollection);
            }
        }

        /// <summary>
        /// Backing field and property for run history entries, created empty on first read in the
        /// same way as the other query collections.
        /// </summary>
        PhysicalQueryHistoryModelCollection _PhyQuery_HistoryModelCollection;
        public PhysicalQueryHistoryModelCollection PhyQuery_HistoryModelCollection
        {
            get
            {
                if (_PhyQuery_HistoryModelCollection == null)
                {
                    _PhyQuery_HistoryModelCollection = new PhysicalQueryHistoryModelCollection();
                }
                return _PhyQuery_HistoryModelCollection;
            }
            set
            {
                _PhyQuery_HistoryModelCollection = value;
                OnPropertyChanged(() => PhyQuery_HistoryModelCollection);
            }
        }

        /// <summary>
        /// Backing field for the pie chart slices; the counts and Final_Status shown below are
        /// derived from it whenever a new collection is assigned.
        /// </summary>
        private ChartModelCollection _pieChartCollection;

        /// <summary>
        /// The getter lazily creates an empty chart collection. The setter also recomputes
        /// All_Value, the five status counts and Final_Status from the assigned slices before it
        /// raises its own change notification.
        /// </summary>
        public ChartModelCollection PieChartCollection
        {
            get
            {
                if (_pieChartCollection == null)
                {
                    _pieChartCollection = new ChartModelCollection();
                }
                return _pieChartCollection;
            }

            set
            {
                _pieChartCollection = value;

                // When null is assigned, the counts and Final_Status keep their previous values
                // and only the notification is raised. The next read of the property then creates
                // a fresh empty collection.
                if (value != null)
                {
                    // All_Value sums Count over every slice whose Name is not the empty string,
                    // regardless of status. Slices of any other status therefore add to the total
                    // as well as to their own count.
                    All_Value = PieChartCollection.Where(r => r.Name != String.Empty).Sum(r => r.Count);
                    // Status matching upper-cases and trims the slice name, so "pass", "Pass " and
                    // "PASS" all count toward Pass_Value. Each status count sums all matching
                    // slices, so duplicate names are added together.
                    Pass_Value = PieChartCollection.Where(r => r.Name.ToUpper().Trim() == "PASS").Sum(r => r.Count);
                    Fail_Value = PieChartCollection.Where(r => r.Name.ToUpper().Trim() == "FAIL").Sum(r => r.Count);
                    Warning_Value = PieChartCollection.Where(r => r.Name.ToUpper().Trim() == "WARNING").Sum(r => r.Count);

                    Error_Value = PieChartCollection.Where(r => r.Name.ToUpper().Trim() == "ERROR").Sum(r => r.Count);
                    Running_Value = PieChartCollection.Where(r => r.Name.ToUpper().Trim() == "RUNNING").Sum(r => r.Count);
                    // Final_Status is "Pass" only when every counted slice is a PASS slice. For
                    // example, Pass 8 and Fail 2 give All 10 and Pass 8, so the result is "Fail".
                    // Pass 5 and Warning 1 also give "Fail". An empty collection gives All 0 and
                    // Pass 0, which yields "Pass".
                    if (All_Value == Pass_Value)
                    {
                        Final_Status = "Pass";
                    }
                    else
                    {
                        Final_Status = "Fail";
                    }
                }
                // Notification for the collection itself comes last. The derived properties have
                // already raised their own notifications through their setters.
                OnPropertyChanged(() => PieChartCollection);
            }
        }


        /// <summary>
        /// Unlike the query collections above, this property returns its backing field as is, with
        /// no lazy creation, so it can be null until something assigns it.
        /// </summary>
        public PhysicalQueryRunModelCollection History_collection
        {
            get
            {
                return _history_collection;
            }
            set
            {
                _history_collection = value;
                OnPropertyChanged(() => History_collection);

            }
        }

        /// <summary>
        /// The getter turns a null status into the empty string, so bindings see "" rather than
        /// null before any chart data has been assigned.
        /// </summary>
        public string Final_Status
        {
            get
            {
                if (string.IsNullOrEmpty(_Final_Status))
                {
                    _Final_Status = string.Empty;
                }
                return _Final_Status;
            }
            set
            {
                _Final_Status = value;
                OnPropertyChanged(() => Final_Status);
            }
        }

        /// <summary>
        /// Total of all named chart slices. It is normally written by the PieChartCollection
        /// setter, but its public setter lets it be overwritten independently, which breaks its
        /// relation to the slices.
        /// </summary>
        public int All_Value
        {
            get
            {
                return _All_Value;
            }
            set
            {
                _All_Value = value;
                OnPropertyChanged(() => All_Value);
            }
        }
        /// <summary>
        /// Number of slices named PASS (case-insensitive, trimmed). It is compared against
        /// All_Value to decide Final_Status.
        /// </summary>
        public int Pass_Value
        {
            get
            {
                return _Pass_Value;
            }
            set
            {
                _Pass_Value = value;
                OnPropertyChanged(() => Pass_Value);
            }
        }

        /// <summary>
        /// Sum of counts for slices named FAIL; it is derived only when PieChartCollection is
        /// assigned.
        /// </summary>
        public int Fail_Value
        {
            get
            {
                return _Fail_Value;
            }
            set
            {
                _Fail_Value = value;
                OnPropertyChanged(() => Fail_Value);
            }
        }

        /// <summary>
        /// Sum of counts for slices named WARNING. Warning slices still count toward All_Value, so
        /// any warnings make Final_Status "Fail".
        /// </summary>
        public int Warning_Value
        {
            get
            {
                return _Warning_Value;
            }
            set
            {
                _Warning_Value = value;
                OnPropertyChanged(() => Warning_Value);
            }
        }

        /// <summary>
        /// Sum of counts for slices named ERROR, derived in the PieChartCollection setter.
        /// </summary>
        public int Error_Value
        {
            get
            {
                return _Error_Value;
            }
            set
            {
                _Error_Value = value;
                OnPropertyChanged(() => Error_Value);
            }
        }

        /// <summary>
        /// Sum of counts for slices named RUNNING, derived in the PieChartCollection setter.
        /// </summary>
        public int Running_Value
        {
            get
            {
                return _Running_Value;
            }
            set
            {
                _Running_Value = value;
                OnPropertyChanged(() => Running_Value);
            }
        }

        /// <summary>
        /// Notifying flag for the "all" result filter. This setter and the per-status ones below
        /// have no side effects beyond raising change notification.
        /// </summary>
        public bool Is_All_Checked
        {
            get
            {
                return _Is_All_Checked;
            }
            set
            {
                _Is_All_Checked = value;
                OnPropertyChanged(() => Is_All_Checked);
            }
        }

        /// <summary>
        /// Notifying flag for the Pass result filter; assigning it does not change any other flag.
        /// </summary>
        public bool Is_Pass_Checked
        {
            get
            {
                return _Is_Pass_Checked;
            }
            set
            {
                _Is_Pass_Checked = value;
                OnPropertyChanged(() => Is_Pass_Checked);
            }
        }
        /// <summary>
        /// Notifying flag for the Fail result filter.
        /// </summary>
        public bool Is_Fail_Checked
        {
            get
            {
                return _Is_Fail_Checked;
            }
            set
            {
                _Is_Fail_Checked = value;
                OnPropertyChanged(() => Is_Fail_Checked);
            }
        }
        /// <summary>
        /// Notifying flag for the Warning result filter.
        /// </summary>
        public bool Is_Warning_Checked
        {
            get
            {
                return _Is_Warning_Checked;
            }
            set
            {
                _Is_Warning_Checked = value;
                OnPropertyChanged(() => Is_Warning_Checked);
            }
        }
        /// <summary>
        /// Notifying flag for the Error result filter.
        /// </summary>
        public bool Is_Error_Checked
        {
            get
            {
                return _Is_Error_Checked;
            }
            set
            {
                _Is_Error_Checked = value;
                OnPropertyChanged(() => Is_Error_Checked);
            }
        }
        /// <summary>
        /// Notifying flag for the Running result filter.
        /// </summary>
        public bool Is_Running_Checked
        {
            get
            {
                return _Is_Running_Checked;
            }
            set
            {
                _Is_Running_Checked = value;
                OnPropertyChanged(() => Is_Running_Checked);
            }
        }



        /// <summary>
        /// Cached command from Selvivik.Common with a string parameter, so the bound view passes a
        /// string value to ResultsSelectionAction_normal.
        /// </summary>
        Selvivik.Common.Command.DelegateCommand<string> _resultsSelectionCommand;
        public Selvivik.Common.Command.DelegateCommand<string> ResultsSelectionCommand
        {

            get
            {
                if (_resultsSelectionCommand == null)
                {
                    _resultsSelectionCommand = new Selvivik.Common.Command.DelegateCommand<string>(ResultsSelectionAction_normal);
                }
                return _resultsSelectionCommand;
            }
        }



        /// <summary>
        /// The setter also notifies ALMVisibilty, so any binding on that property re-evaluates
        /// whenever the selected history entry changes.
        /// </summary>
        public PhysicalQueryHistoryModel SelectedRunHistory
        {
            get
            {
                return _selectedRunHistory;
            }
            set
            {
                _selectedRunHistory = value;
                OnPropertyChanged(() => SelectedRunHistory);
                OnPropertyChanged(() => ALMVisibilty);
            }
        }

        /// <summary>
        /// Access group list, with no lazy creation; it stays null until assigned.
        /// </summary>
        private AccessGroupsModelCollection _groupsCollection;

        public AccessGroupsModelCollection GroupsCollection
        {
            get
            {
                return _groupsCollection;
            }
            set
            {
                _groupsCollection = value;
                OnPropertyChanged(() => GroupsCollection);
            }
        }

        /// <summary>
        /// Telerik DelegateCommand whose handler receives the bound item as an object and displays
        /// its message.
        /// </summary>
        DelegateCommand _ViewErrorMessageCommand;
        public DelegateCommand ViewErrorMessageCommand
        {
            get
            {
                if (_ViewErrorMessageCommand == null)
                {
                    _ViewErrorMessageCommand = new DelegateCommand(ViewErrorMessageAction);
                }
                return _ViewErrorMessageCommand;
            }
        }
        /// <summary>
        /// Resolves the text to show from the parameter's type: the Message of a run model, the
        /// Message of a query model, or the string itself. Any other type, including null, leaves
        /// the text empty. The busy indicator is switched on first and cleared in the finally
        /// block, so it is cleared even on the early returns and on exceptions.
        /// </summary>
        private void ViewErrorMessageAction(object item)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            try
            {
                string str = string.Empty;
                if (item is PhysicalQueryRunModel)
                {
                    PhysicalQueryRunModel run_Item = (PhysicalQueryRunModel)item;
                    str = run_Item.Message;
                }
                else if (item is PhysicalQueryModel)
                {
                    PhysicalQueryModel proc_Item = (PhysicalQueryModel)item;
                    str = proc_Item.Message;
                }
                else if (item is string)
                {
                    str = item.ToString();
                }

                // An empty or missing message is handled differently by parameter type. A string
                // parameter returns silently. A model or unrecognized parameter shows an alert
                // owned by the main window, so the user learns the item has no message.
                if (String.IsNullOrEmpty(str))
                {
                    if (item is string)
                    {
                        return;
                    }
                    RadWindow.Alert(new DialogParameters() { Header = "Alert", Content = "No message found for selected item.", Owner = Application.Current.MainWindow });
                    return;
                }
                // Non-empty text is passed to ViewXml together with the argument "Message".
                ViewXml(true, str, "Message");

            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so a failure while showing the message
                // never reaches the command's caller.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }



        }


        /// <summary>
        /// Cached command bound to TestPlanStepAction, created on first read.
        /// </summary>
        DelegateCommand _testPlanCommand;
        public DelegateCommand TestPlanCommand
        {
            get
            {
                if (_testPlanCommand == null)
                {
                    _testPlanCommand = new DelegateCommand(TestPlanStepAction);
                }
                return _testPlanCommand;
            }
        }

        /// <summary>
        /// Cached navigation command whose handler is Save_Click.
        /// </summary>
        DelegateCommand _navigationCommand;
        public DelegateCommand NavigationCommand
        {
            get
            {
                if (_navigationCommand == null)
                {
                    _navigationCommand = new DelegateCommand(Save_Click);
                }
                return _navigationCommand;
            }
        }

        /// <summary>
        /// String-parameter command from Selvivik.Common; the bound view passes "Next" or "Back" as
        /// the parameter.
        /// </summary>
        Selvivik.Common.Command.DelegateCommand<string> _startnavigationCommand;
        public Selvivik.Common.Command.DelegateCommand<string> StartNavigationCommand
        {
            get
            {
                if (_startnavigationCommand == null)
                {


                    _startnavigationCommand = new Selvivik.Common.Command.DelegateCommand<string>(StartNavigationAction);
                }
                return _startnavigationCommand;
            }
        }

        /// <summary>
        /// Culture settings are applied before anything else. "Next" moves the wizard to page index
        /// 1 and "Back" moves it to index 0. Matching is exact and case-sensitive, and null or any
        /// other string changes nothing. The index change is dispatched through
        /// ApplicationDispatcher instead of being set directly.
        /// </summary>
        private void StartNavigationAction(string item)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                if (item != null)
                {
                    switch (item.ToString())
                    {
                        case "Next":
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    Radwizard_selectedpageindex = 1;
                                });

                            }
                            break;
                        case "Back":
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    Radwizard_selectedpageindex = 0;
                                });


                            }
                            break;

                    }
                }


            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // The busy indicator is cleared only when no data load is still in progress, so a
                // load started elsewhere keeps it visible.
                if (!Is_BusyModel.IsStillLoadingData)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                }
            }

        }


        /// <summary>
        /// Cached import command; its handler only raises an event for the current plan.
        /// </summary>
        DelegateCommand _importGoUrlsCommand;
        public DelegateCommand ImportGoUrlsCommand
        {
            get
            {
                if (_importGoUrlsCommand == null)
                {
                    _importGoUrlsCommand = new DelegateCommand(ImportGoUrls_Normal);
                }
                return _importGoUrlsCommand;
            }
        }

        DelegateCommand _exportGoUrlsCommand;
        public DelegateCommand ExportGoUrlsCommand
        {
            get
            {
                if (_exportGoUrlsCommand == null)
                {
                    _exportGoUrlsCommand = new DelegateCommand(ExportGoUrls_normal);
                }
                return _exportGoUrlsCommand;
            }
        }

        /// <summary>
        /// Raises the import event with TestPlan both as the sender and inside the event arguments,
        /// so listeners can check which plan the request belongs to.
        /// </summary>
        private void ImportGoUrls_Normal(object obj)
        {
            EventsHandler.RaiseOnImportTestCase(TestPlan, new CommonEventArgs
            {
                Plan = TestPlan
            });
        }

        /// <summary>
        /// Raises the export event in the same way as the import event, passing the current plan as
        /// sender and argument.
        /// </summary>
        private void ExportGoUrls_normal(object obj)
        {
            EventsHandler.RaiseOnExportTestCase(TestPlan, new CommonEventArgs
            {
                Plan = TestPlan
            });

        }



        /// <summary>
        /// Cached command bound to AddConnectionAction.
        /// </summary>
        DelegateCommand _addConnectionCommand;
        public DelegateCommand AddConnectionCommand
        {
            get
            {
                if (_addConnectionCommand == null)
                {
                    _addConnectionCommand = new DelegateCommand(AddConnectionAction);
                }
                return _addConnectionCommand;
            }
        }

        /// <summary>
        /// Backing field for SaveDataCommand, which runs SaveScreenTwo.
        /// </summary>
        DelegateCommand _saveDataCommand;

        public DelegateCommand SaveDataCommand
        {
            get
            {
                if (_saveDataCommand == null)
                {
                    _saveDataCommand = new DelegateCommand(SaveScreenTwo);
                }
                return _saveDataCommand;
            }
        }

        /// <summary>
        /// Cached save command that runs SavecommandNormal.
        /// </summary>
        DelegateCommand _saveCommand;
        public DelegateCommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new DelegateCommand(SavecommandNormal);
                }
                return _saveCommand;
            }
        }

        /// <summary>
        /// Cached remove command whose handler raises the remove-test-case event.
        /// </summary>
        DelegateCommand _removeCommand;
        public DelegateCommand RemoveCommand
        {
            get
            {
                if (_removeCommand == null)
                {
                    _removeCommand = new DelegateCommand(RemoveAction_normal);
                }
                return _removeCommand;
            }
        }

        /// <summary>
        /// Only raises the remove event for the current plan. Any removal is done by whichever
        /// handlers listen to that event.
        /// </summary>
        private void RemoveAction_normal(object obj)
        {
            EventsHandler.RaiseOnRemoveTestCase(TestPlan, new CommonEventArgs
            {
                Plan = TestPlan
            });

        }

        /// <summary>
        /// Cached command bound to BenchmarkAction.
        /// </summary>
        DelegateCommand _BenchmarkCommand;
        public DelegateCommand BenchmarkCommand
        {
            get
            {
                if (_BenchmarkCommand == null)
                {
                    _BenchmarkCommand = new DelegateCommand(BenchmarkAction);
                }
                return _BenchmarkCommand;
            }
        }

        /// <summary>
        /// The report XML benchmark commands are split in two: "create or view" runs
        /// LoadModelAsync, and "update" runs CheckSessionAndLoadModelAsync.
        /// </summary>
        DelegateCommand _CreateOrViewReportXMLBenchmarkCommand;
        public DelegateCommand CreateOrViewReportXMLBenchmarkCommand
        {
            get
            {
                if (_CreateOrViewReportXMLBenchmarkCommand == null)
                {
                    _CreateOrViewReportXMLBenchmarkCommand = new DelegateCommand(LoadModelAsync);
                }
                return _CreateOrViewReportXMLBenchmarkCommand;
            }
        }

        DelegateCommand _UpdateReportXMLBenchmarkCommand;
        public DelegateCommand UpdateReportXMLBenchmarkCommand
        {
            get
            {
                if (_UpdateReportXMLBenchmarkCommand == null)
                {
                    _UpdateReportXMLBenchmarkCommand = new DelegateCommand(CheckSessionAndLoadModelAsync);
                }
                return _UpdateReportXMLBenchmarkCommand;
            }
        }

        /// <summary>
        /// The physical query benchmark commands follow the same split: view runs
        /// ViewPhysicalQueryBenchmark, and update runs PhysicalQueryBenchmark.
        /// </summary>
        DelegateCommand _CreateOrViewPhyQueryBenchmarkCommand;
        public DelegateCommand CreateOrViewPhyQueryBenchmarkCommand
        {
            get
            {
                if (_CreateOrViewPhyQueryBenchmarkCommand == null)
                {
                    _CreateOrViewPhyQueryBenchmarkCommand = new DelegateCommand(ViewPhysicalQueryBenchmark);
                }
                return _CreateOrViewPhyQueryBenchmarkCommand;
            }
        }

        DelegateCommand _UpdatePhyQueryBenchmarkCommand;
        public DelegateCommand UpdatePhyQueryBenchmarkCommand
        {
            get
            {
                if (_UpdatePhyQueryBenchmarkCommand == null)
                {
                    _UpdatePhyQueryBenchmarkCommand = new DelegateCommand(PhysicalQueryBenchmark);
                }
                return _UpdatePhyQueryBenchmarkCommand;
            }
        }

        /// <summary>
        /// The log query benchmark commands follow the same split: load runs
        /// ExecuteLoadAndRetreiveCommand, and edit runs ExecuteEditBenchmarkCommand.
        /// </summary>
        DelegateCommand _CreateOrViewLogQueryBenchmarkCommand;
        public DelegateCommand CreateOrViewLogQueryBenchmarkCommand
        {
            get
            {
                if (_CreateOrViewLogQueryBenchmarkCommand == null)
                {
                    _CreateOrViewLogQueryBenchmarkCommand = new DelegateCommand(ExecuteLoadAndRetreiveCommand);
                }
                return _CreateOrViewLogQueryBenchmarkCommand;
            }
        }

        DelegateCommand _UpdateLogQueryBenchmarkCommand;

        public DelegateCommand UpdateLogQueryBenchmarkCommand
        {
            get
            {
                if (_UpdateLogQueryBenchmarkCommand == null)
                {
                    _UpdateLogQueryBenchmarkCommand = new DelegateCommand(ExecuteEditBenchmarkCommand);
                }
                return _UpdateLogQueryBenchmarkCommand;
            }
        }


        /// <summary>
        /// Cached command that calls AddReports directly, with no event involved.
        /// </summary>
        DelegateCommand _addReportPagesCommand;
        public DelegateCommand AddReportPagesCommand
        {
            get
            {
                if (_addReportPagesCommand == null)
                {
                    _addReportPagesCommand = new DelegateCommand(AddReports);
                }
                return _addReportPagesCommand;
            }
        }
        /// <summary>
        /// Raises the add-test-case event for the current plan; EventsHandler_OnAddTestCase reacts
        /// to that event when it is subscribed.
        /// </summary>
        private void BrowseAndAddReports_Normal(object obj)
        {
            EventsHandler.RaiseOnAddTestCase(TestPlan, new CommonEventArgs
            {
                Plan = TestPlan
            });
        }

        /// <summary>
        /// Acts only when the event's plan has the same Id as this view model's TestPlan and the
        /// selected tab's plan has the same Name. Because an event can reach every open plan, this
        /// check lets only the active tab add reports. If no tab is selected, nothing happens. A
        /// Plan that is not a TestPlan makes the cast throw, and the exception is caught and
        /// logged.
        /// </summary>
        private async void EventsHandler_OnAddTestCase(object sender, CommonEventArgs e)
        {
            try
            {
                var testPlan = (TestPlan)e.Plan;
                var selectedTab = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                if ((testPlan.Id == TestPlan.Id) && (selectedTab != null && selectedTab.TestPlan.Name == TestPlan.Name))
                {
                    AddReports(null);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }


        /// <summary>
        /// Cached run command bound to RunActionOne_normal.
        /// </summary>
        DelegateCommand _runCommand;

        public DelegateCommand RunCommand
        {
            get
            {
                if (_runCommand == null)
                {
                    _runCommand = new DelegateCommand(RunActionOne_normal);
                }
                return _runCommand;
            }
        }


        /// <summary>
        /// Backing field for IsStopEnable; it starts as false, so stop is disabled until something
        /// sets it.
        /// </summary>
        private bool _isStopEnable;

        public bool IsStopEnable
        {
            get
            {
                return _isStopEnable;
            }
            set
            {
                _isStopEnable = value;
                OnPropertyChanged(() => IsStopEnable);
            }
        }


        /// <summary>
        /// Cached command whose handler, OnRunHistorySelectionChanged_normal, responds to changes
        /// in the selected run history.
        /// </summary>
        DelegateCommand _selectedRunHistoryChangeCommand;

        public DelegateCommand SelectedRunHistoryChangeCommand
        {
            get
            {
                if (_selectedRunHistoryChangeCommand == null)
                {
                    _selectedRunHistoryChangeCommand = new DelegateCommand(OnRunHistorySelectionChanged_normal);
                }
                return _selectedRunHistoryChangeCommand;
            }
        }

        /// <summary>
        /// Notifying flag that controls whether running is allowed; its backing field is
        /// _isRunEnable.
        /// </summary>
        public bool IsRunEnable
        {
            get
            {
                return _isRunEnable;
            }
            set
            {
                _isRunEnable = value;
                OnPropertyChanged(() => IsRunEnable);
            }
        }

        /// <summary>
        /// Uses the parameterless command type from Selvivik.Common, so StopAction_normal takes no
        /// arguments.
        /// </summary>
        Selvivik.Common.Command.DelegateCommand _stopCommand;

        public Selvivik.Common.Command.DelegateCommand StopCommand
        {
            get
            {
                if (_stopCommand == null)
                {
                    _stopCommand = new Selvivik.Common.Command.DelegateCommand(StopAction_normal);
                }
                return _stopCommand;
            }
        }

        /// <summary>
        /// Only raises the stop-run event for the current plan. Handlers subscribed to that event
        /// perform the actual stop.
        /// </summary>
        private void StopAction_normal()
        {
            EventsHandler.RaiseOnStopTestRun(TestPlan, new CommonEventArgs
            {
                Plan = TestPlan
            });
        }
    }
}
