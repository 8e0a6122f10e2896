/*
 * Applies the result of an in-grid edit to the open plan and gathers small helpers: key tests and
 * value selectors over KeyVal pairs, alert-and-log routines keyed by message codes, save and
 * run-creation wrappers, and handlers for run-removal confirmation dialogs. An edit is applied
 * only when its plan matches this view model's plan and the selected tab shows a plan of the same
 * name. It then updates either a dashboard description or a run disposition in memory, writes it
 * through DBHelper, and raises a property change. The dialog handlers change the database first
 * and then clear or prune the bound collections.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using Selvivik.Common.Logging;
using System.ComponentModel;
using Telerik.Windows.Data;
using System.Windows.Controls;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Events;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model.Dashboard;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {
        /// <summary>
        /// Any exception is caught and logged rather than raised, including a failed cast of e.Plan
        /// or a lookup that finds no item with e.Id.
        /// </summary>
        private async void OnEditCompleted(CommonEventArgs e)
        {
            try
            {
                TestPlan testPlan = (TestPlan)e.Plan;
                var activeTab = TreeModelData.Instance.TabsData.Where(c => c.IsSelected).FirstOrDefault();
                // Matching both the Id and the active tab's plan name keeps an edit made in
                // another open tab from being applied here. When no tab is selected, nothing
                // happens.
                if (testPlan.Id == this.TestPlan.Id && activeTab != null && activeTab.TestPlan.Name == this.TestPlan.Name)
                {
                    if (e.Tag != null)
                    {
                        // Is_description chooses the target: true edits a dashboard's Description,
                        // false edits a run's Disposition. Both take e.Tag's trimmed text, so "
                        // Passed " is stored as "Passed".
                        if (e.Is_description)
                        {
                            DashboardModel model = this.DashboardCollection.Where(c => c.Id == e.Id).FirstOrDefault();
                            model.Description = e.Tag.ToString().Trim();
                            // The dashboard is flagged as changed before the database write.
                            model.IsDirty = true;
                            DBHelper.UpdateDashboard(this.TestPlan, this.BIModel, model);
                            // The change is raised for the whole collection property after the
                            // write.
                            OnPropertyChanged(() => this.DashboardCollection);
                        }
                        else
                        {
                            DashboardsRunModel run = this.DashboardsRunResultCollection.Where(c => c.Id == e.Id).FirstOrDefault();
                            run.Disposition = e.Tag.ToString().Trim();
                            DBHelper.UpdateTestCaseRun(run, this.BIModel, this.TestPlan);
                            OnPropertyChanged(() => this.DashboardsRunResultCollection);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        private static bool IsSiteIdKey(Selvivik.Common.Helper.KeyVal k)
        {
            // Upper-casing makes "SiteId" and "siteid" match, while IsItemCuidKey compares
            // exactly, so "sap_item_cuid" would not match there.
            return k.Key.ToUpper() == "SITEID";
        }

        private static object GetSiteIdValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }

        private static bool IsItemCuidKey(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Key == "SAP_ITEM_CUID";
        }

        private static object GetItemCuidValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }

        private static bool IsModelTypeKey(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Key.ToUpper() == "MODEL_TYPE";
        }

        private static object GetModelTypeValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }

        private static void ShowAlertBIV368()
        {
            // The message text is looked up twice: once for the dialog content and once, as a
            // string, for the Error-level log entry.
            RadWindow.Alert(new DialogParameters() { Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368"), Header = "Alert", Owner = Application.Current.MainWindow }); Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368").ToString());
        }

        private static void ShowAlertBIV057()
        {
            RadWindow.Alert(new DialogParameters() { Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV057"), Header = "Alert", Owner = Application.Current.MainWindow }); Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV057").ToString());
        }

        private static void ShowAlertBIV057ForRun()
        {
            // Shows and logs the same message code as ShowAlertBIV057.
            RadWindow.Alert(new DialogParameters() { Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV057"), Header = "Alert", Owner = Application.Current.MainWindow }); Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV057").ToString());
        }

        private void SaveAll()
        {
            try
            {

                // Settings are saved before the dashboards. The finally block clears the busy
                // indicator even when either save throws.
                Is_BusyModel.SetBusyIndicator(true, "Saving ...");
                SaveTestPlanSettings();
                SaveDashboardCollection(this.DashboardCollection.ToList());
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

        private static void LogBIV267()
        {
            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV267").ToString());
        }

        private static void LogBIV268()
        {
            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV268").ToString());
        }

        private static void ShowAlertBIV330()
        {
            RadWindow.Alert(new DialogParameters() { Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV330"), Header = "Alert", Owner = Application.Current.MainWindow }); Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV330").ToString());
        }

        private int CreateRun()
        {
            // Passes a snapshot list of the current run results and returns the int that
            // CreateTestPlanRun gives back.
            return DBHelper.CreateTestPlanRun(this.BIModel, this.TestPlan, this.DashboardsRunResultCollection.ToList());
        }



        private static bool IsRunIncomplete(DashboardsRunModel r)
        {
            // True for runs whose run_completed flag is still false.
            return !r.run_completed;
        }


        private bool IsCurrentBIModel(BIModel r)
        {
            return r.Id == this.BIModel.Id;
        }

        private void OnClearAllRunsDialogClosed(object s, Telerik.Windows.Controls.WindowClosedEventArgs args)
        {
            // DialogResult is a nullable bool, and == true already rejects null, so only a
            // confirmed close acts. Runs for this plan and model are removed from the database
            // before the history and chart lists are emptied.
            if (args.DialogResult == true && args.DialogResult != null)
            {
                Selvivik.TestPlans.Data.DBHelper.RemoveAllTestPlanRuns(this.TestPlan, this.BIModel);
                RunHistoryCollection.Clear();
                Logger4Net.Write(LogLevel.Info, $"Cleared all runs.");
                ChartCollection.Clear();
            }
        }

        private void OnRemoveRunDialogClosed(object s, Telerik.Windows.Controls.WindowClosedEventArgs args)
        {
            if (args.DialogResult == true && args.DialogResult != null)
            {
                Selvivik.TestPlans.Data.DBHelper.RemoveSelectedTestPlanRun(SelectedRunHistory, this.BIModel);
                Logger4Net.Write(LogLevel.Info, $"{SelectedRunHistory.TP_Name} {SelectedRunHistory.Time} removed.");
                // Matching charts are copied into a list first, so removing them does not change
                // ChartCollection while it is being enumerated.
                var charts = this.ChartCollection.Where(r => r.Id == SelectedRunHistory.Id).ToList();
                foreach (var chart in charts)
                {
                    this.ChartCollection.Remove(chart);
                }
                // The history entry is removed last, because the log message and the chart filter
                // above both read SelectedRunHistory.
                this.RunHistoryCollection.Remove(SelectedRunHistory);
            }
        }

        private static bool IsGroupUnselected(AccessGroupsModel g)
        {
            return !g.IsSelected;
        }

        private System.Threading.Tasks.Task SaveDashboards()
        {
            // Passes a copy of DashboardCollection, so items added or removed afterwards do not
            // change the list being saved. The returned task is the one from
            // SaveDashboardCollection.
            return this.SaveDashboardCollection(this.DashboardCollection.ToList());
        }


        private static DateTime GetSingleRunHistoryTime(DashboardRunHistory o)
        {
            // Selector that returns a run history entry's Time.
            return o.Time;
        }
    }

}
