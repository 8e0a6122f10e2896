/*
 * Ends a stress run by calling StopTimer, clearing this view model's saving and busy state, and
 * resetting the run flag on the shared test plan data.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.Data;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using Selvivik.Controls.Browser;
using Selvivik.Common;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    using Task = System.Threading.Tasks.Task;

    /// <summary>
    /// View Model for StressRun
    /// </summary>
    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {
        public void StopRun()
        {
            StopTimer();
            this.dataSaving = false;
            this.BusyModel.SetBusyIndicator(false);
            // The flag lives on the static TestPlansData.Instance rather than on this view model,
            // so any code that reads that instance sees the run as stopped.
            TestPlansData.Instance.IsStressRunning = false;
        }       
    }
}
