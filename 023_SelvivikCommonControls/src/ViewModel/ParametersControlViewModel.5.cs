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
        #region Private methods
        async void GetParametersAction()
        {
            string workbook_Name = string.Empty;
            string site_name = string.Empty;
            
            try
            {
                FunctionalTestCaseModel functionalTC = TestCase as FunctionalTestCaseModel;

                if (functionalTC.BIConnection.BI_Type.softwareType != BISoftware.POWER_BI)
                {
                    // Non-PowerBI test cases need a selected BI connection. Without one, an alert
                    // is shown, the busy indicator is cleared, and the method stops.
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
                    // The connection is acquired only when the test case's namespace matches the
                    // selected connection. Otherwise the method falls through to the plan-control
                    // step handling with no fetch.
                    if (functionalTC.BIConnection.Bi_namespace== RepositoryObjectsModel.Instance.BiConnections.Selected.Bi_namespace)
                    {
                        IProject project;
                        ISubProject subproject;

                        CurrentStep.Text = "Acquiring Connection";
                        BusyModel.SetBusyIndicator(true, "Establishing Connection to the Tableau server...");

                        if (RepositoryObjectsModel.Instance.CurrentProject != null && RepositoryObjectsModel.Instance.IsSemanticLayerEnabled())
                        {
                            project = RepositoryObjectsModel.Instance.CurrentProject;
                            if (TestPlan.SubProject != null)
                            {
                                subproject = project.SubProjects.Where(x => x.Id == TestPlan.SubProject.Id).FirstOrDefault();
                            }
                            else
                            {
                                subproject = project.SubProjects.FirstOrDefault();
                            }
                            // If the project returns no users for the connection, the project's BI
                            // connections are reset once and the users are read again.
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
                        if (connectionUsers != null && connectionUsers.Count > 0)
                        {
                            // When users exist, the admin user of the matching namespace is
                            // chosen, and no connection is acquired.
                            conUser = connectionUsers.Where(r => r.Bi_namespace == functionalTC.BIConnection.Bi_namespace && r.Name.Equals("admin", StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                        }
                        else
                        {
                            workbook_Name = functionalTC.WorkBookName;
                            // A named site other than "Default" is used as given. An empty or
                            // "Default" site falls back to a fixed value.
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
                                // Without a workbook name, no connection is attempted and the busy
                                // indicator is cleared.
                                if (string.IsNullOrEmpty(site_name) || string.IsNullOrEmpty(workbook_Name))
                                {
                                    BusyModel.SetBusyIndicator(false);
                                    return;
                                }
                            }
                            if (project == null)
                            {
                                if (await subproject.BIConnections.AcquireConnection(functionalTC.BIConnection?.Id))
                                {
                                    BIModel biConnectionUser = subproject.BIConnections.GetUsers(functionalTC.BIConnection.Bi_namespace)?.FirstOrDefault();
                                    // A missing user, a personal access token, or the admin user
                                    // is replaced by the first non-admin user in the same
                                    // namespace, compared without case. The replacement can be
                                    // null.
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
                                    BIModel biConnectionUser = project.BIModels.Where(x => x.Bi_namespace != null && x.Bi_namespace.Equals(functionalTC.BIConnection?.Bi_namespace)).FirstOrDefault();
                                    // This follows the same replacement rule as the subproject
                                    // branch, but uses the project's BI users.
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
                    // For PowerBI, a step nested under a parent step needs the parent's functional
                    // task unless a subproject id is set. If neither is present, an alert is shown
                    // and the fetch stops.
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
                    // Only saved test cases (Id not 0) are locked. A saved test case that cannot
                    // be locked stops the fetch silently.
                    if (functionalTC.Id != 0 && !RepositoryObjectsModel.Instance.AcquireExclusiveLock(functionalTC))
                        return;
                    try
                    {
                        // Existing values are cleared before fetching, so no stale values stay on
                        // the rows if the fetch returns nothing.
                        foreach (var item in ParametersCollection)
                        {
                            if (!string.IsNullOrEmpty(item.Values))
                            {
                                item.Values = string.Empty;
                            }
                        }
                        CurrentStep.Text = "Getting Parameters";
                        BusyModel.SetBusyIndicator(true, "Getting parameters...");

                        if (await functionalTC.Acquire())
                        {
                            // A null IsExistingAction is set to false before the parameters are
                            // read.
                            if (functionalTC.IsExistingAction is null)
                            {
                                functionalTC.SetIsExistingAction(false);
                            }

                            List<TableauParameter> mergedParametersCollection = await GetTableauWorkbookParameters();
                            // The current collection is replaced only when the fetch returns at
                            // least one parameter. An empty or null result keeps the cleared rows.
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
                        // The lock is released under the same Id test that decided whether it was
                        // taken.
                        if (functionalTC.Id != 0)
                            RepositoryObjectsModel.Instance.ReleaseExclusiveLock(functionalTC);
                    }
                }

                // When the plan has plan-control steps, the parameters stored in each linked plan
                // are appended to the collection.
                if (TestPlan.TestPlanSteps.Where(p => p.IsPlanControlStep).Count() > 0)
                {
                    Get_Workbook_Parameters_AllTestplans();
                }
                CurrentStep.State = ExecutionState.Success;
                return;
            }
            catch (Exception)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    string return_Mesage = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV062");
                    RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = return_Mesage.ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                    Logger4Net.Write(LogLevel.Error, return_Mesage);
                    BusyModel.SetBusyIndicator(false);
                });
            }

            BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Returns the report's parameters. For Tableau, a custom view takes the place of the
        /// workbook name, and the web server comes from the subproject connection or from the
        /// project's first non-admin user.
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

                // The "Default" site, compared without case, uses a separate lookup that takes the
                // BI server instead of a site name.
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

        public string UpdateType { get; set; }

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
            // The lock is taken unconditionally here, and the finally block always releases it and
            // flags the plan object for refresh.
            RepositoryObjectsModel.Instance.AcquireExclusiveLock(functionalTC);
            try
            {
                // The command parameter must be a string. "Execution", in any case, saves and
                // reloads the current test case. Every other value applies the parameters to the
                // functional test cases in the plan.
                if (((string)obj).Equals("Execution", StringComparison.InvariantCultureIgnoreCase))
                {
                    currentProject = RepositoryObjectsModel.Instance.CurrentProject;
                    currentSubProject = RepositoryObjectsModel.Instance.CurrentSubProject;

                    if (RepositoryObjectsModel.Instance.IsSemanticLayerEnabled() && RepositoryObjectsModel.Instance.Semantic_object_Exists())
                    {
                        IFunctionalTask task = currentProject.FunctionalTasks.Where(t => t.Id == TestPlan.TestPlanSteps.SelectContext.FunctionalTask?.Id).FirstOrDefault();
                        // If the step has no functional task, or its task is not in the project,
                        // the task list is selected and the current job's parent task is looked
                        // up. If that also fails, the first task is selected and the lookup is
                        // repeated.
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
                        // Without a resolvable task, nothing is saved or reloaded. The finally
                        // block still runs.
                        if (task == null)
                        {
                            return;
                        }
                    }

                    // The save event is raised before reloading, so the reload reads what was just
                    // saved.
                    CommonEventArgs commonEventArgs = new CommonEventArgs();
                    commonEventArgs.Name = CurrentStep.Text;
                    commonEventArgs.Plan = TestCase.Id;
                    EventsHandler.RaiseOnFTTestCaseSave(TestPlan, commonEventArgs);

                    var result = await ParametersClearAndLoad();

                    // For mssql test cases, a failed load while a parameter selection is present
                    // clears the selected parameters, workbook and display name, then loads
                    // exactly once more without them.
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
                foreach (FunctionalTestCaseModel functionTestcase in TestPlan.TestPlanSteps.Select(t => t.TestCaseRef).OfType<FunctionalTestCaseModel>())
                {

                    if (functionTestcase.DbVersion.Equals("@ssas-xmla", StringComparison.InvariantCultureIgnoreCase) || functionTestcase.DbVersion.Equals("@ssas-xmla-set", StringComparison.InvariantCultureIgnoreCase))
                    {
                        functionTestcase.BaseUrl = functionalTC.BaseUrl;
                        TabularParameter paramCollection = new TabularParameter();
                        paramCollection = functionalTC.TabularParameters;
                        functionTestcase.TestCaseCollaborationModel.Author = AppUserModel.Instance.DisplayName;
                        functionTestcase.TestCaseCollaborationModel.Status = TestCaseCollaborationModel.ResponseStatus.Saved.ToString();
                        functionTestcase.TestCaseCollaborationModel.UpdateTime = DateTime.Now;
                        // The exclusive lock is released before the save call. The finally block
                        // releases it again whatever path is taken.
                        RepositoryObjectsModel.Instance.ReleaseExclusiveLock(functionalTC);

                        // The parameter collection is set to null for the duration of the save so
                        // it is not written with the test case, and it is reattached afterwards.
                        functionalTC.TableauParameters.ParametersCollection = null;
                        if (RepositoryObjectsModel.Instance.IsSemanticLayerEnabled() && RepositoryObjectsModel.Instance.Semantic_object_Exists())
                        {
                            await RepositoryObjectsModel.Instance.CurrentProject.SaveOrUpdateFunctionalTCAsync(functionalTC, true);
                        }
                        else
                        {
                            await RepositoryObjectsModel.Instance.CurrentSubProject.SaveOrUpdateFunctionalTCAsync(functionalTC);
                        }
                        functionalTC.TableauParameters.ParametersCollection = ParametersCollection;
                    }
                    else
                    {
                        // Index 0 of the result holds parameters that could not be set, and index
                        // 1 holds parameters whose values could not be fetched. Any non-empty
                        // result marks the test case as updated and saves it.
                        List<List<TableauParameter>> result = functionalTC.TableauParameters.ValidateAndLoadTableauParameters();
                        if (result.Count > 0)
                        {
                            functionalTC.TestCaseCollaborationModel.Author = AppUserModel.Instance.DisplayName;
                            functionalTC.TestCaseCollaborationModel.UpdateTime = DateTime.Now;
                            functionalTC.TestCaseCollaborationModel.Status = TestCaseCollaborationModel.ResponseStatus.Updated.ToString();
                            // The lock is released before saving, in the same way as in the
                            // tabular branch.
                            RepositoryObjectsModel.Instance.ReleaseExclusiveLock(functionalTC);
                            if (RepositoryObjectsModel.Instance.IsSemanticLayerEnabled() && RepositoryObjectsModel.Instance.Semantic_object_Exists())
                            {
                                await RepositoryObjectsModel.Instance.CurrentProject.SaveOrUpdateFunctionalTCAsync(functionalTC);
                            }
                            else
                            {
                                await RepositoryObjectsModel.Instance.CurrentSubProject.SaveOrUpdateFunctionalTCAsync(functionalTC);
                            }
                        }

                        // Each failure list adds at most one message per test case. All messages
                        // are shown together after the loop.
                        if (result.Count > 0 && result.ElementAt(0).Count > 0)
                        {
                            Messages.Add("Failed to set following Parameter(s) on " + functionalTC.MdbArtifacts.Name + " testcase:" + string.Join(", ", result.ElementAt(0)) + @"Possible reasons are: 1. Parameter is inavlid or does not exist on the Tableau workbook 2. Parameter value parameter is removed 3. Parameter value is invalid");
                        }
                        if (result.Count > 1 && result.ElementAt(1).Count > 0)
                        {
                            Messages.Add("Failed to get values for Parameter(s) on " + functionalTC.MdbArtifacts.Name + " testcase:" + string.Join(", ", result.ElementAt(1)) + @"Possible reasons are: 1. Parameter is inavlid or does not exist on the Tableau workbook. 2. Problem getting the values from the server.");
                        }
                    }

                }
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
                // The execution status and current execution are reset only after every test case
                // has been handled.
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
        /// Each command is created on first access and reused after that.
        /// </summary>
        public DelegateCommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new DelegateCommand(SaveAction);
                }
                return _saveCommand;
            }
        }

        public DelegateCommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new DelegateCommand(CancelAction);
                }
                return _cancelCommand;
            }
        }
        /// <summary>
        /// Restores the parameters from the last saved job data, which is UTF-8 JSON as written by
        /// SaveAction. On failure the exception is logged and the current collection is kept.
        /// </summary>
        void CancelAction(object obj)
        {
            try
            {
                string result = Encoding.UTF8.GetString(CurrentJob.Data);
                List<TableauParameter> paramList = JsonConvert.DeserializeObject<List<TableauParameter>>(result.ToString());
                ParametersCollection = new ObservableCollection<TableauParameter>(paramList);

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        async void SaveAction(object obj)
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Saving Parameters...");

                // Status messages are cleared on the same objects before serializing, so they are
                // not stored in the job data.
                List<TableauParameter> paras = ParametersCollection.ToList();
                paras.ForEach((p) =>
                {
                    p.StatusMessage = string.Empty;
                });
                string result = JsonConvert.SerializeObject(ParametersCollection.ToList());
                byte[] data = Encoding.UTF8.GetBytes(result);

                // The job data is stored in the current job, and the save event is raised.
                // CancelAction restores from this data.
                CurrentJob.Data = data;
                ParametersJob job = CurrentJob;
                job.UpdateType = UpdateType;
                job.Testcase = TestCase;
                CommonEventArgs commonEventArgs = new CommonEventArgs();
                commonEventArgs.Name = CurrentStep.Text;
                commonEventArgs.Plan = TestCase.Id;
                EventsHandler.RaiseOnFTTestCaseSave(TestPlan, commonEventArgs);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }

        }

        void ExportParametersAction()
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Exporting...");
                // Export needs at least one parameter and at least one selected parameter. Each
                // case stops with its own alert.
                if(ParametersCollection.Count == 0)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV030").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV030").ToString());
                    });
                    return;
                }
                if (ParametersCollection.Where(p => p.Selected).Count() == 0)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Please select atleast one parameter.".ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                        Logger4Net.Write(LogLevel.Error, "Please select atleast one parameter.");
                    });
                    return;
                }
                // The chosen file is created or overwritten, and it holds only the selected
                // parameters as a single JSON line.
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.FileName = "Parameters_Export";
                dialog.DefaultExt = "*.txt|*.TXT";
                dialog.Filter = String.Format("Documents ({0})|*{0}", ".txt"); // Filter files by extension


                if (dialog.ShowDialog().Value)
                {
                    using (FileStream fs = new FileStream(dialog.FileName, FileMode.Create, FileAccess.Write))
                    {
                        StreamWriter sw = new StreamWriter(fs);
                        List<TableauParameter> paras = ParametersCollection.ToList();
                        // Status messages are cleared on every row, not only the selected ones,
                        // before writing.
                        paras.ForEach((f) =>
                        {
                            f.StatusMessage = string.Empty;
                        });
                        string result = JsonConvert.SerializeObject(ParametersCollection.Where(p => p.Selected).ToList());
                        sw.WriteLine(result);
                        sw.Flush();
                        fs.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Error Occurred while Exporting Parameters. Check log for details.".ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                    Logger4Net.WriteException(ex);
                    BusyModel.SetBusyIndicator(false);
                });
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Replaces the whole collection with the JSON list in the chosen file. Any read or parse
        /// failure shows one alert and leaves the collection unchanged.
        /// </summary>
        void ImportParametersAction()
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Loading...");

                OpenFileDialog dialog = new OpenFileDialog();
                dialog.DefaultExt = ".txt";

                dialog.Filter = String.Format("Documents ({0})|*{0}", ".txt"); // Filter files by extension

                bool? result = dialog.ShowDialog();
                // A cancelled dialog returns false, and the collection is left unchanged.
                if (result.Value)
                {
                    string fileValues = File.ReadAllText(dialog.FileName);

                    List<TableauParameter> paramList = JsonConvert.DeserializeObject<List<TableauParameter>>(fileValues.ToString());
                    paramList.ToList().ForEach((f) =>
                    {
                        // An imported parameter with Order_Number 0 is placed after the current
                        // highest order. The maximum is taken again for each item, so several
                        // zeros get consecutive numbers: orders 3, 0, 5, 0 become 3, 6, 5, 7.
                        f.Order_Number = f.Order_Number == 0 ? (paramList.Any() ? paramList.Max((x) => x.Order_Number) + 1 : 1) : f.Order_Number;
                    });
                    ParametersCollection = new ObservableCollection<TableauParameter>(paramList);
                }
            }
            catch (Exception)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "File is corrupt or the Parameters data is invalid. Import a valid text file.".ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                    Logger4Net.Write(LogLevel.Error, "File is corrupt or the Parameters data is invalid. Import a valid text file.");
                    BusyModel.SetBusyIndicator(false);
                });
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }
        #endregion Private methods


        #region Extended Parameters
        public object BrowserControl
        {
            get { return _browserControl; }

            set
            {
                _browserControl = value;
                this.OnPropertyChanged(() => BrowserControl);
            }
        }

        /// <summary>
        /// Only arbitrary-data messages named "browser", compared without case, and carrying data
        /// set the browser control. All other messages are ignored.
        /// </summary>
        public void PostMessage(CustomDelegateArgs args)
        {
            if (args != null && args.Type == CustomEventArgType.ArbitraryData)
            {
                if (args.Data != null && args.Name.Equals("browser", StringComparison.InvariantCultureIgnoreCase))
                {
                    BrowserControl = args.Data;
                }
            }
        }

        public DelegateCommand ShowBrowserCommand
        {
            get
            {
                if (_showBrowserCommand == null)
                {
                    _showBrowserCommand = new DelegateCommand(ShowBrowserAction);
                }
                return _showBrowserCommand;
            }
        }

        private void ShowBrowserAction(object obj)
        {
            try
            {
                // A window opens only when a command argument is given and a browser control has
                // already been posted.
                if (obj != null && BrowserControl != null)
                {
                    RadWindow _browserWindow = new RadWindow();
                    _browserWindow.Content = BrowserControl;
                    // The window is sized to 75% of the primary screen. For example, a 1920x1080
                    // screen gives a 1440x810 window.
                    _browserWindow.Height = System.Windows.SystemParameters.PrimaryScreenHeight * 0.75;
                    _browserWindow.Width = System.Windows.SystemParameters.PrimaryScreenWidth * 0.75;
                    _browserWindow.ResizeMode = ResizeMode.CanResizeWithGrip;
                    _browserWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    _browserWindow.Header = "Tableau Parameters - Browser";
                    _browserWindow.Owner = Application.Current.MainWindow;

                    StyleManager.SetTheme(_browserWindow, new FluentTheme());
                    _browserWindow.Show();

                    _browserWindow.Closed += (s, f) =>
                    {
                    };
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        #endregion

        #region BI Connection Check   
        /// <summary>
        /// Returns true only when the first user in the static namespace has a session and
        /// BIConnectionFailure reports no failure for the users in that namespace. A missing
        /// session returns false.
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
        #endregion

        #region Parameter Order
        public DelegateCommand<object> MoveFilterUpCommand
        {
            get
            {
                if (_moveFilterUpCommand == null)
                {
                    _moveFilterUpCommand = new DelegateCommand<object>(MoveFilterUpAction);
                }
                return _moveFilterUpCommand;
            }
        }

        public DelegateCommand<object> MoveFilterDownCommand
        {
            get
            {
                if (_moveFilterDownCommand == null)
                {
                    _moveFilterDownCommand = new DelegateCommand<object>(MoveFilterDownAction);
                }
                return _moveFilterDownCommand;
            }
        }

        public void MoveFilterPosition(int oldIndex, int newIndex)
        {
            try
            {
                // Moving a row swaps the Order_Number values of the two rows and then swaps their
                // positions, so order numbers stay in list order. For example, moving index 2
                // (order 3) down onto index 3 (order 4) leaves order 3 at index 3 and order 4 at
                // index 2.
                int newOrderNumber = ParametersCollection[newIndex].Order_Number;
                int oldOrderNumber = ParametersCollection[oldIndex].Order_Number;
                ParametersCollection[newIndex].Order_Number = oldOrderNumber;
                ParametersCollection[oldIndex].Order_Number = newOrderNumber;
                ParametersCollection.Move(oldIndex, newIndex);
                // The collection is rebuilt as a new instance, so anything bound to
                // ParametersCollection receives the whole reordered list through the property
                // setter.
                ParametersCollection = new ObservableCollection<TableauParameter>(ParametersCollection.ToList());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void MoveFilterDownAction(object obj)
        {
            try
            {
                TableauParameter filterToMove = obj as TableauParameter;
                if (filterToMove != null)
                {
                    // The row is matched by name, ignoring case, rather than by reference. If two
                    // parameters share a name, the first one is always the one that moves.
                    TableauParameter current = ParametersCollection.FirstOrDefault(s => s.Name.Equals(filterToMove.Name, StringComparison.InvariantCultureIgnoreCase));
                    int index = ParametersCollection.IndexOf(current);
                    // Moving down is allowed only when a row exists below, so the last row and a
                    // name that is not found (-1) are both ignored.
                    if (index >= 0 && index < ParametersCollection.Count - 1)
                    {
                        MoveFilterPosition(index, index + 1);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void MoveFilterUpAction(object obj)
        {
            try
            {
                TableauParameter filterToMove = obj as TableauParameter;
                if (filterToMove != null)
                {
                    TableauParameter current = ParametersCollection.FirstOrDefault(s => s.Name.Equals(filterToMove.Name, StringComparison.InvariantCultureIgnoreCase));
                    int index = ParametersCollection.IndexOf(current);
                    // Moving up is allowed only when a row exists above, so index 0 and a name
                    // that is not found (-1) are both ignored.
                    if (index > 0)
                    {
                        MoveFilterPosition(index, index - 1);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        #endregion
    }
}
