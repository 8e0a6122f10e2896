/*
 * Stops a running dashboard prompts benchmark by running StopDashboardPromptsBenchmarkWork on a
 * thread-pool thread, so the UI thread stays responsive while the stop work runs.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.Common.Behaviors;
using System.Windows;
using Selvivik.TestPlans.Data;
using Selvivik.Common;
using Selvivik.Common.Logging;
using BusinessObjects.DSWS.Session;
using System.Windows.Threading;
using System.Web.UI.MobileControls;
using System.Threading.Tasks;
using System.Web;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModel :  SchedulerViewModelBase, IDisposable
    {
        async private void StopDashboardPromptsBenchmark(Object item)
        {
            // The method is async void, so callers cannot await it; once Task.Run finishes,
            // execution resumes on the caller's context.
            await System.Threading.Tasks.Task.Run(() =>
            {
                StopDashboardPromptsBenchmarkWork();
            });
        }
    }
}
