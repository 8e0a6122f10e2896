/*
 * Removes the selected pre-run dashboards from the plan, with small helpers for run and history
 * collections and the busy indicator. RunDatasourceinformation checks the selection and asks for
 * confirmation. It then strips server-model paths from the plan's comma-separated
 * BIFolderSelection and drops each dashboard in parallel, removing it from PreRunCollection on the
 * dispatcher. Finally it saves the plan. PreRunCollection, TestPlan, BIConnectionOne and
 * Is_BusyModel are shared across these members, and the busy indicator is switched off in the
 * finally block on every exit.
 */
#region 
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.Views;
using DiffPlex.Wpf.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;
using ComboBox = System.Windows.Controls.ComboBox;
using Control = System.Windows.Controls.Control;
using TextBox = System.Windows.Controls.TextBox;
using Telerik.Windows.Controls;
#endregion 

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Work runs in a fixed order: selection check, confirmation, folder cleanup, parallel
        /// drop, notify, then save, so the save sees the trimmed folder selection.
        /// </summary>
        private void RunDatasourceinformation()
        {
            try
            {
                var models = PreRunCollection.Where(r => r.IsSelected).ToList();
                // An empty selection shows alert 0xBIV028 and returns; the finally block still
                // clears the busy indicator.
                if (models == null || models.Count == 0)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString());
                        Is_BusyModel.SetBusyIndicator(false);
                    });
                    return;
                }
                bool isConfirmed = false;
                // isConfirmed is captured by the lambda and read after Dispatch returns, so the
                // decision depends on the confirmation having run by then.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    isConfirmed = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
                });
                // Declining leaves the collection, the folder selection and the database
                // untouched.
                if (!isConfirmed)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    return;
                }
                foreach (EnvRunModel page in models)
                {
                    // Only these two model types have their Path removed from BIFolderSelection;
                    // other types skip the cleanup.
                    if (page.ModelType == BIModelType.WEBISERVER || page.ModelType == BIModelType.PowerBIServer)
                    {
                        string[] separator = new string[] { ",", };
                        // Empty entries are dropped, so "A,,B,C" with Path "B" becomes [A, C].
                        List<string> str = TestPlan.BIFolderSelection.Split(separator, StringSplitOptions.RemoveEmptyEntries).ToList();

                        if (str == null)
                            str = new List<string>();

                        // Remove deletes only the first match, so a path listed twice keeps one
                        // copy.
                        if (str.Contains(page.Path))
                            str.Remove(page.Path);

                        // The string is rebuilt with a trailing comma after every entry, e.g. [A,
                        // C] becomes "A,C,". An empty list leaves it as an empty string.
                        TestPlan.BIFolderSelection = string.Empty;

                        foreach (var st in str)
                        {
                            TestPlan.BIFolderSelection += st + ",";
                        }
                    }
                }

                int savecollection;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out savecollection);
                var paraoptions = new ParallelOptions { MaxDegreeOfParallelism = savecollection == 0 ? 1 : savecollection };

                // Each item's removal from the UI-bound collection goes through the dispatcher,
                // while the database drop runs on the worker thread.
                Parallel.ForEach(models, paraoptions, (page) =>
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        PreRunCollection.Remove(page);
                    });
                    // The drop needs only the repository, read from the plan's first connection
                    // as the test cases' save does.
                    DBHelper.DropDashboard(page.Id, BIConnectionOne);
                    Logger4Net.Write(LogLevel.Debug, page.PageName + " removed ");
                });
                // The property change is raised once, after every drop has finished.
                OnPropertyChanged(() => PreRunCollection);
              
                // Saves the plan, including the BIFolderSelection rebuilt above.
                SavecommandNormal();
            }
            catch (Exception)
            {
                // Any failure, including an exception from a parallel drop, shows alert 0xBIV045.
                // Items already removed and dropped before the failure stay removed.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString());
                });
            }
            finally
            {
                // The finally block clears the busy indicator on success, failure and both early
                // returns.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(false);
                });
            }
        }

        private static bool IsPreRunSelected(EnvRunModel r)
        {
            return r.IsSelected;
        }

        /// <summary>
        /// Does the same alert, log and busy reset as the empty-selection branch, but calls
        /// RadWindow directly, so the caller must already be on the UI thread.
        /// </summary>
        private void ShowNoModelSelectedAlert()
        {
            RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString());
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Being async void, callers cannot await it or observe its exceptions. Settings are saved
        /// after Savecommand. Groups are saved only when progress item 1 is selected and the
        /// application is not running as server.
        /// </summary>
        private async void SaveTestPlanToggle()
        {

            Savecommand();
            await SaveTestPlanSettings();
            if (SelectedProgressItem.Id == 1 && !(GlobalSharedData.Instance.IsServer))
                await SaveTestPlanGroups();


        }

        /// <summary>
        /// Performs one iteration of the parallel drop in RunDatasourceinformation: a dispatched
        /// collection removal, then a database drop against the first connection.
        /// </summary>
        private void RemovePreRun(EnvRunModel page)
        {
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                PreRunCollection.Remove(page);
            });
            DBHelper.DropDashboard(page.Id, BIConnectionOne);
            Logger4Net.Write(LogLevel.Debug, page.PageName + " removed ");
        }


        /// <summary>
        /// Unlike the error branch it mirrors, this does not marshal to the dispatcher, so it must
        /// be called on the UI thread.
        /// </summary>
        private static void ShowRemoveErrorAlert()
        {
            RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
            Logger4Net.Write(LogLevel.Error,GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString());
        }


        private void HideBusyIndicator()
        {
            Is_BusyModel.SetBusyIndicator(false);
        }


        private static int GetRunModelId(EnvRunModel p)
        {
            return p.Id;
        }

        private static int GetPreRunModelId(EnvRunModel p)
        {
            return p.Id;
        }

        private static void ShowAlertBIV273()
        {
            RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
        }

        private static void ShowAlertBIV281()
        {
            RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV281").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
        }


        private static void SelectView(Selvivik.CommonControls.Model.Catalog.Catalog_View p)
        {
            p.Is_Selected = true;
        }


        private static void SelectRule(Selvivik.CommonControls.Model.Catalog.Catalog_Rule r)
        {
            r.IsSelected = true;
        }


        private static bool IsRunModelSelected(EnvRunModel d)
        {
            return d.IsSelected;
        }


        private static bool IsViewSelected(Selvivik.CommonControls.Model.Catalog.Catalog_View p)
        {
            return p.Is_Selected;
        }



        private int RunRules()
        {
            // Passes a snapshot of RunCollection, so items added to the collection during the call
            // are not included.
            return DBHelper.CreateTestPlanRun(BIConnectionOne, TestPlan, RunCollection.ToList());
        }


        private static bool IsErrorOrNotRun(EnvRunModel r)
        {
            // Treats both a failed run and one that never got a status as needing attention.
            return r.final_Run_Status == EStatus.Error || r.final_Run_Status == EStatus.None;
        }


        private static bool IsCatalogRunIncomplete(EnvRunModel r)
        {
            // True for every status except Pass and Fail, so Running, Waiting, Error and None all
            // count as incomplete.
            return r.Catalogxml_run_status != EStatus.Pass && !(r.Catalogxml_run_status == EStatus.Fail);
        }
        
        private static void MarkAsRunning(EnvRunModel f)
        {
            f.final_Run_Status = EStatus.Running;
        }

        private static bool IsRunNotCompleted(EnvRunModel r)
        {
            return !r.run_completed;
        }

        private static bool IsVisualRunPending(VisualRule_Run p)
        {
            return p.Run_Status == EStatus.Waiting;
        }

        private static bool IsVisualRulePending(VisualRule_Run p)
        {
            return p.Run_Status == EStatus.Waiting;
        }

        private void SaveTcRuns()
        {
            SaveOrUpdateTcRuns();
        }


        private void ShowLoadingIndicator()
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
        }

        /// <summary>
        /// Restores the idle state: Stop disabled, Run enabled.
        /// </summary>
        private void ResetRunButtons()
        {
            IsStopEnable = false;
            IsRunEnable = true;
        }


        private void NotifyRunCollectionChanged()
        {
            OnPropertyChanged(() => RunCollection);
        }


        private void RefreshRunCollection()
        {
            OnPropertyChanged(() => RunCollection);
        }


        private static bool IsGroupNotSelected(AccessGroupsModel g)
        {
            return !g.IsSelected;
        }

        /// <summary>
        /// Only an explicit true result clears runs. A dialog closed with false or null
        /// (DialogResult is a nullable bool) leaves the database and history as they were.
        /// </summary>
        private void OnClearAllRunsDialogClosed(object s, WindowClosedEventArgs args)
        {
            if (args.DialogResult == true)
            {
                // The database rows go first, then the in-memory history, so the grid is not left
                // showing runs that still exist.
                DBHelper.RemoveAllTestPlanRuns(TestPlan, TestPlan.BIModel);
                RunHistoryCollection.Clear();
                Logger4Net.Write(LogLevel.Debug, "Cleared all runs.");
                Report_grid_Visibility = Visibility.Visible;
            }
        }


        private void ShowLoadingDataIndicator()
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            // Beyond the plain busy message, this flags the model as still loading data, which
            // ShowLoadingIndicator does not set.
            Is_BusyModel.IsStillLoadingData = true;
        }

        private static void DoNothing()
        {

        }



        /// <summary>
        /// Picks the run with the latest Time. For times 10:00 and 12:00, the 12:00 entry is
        /// selected. With one entry, that entry is selected. With none, SelectedRunHistory keeps
        /// its previous value and the handler is still called with it.
        /// </summary>
        private void SelectLatestRunHistory()
        {
            OnPropertyChanged(() => RunHistoryCollection);
            if (RunHistoryCollection.Count > 1)
            {
                SelectedRunHistory = RunHistoryCollection.OrderBy(o => o.Time).LastOrDefault();
            }
            else if (RunHistoryCollection.Count == 1)
            {
                SelectedRunHistory = RunHistoryCollection.OrderBy(o => o.Time).FirstOrDefault();
            }
            OnRunHistorySelectionChanged(SelectedRunHistory);
        }




        private static DateTime GetRunTime(EnvRunHistory o)
        {
            return o.Time;
        }

        private static DateTime GetRunHistoryTime(EnvRunHistory o)
        {
            return o.Time;
        }
    }
}
