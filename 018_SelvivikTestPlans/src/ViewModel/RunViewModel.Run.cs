using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Controls;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class RunViewModel
    {
        /// <summary>The messages of the current step, as they are stored with the run.</summary>
        private List<Log_Row> Log_Rows = new List<Log_Row>();

        /// <summary>A run starts: a fresh cancellation, the step and the selected items running.</summary>
        private void MarkTestRunModelForStart()
        {
            Task_Canceller = new CancellationTokenSource();
            CurrentStep.Status = Status.Running;
            foreach (SubjectAreaRunItem item in SubjectAreaRun_Collection.Where(r => r.Is_Selected))
                item.IsRunning = true;
        }

        /// <summary>The run ended: no item runs any more and the step is completed.</summary>
        private void MarkTestRunModelForStop()
        {
            foreach (SubjectAreaRunItem item in SubjectAreaRun_Collection)
                item.IsRunning = false;
            CurrentStep.Status = Status.Completed;
        }

        /// <summary>The run's state was stored: nothing is left unsaved.</summary>
        private void MarkTestRunModelUnModified()
        {
            CurrentStep.IsDirty = false;
            CurrentStep.IsSaved = true;
        }

        /// <summary>
        /// Runs the selected logical queries against the BI connection of the step as one run
        /// that the repository records; returns the run's id (0 when there is no connection).
        /// </summary>
        private int DoTestPlanAction()
        {
            BIModel bi_model = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser) as BIModel;
            if (bi_model == null || Test_Plan == null)
                return 0;
            if (SubjectAreaRun_Collection.Count == 0)
                CreateSubjectAreaRunCollection().GetAwaiter().GetResult();
            List<SubjectAreaRunItem> selected = SubjectAreaRun_Collection.Where(r => r.Is_Selected).ToList();
            currentRunId = GlobalSharedData.Instance.Server_runid != 0
                ? GlobalSharedData.Instance.Server_runid
                : DBHelper.CreateTestPlanRun(bi_model, Test_Plan, selected);
            Test_Plan.RUNID = currentRunId;
            CurrentStep.TestCasesStarted = 0;
            CurrentStep.TestCasesCompleted = 0;
            foreach (SubjectAreaRunItem item in selected)
            {
                if (VerifyCancellationToken())
                    break;
                item.TcRunId = 0;
                item.tpRunId = currentRunId;
                item.BI_Model = bi_model;
                CurrentStep.TestCasesStarted++;
                RunSubjectAreaItemAsync(bi_model, item).GetAwaiter().GetResult();
                item.IsRunning = false;
                CurrentStep.TestCasesCompleted++;
            }
            return currentRunId;
        }

        /// <summary>Stores the run apart from the plan: each item's result, the run's counts and status, and its run data.</summary>
        private void SaveRunSaperately(int runId)
        {
            if (runId == 0)
                return;
            BIModel bi_model = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser) as BIModel;
            SaveResultsAsync().GetAwaiter().GetResult();
            DBHelper.UpdateTestPlanRun(bi_model, Test_Plan, SubjectAreaRun_Collection.Where(r => r.Is_Selected).ToList(), runId, alm_status, alm_Message, alm_run_Id);
            SaveRunData(runId, bi_model).GetAwaiter().GetResult();
        }

        /// <summary>Marks the subject areas, tables and columns the plan has stored as selected in the tree read from the server.</summary>
        public async Task LoadSavedTestCases()
        {
            try
            {
                BIModel bi_model = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser) as BIModel;
                if (bi_model == null || Test_Plan == null || Test_Plan.Id == 0)
                    return;
                SubjectAreaItemCollection stored = await DBHelper.GetSubjectAreaTestCase(bi_model, Test_Plan.Id);
                if (stored.Count > 0)
                {
                    DBHelper.ApplySavedSelections(SubjectArea_Collection_Main, stored);
                    SubjectArea_Collection_Main = SubjectArea_Collection_Main;
                    await CreateSubjectAreaRunCollection();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        // The work of SaveResultsAsync: each selected item's result is stored.
        private void SaveItemResults()
        {
            SaveOrUpdateTcRuns();
        }

        // The plan's project in the plan tree, and the plan among its children.
        private bool IsSameTestPlanId(TestPlan plan)
        {
            return plan.TestPlanId == Test_Plan.TestPlanId;
        }

        private bool IsSamePlan(TestPlan plan)
        {
            return plan.Id == Test_Plan.Id;
        }

        // The work of RunInBackground: the plan's run, stored apart from the plan.
        private void RunAndSaveSeparately()
        {
            SaveRunSaperately(DoTestPlanAction());
        }

        /// <summary>Posts the run's pass/fail status to the ALM test set.</summary>
        private void ALM_Pass_Fail_Status_Updation(string testSet, string server, string user, string password, string domain, string project)
        {
            ALMConnectionModel model = new ALMConnectionModel { Url = server, UserName = user, Password = password, Domain = domain, Project = project };
            new ALmRestConnectivity(model).Post_Alm_Result(Test_Plan.Name, testSet, Test_Plan.Status == Status.Completed.ToString() ? "Passed" : "Failed");
        }
    }
}
