/*
 * Helpers for the stress-test plan wizard view model. Small predicates feed LINQ queries over
 * prompt types, dashboards, test plans and run history, and alert helpers show the message
 * registered under a code, several of them also clearing IsNext to stop the wizard from advancing.
 * Step helpers move SelectedProgressItem to the TestPlanSteps entry with a target Id, and loaders
 * pull dashboards and run history through DBHelper. They share the partial class's state
 * (SelectedProgressItem, IsNext, Is_BusyModel, TestPlan, RunHistoryCollection,
 * ChartStatCollection), so navigation and history helpers expect SelectedProgressItem, TestPlan
 * and, where used, SelectedRunHistory to be set first.
 */
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;


namespace Selvivik.TestPlans.ViewModel
{

    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Only raises change notification so bindings re-read StressDataCollection; the collection
        /// itself is not touched.
        /// </summary>
        private void UpdateDashboardCollectionChanges() => OnPropertyChanged(() => StressDataCollection);
        /// <summary>
        /// Completion step after stress data is loaded: it notifies bindings of
        /// StressDataCollection and then clears the busy indicator.
        /// </summary>
        private void LoadStressDataAction()
        {
            OnPropertyChanged(() => StressDataCollection);
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// SAP prompt predicates compare the item's text with the enum member's ToString result, so
        /// a match needs exactly the same case and spelling as the member name.
        /// </summary>
        private static bool IsSapStringPrompt(SAPPromptTypeItem r) => r.Item == SAPPromptType.String.ToString();

        private static bool IsSapNumberPrompt(SAPPromptTypeItem r) => r.Item == SAPPromptType.Number.ToString();

        private static bool IsSapDatePrompt(SAPPromptTypeItem r) => r.Item == SAPPromptType.Date.ToString();

        /// <summary>
        /// Cognos value-type predicates treat Id 0 as advanced and Id 1 as answer set; every pair
        /// below has the same bodies and differs only in name, so any other Id matches neither.
        /// </summary>
        private static bool IsAdvancedValueTypeOnPromptRun(CognosPromptValueType r) => r.Id == 0;

        private static bool IsAnswerSetValueTypeOnPromptRun(CognosPromptValueType r) => r.Id == 1;

        private static bool IsAdvancedValueTypeOnNavigation(CognosPromptValueType r) => r.Id == 0;

        private static bool IsAnswerSetValueTypeOnNavigation(CognosPromptValueType r) => r.Id == 1;

        private static bool IsSapCrystalTablePrompt(SAPPromptTypeItem r) => r.Item == SAPPromptType.CrystalTable.ToString();

        private static bool IsSapBoolPrompt(SAPPromptTypeItem r) => r.Item == SAPPromptType.Bool.ToString();

        private static bool IsSapVariablePrompt(SAPPromptTypeItem r) => r.Item == SAPPromptType.Variable.ToString();

        /// <summary>
        /// Matches crystal attribute items whose text equals the Prompt member name of
        /// SAPCrystalAttributeType.
        /// </summary>
        private static bool IsPromptAttribute(SAPCrystalAttributeTypeItem r) => r.Item == SAPCrystalAttributeType.Prompt.ToString();

        private static bool IsAdvancedValueTypeOnHistorySelection(CognosPromptValueType r) => r.Id == 0;

        private static bool IsAnswerSetValueTypeOnHistorySelection(CognosPromptValueType r) => r.Id == 1;

        private static bool IsAdvancedValueTypeOnHistoryPrompt(CognosPromptValueType r) => r.Id == 0;

        private static bool IsAnswerSetValueTypeOnHistoryPrompt(CognosPromptValueType r) => r.Id == 1;

        /// <summary>
        /// BIP prompt predicates use the same string comparison against BIPPromptType member names
        /// as the SAP ones.
        /// </summary>
        private static bool IsBipBooleanPrompt(BIPPromptTypeItem r) => r.Item == BIPPromptType.Boolean.ToString();

        private static bool IsBipStringPrompt(BIPPromptTypeItem r) => r.Item == BIPPromptType.String.ToString();

        private static bool IsBipNumberPrompt(BIPPromptTypeItem r) => r.Item == BIPPromptType.Number.ToString();

        private static bool IsSelectedTab(TabModel r) => r.IsSelected;

        /// <summary>
        /// Shows the message stored under this code in an alert owned by the main window and
        /// wrapped at 350 pixels; unlike ShowServerRequiredAlert, it leaves IsNext unchanged.
        /// </summary>
        private static void ShowBIV273Alert()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }

        /// <summary>
        /// Matches the step whose Id is one below the current step, for example step 2 when step 3
        /// is selected; SelectedProgressItem is read on each call, so it must not be null.
        /// </summary>
        private bool IsPreviousStep(ProgressBarItem s) => s.Id == SelectedProgressItem.Id - 1;

        /// <summary>
        /// Clears the busy indicator only when no data load is still running, so a pending load
        /// keeps it visible until its own completion path, such as LoadStressDataAction, turns it
        /// off.
        /// </summary>
        private void AfterNavigation()
        {
            if (!Is_BusyModel.IsStillLoadingData)
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
            // The log entry is written whether or not the indicator was cleared.
            Logger4Net.Write(LogLevel.Info, " Navigated to " + SelectedProgressItem.Text);
        }

        /// <summary>
        /// The SaveScreenOne wrappers all delegate to SaveScreenOneAction and pass its bool result
        /// on unchanged.
        /// </summary>
        private System.Threading.Tasks.Task<bool> SaveScreenOneOnNext() => SaveScreenOneAction();

        /// <summary>
        /// ToList passes SaveDashboardCollection a separate list of the current dashboards rather
        /// than the bound collection.
        /// </summary>
        private System.Threading.Tasks.Task SaveDashboards() => SaveDashboardCollection(StressDataCollection.ToList());

        private static bool IsSelectedDashboard(StressModel r) => r.IsSelected;

        /// <summary>
        /// The popup appears only when not running as server, but the error is logged and IsNext
        /// cleared in both modes, so the step is blocked either way.
        /// </summary>
        private void ShowServerRequiredAlert()
        {
            if (!GlobalSharedData.Instance.IsServer)
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content = new TextBlock
                    {
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263").ToString()
                    },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
            }
            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263").ToString());
            IsNext = false;
        }

        private static bool IsSelectedDashboardForRun(StressModel d) => d.IsSelected;

        private static void ShowBIV331Alert()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }

        /// <summary>
        /// Looks up the step with Id 3; when none exists the current selection stays as it is.
        /// </summary>
        private void GoToThirdStep()
        {
            var step = TestPlanSteps.Where(s => s.Id == 3).FirstOrDefault();
            if (step != null)
            {
                SelectedProgressItem = step;
            }
        }

        private System.Threading.Tasks.Task<bool> SaveScreenOneOnFourthStep() => SaveScreenOneAction();

        /// <summary>
        /// Same lookup for Id 4; a missing step leaves SelectedProgressItem unchanged.
        /// </summary>
        private void GoToFourthStep()
        {
            var step = TestPlanSteps.Where(s => s.Id == 4).FirstOrDefault();
            if (step != null)
            {
                SelectedProgressItem = step;
            }
        }

        private static void ShowBIV273AlertOnSave()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }

        /// <summary>
        /// Copies each dashboard returned by DBHelper into a new StressModelCollection in the order
        /// given; no rows yield an empty collection.
        /// </summary>
        private StressModelCollection LoadDashboardCollection()
        {
            var dashboards = DBHelper.LoadDashboards(TestPlan, BIModel);
            var collection = new StressModelCollection();
            foreach (var dashboard in dashboards)
            {
                collection.Add(dashboard);
            }
            return collection;
        }

        private static void ShowBIV366Alert()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV366").ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }

        private System.Threading.Tasks.Task<bool> SaveScreenOneOnSecondStep() => SaveScreenOneAction();

        /// <summary>
        /// Run settings are always saved, while test plan groups are saved only on step 1 and only
        /// when not running as server.
        /// </summary>
        private void SaveSettingsAndGroups()
        {
            SaveRunSettings();
            if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
            {
                SaveTestPlanGroups();
            }
        }

        /// <summary>
        /// Selects step Id 2 if it exists, otherwise does nothing.
        /// </summary>
        private void GoToSecondStep()
        {
            var step = TestPlanSteps.Where(s => s.Id == 2).FirstOrDefault();
            if (step != null)
            {
                SelectedProgressItem = step;
            }
        }

        private static bool IsSelectedDashboardOnNext(StressModel r) => r.IsSelected;

        /// <summary>
        /// Same behaviour as ShowServerRequiredAlert: the popup appears only outside server mode,
        /// while logging and clearing IsNext happen every time.
        /// </summary>
        private void ShowServerRequiredAlertOnNext()
        {
            if (!GlobalSharedData.Instance.IsServer)
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content = new TextBlock
                    {
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263").ToString()
                    },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
            }
            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263").ToString());
            IsNext = false;
        }

        private static bool IsSelectedDashboardForRunOnNext(StressModel d) => d.IsSelected;

        private static void ShowBIV331AlertOnNext()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }

        /// <summary>
        /// Advances to the step with the next Id, for example 2 to 3; on the last step no match is
        /// found and the selection stays put.
        /// </summary>
        private void GoToNextStep()
        {
            var step = TestPlanSteps.Where(s => s.Id == SelectedProgressItem.Id + 1).FirstOrDefault();
            if (step != null)
            {
                SelectedProgressItem = step;
            }
        }

        /// <summary>
        /// Same lookup as GoToNextStep, used after a save.
        /// </summary>
        private void GoToNextStepAfterSave()
        {
            var step = TestPlanSteps.Where(s => s.Id == SelectedProgressItem.Id + 1).FirstOrDefault();
            if (step != null)
            {
                SelectedProgressItem = step;
            }
        }

        /// <summary>
        /// Clearing IsNext is how a step signals that navigation must not continue.
        /// </summary>
        private void StopNext()
        {
            IsNext = false;
        }

        private void StopNextAfterSave()
        {
            IsNext = false;
        }

        /// <summary>
        /// Builds chart status buckets from the stored status history, then merges newly stored
        /// runs into RunHistoryCollection and selects the most recent run.
        /// </summary>
        private void LoadRunHistoryAction()
        {
            var statusHistory = DBHelper.LoadStatusRunHistory(TestPlan, BIModel);
            var chartStatuses = new ChartStatusCollection();
            // runCodes is a lazy query over the eRun names and is enumerated again for every time
            // value.
            var runCodes = eRunArray.Select(GetRunCode);
            // Each distinct status time, in ascending order, becomes one row group of the chart.
            var times = statusHistory.OrderBy(OrderByStatusTime).Select(SelectStatusTime).Distinct();

            ChartStatusModel item;
            // One ChartStatusModel is added for every time and run code pair, even when no status
            // row matches that code; for example, 2 times and 3 run codes give 6 items.
            foreach (var time in times)
            {
                foreach (var runCode in runCodes)
                {
                    item = new ChartStatusModel();
                    item.runCode = runCode;
                    foreach (var status in statusHistory)
                    {
                        // Rows from other times are skipped, so each item sums only the rows for
                        // its own time.
                        if (time != status.Time) continue;

                        // Time is set before the run-code check, so an item gets its time even
                        // when none of the rows at that time carry its run code.
                        item.Time = status.Time;
                        if (status.runCode != runCode) continue;

                        // Status codes are matched by substring, so a code containing names from
                        // more than one group adds its Value to each matching bucket.
                        if (status.StatusCode.Contains(eRunStatus.OK.ToString()) ||
                            status.StatusCode.Contains(eRunStatus.Success.ToString()) ||
                            status.StatusCode.Contains(eRunStatus.Completed.ToString()))
                        {
                            item.Okvalue += status.Value;
                        }
                        if (status.StatusCode.Contains(eRunStatus.Forbidden.ToString()) ||
                            status.StatusCode.Contains(eRunStatus.Unauthorized.ToString()) ||
                            status.StatusCode.Contains(eRunStatus.Fail.ToString()) ||
                            status.StatusCode.Contains(eRunStatus.NotFound.ToString()) ||
                            status.StatusCode.Contains(eRunStatus.Error.ToString()))
                        {
                            item.Forbiddenvalue += status.Value;
                        }
                        // Gateway timeouts and timed-out runs both count toward TimeOutvalue.
                        if (status.StatusCode.Contains(eRunStatus.GatewayTimeout.ToString()) ||
                            status.StatusCode.Contains(eRunStatus.TimedOut.ToString()))
                        {
                            item.TimeOutvalue += status.Value;
                        }
                    }
                    chartStatuses.Add(item);
                }
            }

            // Only runs whose Id is not already in RunHistoryCollection are appended, newest
            // first.
            var runHistory = DBHelper.LoadRunHistory(TestPlan, BIModel);
            var newRuns = runHistory.Where(IsNewRunHistory).OrderByDescending(GetNewRunTime).ToList();
            foreach (var run in newRuns)
            {
                RunHistoryCollection.Add(run);
            }
            // The collection is rebuilt sorted by Time descending, which replaces the instance, so
            // change notification is raised explicitly.
            RunHistoryCollection = new StressTestRunHistoryCollection(RunHistoryCollection.OrderByDescending(GetSortRunTime));
            OnPropertyChanged(() => RunHistoryCollection);
            // Earlier chart statuses are cleared before the freshly built set is added.
            ChartStatCollection.Clear();
            ChartStatCollection.Add(chartStatuses);
            // Ordering ascending and taking the last item selects the newest run; an empty history
            // leaves SelectedRunHistory null.
            SelectedRunHistory = RunHistoryCollection.OrderBy(GetLatestRunTime).LastOrDefault();
        }

        private static string GetRunCode(eRun c) => c.ToString();

        private static DateTime OrderByStatusTime(ChartStatusModel s) => s.Time;

        private static DateTime SelectStatusTime(ChartStatusModel r) => r.Time;

        /// <summary>
        /// Rebuilds the list of existing Ids on every call and reports a run as new when its Id is
        /// absent.
        /// </summary>
        private bool IsNewRunHistory(StressTestRunHistory r) => !RunHistoryCollection.Select(c => c.Id).ToList().Contains(r.Id);

        private static DateTime GetNewRunTime(StressTestRunHistory o) => o.Time;

        private static DateTime GetSortRunTime(StressTestRunHistory o) => o.Time;

        private static DateTime GetLatestRunTime(StressTestRunHistory o) => o.Time;

        /// <summary>
        /// Compares mappings case-insensitively with invariant culture; Mapping on w must not be
        /// null.
        /// </summary>
        private bool IsSameMapping(BIModel w) => w.Mapping.Equals(TestPlan.BIModel.Mapping, StringComparison.InvariantCultureIgnoreCase);

        /// <summary>
        /// Shows and logs the text in _message, which must be set before the call, then clears
        /// IsNext.
        /// </summary>
        private void ShowMessageAlert()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = _message.ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Error, _message);
            IsNext = false;
        }

        private bool IsSameTestPlanId(TestPlan p) => p.TestPlanId == TestPlan.TestPlanId;

        private bool IsSameTestPlan(TestPlan s) => s.Id == TestPlan.Id;

        /// <summary>
        /// Names are upper-cased and trimmed before comparison, so " plan a" and "Plan A" count as
        /// the same name.
        /// </summary>
        private bool HasSameName(TestPlan s) => s.Name.ToUpper().Trim() == TestPlan.Name.ToUpper().Trim();

        /// <summary>
        /// Shows the duplicate-name message and clears IsNext so the wizard stays on the current
        /// step.
        /// </summary>
        private void ShowDuplicateNameAlert()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV375").ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            IsNext = false;
        }

        /// <summary>
        /// The Id check leaves the plan being edited out, so an update only clashes with other
        /// plans that share its normalised name.
        /// </summary>
        private bool IsOtherPlanWithSameName(TestPlan s) => s.Id != TestPlan.Id && s.Name.ToUpper().Trim() == TestPlan.Name.ToUpper().Trim();

        private void ShowDuplicateNameAlertOnUpdate()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV375").ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            IsNext = false;
        }

        /// <summary>
        /// Matches dashboards whose IsSaved flag is false.
        /// </summary>
        private static bool IsUnsaved(StressModel s) => !s.IsSaved;

        /// <summary>
        /// GetRunValue returns Value as it is, and the Text variants call ToString on it; these
        /// helpers differ only by name.
        /// </summary>
        private static string GetRunValue(RunInformation s) => s.Value;

        private static string GetRunValueText(RunInformation s) => s.Value.ToString();

        private static string GetUserCountText(RunInformation s) => s.Value.ToString();

        private static string GetDurationText(RunInformation s) => s.Value.ToString();

        private static string GetIntervalText(RunInformation s) => s.Value.ToString();

        private static DateTime GetChartTime(ChartModel o) => o.Time;

        /// <summary>
        /// Matches chart points whose Time exactly equals the selected run's time;
        /// SelectedRunHistory must be set.
        /// </summary>
        private bool IsSelectedRunChart(ChartModel c) => c.Time.Equals(SelectedRunHistory.Time);

        private static string GetChartRunCode(ChartModel r) => r.runCode;

        /// <summary>
        /// Matches status items on the same exact-time rule as IsSelectedRunChart.
        /// </summary>
        private bool IsSelectedRunStatus(ChartStatusModel c) => c.Time.Equals(SelectedRunHistory.Time);

        private static string GetStatusRunCode(ChartStatusModel r) => r.runCode;

        private static string GetStatusRunCodeForGrouping(ChartStatusModel r) => r.runCode;

        /// <summary>
        /// Turns on the busy indicator with a processing message; something else must turn it off,
        /// such as AfterNavigation or LoadStressDataAction.
        /// </summary>
        private void ShowProcessing()
        {
            Is_BusyModel.SetBusyIndicator(true, "Processing ...");
        }
    }
}
