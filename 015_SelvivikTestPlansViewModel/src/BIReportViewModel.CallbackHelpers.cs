/*
 * Holds the small callbacks and predicates that BIReportViewModel passes to other code.
 * Busy-ending methods turn off the shared busy indicator, and one of them also hides the log
 * panel. The key predicates match a KeyVal by upper-casing its key before comparing it to a fixed
 * name, and the paired getters return that entry's Value. The deselect helpers clear Is_Selected
 * on view and column selectors. The dialog-closed handler deletes the selected run from the
 * database, then removes it from the chart and run-history collections.
 */
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using Selvivik.TestPlans.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {

        private void OnReportsNotLoaded()
        {
            // Raises change notification for ReportModelCollection even though loading failed, so
            // bound views refresh to its current contents, then logs the warning text found under
            // that code in the shared message collection.
            OnPropertyChanged(() => ReportModelCollection);
            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV269").ToString());
        }

        private void EndBusy()
        {
            Is_BusyModel.SetBusyIndicator(false);
        }

        private void EndBusyAfterLoad()
        {
            Is_BusyModel.SetBusyIndicator(false);
        }

        private void EndBusyAndHideLogPanel()
        {
            Is_BusyModel.SetBusyIndicator(false);
            // Unlike the other busy-ending callbacks, this one also hides the log panel.
            DisplayLogPanel = false;
        }

        private static void DoNothing()
        {
        }

        private static bool IsAccessGroupUnselected(AccessGroupsModel g) => !g.IsSelected;

        private void EndBusyAfterUpdate()
        {
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Upper-casing the key makes the match case-insensitive, so "path" and "Path" both match;
        /// Key must not be null.
        /// </summary>
        private static bool IsPathKey(KeyVal k) => k.Key.ToUpper() == "PATH";

        private static object GetPathValue(KeyVal k) => k.Value;

        private static bool IsRunFormatKey(KeyVal k) => k.Key.ToUpper() == "RUNFORMAT";

        private static object GetRunFormatValue(KeyVal k) => k.Value;

        private static bool IsReportTypeKey(KeyVal k) => k.Key.ToUpper() == "REPORTTYPE";

        private static object GetReportTypeValue(KeyVal k) => k.Value;

        private static bool IsDashboardPathKey(KeyVal k) => k.Key.ToUpper() == "DASHBOARDPATH";

        private static object GetDashboardPathValue(KeyVal k) => k.Value;

        private static bool IsDashboardPageKey(KeyVal k) => k.Key.ToUpper() == "DASHBOARDPAGE";

        private static object GetDashboardPageValue(KeyVal k) => k.Value;

        private static bool IsReportNameKey(KeyVal k) => k.Key.ToUpper() == "REPORTNAME";

        private static object GetReportNameValue(KeyVal k) => k.Value;

        /// <summary>
        /// Matches a user whose ActualUserName equals that of the view model's own BIModel.
        /// </summary>
        private bool IsSameUser(BIModel u) => u.ActualUserName == BIModel.ActualUserName;

        private static void DeselectView(ViewSelector d)
        {
            d.Is_Selected = false;
        }

        private static void DeselectColumn(ColumnViewSelector d)
        {
            d.Is_Selected = false;
        }

        private static void DeselectColumnOnLoad(ColumnViewSelector d)
        {
            d.Is_Selected = false;
        }

        private static void DeselectColumnOnReset(ColumnViewSelector d)
        {
            d.Is_Selected = false;
        }

        private static bool IsColumnNotNull(ColumnViewSelector x) => x != null;

        private static void DeselectViewOnReset(ViewSelector d)
        {
            d.Is_Selected = false;
        }

        private static void DeselectColumnOnClear(ColumnViewSelector d)
        {
            d.Is_Selected = false;
        }


        private static object GetPortalPathValue(KeyVal k) => k.Value;
        private void OnRemoveRunHistoryDialogClosed(object s, WindowClosedEventArgs args)
        {
            // GetValueOrDefault treats a null dialog result as false, so nothing is removed unless
            // the dialog was confirmed and a run is selected.
            if (args.DialogResult.GetValueOrDefault() && SelectedRunHistory != null)
            {
                Logger4Net.Write(LogLevel.Info, $"{SelectedRunHistory.TP_Name} {SelectedRunHistory.Time} removed.");
                DBHelper.RemoveSelectedTestPlanRun(SelectedRunHistory, BIModel);

                // ToList copies the matches first, so ChartCollection is not changed while the
                // query is still enumerating it.
                var itemsToBeRemoved = ChartCollection.Where(c => c.Id == SelectedRunHistory.Id).ToList();
                foreach (var item in itemsToBeRemoved)
                {
                    ChartCollection.Remove(item);
                }
                ReportsRunHistoryCollection.Remove(SelectedRunHistory);
            }
        }
    }
}
