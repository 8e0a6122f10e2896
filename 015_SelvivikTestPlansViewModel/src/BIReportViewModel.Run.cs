using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel
    {
        /// <summary>
        /// The BI users the reports run as, one per connection and user; reports without a
        /// connection are left out.
        /// </summary>
        private static List<BIModel> GetDistinctBIUsers(List<ReportModel> models)
        {
            return models.Where(m => m.BIModel != null)
                .GroupBy(m => new { m.BIModel.Id, m.BIModel.ActualUserName })
                .Select(g => g.First().BIModel)
                .ToList();
        }

        /// <summary>
        /// A run of the report in the current plan run, with the plan's settings and one sheet run
        /// per sheet, waiting for its turn.
        /// </summary>
        private ReportRunModel CreateRunModel(ReportModel model)
        {
            ReportRunModelCollection sheetRuns = new ReportRunModelCollection(model.SheetModelCollection.Select(s => new ReportRunModel { Model = s, Settings = Settings, Test_Plan = TestPlan }));
            return new ReportRunModel
            {
                Model = model,
                Settings = Settings,
                Test_Plan = TestPlan,
                TestplanRunId = currentRunId,
                Properties = model.Properties,
                SheetsModelRunCollection = sheetRuns,
                RunUser = model.BIModel != null ? model.BIModel.ActualUserName : BIModel.ActualUserName,
                report_bench_id = model.TestCaseId,
                run_state = ReportRunStatus.Waiting
            };
        }

        /// <summary>
        /// The browsers of an earlier run are let go before a new run starts.
        /// </summary>
        private void ReInitialize_BrowserCollection()
        {
            try
            {
                TreeData.BrowserCollection.ToList().ForEach(b => b.IsSelected = false);
                Browser_List = new List<string>();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// After each pass of a run: how many of the run's reports have ended, in the log, and the
        /// run grid refreshed.
        /// </summary>
        private void Report_Run_View_IEnumerable(int run_count, int rp_count)
        {
            Logger4Net.Write(LogLevel.Debug, string.Format("[report] {0} of {1} reports ended", run_count, rp_count));
            ApplicationDispatcher.Instance.Dispatch(() => OnPropertyChanged(() => RunModelCollection));
        }

        /// <summary>
        /// Writes the run's counts, final status, settings and ALM result over the plan run
        /// record runId.
        /// </summary>
        private async Task SaveRunData(int runId)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Saving ...");
                timer.Stop();
                TestPlan.Settings = Settings.ToString();
                List<ReportRunModel> results = RunModelCollection.ToList();
                await Task.Run(() => Selvivik.TestPlans.Data.DBHelper.UpdateTestPlanRun(BIModel, TestPlan, results, runId, alm_status, alm_Message, alm_run_Id));
                Logger4Net.Write(LogLevel.Info, "[report] final Save;");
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

        /// <summary>
        /// Mails the run's results to the plan's subscribed contacts.
        /// </summary>
        private void CreateAndSendNotificationData(ReportRunModelCollection runs, int runId)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Sending Email Notifications");
                string recipients = string.Join(";", TreeModelData.Instance.GetNotificaitons(TestPlan).Where(n => n.EMAIL_SUBSCRIPTION == "Y").Select(n => n.EMAIL_ADDRESS));
                TreeModelData.Instance.SendNotificationEmail(Format_Run_Data(runs), TestPlan, recipients, runId);
                Logger4Net.Write(LogLevel.Info, string.Format("[report] {0} Email Notifications sent.", TestPlan.Name));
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
    }
}
