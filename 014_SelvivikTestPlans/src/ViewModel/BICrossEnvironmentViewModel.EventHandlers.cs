/*
 * Private handlers for a multi-step BI test plan wizard. Navigation handlers move
 * SelectedProgressItem to the TestPlanSteps entry with a fixed or relative Id. Small predicates
 * and selectors filter models by IsSelected, Id or namespace. Alert handlers show a message looked
 * up by code in a modal dialog owned by the main window, and most of them also log it as a
 * warning. ExecuteCatalogRow loads catalogs, their views and each view's rules, then hands the
 * UI-bound assignments to ApplicationDispatcher. Is_BusyModel, PreRunCollection, Catalog_Views and
 * SelectedProgressItem are the state these handlers share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;
using System.Threading.Tasks;
using Selvivik.Common.Behaviors;
using Selvivik.CommonControls;
namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        #region "Private Event Handlers"

        /// <summary>
        /// Switches the rule area from the grid to the new-rule editor and seeds the new rule with
        /// a default query against the selected view.
        /// </summary>
        void AddNewRuleAction(object obj)
        {
            // The catch discards any exception, such as one from a null Catalog_Selected_View or
            // BIModel. Visibility changes made before the failure stay in effect.
            try
            {
                New_Rule_Visibility = Visibility.Visible;
                Rules_Grid_Visibility = Visibility.Collapsed;

                New_Rule = new Catalog_Rule();

                // OBIEE views name the test case column tc_id, while other BI types use
                // testcase_id. For a view named V1 on a non-OBIEE plan, the query becomes "Select
                // * from V1 where testcase_id=@testcase_id and testcase_run_id=@testcase_run_id".
                if (TestPlan.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    New_Rule.RuleQuery = "Select * from " + Catalog_Selected_View.ViewName + " where tc_id=@testcase_id and testcase_run_id=@testcase_run_id";
                }
                else
                {
                    New_Rule.RuleQuery = "Select * from " + Catalog_Selected_View.ViewName + " where testcase_id=@testcase_id and testcase_run_id=@testcase_run_id";
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Turns the busy indicator on for a run-history load. OnExecuteView is the handler that
        /// turns it off again.
        /// </summary>
        private void ExecView()
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading run history ...");
        }

        /// <summary>
        /// Keeps only BI models whose namespace equals Tab_Site; the next predicate does the same
        /// for Tab_Site_Two.
        /// </summary>
        private bool Filter_ConnCollection(BIModel r)
        {
            return (r.Bi_namespace == Tab_Site);
        }

        private bool Filter_ConnCollection_Two(BIModel r)
        {
            return (r.Bi_namespace == Tab_Site_Two);
        }

        /// <summary>
        /// Clears the item's selection flag; it needs no instance state, so it is static.
        /// </summary>
        private static void OnExecuteIdentifyUsageAction(ProgressBarItem c)
        {
            c.IsSelected = false;
        }

        private static void OnScorecardTreeViewItemIsSelectedAction(ProgressBarItem c)
        {
            c.IsSelected = false;
        }

        private static void OnIdentifyErrorInVBAAction()
        {
            RadWindow.Alert(new DialogParameters()
            {
                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString() },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }

        /// <summary>
        /// Raises a change notification so bindings re-read PreRunCollection, then turns off the
        /// busy indicator.
        /// </summary>
        private void OnExecuteView()
        {
            OnPropertyChanged(() => PreRunCollection);
            Is_BusyModel.SetBusyIndicator(false);
        }


        /// <summary>
        /// Wraps SaveOrUpdateTcRuns in the busy indicator. A failure is logged, not rethrown, and
        /// the finally block clears the indicator on both the success and the failure path.
        /// </summary>
        private void SaveTcGroup()
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Saving ...");
                SaveOrUpdateTcRuns();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        private static bool OnCollectionGridCollection(TabModel r)
        {
            return r.IsSelected;
        }

        /// <summary>
        /// Matches the BI model that has the same Id as the test plan's own BIModel.
        /// </summary>
        private bool Filter_ConnCollection_Obj(BIModel b)
        {
            return b.Id == this.TestPlan.BIModel.Id;
        }

        /// <summary>
        /// Shows the message for code 0xBIV026 with BIConnectionOne.Mapping appended after a space,
        /// and logs the same text as a warning.
        /// </summary>
        private void OnBiConnectionOneProductCollection()
        {
            RadWindow.Alert(new DialogParameters()
            {
                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV026") + " " + BIConnectionOne.Mapping },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });

            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV026").ToString() + " " +
                 this.BIConnectionOne.Mapping);
        }

        /// <summary>
        /// Shows a fixed, non-coded message, unlike the other alerts here.
        /// </summary>
        private static void OnExecuteFlushCache()
        {
            RadWindow.Alert(new DialogParameters()
            {
                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Bookmarks not supported in this Testplan" },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }

        private bool Filter_ConnCollection_BIConnectionCompareOne(BIModel b)
        {
            return b.Id == TestPlan.BIModel.Id;
        }

        /// <summary>
        /// Steps back one step: from step 3, the wizard moves to the step with Id 2. If no step has
        /// Id one lower, the selection stays where it is.
        /// </summary>
        private void OnScheduler()
        {
            var prevItem = this.TestPlanSteps.Where(s => s.Id == (this.SelectedProgressItem.Id - 1)).FirstOrDefault();
            if (prevItem != null)
            {
                SelectedProgressItem = prevItem;
            }
        }

        private static bool OnExecuteCheckedSelectAll(Catalog_Rule r)
        {
            return r.IsSelected;
        }

        /// <summary>
        /// Key selector that projects a rule to its RuleId.
        /// </summary>
        private static int OnExecuteCheckedSelectAllRuleId(Catalog_Rule r)
        {
            return r.RuleId;
        }

        private static bool OnTabCollectionIsExpanded(EnvRunModel r)
        {
            return r.IsSelected;
        }

        /// <summary>
        /// Loads the plan's catalogs, then the views for those catalogs. The dispatched block then
        /// attaches rules to each view and applies the plan's saved rule selection.
        /// </summary>
        private void ExecuteCatalogRow()
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading test cases ...");

            EnvRunModelCollection catalogcol = DBHelper.LoadCatalogs(TestPlan, TestPlan.BIModel);

            // PreRunCollection is assigned both before and after the change notification. The
            // notification raised here lets bindings see the new collection before the view load
            // starts.
            PreRunCollection = catalogcol;
            OnPropertyChanged(() => PreRunCollection);
            this.PreRunCollection = catalogcol;


            // Builds a comma-separated Id list for the view query. Catalogs with Ids 3, 7 and 9
            // give "3,7,9".
            string ids = string.Join(",", PreRunCollection.Select(p => p.Id).ToList());

            List<Catalog_View> catalog_viewcol = DBHelper.LoadCatalogViews(TestPlan, TestPlan.BIModel, ids);
            // These assignments touch bound properties, so they go through ApplicationDispatcher
            // rather than running inline.
            ApplicationDispatcher.Instance.Dispatch(new Action(() =>
            {
                SelectedProgressItem.Isinitialized = true;
                PreRunCollection = catalogcol;
                OnPropertyChanged(() => PreRunCollection);
                PreRunCollection = catalogcol;

                Catalog_Views = catalog_viewcol;
                // Each view gets its own rules, loaded through BIConnectionOne. Every rule gets a
                // back-reference to its view in C_View and starts out selected.
                this.Catalog_Views.ForEach(vi =>
                {
                    vi.CatalogRules = DBHelper.LoadCatalogRules(TestPlan, BIConnectionOne, vi.ViewId);
                    vi.CatalogRules.ForEach(r => r.C_View = vi);
                    vi.CatalogRules.ForEach(r => r.IsSelected = true);
                });
                // Picks the first view as the default selection, or null when no views were
                // loaded.
                Catalog_Selected_View = Catalog_Views.FirstOrDefault();

                // BIFolderSelection holds saved rule Ids separated by commas; empty entries are
                // dropped, so "12,,15" yields "12" and "15". A rule is matched by comparing its
                // RuleId as a string against these entries.
                string[] ruleArray = TestPlan.BIFolderSelection.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var cv in Catalog_Views)
                {
                    foreach (var r in cv.CatalogRules)
                    {
                        if (ruleArray.Contains(r.RuleId.ToString()))
                        {
                            r.IsSelected = true;
                        }
                    }
                }
            }));

        }

        /// <summary>
        /// Shows the message for code 0xBIV363 and logs it as a warning;
        /// OnNextActionNetworkCredential does the same.
        /// </summary>
        private static void OnExecuteCheckedGroupBy()
        {
            RadWindow.Alert(new DialogParameters()
            {
                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV363").ToString() },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV363").ToString());

        }

        private static bool OnExecuteUncheckedGroupBy(EnvRunModel d)
        {
            return d.IsSelected;
        }

        /// <summary>
        /// Shows the message for code 0xBIV331 and logs it as a warning, the same as OnRun.
        /// </summary>
        private static void OnExecuteUncheckedGroupByAction()
        {
            RadWindow.Alert(new DialogParameters()
            {
                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString() },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString());
        }

        /// <summary>
        /// Jumps straight to the step with Id 4, if one exists. SaveScheduleAction, OnView and
        /// BackAction do the same for steps 5, 2 and 3.
        /// </summary>
        private void OnExecuteClearTriageLogs()
        {
            var prevItem = this.TestPlanSteps.Where(s => s.Id == 4).FirstOrDefault();
            if (prevItem != null)
            {
                this.SelectedProgressItem = prevItem;
            }
        }

        private static int OnTestCollectionRuleId(EnvRunModel p)
        {
            return p.Id;
        }

        /// <summary>
        /// Turns the busy indicator on before LoadRunHistory starts.
        /// </summary>
        private void OnExecuteClearTriageLogsExecute()
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading run history ...");
            LoadRunHistory();
        }

        private void SaveScheduleAction()
        {
            var prevItem = this.TestPlanSteps.Where(s => s.Id == 5).FirstOrDefault();
            if (prevItem != null)
            {
                this.SelectedProgressItem = prevItem;
            }
        }

        /// <summary>
        /// Always saves the plan settings. Groups are saved as well only on step 1, and only when
        /// the application is not running as the server. SaveAndUnSchedule follows the same rule.
        /// </summary>
        private void OnExcludeBenchmarkExecute()
        {
            SaveTestPlanSettings();
            if (this.SelectedProgressItem.Id == 1 && (!GlobalSharedData.Instance.IsServer))
                SaveTestPlanGroups();

        }

        private void OnView()
        {
            var prevItem = this.TestPlanSteps.Where(s => s.Id == 2).FirstOrDefault();
            if (prevItem != null)
            {
                this.SelectedProgressItem = prevItem;
            }
        }

        private static bool OnexecuteExecCules(EnvRunModel r)
        {
            return r.IsSelected;
        }

        private void SaveAndUnSchedule()
        {
            SaveTestPlanSettings();
            if (this.SelectedProgressItem.Id == 1 && (!GlobalSharedData.Instance.IsServer))
                SaveTestPlanGroups();
        }

        private void BackAction()
        {
            var prevItem = this.TestPlanSteps.Where(s => s.Id == 3).FirstOrDefault();
            if (prevItem != null)
            {
                this.SelectedProgressItem = prevItem;
            }
        }

        /// <summary>
        /// Shows the pending _message and sets IsNext to false.
        /// </summary>
        private void AddUserAction()
        {
            RadWindow.Alert(new DialogParameters()
            {
                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = _message.ToString() },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            IsNext = false;
        }

        /// <summary>
        /// Matches the step right after the current one, for example step 3 while on step 2.
        /// </summary>
        private bool OnNextNextAction(ProgressBarItem s)
        {
            return s.Id == (this.SelectedProgressItem.Id + 1);
        }

        private static void OnNextActionNetworkCredential()
        {
            RadWindow.Alert(new DialogParameters()
            {
                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV363").ToString() },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV363").ToString());
        }

        private static bool OnexecuteNextAction(EnvRunModel d)
        {
            return d.IsSelected;
        }

        private static void OnRun()
        {
            RadWindow.Alert(new DialogParameters()
            {
                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString() },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString());
        }

        /// <summary>
        /// Matches the step two ahead, skipping one: while on step 2, it matches step 4.
        /// </summary>
        private bool OnSupportEmailBookmarkThumbnail(ProgressBarItem s)
        {
            return s.Id == (this.SelectedProgressItem.Id + 2);
        }


        private bool OnBeginBookmarkThumbnail(ProgressBarItem s)
        {
            return s.Id == (this.SelectedProgressItem.Id + 1);
        }

        private bool OnSupportReportEmailStartAndComplete(ProgressBarItem s)
        {
            return s.Id == (this.SelectedProgressItem.Id + 1);
        }

        /// <summary>
        /// Matches the first step, whatever step is current.
        /// </summary>
        static bool OnExecuteSendSupportEmailReportAction(ProgressBarItem s)
        {
            return s.Id == 1;
        }

        static void ExecuteCatalogRowLoaded()
        {

            RadWindow.Alert(new DialogParameters()
            {
                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }


        /// <summary>
        /// Returns the result of Savecommand unchanged.
        /// </summary>
        bool CalculateBenchmarkAction()
        {
            return Savecommand();
        }


        /// <summary>
        /// Only logs a warning for code 0xBIV267; no dialog is shown. The next handler does the
        /// same for code 0xBIV268.
        /// </summary>
        private static void OnExecuteCompareRepositoriesOne()
        {

            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV267").ToString());
        }

        private static void OnExecuteCompareRepositoriesTwo()
        {
            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV268").ToString());

        }

        /// <summary>
        /// Shows the message for code 0xBIV032 and logs it. The instance variant below also clears
        /// the busy indicator afterward.
        /// </summary>
        private static void OnExecuteRefreshTestPlanCatalogs()
        {
            RadWindow.Alert(new DialogParameters()
            {
                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV032").ToString() },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV032").ToString());   
        }

        private static bool OnExecuteRefreshTestPlan(EnvRunModel r)
        {
            return r.IsSelected;
        }

        private void OnExecuteRefreshTestPlanActive()
        {
            RadWindow.Alert(new DialogParameters()
            {
                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV032").ToString() },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV032").ToString());
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Selects catalogs whose final status is still NotRun.
        /// </summary>
        private static bool OnExecuteRefreshTestPlanActive1(EnvRunModel r)
        {
            return r.final_Status == EStatus.NotRun;
        }

        /// <summary>
        /// Resets a catalog for another run: its run status goes back to NotRun and its stored
        /// benchmark result is cleared. IsDirty marks it so that it is saved again.
        /// </summary>
        private static void OnExecuteRefreshTestPlanActive3(EnvRunModel f)
        {
            f.Catalogxml_run_status = EStatus.NotRun;
            f.IsDirty = true;
            f.CatalogXML_BenchmarkResult = string.Empty;

        }

        /// <summary>
        /// Raises a change notification for PreRunCollection, so bindings pick up changes made to
        /// its items.
        /// </summary>
        private void OnExecuteStartBackgroundWorkerActive()
        {
            OnPropertyChanged(() => PreRunCollection);
        }

        private void OnExecuteStartBackgroundWorkerActive2()
        {
            OnPropertyChanged(() => PreRunCollection);
        }

        #endregion


    }
}
