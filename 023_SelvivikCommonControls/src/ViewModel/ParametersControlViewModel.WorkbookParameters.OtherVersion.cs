/*
 * Reads and applies workbook parameters for a parameters step. For a test case on any BI type
 * other than Power BI, GetParametersAction only makes sure that a connection and a user are
 * acquired and selected. For Power BI it takes the test case's exclusive lock, clears the listed
 * values and refills ParametersCollection from GetTableauWorkbookParameters. ApplyParametersAction
 * either saves the current test case and reloads its parameters, when given "Execution", or
 * revalidates and saves every functional test case in the plan and gathers their failures into one
 * alert. CheckConnectionSession decides whether an existing BI session can be used, and errors
 * reach the user through alerts raised on the UI dispatcher and through the log.
 */
using Selvivik.ArchitectedInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Selvivik.Common;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using Selvivik.Common.Command;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;
using Selvivik.Common.Logging;
using Selvivik.Common.Events;
using Selvivik.Entities;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Selvivik.Common.Behaviors;
using System.IO;
using Selvivik.Common.Controls;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Functional;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class ParametersControlViewModel : ViewModelBase, IViewModel
    {
        /// <summary>
        /// The Get command. TestCase is cast to FunctionalTestCaseModel and used without a null
        /// check, so the step must hold a functional test case. Both branches below end at the plan
        /// control step check, which then marks the step as Success.
        /// </summary>
        async void GetParametersAction()
        {
            // These two values are filled only when no connection users are found, and they serve
            // only the emptiness check made before a connection is acquired.
            string workbook_Name = string.Empty;
            string site_name = string.Empty;
            
            try
            {
                FunctionalTestCaseModel functionalTC = TestCase as FunctionalTestCaseModel;

                if (functionalTC.BIConnection.BI_Type.softwareType != BISoftware.POWER_BI)
                {
                    // With no selected BI connection in the repository, the alert, the log entry
                    // and the busy reset are dispatched to the UI thread and the method returns
                    // before doing any work.
                    if (RepositoryObjectsModel.Instance.BiConnections == null || RepositoryObjectsModel.Instance.BiConnections.Selected == null)
                    {

                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            string msg = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV003") + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xITV008");
                            RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = msg.ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                            Logger4Net.Write(LogLevel.Error, msg);
                            BusyModel.SetBusyIndicator(false);
                        });
                        return;
                    }
                    List<BIModel> connectionUsers;
                    // Further work happens only when the test case's namespace equals the selected
                    // connection's namespace. Otherwise this branch does nothing more and control
                    // goes on to the control step check and the Success state.
                    if (functionalTC.BIConnection.Bi_namespace== RepositoryObjectsModel.Instance.BiConnections.Selected.Bi_namespace)
                    {
                        IProject project;
                        ISubProject subproject;

                        CurrentStep.Text = "Acquiring Connection";
                        BusyModel.SetBusyIndicator(true, "Establishing Connection to the Tableau server...");

                        // On the semantic layer route, users come from the current project, and if
                        // none are found the project's BI connections are reset and the lookup is
                        // tried once more. On the other route project stays null, and that null
                        // later decides which collection acquires the connection.
                        if (RepositoryObjectsModel.Instance.CurrentProject != null && RepositoryObjectsModel.Instance.IsSemanticLayerEnabled())
                        {
                            project = RepositoryObjectsModel.Instance.CurrentProject;
                            // The sub-project is the one whose id matches the plan's sub-project,
                            // or the project's first sub-project. It is used later only when
                            // project is null.
                            if (TestPlan.SubProject != null)
                            {
                                subproject = project.SubProjects.Where(x => x.Id == TestPlan.SubProject.Id).FirstOrDefault();
                            }
                            else
                            {
                                subproject = project.SubProjects.FirstOrDefault();
                            }
                            connectionUsers = project.GetBIUsers(TestCase.BIConnection);
                            if (connectionUsers == null || connectionUsers.Count == 0)
                            {
                                await project.Reset_BIConnections();
                                connectionUsers = project?.GetBIUsers(TestCase.BIConnection);
                            }
                        }
                        else
                        {
                            project = null;
                            subproject = RepositoryObjectsModel.Instance.CurrentSubProject;
                            connectionUsers = subproject.BIConnections.GetUsers(functionalTC.BIConnection.Bi_namespace);
                        }

                        BIModel conUser;
                        // When users already exist, only the namespace's "admin" user is looked up
                        // (case-insensitive) and no connection is acquired here.
                        if (connectionUsers != null && connectionUsers.Count > 0)
                        {
                            conUser = connectionUsers.Where(r => r.Bi_namespace == functionalTC.BIConnection.Bi_namespace && r.Name.Equals("admin", StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                        }
                        else
                        {
                            workbook_Name = functionalTC.WorkBookName;
                            // A site name that is empty or "Default" (any case) is replaced by the
                            // fixed fallback value, so only a named site is passed on unchanged.
                            if (!String.IsNullOrEmpty(functionalTC.BIConnection.Site_name) && !functionalTC.BIConnection.Site_name.Equals("Default", StringComparison.InvariantCultureIgnoreCase))
                            {
                                site_name = functionalTC.BIConnection.Site_name;
                            }
                            else
                            {
                                site_name = "%23/";
                            }
                            if (functionalTC.BIConnection.BI_Type.softwareType != BISoftware.POWER_BI)
                            {
                                // site_name is never empty after the assignment above, so in
                                // practice only an empty workbook name stops the method here, and
                                // the busy indicator is cleared first.
                                if (string.IsNullOrEmpty(site_name) || string.IsNullOrEmpty(workbook_Name))
                                {
                                    BusyModel.SetBusyIndicator(false);
                                    return;
                                }
                            }
                            // The connection is acquired through the sub-project's connections
                            // when there is no project, and through the project's BI models
                            // otherwise. A user is picked and set only if the acquire succeeds.
                            if (project == null)
                            {
                                if (await subproject.BIConnections.AcquireConnection(functionalTC.BIConnection?.Id))
                                {
                                    BIModel biConnectionUser = subproject.BIConnections.GetUsers(functionalTC.BIConnection.Bi_namespace)?.FirstOrDefault();
                                    // The first user of the namespace is kept unless it is missing
                                    // or named "PersonalAccessToken" or "admin". In those cases it
                                    // is replaced by the first user of that namespace not named
                                    // "admin". For example, with users [admin, alice] in namespace
                                    // N, admin comes first and alice is chosen instead.
                                    if (biConnectionUser is null || biConnectionUser.Name.Equals("PersonalAccessToken", StringComparison.InvariantCultureIgnoreCase) || biConnectionUser.Name.Equals("admin", StringComparison.InvariantCultureIgnoreCase))
                                        biConnectionUser = subproject.BIConnections.GetAllUsers()?.FirstOrDefault(r => r.Bi_namespace.Equals(functionalTC.BIConnection.Bi_namespace, StringComparison.InvariantCultureIgnoreCase) && !r.Name.Equals("admin", StringComparison.InvariantCultureIgnoreCase));
                                    subproject.BIConnections.Selected = subproject.BIConnections.GetConnection(functionalTC.BIConnection.Id);
                                    subproject.BIConnections.Selected.SetUser(biConnectionUser, true);
                                }
                            }
                            else
                            {
                                if (await project.BIModels.AcquireConnection(functionalTC.BIConnection?.Id))
                                {
                                    // The project route uses the same rule, but the first
                                    // candidate is the first BI model whose namespace equals the
                                    // test case's namespace, and the fallback comes from the
                                    // project's BI users.
                                    BIModel biConnectionUser = project.BIModels.Where(x => x.Bi_namespace != null && x.Bi_namespace.Equals(functionalTC.BIConnection?.Bi_namespace)).FirstOrDefault();
                                    if (biConnectionUser is null || biConnectionUser.Name.Equals("PersonalAccessToken", StringComparison.InvariantCultureIgnoreCase) || biConnectionUser.Name.Equals("admin", StringComparison.InvariantCultureIgnoreCase))
                                        biConnectionUser = project.GetBIUsers().Where(r => r.Bi_namespace.Equals(functionalTC.BIConnection.Bi_namespace, StringComparison.InvariantCultureIgnoreCase) && !r.Name.Equals("admin", StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                                    project.BIModels.Selected = project.BIModels.GetBIModel(functionalTC.BIConnection.Id);
                                    project.BIModels.Selected.SetUser(biConnectionUser, true);
                                }
                            }
                        }
                    }


                }
                else
                {
                    // Power BI route. If the selected plan step has a parent step, that parent's
                    // functional task is looked up; when it has none and no sub-project id is set,
                    // an alert is shown and the method returns.
                    ITestPlanStepModel testPlanStepModel = TestPlan.TestPlanSteps.SelectContext;
                    if (testPlanStepModel?.ParentPlanStep != null)
                    {
                        IFunctionalTask parentTask = TestPLans.GetObject(testPlanStepModel.ParentPlanStep).TestPlanSteps.Where(r => r.Id == testPlanStepModel.ParentPlanStep).FirstOrDefault().FunctionalTask;
                        if (parentTask == null && !RepositoryObjectsModel.Instance.Subproject_Id.HasValue)
                        {
                            string return_Mesage = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV009");
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = return_Mesage.ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                                Logger4Net.Write(LogLevel.Error, return_Mesage);
                                BusyModel.SetBusyIndicator(false);
                            });
                            return;
                        }
                    }
                    // The lock is taken only for a stored test case (non-zero Id). If it cannot be
                    // taken, the method returns at once, before the busy indicator has been set by
                    // this route.
                    if (functionalTC.Id != 0 && !RepositoryObjectsModel.Instance.AcquireExclusiveLock(functionalTC))
                        return;
                    try
                    {
                        // Old values are cleared first, so if the fetch below yields nothing the
                        // listed parameters are left without values.
                        foreach (var item in ParametersCollection)
                        {
                            if (!string.IsNullOrEmpty(item.Values))
                            {
                                item.Values = string.Empty;
                            }
                        }
                        CurrentStep.Text = "Getting Parameters";
                        BusyModel.SetBusyIndicator(true, "Getting parameters...");

                        // Parameters are read only when the test case is acquired. A null
                        // IsExistingAction is set to false before the read.
                        if (await functionalTC.Acquire())
                        {
                            if (functionalTC.IsExistingAction is null)
                            {
                                functionalTC.SetIsExistingAction(false);
                            }

                            // The collection is replaced only by a non-empty result; a null or
                            // empty result leaves the cleared collection in place.
                            List<TableauParameter> mergedParametersCollection = await GetTableauWorkbookParameters();
                            if (mergedParametersCollection != null && mergedParametersCollection?.Count > 0)
                            {
                                ParametersCollection = new ObservableCollection<TableauParameter>(mergedParametersCollection);
                                foreach (var tableauParameter in ParametersCollection)
                                    tableauParameter.Order_Number = tableauParameter.Order_Number;
                            }
                        }
                    }
                    finally
                    {
                        // The release uses the same Id check as the lock, so the lock taken above
                        // is released even when the fetch throws.
                        if (functionalTC.Id != 0)
                            RepositoryObjectsModel.Instance.ReleaseExclusiveLock(functionalTC);
                    }
                }

                // Whichever route was taken, if the plan has any control step, the parameters of
                // all test plans are read as well. The step is then marked Success and the method
                // returns, skipping the busy reset at the end.
                if (TestPlan.TestPlanSteps.Where(p => p.IsPlanControlStep).Count() > 0)
                {
                    Get_Workbook_Parameters_AllTestplans();
                }
                CurrentStep.State = ExecutionState.Success;
                return;
            }
            catch (Exception)
            {
                // Any exception leads to an alert and a log entry with a fixed message, and the
                // busy indicator is reset on the UI dispatcher.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    string return_Mesage = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV062");
                    RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = return_Mesage.ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                    Logger4Net.Write(LogLevel.Error, return_Mesage);
                    BusyModel.SetBusyIndicator(false);
                });
            }

            // Reached only after the catch block, because the success path returns above.
            BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// For BI types other than Power BI, the report is looked up by the custom view name when
        /// one is set and by the workbook name otherwise. Its external id and a web server address
        /// are then used to read the scheduled parameters. For Power BI the parameters come
        /// straight from the report through SetInformation.
        /// </summary>
        private async Task<List<TableauParameter>> GetTableauWorkbookParameters()
        {
            FunctionalTestCaseModel functionalTC = TestCase as FunctionalTestCaseModel;
            FTTableau functionalTableau = functionalTC.SetInformation as FTTableau;

            if (functionalTC.BIConnection.BI_Type.softwareType != BISoftware.POWER_BI)
            {
                string workbookName = functionalTableau.WorkbookName;
                if (!string.IsNullOrEmpty(functionalTableau.CustomView))
                    workbookName = functionalTableau.CustomView;

                var externalId = await functionalTableau.SetInformation.getReportExternalID(workbookName);
                string url;
                IProject project;

                // Without a current project, the address is that of the sub-project's connection
                // with the parent connection's id. Otherwise it is that of the parent connection's
                // first user whose name is non-empty and not "admin".
                if (RepositoryObjectsModel.Instance.CurrentProject == null)
                {
                    url = RepositoryObjectsModel.Instance.CurrentSubProject.BIConnections.GetConnection(functionalTableau.ParentBIConnection.Id).Webserver;
                }
                else
                {
                    project = RepositoryObjectsModel.Instance.CurrentProject;
                    url = project.GetBIUsers(functionalTableau.ParentBIConnection).Where(r => !string.IsNullOrEmpty(r.Name) && !r.Name.Equals("admin", StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault().Webserver;
                }

                string webSiteName = functionalTableau.ParentBIConnection.Site_name;

                // A site named "Default" (any case) is read through the default-site call, which
                // takes the BI server in place of a site name.
                if (webSiteName.Equals("Default", StringComparison.CurrentCultureIgnoreCase))
                {
                    return await FTSetUpDataRepository.GetScheduleParametersForDefaultSite(externalId, url, functionalTableau.ParentBIConnection.Bi_server);
                }

                return await FTSetUpDataRepository.GetScheduleParameters(externalId, webSiteName, url);
            }
            else
            {
                return await functionalTC.SetInformation.GetReportParameters();
            }
        }

        /// <summary>
        /// The Apply command. The test case's exclusive lock is taken up front and released in
        /// finally, and the plan object is flagged ReadytoRefresh on every exit, including the
        /// early returns.
        /// </summary>
        async void ApplyParametersAction(object obj)
        {
            IProject currentProject;
            ISubProject currentSubProject;
            FunctionalTestCaseModel functionalTC = null;
            if (TestCase is TableauTestCaseModel)
            {
                functionalTC = TestCase as TableauTestCaseModel;
            }
            else
            {
                functionalTC = TestCase as FunctionalTestCaseModel;
            }
            RepositoryObjectsModel.Instance.AcquireExclusiveLock(functionalTC);
            try
            {
                // obj must be a string. "Execution" (any case) selects the route that saves and
                // reloads the current test case, and any other value revalidates all functional
                // test cases in the plan.
                if (((string)obj).Equals("Execution", StringComparison.InvariantCultureIgnoreCase))
                {
                    currentProject = RepositoryObjectsModel.Instance.CurrentProject;
                    currentSubProject = RepositoryObjectsModel.Instance.CurrentSubProject;

                    // On the semantic layer route the selected step's functional task is looked
                    // for among the project's tasks. If it is not found, or the step has none, the
                    // tasks are selected and the job's parent task is looked up; if that fails,
                    // the first item is selected and the lookup is tried again. If there is still
                    // no task, the method returns without saving.
                    if (RepositoryObjectsModel.Instance.IsSemanticLayerEnabled() && RepositoryObjectsModel.Instance.Semantic_object_Exists())
                    {
                        IFunctionalTask task = currentProject.FunctionalTasks.Where(t => t.Id == TestPlan.TestPlanSteps.SelectContext.FunctionalTask?.Id).FirstOrDefault();
                        if ((task == null && TestPlan.TestPlanSteps.SelectContext.FunctionalTask != null) || TestPlan.TestPlanSteps.SelectContext.FunctionalTask == null)
                        {
                            currentProject.FunctionalTasks?.Select();
                            task = currentProject.FunctionalTasks?.Where(t => t.Id == CurrentJob.ParentTask.Id).FirstOrDefault();
                        }
                        if (task == null)
                        {
                                
                            currentProject.FunctionalTasks?.SelectFirstItem();
                            task = currentProject.FunctionalTasks?.Where(t => t.Id == CurrentJob.ParentTask.Id).FirstOrDefault();
                        }
                        if (task == null)
                        {
                            return;
                        }
                    }

                    // The save event carries the step text and the test case id, and it is raised
                    // before the parameters are reloaded.
                    CommonEventArgs commonEventArgs = new CommonEventArgs();
                    commonEventArgs.Name = CurrentStep.Text;
                    commonEventArgs.Plan = TestCase.Id;
                    EventsHandler.RaiseOnFTTestCaseSave(TestPlan, commonEventArgs);

                    var result = await ParametersClearAndLoad();

                    // On an "mssql" database, a failed reload while parameters are still selected
                    // clears the selected parameters, the workbook and its display name, and then
                    // reloads once more. The cast to TableauTestCaseModel assumes that type on
                    // this route.
                    if (functionalTC.DbName.Equals("mssql", StringComparison.InvariantCultureIgnoreCase) && !result && (functionalTC as TableauTestCaseModel).TableauParameters.SelectedParameters != null)
                    {
                        (functionalTC as TableauTestCaseModel).TableauParameters.SelectedParameters = null;
                        (functionalTC as TableauTestCaseModel).TableauParameters.SelectedWorkbook = null;
                        (functionalTC as TableauTestCaseModel).TableauParameters.SelectedWorkbookDisplayName = string.Empty;
                        await ParametersClearAndLoad();
                    }
                    return;
                }

                List<string> Messages = new List<string>();
                // Every functional test case referenced by a plan step is handled, not only the
                // current one.
                foreach (FunctionalTestCaseModel functionTestcase in TestPlan.TestPlanSteps.Select(t => t.TestCaseRef).OfType<FunctionalTestCaseModel>())
                {

                    // For the two XMLA database versions, the current test case's base URL is
                    // copied across and the collaboration data is stamped as Saved by the current
                    // user before saving.
                    if (functionTestcase.DbVersion.Equals("@ssas-xmla", StringComparison.InvariantCultureIgnoreCase) || functionTestcase.DbVersion.Equals("@ssas-xmla-set", StringComparison.InvariantCultureIgnoreCase))
                    {
                        functionTestcase.BaseUrl = functionalTC.BaseUrl;
                        TabularParameter paramCollection = new TabularParameter();
                        paramCollection = functionalTC.TabularParameters;
                        functionTestcase.TestCaseCollaborationModel.Author = AppUserModel.Instance.DisplayName;
                        functionTestcase.TestCaseCollaborationModel.Status = TestCaseCollaborationModel.ResponseStatus.Saved.ToString();
                        functionTestcase.TestCaseCollaborationModel.UpdateTime = DateTime.Now;
                        // The exclusive lock is released before the save call. The finally block
                        // releases the current test case's lock again whatever path is taken.
                        RepositoryObjectsModel.Instance.ReleaseExclusiveLock(functionTestcase);

                        // The parameters collection is detached during the save, so the save sees
                        // null, and it is put back afterwards.
                        var parametersCollection = functionTestcase.TableauParameters.ParametersCollection;
                        functionTestcase.TableauParameters.ParametersCollection = null;
                        if (RepositoryObjectsModel.Instance.IsSemanticLayerEnabled() && RepositoryObjectsModel.Instance.Semantic_object_Exists())
                        {
                            await RepositoryObjectsModel.Instance.CurrentProject.SaveOrUpdateFunctionalTCAsync(functionTestcase, true);
                        }
                        else
                        {
                            await RepositoryObjectsModel.Instance.CurrentSubProject.SaveOrUpdateFunctionalTCAsync(functionTestcase);
                        }
                        functionTestcase.TableauParameters.ParametersCollection = parametersCollection;
                    }
                    else
                    {
                        // The validation returns lists of parameter names. The first holds those
                        // that could not be set and the second those whose values could not be
                        // read. A test case is stamped Updated and saved whenever the outer list
                        // is non-empty. For example, a result of [[], ["Region"]] saves the test
                        // case and adds one message naming Region as failing to get values.
                        List<List<TableauParameter>> result = functionTestcase.TableauParameters.ValidateAndLoadTableauParameters();
                        if (result.Count > 0)
                        {
                            functionTestcase.TestCaseCollaborationModel.Author = AppUserModel.Instance.DisplayName;
                            functionTestcase.TestCaseCollaborationModel.UpdateTime = DateTime.Now;
                            functionTestcase.TestCaseCollaborationModel.Status = TestCaseCollaborationModel.ResponseStatus.Updated.ToString();
                            RepositoryObjectsModel.Instance.ReleaseExclusiveLock(functionTestcase);
                            if (RepositoryObjectsModel.Instance.IsSemanticLayerEnabled() && RepositoryObjectsModel.Instance.Semantic_object_Exists())
                            {
                                await RepositoryObjectsModel.Instance.CurrentProject.SaveOrUpdateFunctionalTCAsync(functionTestcase);
                            }
                            else
                            {
                                await RepositoryObjectsModel.Instance.CurrentSubProject.SaveOrUpdateFunctionalTCAsync(functionTestcase);
                            }
                        }

                        if (result.Count > 0 && result.ElementAt(0).Count > 0)
                        {
                            Messages.Add("Failed to set following Parameter(s) on " + functionTestcase.MdbArtifacts.Name + " testcase:" + string.Join(", ", result.ElementAt(0)) + @"Possible reasons are: 1. Parameter is inavlid or does not exist on the Tableau workbook 2. Parameter value parameter is removed 3. Parameter value is invalid");
                        }
                        if (result.Count > 1 && result.ElementAt(1).Count > 0)
                        {
                            Messages.Add("Failed to get values for Parameter(s) on " + functionTestcase.MdbArtifacts.Name + " testcase:" + string.Join(", ", result.ElementAt(1)) + @"Possible reasons are: 1. Parameter is inavlid or does not exist on the Tableau workbook. 2. Problem getting the values from the server.");
                        }
                    }

                }
                // The job is updated after every test case has been handled. Only then are the
                // failures joined into one alert with a header line at the top, one message per
                // line.
                UpdateJob();
                if (Messages.Count > 0)
                {
                    Messages.Insert(0, "Following testcase(s) failed to apply the parameter changes:");
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        var message = string.Join(Environment.NewLine, Messages);
                        RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = message.ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                        Logger4Net.Write(LogLevel.Error, message);
                    });
                }
                // After the bulk apply, the current test case's status is reset to None and its
                // current execution is dropped.
                functionalTC.Status = FTStatus.None;
                functionalTC.CurrentExecution = null;
            }
            finally
            {
                RepositoryObjectsModel.Instance.ReleaseExclusiveLock(functionalTC);
                functionalTC.MdbArtifacts.TestPlanObject.ReadytoRefresh = true;

            }
        }

        /// <summary>
        /// Uses the session of the first user whose namespace equals the static namespace of
        /// FunctionalTestCaseModel. It returns true only when that session exists and
        /// BIConnectionFailure reports no failure for the users of that namespace, and false when
        /// there is no session.
        /// </summary>
        async Task<bool> CheckConnectionSession(BISoftware biConnectionType, List<BIModel> connectionUsers)
        {
            IBISession currentSession = connectionUsers.Where(r => r.Bi_namespace == FunctionalTestCaseModel.bi_namespace).FirstOrDefault().SessionState;
            if (currentSession != null)
            {
                return (!BIConnectionFailure(connectionUsers.Where(r => r.Bi_namespace == FunctionalTestCaseModel.bi_namespace).ToList(), currentSession, false));
            }
            return false;
        }
    }
}
