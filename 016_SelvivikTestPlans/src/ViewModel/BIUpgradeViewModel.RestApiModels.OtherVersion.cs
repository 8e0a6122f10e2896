/*
 * Brings each given model online in parallel on a background task, reporting progress through an
 * operation tracker named after the plan. The tracker is started before the loop and ended after
 * it, and each model handled updates its completed count. Both the plan's Task_Canceller token and
 * VerifyCancellationToken are checked, so a cancelled run stops starting new models.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Selvivik.CommonControls.Model;
using Selvivik.Lib;
using Selvivik.TestPlans;
using System.Collections.ObjectModel;
using Selvivik.Entities;
using Selvivik.Common;
using System.Data;
using Selvivik.Common.Logging;
using System.Threading.Tasks;
using Selvivik.Common.Configuration;
using Selvivik.Data;
using Selvivik.CommonControls.Model.Upgrade;
using System.ComponentModel.Design;
using Telerik.Windows.Controls;
using System.Xml.XPath;
using Telerik.Windows.Controls.GridView;
using Selvivik.CommonControls;
using System.Windows.Controls;
using RadComboBox = Telerik.Windows.Controls.RadComboBox;
using Timer = System.Threading.Timer;
using System.Windows.Interop;

using Selvivik.TestPlans.Views.BI.Upgrade;


using System.Collections.Concurrent;
using Microsoft.CSharp.RuntimeBinder;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Returns true in every case, including when a model fails or the loop is cancelled;
        /// exceptions are only logged.
        /// </summary>
        private async Task<bool> LoadModelsRESTAPI(List<BIModel> modelCollection, bool isBaseModel)
        {
            return await Task.Run(() =>
            {
                try
                {
                    int count = 0;
                    // The tracker is kept as a Base operation for the base models and as an
                    // Extract operation otherwise.
                    BIOperationType type = BIOperationType.Extract;
                    if (isBaseModel)
                    {
                        type = BIOperationType.Base;
                    }
                    OperationTracker tracker = OperationTrackerContext.Instance.StartTracking(TestPlan.ReportModel.Model.TestPlanName, type, this.TestPlan.Scope.BIObjectCollection.Count);
                    ParallelOptions parallelOptions = new ParallelOptions();
                    // A ParallelUsers of 0 means one model at a time, so 0 gives 1 and 4 gives up
                    // to four models at once.
                    parallelOptions.MaxDegreeOfParallelism = this.Settings.ParallelUsers == 0 ? 1 : this.Settings.ParallelUsers;
                    // Once this token is cancelled, Parallel.ForEach throws
                    // OperationCanceledException, which ends in the catch below and skips
                    // EndTracking.
                    parallelOptions.CancellationToken = this.Task_Canceller.Token;
                    Parallel.ForEach<BIModel>(modelCollection, parallelOptions, delegate (BIModel model, ParallelLoopState loopstate)
                    {
                        if (this.VerifyCancellationToken())
                        {
                            // Break lets models already started finish but starts none after this
                            // one.
                            loopstate.Break();
                            return;
                        }
                        // The culture is set on whichever worker thread runs this model.
                        Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                        this.Is_BusyModel.SetBusyIndicator(true, "Verifying Model ...");
                        BIModelVerifierContext instance = BIModelVerifierContext.Instance;
                        if (instance != null)
                        {
                            instance.MakeModelsOnline(model, false);
                        }
                        count++;
                        Logger4Net.Write(LogLevel.Debug, $"Loaded : {count}/{modelCollection.Count} pages");
                        // The tracker's completed count follows the running count.
                        tracker.Completed = count;
                    });
                    OperationTrackerContext.Instance.EndTracking(this.TestPlan.ReportModel.Model.TestPlanName, type);
                }
                catch (Exception exception)
                {
                    Logger4Net.WriteException(exception);
                }
                return true;
            });
        }
    }
}
