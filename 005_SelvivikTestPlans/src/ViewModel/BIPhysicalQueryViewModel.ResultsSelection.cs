/*
 * Manages the run-history and result-filter side of the physical query view model. It selects the
 * newest run, deletes runs once a confirmation dialog closes, and fills History_collection with
 * the selected run's results filtered by status. When no run is selected it resets the counters
 * instead. The async void command handlers forward to the task-returning actions, and the
 * comparison helpers either report an error message by code or stop the busy indicator and timer
 * so Run is enabled again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Model.PhysicalQuery;
using EStatus = Selvivik.CommonControls.Model.PhysicalQuery.EStatus;
using System.Threading.Tasks;
using System.Xml.XPath;
using System.Timers;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        #region Comparison
        /// <summary>
        /// Shows the 0xBIV330 message in an alert owned by the main window and writes the same text
        /// to the log at Error level.
        /// </summary>
        private static void PerformComparison()
        {
            Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV330").ToString() },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV330").ToString());

        }
        /// <summary>
        /// Clears the busy indicator, stops the timer and swaps the Run and Stop enablement so a
        /// new run can be started.
        /// </summary>
        private void CompleteComparison()
        {
            Is_BusyModel.SetBusyIndicator(false);
            timer.Stop();
            IsRunEnable = true;
            IsStopEnable = false;
            Logger4Net.Write(LogLevel.Info, "[report] Timer stopped.");
        }
    
        #endregion

        private void SelectLatestRunHistory()
        {
            OnPropertyChanged(() => PhyQuery_HistoryModelCollection);
            // With several runs, ordering by Time and taking the last picks the newest; with none,
            // SelectedRunHistory keeps its current value.
            if (PhyQuery_HistoryModelCollection.Count > 1)
            {
                SelectedRunHistory = PhyQuery_HistoryModelCollection.OrderBy(o => o.Time).LastOrDefault();
            }
            else if (PhyQuery_HistoryModelCollection.Count == 1)
            {
                SelectedRunHistory = PhyQuery_HistoryModelCollection.OrderBy(o => o.Time).FirstOrDefault();
            }
            // Called whatever the count, so an empty history still passes the current selection
            // on.
            OnRunHistorySelectionChanged(SelectedRunHistory);
        }

        void OnclearAllRuns_PopupClosed(object s, WindowClosedEventArgs args)
        {
            var dialogResult = args.DialogResult;

            // DialogResult is a nullable bool, so closing the dialog without confirming (false or
            // null) leaves every run in place.
            if (dialogResult == true)
            {
                DBHelper.RemoveAllTestPlanRuns(TestPlan, BIModel);
                PhyQuery_HistoryModelCollection.Clear();
                Logger4Net.Write(LogLevel.Info, "Cleared all runs.");

            }
        }
        
        void OnRemoveSelected_PopupClosed(object s, WindowClosedEventArgs args)
        {
            var dialogResult = args.DialogResult;

            // Removes the run from the database first, then drops it from the bound collection.
            if (dialogResult == true && SelectedRunHistory != null)
            {
                DBHelper.RemoveSelectedTestPlanRun(SelectedRunHistory, BIModel);
                Logger4Net.Write(LogLevel.Info, SelectedRunHistory.TP_Name + " " + SelectedRunHistory.Time + " removed.");
                PhyQuery_HistoryModelCollection.Remove(SelectedRunHistory);
            }
        }

        private static void ShowError()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content =  new TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });

        }
        /// <summary>
        /// Reports whatever Savecommand returns when called with no parameter.
        /// </summary>
        private bool Running()
        {
            return Savecommand(null);
        }

        /// <summary>
        /// Contains no await, so it completes synchronously; any exception is logged and not
        /// rethrown.
        /// </summary>
        private async Task ResultsSelectionAction(object param)
        {
            try
            {
                if (param == null)
                {
                    History_collection = new PhysicalQueryRunModelCollection();
                    return;
                }
                string FilterString = param.ToString();
                if (SelectedRunHistory != null)
                {
                    // The comparison ignores case on both sides, so "pass" matches a status whose
                    // ToString is "Pass", and "all" in any case copies every result.
                    if (FilterString.ToUpper() != "ALL")
                    {
                        History_collection = new PhysicalQueryRunModelCollection(SelectedRunHistory.Collection.Where(r => r.final_runStatus.ToString().ToUpper() == FilterString.ToUpper()));
                    }
                    else
                    {
                        History_collection = new PhysicalQueryRunModelCollection(SelectedRunHistory.Collection);
                    }
                }
                else
                {
                    // With no run selected, the list is emptied, every counter is set to zero and
                    // the status shows "None".
                    History_collection = new PhysicalQueryRunModelCollection();
                    All_Value = 0;
                    Pass_Value = 0;
                    Fail_Value = 0;
                    Warning_Value = 0;
                    Error_Value = 0;
                    Running_Value = 0;
                    Final_Status = "None";
                }
            }
            catch (Exception exc)
            {
                Logger4Net.WriteException(exc);
            }
        }

        /// <summary>
        /// Wraps the task-returning action in an async void handler so it can serve as a command
        /// callback.
        /// </summary>
        private async void OnResultsSelection(string obj)
        {
            await ResultsSelectionAction(obj);
        }

        private async void OnRunCommand(object obj)
        {
            await RunAction(obj);
        }

        private async void RunHistorySelectionCommandAction(object obj)
        {
            await OnRunHistorySelectionChanged(obj);
        }
    }
}
