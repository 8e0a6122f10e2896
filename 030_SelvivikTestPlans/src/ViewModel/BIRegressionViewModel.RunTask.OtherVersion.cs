/*
 * Holds two run steps: a status write moved onto a worker thread, and the run of one dashboard
 * case, which never throws but records its outcome on the model it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selvivik.Lib;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using Selvivik.Data;
using System.Windows.Threading;
using Selvivik.Common;
using System.Threading;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.CommonControls.Model;
using Selvivik.Common.Configuration;
using System.Data;
using System.Threading.Tasks;
using Selvivik.Common.Behaviors;
using Selvivik.TestPlans.Data;
using Selvivik.Common.Data;
using Selvivik.CommonControls.Utils;
using Selvivik.Entities.BI;
using System.Windows;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {
        /// <summary>
        /// Being async void, it cannot be awaited; UpdateStatus runs on a thread-pool thread, and
        /// any exception it throws is logged here instead of reaching the caller.
        /// </summary>
        public async void UpdateStatusAsyncTask()
        {
            try
            {
                await Task.Run(() => { UpdateStatus(); });
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);

            }
        }

        public async Task<DashboardsRunModel> DoRunTask(DashboardsRunModel runModel)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // Once stopping is no longer enabled, the run has been stopped, so the case is
                // marked Aborted without being run.
                if (!IsStopEnable)
                    runModel.RunStatus = EStatus.Aborted;
                else
                {
                    runModel.RunStatus = EStatus.Running;
                    runModel.Run(Settings);
                }
            }
            catch (Exception ex)
            {
                // Any failure becomes a Fail carrying the exception's message, so the same model
                // is always returned.
                runModel.RunStatus = EStatus.Fail;
                runModel.Message = ex.Message;
                Logger4Net.WriteException(ex);
            }
            return runModel;
        }
    }
}
