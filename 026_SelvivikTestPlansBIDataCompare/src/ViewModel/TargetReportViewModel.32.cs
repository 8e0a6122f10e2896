using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {

        /// <summary>
        /// Runs every comparison in the list, at most Settings.ParallelReports at a time, and can
        /// be cancelled through Task_Canceller. An empty list throws at reportModels[0].
        /// </summary>
        private async void ExecuteTargetReportAction(List<DataCompareModel> reportModels)
        {
            string report_type = reportModels.Count > 1 ? "Reports" : "Report";
            // For the label, Compare takes precedence over Download, and Download takes precedence
            // over Upload. The per-item dispatch below checks CopyToLocal first, then Upload, then
            // Compare.
            string action = (reportModels[0].ExecutionSteps & ExecutionSteps.GetData_Compare) == ExecutionSteps.GetData_Compare ? "Compare" : ((reportModels[0].ExecutionSteps & ExecutionSteps.CopyToLocal) == ExecutionSteps.CopyToLocal ? "Download" : "Upload");
            Task task = Task.Run(() => Parallel.ForEach(reportModels, new ParallelOptions
            {
                MaxDegreeOfParallelism = Settings.ParallelReports == 0 ? 1 : Settings.ParallelReports,
                CancellationToken = Task_Canceller.Token,
            },
            async (item, loop) =>
            {
                try
                {
                    // Each item has its own running flag. The shared BusyIndicator_Parallel flag
                    // is set and cleared by every item.
                    item.RunningIndicator = BusyIndicator_Parallel = true;
                    // Both connections are looked up again by DataBase_Id for each item, so each
                    // entity uses the entries currently held in the user collections.
                    TestEntity entity = new TestEntity()
                    {
                        Data_Model = DataCompareModel.GenerateTestData(item),
                        Source_Model = UserCollection_One.Where(x => x.DataBase_Id == item.BICONN_ID_ONE.DataBase_Id).FirstOrDefault(),
                        Target_Model = UserCollection_Two.Where(x => x.DataBase_Id == item.BICONN_ID_TWO.DataBase_Id).FirstOrDefault(),
                        CancellationToken = Task_Canceller,
                        TestPlan_Model = Test_Plan
                    };

                    // A source token is fetched only when both sides are Tableau or non-Local
                    // Power BI and the source has no token yet. Power BI uses the OAuth path, and
                    // Tableau uses the item's source model type.
                    if ((entity.Source_Model.BI_Type.platFormType == BIPlatform.Tableau || (entity.Source_Model.ModelType == BIModelType.PowerBI && !entity.Source_Model.BI_NAME.Equals("Local"))) && (entity.Target_Model.BI_Type.platFormType == BIPlatform.Tableau || (entity.Target_Model.ModelType == BIModelType.PowerBI && !entity.Target_Model.BI_NAME.Equals("Local"))) && string.IsNullOrWhiteSpace(entity.Source_Model.AccessToken))
                    {
                        if (entity.Source_Model.ModelType == BIModelType.PowerBI)
                        {
                            await ReportAuthenticationService.GetOAuthAccessToken(entity.Source_Model);
                        }
                        else
                        {
                            await ReportAuthenticationService.GetAccessToken(entity.Source_Model, item.Source_ModelType);
                        }
                    }
                    // This applies the same rule to the target side. Both sides have to qualify,
                    // and the check uses the target's own token, so a token already fetched for
                    // the source is not reused.
                    if ((entity.Target_Model.BI_Type.platFormType == BIPlatform.Tableau || (entity.Target_Model.ModelType == BIModelType.PowerBI && !entity.Target_Model.BI_NAME.Equals("Local"))) && ((entity.Source_Model.BI_Type.platFormType == BIPlatform.Tableau || (entity.Source_Model.ModelType == BIModelType.PowerBI && !entity.Source_Model.BI_NAME.Equals("Local")))) && string.IsNullOrWhiteSpace(entity.Target_Model.AccessToken))
                    {
                        if (entity.Target_Model.ModelType == BIModelType.PowerBI)
                        {
                            await ReportAuthenticationService.GetOAuthAccessToken(entity.Target_Model);
                        }
                        else
                        {
                            await ReportAuthenticationService.GetAccessToken(entity.Target_Model, item.Target_ModelType);
                        }
                    }

                    // The entity is queued before its action runs, so it is registered even if the
                    // action later fails. The queue call honours the loop's cancellation token.
                    await TestEntity_Queue.AddAsync(entity, loop.CancellationToken);

                    // Exactly one action runs per item, chosen in this order even when several
                    // step flags are set.
                    if ((entity.Data_Model.ExecutionSteps & ExecutionSteps.CopyToLocal) == ExecutionSteps.CopyToLocal)
                    {
                        await ReportExecutionService.ExecuteDownloadReportAction(entity);
                    }
                    else if ((entity.Data_Model.ExecutionSteps & ExecutionSteps.Upload) == ExecutionSteps.Upload)
                    {
                        await ReportExecutionService.ExecuteUploadReportAction(entity);
                    }
                    else if ((entity.Data_Model.ExecutionSteps & ExecutionSteps.GetData_Compare) == ExecutionSteps.GetData_Compare)
                    {
                        await ReportExecutionService.ExecuteReportAction(entity);
                    }
                }
                catch (Exception)
                {
                    item.RunningIndicator = BusyIndicator_Parallel = false;
                    // The running-reports counter is decremented only when an item fails. The
                    // exception is then rethrown.
                    GlobalSharedData.Instance.CurrentTestPlanExecutionReports--;
                    throw;
                }
                finally
                {
                    // Both flags are cleared again here, so they end up false whether the item
                    // succeeded or failed.
                    item.RunningIndicator = BusyIndicator_Parallel = false;
                }

            }));

            await task;

            // A faulted run is rethrown as a new AggregateException that holds the original inner
            // exceptions. A cancelled run simply returns.
            if (task.Status == TaskStatus.Faulted)
                throw new AggregateException(task.Exception.InnerExceptions);
            else if (task.Status != TaskStatus.RanToCompletion)
                return;

        }
    }
}
