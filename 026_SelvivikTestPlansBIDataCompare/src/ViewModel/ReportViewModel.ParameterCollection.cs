/*
 * Builds the parameter string for the source or target report of a data compare and prepares the
 * rest of this step's view model. Stored "&"-joined name=value pairs are merged with prompts
 * fetched from the report's BI server, and the result is written back to the report.
 * OnViewModelLoaded loads the connection trees on a background task and then calls
 * RefreshModelLoaded. RefreshModelLoaded restores Settings, the row-level security choices, the BI
 * and DB connections and DataCompare_Model from the step parameters before InitializeData,
 * GetETLDataFromParameters and Change_Connections_Tree run. The ETL selection properties form a
 * chain from suite to folder to test case to component; each one writes its Id into
 * DataCompare_Model and selects the first child of the next level.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Common.Controls;
using Selvivik.Common.Command;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System.Windows;
using Selvivik.CommonControls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    using Task = System.Threading.Tasks.Task;

    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// report_type is compared case-insensitively and picks the side, "SOURCE_REPORT" or
        /// "TARGET_REPORT", whose connection, parameters, path and CUID are read. Any exception is
        /// logged and swallowed, so on failure the report's stored parameters stay as they were.
        /// </summary>
        public void CreateParameterCollectionExecute(DataCompareModel report, string report_type)
        {
            ConfigurationHelper.SetCultureSettings();
            var parameter_collections = string.Empty;
            // "&" separates the name=value pairs, and "=" separates a name from its value.
            var splitcharacter = new[] { "&" };
            var splitCharacter1 = new[] { "=" };
            // Collects "label = value&" entries for prompts that have no matching stored
            // parameter; these are appended to the stored parameters at the end of each branch.
            var new_param_collection = string.Empty;
            SAPPromptModelCollection sapprompts;
            BIModel connModel = null;
            var parameters = string.Empty;
            var Path = string.Empty;
            var obj_cuid = string.Empty;
            BIModelType report_type_base = BIModelType.WebI;

            try
            {
                if (report_type.ToUpper() == "SOURCE_REPORT")
                {
                    // Param_Collection is cleared on both sides, and nothing in this method adds
                    // to it again.
                    Param_Collection.Clear();
                    connModel = report.BICONN_ID_ONE;
                    parameters = report.Source_Parameters;
                    Path = report.Source_Path;
                    obj_cuid = report.Source_SAP_REPORT_CUID;
                    report_type_base = report.Source_ModelType;
                }
                else if (report_type.ToUpper() == "TARGET_REPORT")
                {
                    Param_Collection.Clear();
                    connModel = report.BICONN_ID_TWO;
                    parameters = report.Target_Parameters;
                    Path = report.Target_Path;
                    obj_cuid = report.Target_SAP_REPORT_CUID;
                    report_type_base = report.Target_ModelType;
                }

                // Each of the four BI software types has its own branch. For any other type the
                // parameters pass through unchanged but are still written back below.
                if (connModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS) // SAP BI
                {
                    // For example, "Region=East&Year=2020" gives ["Region=East", "Year=2020"];
                    // RemoveEmptyEntries drops the empty pieces left by "&&" or a trailing "&".
                    var parameterArray = parameters.Split(splitcharacter, StringSplitOptions.RemoveEmptyEntries);

                    var objectID = SAPBOServiceContext.Instance.GetReportID(connModel, obj_cuid);

                    // The report name is the part of Path before the first "--", so
                    // "Sales_Tab2--Folder" gives "Sales_Tab2". An empty Path yields an empty
                    // array, [0] throws, and the outer catch logs the exception.
                    var report_name = Path.Split(new[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];

                    string tab_name;
                    var tab_splitChars = new[] { "_" };
                    var reportName = report_name.Split(tab_splitChars, StringSplitOptions.RemoveEmptyEntries);

                    // A report name with an underscore contributes its second segment to the
                    // object id, so id "1234" and name "Sales_Tab2" give "1234_Tab2".
                    if (reportName.Count() > 1)
                    {
                        objectID = objectID + "_" + reportName[1];
                    }
                    // Plain WebI passes only the part of the id before the first underscore
                    // ("1234_Tab2" becomes "1234"). WEBI_BOE passes the full id, suffix included.
                    if (report_type_base == BIModelType.WebI || report_type_base == BIModelType.WEBI_BOE)
                    {
                        tab_name = objectID;
                        if (report_type_base != BIModelType.WEBI_BOE)
                        {
                            var splitChars = new[] { "_" };
                            var nameArray = objectID.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
                            if (nameArray.Count() > 0)
                            {
                                tab_name = nameArray[0];
                            }
                        }
                        parameter_collections = SAPBOServiceContext.Instance.GetReportPrompts(connModel, tab_name,
                            report_type_base, Settings.TimeOut);
                    }
                    else if (report_type_base == BIModelType.CrystalReport)
                    {
                        // Crystal Reports always receive the full objectID, including any suffix
                        // added above.
                        parameter_collections = SAPBOServiceContext.Instance.GetCrystalReportPrompts(connModel, objectID,
                            Settings.TimeOut);
                    }
                    // When the server returns no prompt XML, nothing is added, and the merge below
                    // only appends and then trims a lone "&".
                    if (!string.IsNullOrEmpty(parameter_collections))
                    {
                        sapprompts = XmlHelper.Deserialize<SAPPromptModelCollection>(parameter_collections);

                        foreach (SAPPromptModel prompt in sapprompts)
                        {
                            var callbackPromptflag = false;

                            foreach (var id in parameterArray)
                            {
                                var param_split = id.Split(splitCharacter1, StringSplitOptions.RemoveEmptyEntries);
                                // A prompt counts as already supplied when the URL-decoded,
                                // trimmed, upper-cased stored name contains its label. For
                                // example, "Enter%20Region" becomes "ENTER REGION", which contains
                                // "REGION", so a prompt labelled "Region" matches. The length
                                // check guards entries such as "=", which split to an empty array.
                                if (param_split.Length >= 1 && (HttpUtility.UrlDecode(param_split[0]).ToUpper().Trim()
                                        .Contains(HttpUtility.UrlDecode(prompt.Prompt_Label_URL).ToUpper().Trim())))
                                {
                                    callbackPromptflag = true;
                                    break;
                                }
                            }

                            // Default values are appended only for new reports; for an existing
                            // report, prompts missing from its stored parameters are left out.
                            if (!callbackPromptflag && report.Is_New)
                            {
                                if (report_type_base == BIModelType.WebI || report_type_base == BIModelType.WEBI_BOE)
                                {
                                    // The AWS entry puts Prompt_Type directly in front of the
                                    // label (the "" adds nothing) and uses the URL-form defaults.
                                    // The REST entry uses the label alone with the REST defaults.
                                    // Any other SDK type adds no entry.
                                    if (connModel.sap_bi_sdk_type.softwareType == SAPSdkType.AWS)
                                    {
                                        var new_param_values = prompt.Prompt_DefaultValues_URL;
                                        new_param_collection += prompt.Prompt_Type + "" + prompt.Prompt_Label_URL + " = " +
                                                                new_param_values + "&";
                                    }
                                    else if (connModel.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                                    {
                                        var new_param_values = prompt.Prompt_DefaultValues_REST;
                                        new_param_collection += prompt.Prompt_Label_URL + " = " + new_param_values + "&";
                                    }
                                }
                                else if (report_type_base == BIModelType.CrystalReport)
                                {
                                    // A Crystal entry has the form "CrystalPrompt_Type#_#Label =
                                    // ValueType #-# CurrentValues&".
                                    var new_param_values = prompt.CrystalPrompt_CurrentValues;
                                    new_param_values = prompt.CrystalPromptValue_Type + " #-# " + new_param_values;
                                    new_param_collection += prompt.CrystalPrompt_Type + "#_#" + prompt.Prompt_Label + " = " +
                                                            new_param_values + "&";
                                }
                            }
                        }
                    }
                    // Merge example: stored "A=1" and new "B = 2&" give "A=1&B = 2&", which is
                    // trimmed to "A=1&B = 2". With nothing new, "A=1&" becomes "A=1". Empty stored
                    // parameters give a leading "&", as in "&B = 2". Only one trailing "&" is
                    // removed.
                    parameters = parameters + "&" + new_param_collection;
                    if (parameters.EndsWith("&"))
                    {
                        parameters = parameters.Substring(0, parameters.Length - 1);
                    }
                }
                else if (connModel.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    var parameterArray = parameters.Split(splitcharacter, StringSplitOptions.RemoveEmptyEntries);

                    var report_name = Path.Split(new[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    // Cognos prompts are requested by the "--"-trimmed report name with "PDF" as
                    // the format, together with the CUID.
                    parameter_collections = CognosServiceContext.Instance.GetReportPrompts(connModel, report_name, "PDF",
                        obj_cuid, Settings.TimeOut);
                    if (!string.IsNullOrEmpty(parameter_collections))
                    {
                        var cognosPrompts =
                            XmlHelper.Deserialize<CognosPromptModelCollection>(parameter_collections);
                        foreach (var prompt in cognosPrompts)
                        {
                            var callbackPromptflag = false;

                            foreach (var id in parameterArray)
                            {
                                var param_split = id.Split(splitCharacter1, StringSplitOptions.RemoveEmptyEntries);
                                if (param_split.Length >= 1 && (HttpUtility.UrlDecode(param_split[0]).ToUpper().Trim()
                                        .Contains(HttpUtility.UrlDecode(prompt.Prompt_Label).ToUpper().Trim())))
                                {
                                    callbackPromptflag = true;
                                    break;
                                }
                            }

                            if (!callbackPromptflag && report.Is_New)
                            {
                                // Each Cognos prompt formats its own entry; an empty string means
                                // no entry is added.
                                var str = prompt.GetPromptDisplayBoxString();

                                if (!string.IsNullOrEmpty(str))
                                    new_param_collection += str + "&";
                            }
                        }
                    }

                    parameters = parameters + "&" + new_param_collection;
                    if (parameters.EndsWith("&"))
                    {
                        parameters = parameters.Substring(0, parameters.Length - 1);
                    }
                }
                else if (connModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                {
                    var parameterArray = parameters.Split(splitcharacter, StringSplitOptions.RemoveEmptyEntries);

                    // BI Publisher receives the full Path, not the "--"-trimmed name used by the
                    // other servers.
                    parameter_collections =
                        BIPublisherServiceContext.Instance.GetReportPrompts(connModel, Path, Settings.TimeOut);

                    if (!string.IsNullOrEmpty(parameter_collections))
                    {
                        var bipPrompts =
                            XmlHelper.Deserialize<BIP_PromptModelCollection>(parameter_collections);
                        foreach (var prompt in bipPrompts)
                        {
                            var callback_prompt_flag = false;

                            foreach (var s1 in parameterArray)
                            {
                                var param_split = s1.Split(splitCharacter1, StringSplitOptions.RemoveEmptyEntries);
                                if (param_split.Length >= 1 && (HttpUtility.UrlDecode(param_split[0]).ToUpper().Trim()
                                        .Contains(HttpUtility.UrlDecode(prompt.Prompt_Label).ToUpper().Trim())))
                                {
                                    callback_prompt_flag = true;
                                    break;
                                }
                            }

                            if (!callback_prompt_flag && report.Is_New)
                            {
                                // Every BI Publisher entry has the form "Label = Type#_#values".
                                // MULTISELECT and unlisted types use the default value,
                                // MULTISELECTLOV joins Prompt_Values with commas, and Date uses
                                // "start,end".
                                var new_param_values = prompt.Prompt_DefaultValue;
                                if (prompt.Prompt_Type == BIP_UIType.MULTISELECT)
                                {
                                    new_param_collection += prompt.Prompt_Label + " = " + prompt.Prompt_Type + "#_#" +
                                                            new_param_values + "&";
                                }
                                else if (prompt.Prompt_Type == BIP_UIType.MULTISELECTLOV)
                                {
                                    new_param_values = string.Join(",", prompt.Prompt_Values);
                                    new_param_collection += prompt.Prompt_Label + " = " + prompt.Prompt_Type + "#_#" +
                                                            new_param_values + "&";
                                }
                                else if (prompt.Prompt_Type == BIP_UIType.Date)
                                {
                                    new_param_values = prompt.Prompt_StartDate + "," + prompt.Prompt_EndDate;
                                    new_param_collection += prompt.Prompt_Label + " = " + prompt.Prompt_Type + "#_#" +
                                                            new_param_values + "&";
                                }
                                else
                                {
                                    new_param_collection = new_param_collection + prompt.Prompt_Label + " = " +
                                                           prompt.Prompt_Type + "#_#" + new_param_values + "&";
                                }
                            }
                        }
                    }

                    parameters = parameters + "&" + new_param_collection;
                    if (parameters.EndsWith("&"))
                    {
                        parameters = parameters.Substring(0, parameters.Length - 1);
                    }
                }
                else if (connModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {
                    // MicroStrategy parameters are fetched only when nothing is stored. The
                    // returned XML replaces the parameters outright instead of being merged, and
                    // the message the service fills in is logged at Info level.
                    if (string.IsNullOrEmpty(parameters.Trim()))
                    {
                        var msg = string.Empty;
                        parameters =
                            MicroStrategyServiceContext.Instance.GetMicroStrategyParametersXML(connModel, false,
                                obj_cuid, ref msg);
                        Logger4Net.Write(LogLevel.Info, msg);
                    }
                }


                // report_type is tested again inside the dispatched action, so only the side that
                // was read at the start receives the new string.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    if (report_type.ToUpper() == "SOURCE_REPORT")
                    {
                        report.Source_Parameters = parameters;
                    }
                    else if (report_type.ToUpper() == "TARGET_REPORT")
                    {
                        report.Target_Parameters = parameters;
                    }
                });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }



        #region Prevous_Steps


        /// <summary>
        /// Returns the messages for the missing source name and path, one per line. Trim drops the
        /// final line break from AppendLine, so the result is an empty string when both fields are
        /// filled.
        /// </summary>
        private string Validate_Details()
        {
            var sb = new StringBuilder();
            if (string.IsNullOrEmpty(DataCompare_Model.Source_Name))
            {
                sb.AppendLine("Please Enter Source Name");
            }

            if (string.IsNullOrEmpty(DataCompare_Model.Source_Path))
            {
                sb.AppendLine("Please Enter Source Path");
            }

            return sb.ToString().Trim();
        }

        /// <summary>
        /// What is checked depends on the compare type: report targets need a name and path, query
        /// targets need a query, and ETL targets need a verified test case and a component. Other
        /// compare types always give an empty string.
        /// </summary>
        private string Validate_DetailsTarget()
        {
            var sb = new StringBuilder();
            if (Test_Plan.Compare_Type == DataCompareTypes.ReportToReport)
            {
                if (string.IsNullOrEmpty(DataCompare_Model.Target_Name))
                {
                    sb.AppendLine("Please Enter Target Name");
                }

                if (string.IsNullOrEmpty(DataCompare_Model.Target_Path))
                {
                    sb.AppendLine("Please Enter Target Path");
                }
            }
            else if (Test_Plan.Compare_Type == DataCompareTypes.ReportToQuery)
            {
                if (string.IsNullOrEmpty(DataCompare_Model.Target_Query))
                {
                    sb.AppendLine("Please Enter Target Query");
                }
            }
            else if (Test_Plan.Compare_Type == DataCompareTypes.ReportToETL)
            {
                // Reading SelectedTestCase can resolve it lazily from
                // DataCompare_Model.Target_Workbook_id, so a test case saved earlier counts as
                // chosen.
                if (SelectedTestCase == null)
                {
                    sb.AppendLine("Please Choose Target Test Case");
                }
                else
                {
                    var tc_model = SelectedTestCase as ETLTestCaseModel;
                    if (!tc_model.IsVerified)
                    {
                        sb.AppendLine("Target Test Case is not verified.");
                    }
                }

                if (SelectedComponent == null)
                {
                    sb.AppendLine("Please Choose Target Test Case Component.");
                }
            }
            return sb.ToString().Trim();
        }


        /// <summary>
        /// The order matters: Settings come first, then the connections, and DataCompare_Model is
        /// filled in before InitializeData, the ETL data and the connection tree run.
        /// </summary>
        public void RefreshModelLoaded()
        {
            Test_Plan = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
         
            try
            {
                // Settings saved in the step parameters are loaded from their string form.
                // Otherwise the current Settings object is stored there so that a later visit
                // finds it.
                if (CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.Settings) != null)
                {
                    Settings.LoadSettings(CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.Settings)
                        .ToString());

                    // This inner handler logs a failure while restoring row-level security without
                    // stopping the method. A failure in LoadSettings is caught by the outer
                    // handler instead, which skips the security restore, but the connections are
                    // still loaded afterwards.
                    try
                    {
                        SecurityPowerbiCollection = TreeModelData.Instance.SecurityPowerbiCollection;

                        if (Settings.Source_Apply_RLS)
                        {
                            Source_Apply_RLS = true;
                        }
                        else
                        {
                            Source_Apply_RLS = false;
                        }

                        if (Settings.Source_UserandRoles != null)
                        {
                            // A fresh UserandRoles receives UserName and Roles copied from
                            // Settings, so the view model does not hold the Settings object
                            // itself.
                            Source_UserandRoles = new UserandRoles();
                            Source_UserandRoles.UserName = Settings.Source_UserandRoles.UserName;
                            Source_UserandRoles.Roles = Settings.Source_UserandRoles.Roles;

                            
                            // The security model is looked up by Id only when the Id is positive.
                            // If no item matches, FirstOrDefault sets null, and the getter then
                            // returns a new empty model.
                            if (Settings.Source_Selected_SecurityModel != null && Settings.Source_Selected_SecurityModel.Id>0)
                            {
                              var   security_pbiCollection = SecurityPowerbiCollection;

                                Source_Selected_SecurityModel = security_pbiCollection.Where(p => p.Id.Equals(Settings.Source_Selected_SecurityModel.Id)).FirstOrDefault();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }

                }
                else
                {
                    CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
                }
                    

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            BIModel_One = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_One) as BIModel;
            BIModel_Two = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_Two) as BIModel;
            DBModel =  CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.SelectedDBConnection) as DBModel;
           

            DataCompare_Model = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.DataCompareModel) as DataCompareModel;
            // Both BI connections are copied onto the compare model, and the single selected DB
            // model is used for both DB sides.
            DataCompare_Model.BICONN_ID_ONE = BIModel_One;
            DataCompare_Model.BICONN_ID_TWO = BIModel_Two;
            DataCompare_Model.DBCONN_ID_ONE = DBModel;
            DataCompare_Model.DBCONN_ID_TWO = DBModel;

            OnPropertyChanged(() => DataCompare_Model);
            InitializeData();
            GetETLDataFromParameters();
            Change_Connections_Tree();
        }

        /// <summary>
        /// Only ReportToETL compares read ETL data. Each collection is assigned only when the step
        /// parameters hold a value for it, so otherwise the existing collection is kept.
        /// </summary>
        private void GetETLDataFromParameters()
        {
            if (Test_Plan.Compare_Type == DataCompareTypes.ReportToETL)
            {
                var etlTestCaseCollection =
                    CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.ETLTestCaseCollection);
                if (etlTestCaseCollection != null)
                    TestSuiteCollection =
                        (ObservableCollection<IETLTestCaseModel>) etlTestCaseCollection;

                var etlWorkschemaCollection = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.ETLWorkschemaCollection);
                if (etlWorkschemaCollection != null)
                    EtlWorkschemaCollection = (List<DBModel>) etlWorkschemaCollection;
            }
        }

        public bool Source_Apply_RLS
        {
            get { return _Source_Apply_RLS; }
            set
            {
                _Source_Apply_RLS = value;
                OnPropertyChanged(() => Source_Apply_RLS);
            }
        }

        /// <summary>
        /// Created lazily, so bindings never read null.
        /// </summary>
        public UserandRoles Source_UserandRoles
        {
            get
            {
                if (_Source_UserandRoles == null)
                {
                    _Source_UserandRoles = new UserandRoles();
                }
                return _Source_UserandRoles;
            }
            set
            {
                _Source_UserandRoles = value;
                OnPropertyChanged(() => Source_UserandRoles);
            }
        }

        public int Source_Selected_SecurityModel_Id
        {
            get { return _Source_Selected_SecurityModel_Id; }
            set
            {
                _Source_Selected_SecurityModel_Id = value;
                OnPropertyChanged(() => Source_Selected_SecurityModel_Id);
            }
        }
        /// <summary>
        /// The getter never returns null: a cleared or unmatched selection yields a new empty
        /// RLS_PowerBI_Model.
        /// </summary>
        public RLS_PowerBI_Model Source_Selected_SecurityModel
        {
            get
            {
                if (_Source_Selected_SecurityModel == null)
                {
                    _Source_Selected_SecurityModel = new RLS_PowerBI_Model();
                }
                return _Source_Selected_SecurityModel;
            }
            set
            {
                _Source_Selected_SecurityModel = value;
                OnPropertyChanged(() => Source_Selected_SecurityModel);
            }
        }


        /// <summary>
        /// The three tree loads run in order on a worker task inside TaskManager's busy task, and
        /// RefreshModelLoaded runs only after they finish. The loads use the repository currently
        /// selected in TreeModelData.
        /// </summary>
        public async void OnViewModelLoaded()
        {
            var result = await TaskManager.StartTaskAsync("Getting BI server details from Treeviewdata ...",
                async () =>
                {
                    // This version's connection trees are loaded as the other steps load them; the
                    // test case, plan and connections then come from the step parameters, as on a later visit.
                    await Task.Run(() =>
                    {
                        TreeModelData.Instance.LoadBiConnections(TreeModelData.Instance.SelectedRepository, false);
                        TreeModelData.Instance.LoadDBConnections(TreeModelData.Instance.SelectedRepository);
                        TreeModelData.Instance.LoadTreeData(TreeModelData.Instance.SelectedRepository);
                    });
                    RefreshModelLoaded();
                });

            // After the task completes, the connection tree is refreshed again, and
            // LoadETLConnectionData then blocks the calling thread until it returns.
            Change_Connections_Tree();
            Task.Run(() => LoadETLConnectionData()).Wait();
        }

        #endregion

        #region ETL
        
        /// <summary>
        /// The command is created on first access and reused after that.
        /// </summary>
        public DelegateCommand<object> RefreshETLDataCommand
        {
            get
            {
                if (_refreshETLDataCommand == null)
                    _refreshETLDataCommand =
                        new DelegateCommand<object>(RefreshEtlDataAction);
                return _refreshETLDataCommand;
            }
        }

        private void RefreshEtlDataAction(object obj)
        {
            // The busy indicator is switched on here; this method does not switch it off.
            Is_BusyModel.SetBusyIndicator(true,"Loading ...");
            LoadETLConnectionData();
        }

        public ObservableCollection<IETLTestCaseModel> TestSuiteCollection
        {
            get
            {
                if (_testSuiteCollection == null)
                {
                    _testSuiteCollection = new ObservableCollection<IETLTestCaseModel>();
                }
                return _testSuiteCollection;
            }
            set
            {
                _testSuiteCollection = value;
                OnPropertyChanged(() => TestSuiteCollection);
            }
        }

        public ObservableCollection<ETLTestCaseModel> TestCaseCollection
        {
            get
            {
                if (_testCaseCollection == null)
                {
                    _testCaseCollection = new ObservableCollection<ETLTestCaseModel>();
                }
                return _testCaseCollection;
            }
            set
            {
                _testCaseCollection = value;
                OnPropertyChanged(() => TestCaseCollection);
            }
        }

        /// <summary>
        /// When nothing is selected, the getter resolves the suite from
        /// DataCompare_Model.Target_SiteId. For example, "7" picks the suite with Id 7, and a
        /// non-positive id picks the first suite. If no suite matches, the result is null and the
        /// lookup is tried again on the next read.
        /// </summary>
        public IETLTestCaseModel SelectedTestSuite
        {
            get
            {
                if (_selectedTestSuite == null)
                {
                    var ts_id = TypeHelper.ToInt(DataCompare_Model.Target_SiteId);
                    _selectedTestSuite = ts_id > 0 ? TestSuiteCollection.Where(t => t.Id == ts_id).FirstOrDefault() : TestSuiteCollection.FirstOrDefault();
                }

                return _selectedTestSuite;
            }
            set
            {
                // Choosing a suite stores its Id and selects its first folder. Through the chain
                // of setters, that also resets the saved folder, test case and component ids to
                // the first children.
                _selectedTestSuite = value;

                if (value != null)
                {
                    DataCompare_Model.Target_SiteId = value.Id.ToString();
                    var tm = value as ETLTestCaseModel;
                    SelectedTestFolder = tm.Children.FirstOrDefault();
                }

                OnPropertyChanged(() => SelectedTestSuite);
            }
        }

        public IETLTestCaseModel SelectedTestFolder
        {
            get
            {
                // The lookup uses the _selectedTestSuite field, not the property, so this stays
                // null until SelectedTestSuite has been read or set. The folder is matched against
                // Target_Project_Id.
                if (_selectedTestFolder == null && _selectedTestSuite != null)
                {
                    var tf_id = TypeHelper.ToInt(DataCompare_Model.Target_Project_Id);
                    var sts = _selectedTestSuite as ETLTestCaseModel;
                    _selectedTestFolder = tf_id > 0 ? sts.Children.Where(t => t.Id == tf_id).FirstOrDefault() : sts.Children.FirstOrDefault();
                }

                return _selectedTestFolder;
            }
            set
            {
                _selectedTestFolder = value;

                if (value != null)
                {
                    DataCompare_Model.Target_Project_Id = value.Id.ToString();
                    var tf = value as ETLTestCaseModel;
                    SelectedTestCase = tf.Children.FirstOrDefault();
                }

                OnPropertyChanged(() => SelectedTestFolder);
            }
        }

        public IETLTestCaseModel SelectedTestCase
        {
            get
            {
                // Resolves only after a folder is set, matching Target_Workbook_id in that
                // folder's children, or taking the first child when the id is not positive.
                if (_selectedTestCase == null && _selectedTestFolder != null)
                {
                    var tc_id = TypeHelper.ToInt(DataCompare_Model.Target_Workbook_id);
                    var tfo = _selectedTestFolder as ETLTestCaseModel;
                    _selectedTestCase = tc_id > 0 ? tfo.Children.Where(t => t.Id == tc_id).FirstOrDefault() : tfo.Children.FirstOrDefault();
                }
                return _selectedTestCase;
            }
            set
            {
                _selectedTestCase = value;
                if (value != null)
                {
                    // Saves the test case Id, for example 12 as "12", in Target_Workbook_id and
                    // selects its first component.
                    DataCompare_Model.Target_Workbook_id = value.Id.ToString();
                    var tc = value as ETLTestCaseModel;
                    SelectedComponent = tc.Children.FirstOrDefault();
                }

                OnPropertyChanged(() => SelectedTestCase);
            }
        }
        public IETLTestCaseModel SelectedComponent
        {
            get
            {
                // Resolves only after a test case is set, matching Target_View_id or falling back
                // to the first child.
                if (_selectedComponent == null && _selectedTestCase != null)
                {
                    var comp_id = TypeHelper.ToInt(DataCompare_Model.Target_View_id);
                    var stc = _selectedTestCase as ETLTestCaseModel;
                    _selectedComponent = comp_id > 0 ? stc.Children.Where(t => t.Id == comp_id).FirstOrDefault() : stc.Children.FirstOrDefault();
                }
                return _selectedComponent;
            }
            set
            {
                _selectedComponent = value;
                if (value != null)
                {
                    // Only a non-null component writes its Id, so clearing the selection keeps the
                    // last saved Target_View_id.
                    DataCompare_Model.Target_View_id = value.Id.ToString();
                }

                OnPropertyChanged(() => SelectedComponent);
            }
        }
        #endregion
    }
}
