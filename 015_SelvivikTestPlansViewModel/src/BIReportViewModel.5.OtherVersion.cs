using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Handles the confirm dialog for deleting a run: a null DialogResult (window closed
        /// without a choice) counts as cancel, and nothing happens when no run is selected.
        /// </summary>
        private void OnRemoveRunHistoryDialogClosed(object s, WindowClosedEventArgs args)
        {
            if (args.DialogResult.GetValueOrDefault() && SelectedRunHistory != null)
            {
                Logger4Net.Write(LogLevel.Info, $"{SelectedRunHistory.TP_Name} {SelectedRunHistory.Time} removed.");
                // The record is deleted from the database before the in-memory charts and list
                // entry, so a throw here leaves the screen still showing the run.
                DBHelper.RemoveSelectedTestPlanRun(SelectedRunHistory, BIModel);

                // ToList copies the matches first, because removing from ChartCollection while
                // enumerating the Where query would throw.
                var itemsToBeRemoved = ChartCollection.Where(c => c.Id == SelectedRunHistory.Id).ToList();
                foreach (var item in itemsToBeRemoved)
                {
                    ChartCollection.Remove(item);
                }
                // SelectedRunHistory is removed last, since the chart filter above still reads its
                // Id.
                ReportsRunHistoryCollection.Remove(SelectedRunHistory);
            }
        }
    }
}
