/*
 * Small helpers for the BI upgrade view model: Telerik RadWindow alerts owned by the main window,
 * step changes that pick an entry of TestPlanSteps by its Id and assign it to
 * SelectedProgressItem, and one-line predicates and setters whose single-parameter shape fits LINQ
 * filters and ForEach callbacks. Most alert texts are looked up by code in the shared
 * error-message collection. Several alerts also log the same text as a warning and turn off the
 * shared busy indicator. UpgradeActionDropReports takes the selected entries of ReportsCollection
 * and asks for confirmation. It then removes each one from the collection on the dispatcher and
 * drops the stored ones through DBHelper in parallel.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    ///  ViewModel for the BI Upgrade module.
    /// </summary>
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Show invalid environment for TestSets alert.
        /// </summary>
        private void InvalidEnvironmentForTestSetsAlert()
        {
            // After the alert, the message is looked up a second time for the log. The busy
            // indicator is switched off, and both IsNext and Can_navigate are left false.
            RadWindow.Alert(new DialogParameters
            {
                Content = ((string)GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263")),
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263").ToString());
            Is_BusyModel.SetBusyIndicator(false);
            IsNext = false;
            Can_navigate = false;

        }

        /// <summary>
        /// Check if the TestSets are selected.
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        private static bool IfTestSetsSelected(UpgradeCompareModel d)
        {
            // This is a predicate for filtering compare models, and it returns only the IsSelected
            // flag.
            return d.IsSelected;
        }

        /// <summary>
        /// Show no report selected alert.
        /// </summary>
        private static void NoReportSelected()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = (string)GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331"),
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }

        /// <summary>
        /// Change to current view and selection of progress step Test Plan Configurations.
        /// </summary>
        private void NavigateToTestPlanConfigurations()
        {
            // The step is found by its Id, not by its position in TestPlanSteps. If no step has Id
            // 3, FirstOrDefault gives null and SelectedProgressItem keeps its current value. If
            // several steps share the Id, the first in list order wins.
            var selectedItem = TestPlanSteps.Where(s => s.Id == 3).FirstOrDefault();
            if (selectedItem != null)
                SelectedProgressItem = selectedItem;
        }

        /// <summary>
        /// Load the run history.
        /// </summary>
        private void NavigateToConfigurationTab()
        {
            // The indicator is shown with its text before LoadRunHistory starts, and this method
            // never clears it.
            Is_BusyModel.SetBusyIndicator(true, "Loading run history ...");
            LoadRunHistory();
        }

        /// <summary>
        /// Select the fourth progress step.
        /// </summary>
        private void NavigateToFourthStep()
        {
            var selectedItem = TestPlanSteps.Where(s => s.Id == 4).FirstOrDefault();
            if (selectedItem != null)
                SelectedProgressItem = selectedItem;
        }

        /// <summary>
        /// Save the test plan settings and, on the first step of the desktop client, the test plan groups.
        /// </summary>
        private void SaveAndNavigateToChangeEnvironment()
        {
            // The settings are always saved first. The groups are saved only while the selected
            // step has Id 1 and the client is not the server. SelectedProgressItem must be
            // non-null here, or reading its Id throws.
            SaveTestPlanSettings();
            if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
            {
                SaveTestPlanGroups();
            }
        }

        /// <summary>
        /// Select the current tabview as view selection tab.
        /// </summary>
        private void NavigateToViewSelection()
        {
            // As with the other fixed-Id steps, nothing changes when no step with Id 2 exists.
            var selectedItem = TestPlanSteps.Where(s => s.Id == 2).FirstOrDefault();
            if (selectedItem != null)
                SelectedProgressItem = selectedItem;
        }

        /// <summary>
        /// Create the report models for each view for the source of type currently being tested.
        /// </summary>
        /// <returns></returns>
        private Task CreateCompareModelForViews()
        {
            // This returns the task from LoadReportsCollection without awaiting it, so any
            // completion or exception reaches the caller that awaits it.
            return LoadReportsCollection();
        }

        /// <summary>
        /// This matches on the TestPlanId property, while IsSameTestPlan below matches on Id, so
        /// the two predicates can disagree for the same plan.
        /// </summary>
        private bool IsSameTestPlanId(TestPlan p)
        {
            return p.TestPlanId == TestPlan.TestPlanId;
        }

        private bool IsSameTestPlan(TestPlan s)
        {
            return s.Id == TestPlan.Id;
        }

        /// <summary>
        /// Check if the test plan name already exists.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private bool IsTestPlanNameExists(TestPlan s)
        {
            // The comparison ignores case and surrounding whitespace, so " Plan A" and "plan a "
            // match. ToUpper uses the current culture, and a null Name on either side throws.
            return s.Name.ToUpper().Trim() == TestPlan.Name.ToUpper().Trim();
        }

        /// <summary>
        /// Show error alert for test plan name not saved.
        /// </summary>
        private static void TestPlanNameNotSaved()
        {
            // This uses the same message code as ShowTestPlanExistsError, so both show identical
            // text.
            RadWindow.Alert(new DialogParameters
            {
                Content = (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV375")).ToString(),
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }

        private bool TestPlanExists(TestPlan s)
        {
            // A plan with the same Id is skipped, so keeping a plan's own name is not a clash. For
            // example, with the current plan Id 5 named "Q1", a plan Id 7 named " q1" returns true
            // and a plan Id 5 named "Q1" returns false.
            return s.Id != TestPlan.Id && s.Name.ToUpper().Trim() == TestPlan.Name.ToUpper().Trim();
        }

        private static void ShowTestPlanExistsError()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV375")).ToString(),
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }

        /// <summary>
        /// Show warning for no views.
        /// </summary>
        private static void NoViewsWarning()
        {
            // Only the desktop client shows this alert, because the server side shows nothing and
            // writes no log.
            if (!GlobalSharedData.Instance.IsServer)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = (string)GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263"),
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
            }
        }

        /// <summary>
        /// Check if the report is selected.
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        private static bool IsNameForUploadExists(UpgradeCompareModel d)
        {
            // Despite the name, this checks only the IsSelected flag, the same as
            // IfTestSetsSelected and IsReportSelected.
            return d.IsSelected;
        }

        /// <summary>
        /// Show the alert for no NameForUpload.
        /// </summary>
        private static void NoNameForUpload()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = (string)GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331"),
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }

        /// <summary>
        /// Change current progress step to On board target server.
        /// </summary>
        private void NavigateToOnboardTargetServer()
        {
            // This moves one step forward by Id rather than by list position. For example, current
            // Id 2 selects the step with Id 3. If no step has the next Id, the selection stays
            // where it is.
            var selectedItem = TestPlanSteps.Where(s => s.Id == (SelectedProgressItem.Id + 1)).FirstOrDefault();
            if (selectedItem != null)
                SelectedProgressItem = selectedItem;
        }

        /// <summary>
        /// Change current progress step to Select translation packages.
        /// </summary>
        private void NavigateToSelectTranslationPackages()
        {
            // The logic is the same as NavigateToOnboardTargetServer, so which step is reached
            // depends only on the current step's Id.
            var selectedItem = TestPlanSteps.Where(s => s.Id == (SelectedProgressItem.Id + 1)).FirstOrDefault();
            if (selectedItem != null)
                SelectedProgressItem = selectedItem;
        }

        /// <summary>
        /// Check is the file is the selected format.
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        private bool IsSelectedFormat(string f)
        {
            // string.Equals here is ordinal and case-sensitive, so "PDF" does not match "pdf". A
            // null f throws, and a null DefaultFormat simply gives false.
            return f.Equals(Settings.DefaultFormat);
        }

        /// <summary>
        /// Check the model type for bi.
        /// </summary>
        /// <param name="w"></param>
        /// <returns></returns>
        private static bool CheckBIModelType(BIModel w)
        {
            // This returns true for every model type except Universe.
            return w.ModelType != BIModelType.Universe;
        }

        /// <summary>
        /// Set the selection as false.
        /// </summary>
        /// <param name="r"></param>
        private static void SelectionFalse(ViewSelector r)
        {
            // This setter and the similar ones below only clear Is_Selected on a single selector,
            // one item per call.
            r.Is_Selected = false;
        }

        private static void ColumnSelectionFalsePreDashboard(ColumnViewSelector d)
        {
            d.Is_Selected = false;
        }

        private static void ColumnSelectionFalsePostDashboard(ColumnViewSelector d)
        {
            d.Is_Selected = false;
        }
        private static void ColumnSelectionFalse(ColumnViewSelector d)
        {
            d.Is_Selected = false;
        }
        /// <summary>
        /// This filter drops null entries before they are used, so the setters above never receive
        /// null from it.
        /// </summary>
        private static bool ListItemsNotNull(ColumnViewSelector x)
        {
            return x != null;
        }

        private static void SelectViewFalse(ViewSelector d)
        {
            d.Is_Selected = false;
        }

        private static void SelectViewColFalse(ColumnViewSelector d)
        {
            d.Is_Selected = false;
        }

        private bool CheckIsSelectedFormat(string f)
        {
            return f.Equals(Settings.DefaultFormat);
        }

        private bool CheckIsSelectedFormatDefault(string f)
        {
            return f.Equals(Settings.DefaultFormat);
        }

        /// <summary>
        /// Show alert: Marks are not available for PDF format.
        /// </summary>
        private static void MarksNotAvailableForPDF()
        {
            // This text is fixed in code rather than looked up in the message collection.
            RadWindow.Alert(new DialogParameters
            {
                Content = ("Marks capturing is not available for PDF format."),
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }

        private static void ShowSelectTheReportsAlert()
        {
            // The alert and the warning log each fetch the message separately.
            RadWindow.Alert(new DialogParameters
            {
                Content = ((string)GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027")).ToString(),
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString());
        }

        private static void ClearSelectionContainer(ViewSelector r)
        {
            r.Is_Selected = false;
        }


        private static void ClearSelectionContainer(ColumnViewSelector d)
        {
            d.Is_Selected = false;
        }

        private static void ClearSelectionContainerPreDashboard(ColumnViewSelector d)
        {
            d.Is_Selected = false;
        }

        private static void ClearSelectionContainerPostDashboard(ColumnViewSelector d)
        {
            d.Is_Selected = false;
        }
        /// <summary>
        /// This is the same null filter as ListItemsNotNull.
        /// </summary>
        private static bool IsObjectFound(ColumnViewSelector x)
        {
            return x != null;
        }
        private static void ClearViewSelection(ViewSelector d)
        {
            d.Is_Selected = false;
        }
        private static void ClearColumnViewSelection(ColumnViewSelector d)
        {
            d.Is_Selected = false;
        }

        private bool IsTargetBi(BIModel u)
        {
            // A model counts as the target only when both ActualUserName and UserName equal those
            // of BIConnectionTwo, using ordinal, case-sensitive string equality.
            return u.ActualUserName == BIConnectionTwo.ActualUserName && u.UserName == BIConnectionTwo.UserName;
        }

        private void ShowBusyIndicator()
        {
            // Despite its name, this passes false, so it turns the busy indicator off.
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Check if the file is with a Default format.
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        private bool IsDefaultFormat(string f)
        {
            return f.Equals(Settings.DefaultFormat);
        }

        private bool IsCurrentBi(BIModel u)
        {
            // This applies the same test as IsTargetBi, against BIConnectionTwo.
            return u.ActualUserName == BIConnectionTwo.ActualUserName && u.UserName == BIConnectionTwo.UserName;
        }

        /// <summary>
        /// Drops the reports.
        /// </summary>
        private async void UpgradeActionDropReports()
        {
            try
            {

                // The selected reports are copied into a list first, so the later removals from
                // ReportsCollection do not disturb the loop over them.
                List<UpgradeCompareModel> sourcetargetReports = ReportsCollection.Where(r => r.IsSelected == true).ToList();
                if (sourcetargetReports == null || sourcetargetReports.Count == 0)
                {
                    // With nothing selected, the alert and log run through the dispatcher, and
                    // nothing is removed or dropped.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = ((string)GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028")).ToString(),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString());
                        Is_BusyModel.SetBusyIndicator(false);
                    });
                }
                else
                {
                    bool isConfirmed = false;

                    // The confirmation result is captured from inside the dispatched call and read
                    // right after it.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        isConfirmed = RadWindowConfirmation.Confirm(((string)GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029")).ToString());
                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
                    });
                    // On refusal, only the busy indicator is cleared, and the collection and
                    // database are left untouched.
                    if (isConfirmed == false)
                    {
                        Is_BusyModel.SetBusyIndicator(false);
                    }
                    else
                    {
                        int ParallellismLimit = 0;
                        // If the setting cannot be parsed, TryParse leaves 0, which becomes 1. For
                        // example, "4" allows four workers, while "abc" or "0" gives one.
                        // ParallelOptions treats -1 as no limit.
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out ParallellismLimit);
                        ParallelOptions options = new ParallelOptions();
                        options.MaxDegreeOfParallelism = ParallellismLimit == 0 ? 1 : ParallellismLimit;
                        // The parallel loop runs on a pool thread, so waiting for it does not hold
                        // the UI thread.
                        await Task.Run(() =>
                        {
                            System.Threading.Tasks.Parallel.ForEach(sourcetargetReports, options, (report) =>
                           {
                               // The removal is sent to the dispatcher because ReportsCollection
                               // belongs to the UI. Reports without a positive TestCaseId are only
                               // removed from the list, and only the others are dropped through
                               // DBHelper.
                               ApplicationDispatcher.Instance.Dispatch(() =>
                               {
                                   ReportsCollection.Remove(report);
                               });
                               if (report.TestCaseId > 0)
                               {
                                   DBHelper.DropReports(TestPlan, BIConnectionOne, report);
                               }
                           });
                        });
                        // The property change is raised once, after every report has been
                        // processed.
                        OnPropertyChanged(() => this.ReportsCollection);
                    }
                }
            }
            catch
            {
                // Any exception from the loop, including the AggregateException that
                // Parallel.ForEach raises, ends here as an alert plus a warning log.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = ((string)GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045")).ToString(),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString());
                });
            }
            finally
            {
                // This runs on every path, including an empty selection, a refusal and a failure,
                // so the busy indicator always ends up cleared.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(false);
                });
            }
        }

        private static bool IsReportSelected(UpgradeCompareModel r)
        {
            return r.IsSelected;
        }

        /// <summary>
        /// Show alert no test set selected.
        /// </summary>
        private void NoTestSetSelected()
        {
            // The alert uses the same message code as the empty-selection case in
            // UpgradeActionDropReports.
            RadWindow.Alert(new DialogParameters
            {
                Content = ((string)GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028")).ToString(),
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString());
            Is_BusyModel.SetBusyIndicator(false);
        }

        private void DropIndividualReports(UpgradeCompareModel report)
        {
            // This does the same per-report work as the loop body in UpgradeActionDropReports, for
            // one report at a time.
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                ReportsCollection.Remove(report);
            });
            if (report.TestCaseId > 0)
            {
                DBHelper.DropReports(TestPlan, BIConnectionOne, report);
            }
        }

        private static void ShowDropTestCasesError()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = ((string)GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045")).ToString(),
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString());
        }

        private void ShowBusyIndicatorCustomMessage()
        {
            // This also passes false, so the indicator is hidden and no custom text is shown.
            Is_BusyModel.SetBusyIndicator(false);
        }

        private void ShowBusyIndicatorPreDashboard()
        {
            Is_BusyModel.SetBusyIndicator(true, "Processing ...");
        }

        private static bool IsPathKey(KeyVal k)
        {
            // The key match ignores case, so "Path" and "path" both count. A null Key throws.
            return k.Key.ToUpper() == "PATH";
        }

        private static object GetPathValue(KeyVal k)
        {
            // The value is returned as object, and the caller must cast it.
            return k.Value;
        }

        private static bool IsRunFormatKey(KeyVal k)
        {
            // This is the same case-insensitive match, against "RUNFORMAT".
            return k.Key.ToUpper() == "RUNFORMAT";
        }

        private static object GetRunFormatValue(KeyVal k)
        {
            return k.Value;
        }
    }
}
