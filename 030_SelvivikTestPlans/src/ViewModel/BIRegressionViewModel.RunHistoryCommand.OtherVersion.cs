/*
 * Shows the run history: the handler turns on the busy indicator with its loading message, then
 * starts loading the plan's run history dashboards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Selvivik.Common.Behaviors;
using Telerik.Windows.Controls;
using Selvivik.Lib;
using Selvivik.Common.Logging;
using Selvivik.TestPlans.Data;
using Selvivik.Entities;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Controls;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {

        private void OnDisplayRunHistoryCommandExecuted()
        {
            // Set first, so the indicator is already showing while the load below goes on.
            Is_BusyModel.SetBusyIndicator(true, "Loading run history ...");
            LoadRunHistoryDashboard();
        }
    }
}
