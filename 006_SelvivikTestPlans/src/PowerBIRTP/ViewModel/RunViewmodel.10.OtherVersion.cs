/*
 * Runs the checked test cases of a user-locked run once for each user the service returns for that
 * run. ExcRunUsersLocked fetches the run result and takes the report path, required data and
 * tenant from either the first run model or the project file. It then loads the users with a login
 * mode. For each user it waits for a free thread slot. For each matching case it resets statuses,
 * validates the draft reports, publishes the report and the paginated report, creates an embed
 * token and collects execution results. publishLock keeps non-async publishes one at a time across
 * concurrent calls.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.Views;
using Selvivik.Common.Helper;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.PowerBIRTP.View.Config;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using System.Windows.Controls;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
	public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
	{
		/// <summary>
		/// Allows one holder at a time and is shared by every call on this instance, so only one
		/// locked publish runs at once.
		/// </summary>
		private readonly SemaphoreSlim publishLock = new SemaphoreSlim(1, 1);

		/// <summary>
		/// Receives the user id as the command parameter; as async void, it cannot be awaited by
		/// its caller.
		/// </summary>
		private async void ExcRunUsersLocked(object obj)
		{
			string userId = obj as string;
			// Blocks on the task until the run result for that user id is available; its Run_Id
			// keys the thread count and the response counts below.
			PBITestRunResult result = PowerBIServiceContext.Instance.GetTestResultByUserId(userId).Result;
			string rdlPath;
			string tenantId;
			RequiredData requiredData;

            // Ids of the checked run models.
            var tcIds = (from m in this.RunModelCollection
                         where m.IsSelected
                         select m into runModel
                         select runModel.Test_CaseId).ToList<int>();
            // Joins every run model to the checked ids and keeps each match's IsCopilotPrompt
            // flag; for example, ids [3,5] with only case 5 a Copilot prompt yield [false, true],
            // so hasCopilotTests is true.
            var copilotTests = this.RunModelCollection.Join(tcIds, m => m.Test_CaseId,
                user => user, (m, user) =>
                {
                    return m.IsCopilotPrompt;
                }).ToList();
            bool hasCopilotTests = copilotTests.Contains(true);
			bool flag = hasCopilotTests;
			if (flag)
			{
                // With any Copilot prompt checked, the report path, required data and tenant come
                // from the first run model's modal.
                rdlPath = this.RunModelCollection[0].modal.PaginatedReports.RdlPath;
                requiredData = this.RunModelCollection[0].modal.RequiredData;
                tenantId = this.RunModelCollection[0].modal.Credentials.TenantID;
            }
			else
			{
                // Otherwise they come from the project file, whose path is resolved by
                // ResolvePBIRTPDefaultprojectPath and then deserialized.
                this.RbrfilePath = SelvivikPath.ResolvePBIRTPDefaultprojectPath(this.RbrfilePath, "project files");
                PowerBIRTestPlan powerBIRTestPlan = JsonFileSerializer<PowerBIRTestPlan>.Deserialize(this.RbrfilePath);
                rdlPath = powerBIRTestPlan.PaginatedReports.RdlPath;
                requiredData = powerBIRTestPlan.RequiredData;
                tenantId = powerBIRTestPlan.Credentials.TenantID;
            }
			bool isLoggedInToService = SelvivikSignIn<Dashboard>.Instance.IsLoggedInToService;
			// The result is marked as using the license only when the user is signed in and the
			// service is reachable.
			if (isLoggedInToService)
			{
                bool isSelvivikServiceAccessible = SelvivikSignIn<Dashboard>.Instance.IsSelvivikServiceAccessible;
                if (isSelvivikServiceAccessible)
                {
                    result.IsSelvivikLicenseUsed = true;
                }
			}
			List<User> users;
			BIModel.PowerBILoginMode powerBILoginMode;

            // Both branches load users the same way: with tenant details on the first run model,
            // the login mode is ServicePrincipal, otherwise UsernamePassword.
            if (flag)
			{
                bool flag2 = this.RunModelCollection[0].modal.TenantDetails != null;  
                users = PowerBIServiceContext.Instance.GetUsers(result, flag2).ToList<User>();
                powerBILoginMode = flag2 ? BIModel.PowerBILoginMode.ServicePrincipal : BIModel.PowerBILoginMode.UsernamePassword;
            }
            else
            {
                bool flag3 = this.RunModelCollection[0].modal.TenantDetails != null;
                users = PowerBIServiceContext.Instance.GetUsers(result, flag3).ToList<User>();
                powerBILoginMode = (flag3 ? BIModel.PowerBILoginMode.ServicePrincipal : BIModel.PowerBILoginMode.UsernamePassword);
            }
			IList<PBITestCaseBaseRunModel> selectedChildrenRunModel = this.SelectedPbiReport.ChildrenRunModel;
			int activeUserThreads = 0;
			// A snapshot of the selected report's children; each user iterates its own copy of it.
			List<PBITestCaseBaseRunModel> draftReports = selectedChildrenRunModel.ToList<PBITestCaseBaseRunModel>();
			foreach (User user in users)
			{
				List<PBITestCaseBaseRunModel> children = draftReports.ToList<PBITestCaseBaseRunModel>();
				int runId = result.Run_Id;
				
                User userPassingtoThread = user;
				bool flag2 = false;
				// Waits for a free slot. The first check runs without delay; after that it sleeps
				// 500 ms between checks while this run's active count is at or above
				// PbiTestCaseAsyncCount. With a limit of 4 and 4 active, it sleeps and rechecks.
				do
				{
					bool flag3 = flag2;
					if (flag3)
					{
						Thread.Sleep(500);
					}
					activeUserThreads = ThreadData.GetActiveCount(runId);
					flag2 = true;
				}
				while (activeUserThreads >= SelvivikSettingHandler.CurrentSetting.PbiTestCaseAsyncCount);
				foreach (PBITestCaseBaseRunModel testCaseBaseRunModel in children)
				{
					bool isUserTestCase;
					// A non-Copilot case belongs to this user when one of its child run models
					// carries the user's TcId; Copilot prompt cases are never run here.
					if (!testCaseBaseRunModel.IsCopilotPrompt)
					{
						isUserTestCase = (testCaseBaseRunModel.ChildrenRunModel.FirstOrDefault((PBITestCaseBaseRunModel m) => m.Test_CaseId == userPassingtoThread.TcId) != null);
					}
					else
					{
						isUserTestCase = false;
					}
					
                    if (isUserTestCase)
					{
                        // Looks the user up again by user id and run id, then picks the child run
                        // model for that user's test case.
                        User runUser = (from u in users
                                        where (u.UserId == userPassingtoThread.UserId && u.RunId == runId)
                                        select u).FirstOrDefault<User>();
                        PBITestCaseBaseRunModel runModel = testCaseBaseRunModel.ChildrenRunModel.FirstOrDefault((PBITestCaseBaseRunModel m) => m.Test_CaseId == runUser.TcId);
                        Action resetRunStatus = delegate
                        {
                            runModel.Children.FindItem((PBITestCaseBaseRunModel p) => p.Children).ToList<PBITestCaseBaseRunModel>().ForEach(delegate (PBITestCaseBaseRunModel p)
                            {
                                p.final_runStatus = ArchitectedInterfaces.RunStatus.NotStarted;
                            });
                            runModel.Children.FindItem((PBITestCaseBaseRunModel p) => p.Children).ToList<PBITestCaseBaseRunModel>().ForEach(delegate (PBITestCaseBaseRunModel p)
                            {
                                p.RunStatus = ArchitectedInterfaces.RunStatus.NotStarted;
                            });
                            this.OnPropertyChanged<PBITestCaseRunModelCollection>(() => this.RunModelCollection);
                        };
                        Action notifyModel = delegate
                        {
                            this.OnPropertyChanged<PBITestCaseBase>(() => runModel.Parent.Model);
                        };
                        // The reset runs on the UI thread through Dispatcher.Invoke, which waits
                        // for it to finish before the run continues.
                        Application.Current.Dispatcher.Invoke(resetRunStatus);
                        Application.Current.Dispatcher.Invoke(notifyModel);
                        PBITestCaseBaseRunModel runModelUpdate = runModel;
                        // When validReport yields no report, every result below this run model
                        // becomes Killed and the whole method returns, so later cases and users
                        // are not run.
                        PBIReport pbIReport = PowerBIServiceContext.Instance.validReport(draftReports, this.SelectedPbiReport);
						if (pbIReport == null)
						{
                            runModel.Children.FindItem((PBITestCaseBaseRunModel p) => p.Children).ToList<PBITestCaseBaseRunModel>().ForEach(delegate (PBITestCaseBaseRunModel p)
                            {
                                p.final_runStatus = ArchitectedInterfaces.RunStatus.Killed;
                            });
                            runModel.Children.FindItem((PBITestCaseBaseRunModel p) => p.Children).ToList<PBITestCaseBaseRunModel>().ForEach(delegate (PBITestCaseBaseRunModel p)
                            {
                                p.RunStatus = ArchitectedInterfaces.RunStatus.Killed;
                            });
                            base.OnPropertyChanged<PBITestCaseRunModelCollection>(() => this.RunModelCollection);
                            return;
                        }
						WebResponseModel webResponseModel = null;
                        bool flag4 = this.IsTestCaseRunAsync;
                        if (flag4)
                        {
                            // With async runs enabled, publishing is not serialized. Otherwise each
                            // publish call waits until the one before it has finished.
                            webResponseModel = await PowerBIServiceContext.Instance.PublishReport(powerBILoginMode, pbIReport, runModel.BIResponse.WorkspaceInfo.Workspaceid, tenantId, this.IsOverWriteReport);
                        }
                        else
                        {
                            // The lock is released in finally, so a publish that throws does not
                            // hold up later ones.
                            await publishLock.WaitAsync();
                            try
                            {
                                webResponseModel = await PowerBIServiceContext.Instance.PublishReport(powerBILoginMode, pbIReport, runModel.BIResponse.WorkspaceInfo.Workspaceid, tenantId, this.IsOverWriteReport);
                            }
                            finally
                            {
                                publishLock.Release();
                            }
                        }
						// The response counts for this run are looked up by Run_Id, and their
						// failed count is raised by one before the remaining calls.
						RunResponseCount runResponseCount = result.LstRunResponseCount.FirstOrDefault((RunResponseCount r) => r.Run_Id == runId);
						runResponseCount.TestsFailed++;

                        // The paginated report at rdlPath is published against the report returned
                        // by the first publish, in the same workspace and tenant.
                        WebResponseModel webResponseModel2 = await PowerBIServiceContext.Instance.PublishReports(powerBILoginMode, rdlPath, webResponseModel.PbiReport, runModel.BIResponse.WorkspaceInfo.Workspaceid, tenantId);
						TimeSpan? ExecutionTimeSpan = default(TimeSpan?);
						List<eGroup> lstGrps = null;
						// The embed token is for the published report. Its id becomes the service
						// context's current artifact, and the report and token are stored on the
						// run model before results are fetched.
						var webResponseModel3 = await PowerBIServiceContext.Instance.CreateEmbedToken(powerBILoginMode, webResponseModel.PbiReport, runModel.BIResponse.WorkspaceInfo.Workspaceid, tenantId);
						PowerBIServiceContext.Instance.ArtifactId = new ArtifactId(PowerBIArtifactType.Report, webResponseModel3.PbiReport.Id);
						runModel.BIResponse.Report = webResponseModel.PbiReport;
						runModel.BIResponse.AccessToken = webResponseModel3.PbiEmbedToken;
						// Execution results are fetched with null groups and no execution time
						// span.
						PBIReportExecutionResponce response = await this.GetExecutionResults(runModel, runModelUpdate, requiredData, lstGrps, ExecutionTimeSpan, false, webResponseModel.PbiReport, webResponseModel.IsPaginatedReport, this.cts);
						// The status update below runs only for RLS runs whose groups all failed
						// validation.
						bool isAllGroupsFailed = response.IsAllGroupFailedInRlsValidate && this.IsRLS;
						if (isAllGroupsFailed)
						{
							bool isLoggedInToService2 = SelvivikSignIn<Dashboard>.Instance.IsLoggedInToService;
							if (isLoggedInToService2)
							{
                                await SelvivikSignIn<Dashboard>.Instance.SaveDataAsync();
                            }
							ArchitectedInterfaces.RunStatus final_runStatus = runModelUpdate.final_runStatus;
							ArchitectedInterfaces.RunStatus runStatus = final_runStatus;
							// Incomplete becomes PARTIALLYEXECUTED, PARTIALLYEXECUTED is written
							// again to both status fields, and any other status stays as it is;
							// data is saved before and after when signed in.
							if (runStatus != ArchitectedInterfaces.RunStatus.PARTIALLYEXECUTED)
							{
								if (runStatus == ArchitectedInterfaces.RunStatus.Incomplete)
								{
                                    runModelUpdate.final_runStatus = ArchitectedInterfaces.RunStatus.PARTIALLYEXECUTED;
                                    runModelUpdate.RunStatus = ArchitectedInterfaces.RunStatus.PARTIALLYEXECUTED;
                                }
                            }
							else
							{
                                runModelUpdate.final_runStatus = ArchitectedInterfaces.RunStatus.PARTIALLYEXECUTED;
                                runModelUpdate.RunStatus = ArchitectedInterfaces.RunStatus.PARTIALLYEXECUTED;
                            }
							bool isLoggedInToService3 = SelvivikSignIn<Dashboard>.Instance.IsLoggedInToService;
							if (isLoggedInToService3)
							{
                                await SelvivikSignIn<Dashboard>.Instance.SaveDataAsync();
                            }
							// Pauses 100 ms, then notifies the bindings that RunModelCollection
							// changed.
							Thread.Sleep(100);
							base.OnPropertyChanged<PBITestCaseRunModelCollection>(() => this.RunModelCollection);
						}
					}
				}
			}
		}

	}
}
