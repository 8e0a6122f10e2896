using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Report;
using ChartModel = Selvivik.CommonControls.Model.PowerBI.ChartModel;
using ChartModelCollection = Selvivik.CommonControls.Model.PowerBI.ChartModelCollection;
using EStatus = Selvivik.CommonControls.Model.Report.EStatus;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Entry point for a run-history selection. It ignores anything that is not a
        /// ReportRunHistory, and it always resets the results filter to "All" once a valid history
        /// is passed, even when the reload is skipped.
        /// </summary>
        public async Task LoadRunHistoryGraph(object param)
        {
            try
            {
                if (!(param is ReportRunHistory))
                    return;

                Logger4Net.Write(LogLevel.Debug, "Loading run history chart details for selected run.");
                ReportRunHistory Sel_runHistory = (ReportRunHistory)param;

                // Only saved runs (Id above zero) are reloaded, and not while another load holds
                // IsStillLoadingData, so two loads of the same run cannot overlap.
                if (Sel_runHistory != null && Sel_runHistory.Id > 0 && !Is_BusyModel.IsStillLoadingData)
                {
                    await LoadRunHistoryReport(Sel_runHistory);
                }
                await ResultsSelectionAction("All");
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

    }
}
