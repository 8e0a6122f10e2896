/*
 * Holds report-step view-model work: merging BI prompt defaults into a report's stored parameter
 * string, updating the window title on tab navigation, and building the ETL work scheme for a
 * target connection. CreateParameterCollection picks the source or target fields of the compare
 * and asks the BI service that matches the connection's software for the report prompts. It
 * appends defaults for prompts not already named in the "&"-separated parameters, then writes the
 * string back to the same side. CreateMainSourceAndTarget either requests prompts for a BI report,
 * or wraps the resolved DB/ETL connection in a one-component test suite. That suite is converted
 * into ETLWorkschemaCollection.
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
        /// async void, so callers cannot await it. The result shows up only in
        /// report.Source_Parameters or Target_Parameters once it finishes, and exceptions do not
        /// reach the caller as a task.
        /// </summary>
        public async void CreateParameterCollection(DataCompareModel report, string report_type, bool is_edit)
        {
            // Connections are loaded first, before the report's connection models are read.
            await LoadConnectionAsync();

            var parameter_collections = string.Empty;

            var splitcharacter = new[] { "&" };
            var splitCharacter1 = new[] { "=" };

            var new_param_collection = string.Empty;
            // Target fields are the defaults. report_type is matched case-insensitively through
            // ToUpper, and with any other value the target fields are read but the result is
            // written to neither property.
            var connModel = report.BICONN_ID_TWO;
            var sapprompts = new SAPPromptModelCollection();
            var parameters = report.Target_Parameters;
            var Path = report.Target_Path;
            var obj_cuid = report.Target_SAP_REPORT_CUID;
            var msg = string.Empty;

            if (report_type.ToUpper() == "SOURCE_REPORT")
            {
                connModel = report.BICONN_ID_ONE;
                parameters = report.Source_Parameters;
                Path = report.Source_Path;
                obj_cuid = report.Source_SAP_REPORT_CUID;
            }
            else if (report_type.ToUpper() == "TARGET_REPORT")
            {
                connModel = report.BICONN_ID_TWO;
                parameters = report.Target_Parameters;
                Path = report.Target_Path;
                obj_cuid = report.Target_SAP_REPORT_CUID;
            }

            // The lambda updates the captured `parameters` local, which is read after this await
            // to write the result back.
            var task2 = await TaskManager.StartTaskAsync("Fetching parameters ... ", async () =>
            {
                if (connModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    // Splits the stored parameters into pairs, dropping empty entries. For
                    // example, "Region=East&&Year=1" gives ["Region=East","Year=1"].
                    var param_array = parameters.Split(splitcharacter, StringSplitOptions.RemoveEmptyEntries);

                    // Prompts come back as an XML string that is deserialized below. An empty
                    // response leaves nothing to merge.
                    parameter_collections = await SAPBOServiceContext.Instance.GetReportPromptsAsync(connModel,
                        Path, Settings.TimeOut);

                    // Null concatenates as an empty string in C#, so when nothing is added,
                    // `parameters + "&" + null` just gets its trailing "&" removed again.
                    new_param_collection = null;
                    if (!string.IsNullOrEmpty(parameter_collections))
                    {
                        sapprompts = XmlHelper
                            .Deserialize<SAPPromptModelCollection>(parameter_collections);

                        foreach (SAPPromptModel m1 in sapprompts)
                        {
                            var callback_prompt_flag = false;

                            foreach (var S1 in param_array)
                            {
                                var param_split =
                                    S1.Split(splitCharacter1, StringSplitOptions.RemoveEmptyEntries);
                                // A prompt counts as already present when the decoded,
                                // upper-cased, trimmed name of any pair contains its decoded
                                // label. For example, a pair named "Region Code" covers a prompt
                                // labelled "Region". The length check skips entries such as "="
                                // that split into nothing.
                                if (param_split.Length >= 1 && HttpUtility.UrlDecode(param_split[0]).ToUpper()
                                        .Trim().Contains(HttpUtility.UrlDecode(m1.Prompt_Label_URL).ToUpper()
                                            .Trim()))
                                {
                                    callback_prompt_flag = true;
                                    break;
                                }
                            }

                            // Defaults are added only for new compares, so a saved compare's
                            // parameter string comes back unchanged.
                            if (!callback_prompt_flag && report.Is_New)
                            {
                                var new_param_values = m1.Prompt_DefaultValues_REST;
                                // Entries take the form "label = value&", with spaces around "=".
                                // For example, label "Year" and default "1" give "Year = 1&".
                                new_param_collection = new_param_collection + m1.Prompt_Label_URL + " = " +
                                                       new_param_values + "&";
                            }
                        }
                    }

                    // For example, "Region=East" plus "Year = 1&" becomes "Region=East&Year = 1",
                    // with the trailing "&" trimmed. An empty start keeps a leading "&", as in
                    // "&Year = 1".
                    parameters = parameters + "&" + new_param_collection;
                    if (parameters.EndsWith("&"))
                    {
                        parameters = parameters.Substring(0, parameters.Length - 1);
                    }
                }
                else if (connModel.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    // Cognos follows the same merge but requests prompts with "PDF" and the report
                    // CUID. It matches on Prompt_Label.
                    var param_array = parameters.Split(splitcharacter, StringSplitOptions.RemoveEmptyEntries);

                    parameter_collections =
                        await CognosServiceContext.Instance.GetReportPromptsAsync(connModel, Path, "PDF",
                            obj_cuid, Settings.TimeOut);


                    new_param_collection = null;
                    if (!string.IsNullOrEmpty(parameter_collections))
                    {
                        var cognos_prompts =
                            XmlHelper.Deserialize<CognosPromptModelCollection>(parameter_collections);
                        foreach (var m1 in cognos_prompts)
                        {
                            var callback_prompt_flag = false;

                            foreach (var S1 in param_array)
                            {
                                var param_split = S1.Split(splitCharacter1, StringSplitOptions.RemoveEmptyEntries);
                                if (param_split.Length >= 1 && (HttpUtility.UrlDecode(param_split[0]).ToUpper().Trim()
                                        .Contains(HttpUtility.UrlDecode(m1.Prompt_Label).ToUpper().Trim())))
                                {
                                    callback_prompt_flag = true;
                                    break;
                                }
                            }

                            if (!callback_prompt_flag && report.Is_New)
                            {
                                var str = m1.GetPromptDisplayBoxString();

                                // The prompt builds its own entry text, and empty entries are
                                // skipped.
                                if (!string.IsNullOrEmpty(str))
                                    new_param_collection = new_param_collection + str + "&";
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
                    // BI Publisher entries take the form "label = type#_#values", with the values
                    // chosen by prompt type below.
                    var param_array = parameters.Split(splitcharacter, StringSplitOptions.RemoveEmptyEntries);

                    parameter_collections =
                        await BIPublisherServiceContext.Instance.GetReportPromptsAsync(connModel, Path,
                            Settings.TimeOut);
                    new_param_collection = null;
                    if (!string.IsNullOrEmpty(parameter_collections))
                    {
                        var bip_prompts = XmlHelper.Deserialize<BIP_PromptModelCollection>(parameter_collections);

                        foreach (var m1 in bip_prompts)
                        {
                            var callback_prompt_flag = false;

                            foreach (var s1 in param_array)
                            {
                                var param_split =
                                    s1.Split(splitCharacter1, StringSplitOptions.RemoveEmptyEntries);
                                if (param_split.Length >= 1 && HttpUtility.UrlDecode(param_split[0]).ToUpper()
                                        .Trim().Contains(HttpUtility.UrlDecode(m1.Prompt_Label).ToUpper().Trim()))
                                {
                                    callback_prompt_flag = true;
                                    break;
                                }
                            }

                            if (!callback_prompt_flag && report.Is_New)
                            {
                                var new_param_values = m1.Prompt_DefaultValue;
                                // MULTISELECT uses the default value, and MULTISELECTLOV joins
                                // every Prompt_Values item with commas.
                                if (m1.Prompt_Type == BIP_UIType.MULTISELECT)
                                {
                                    new_param_collection = new_param_collection + m1.Prompt_Label + " = " +
                                        m1.Prompt_Type + "#_#" + new_param_values + "&";
                                }
                                else if (m1.Prompt_Type == BIP_UIType.MULTISELECTLOV)
                                {
                                    new_param_values = string.Join(",", m1.Prompt_Values);
                                    new_param_collection = new_param_collection + m1.Prompt_Label + " = " +
                                        m1.Prompt_Type + "#_#" + new_param_values + "&";
                                }
                                else if (m1.Prompt_Type == BIP_UIType.Date)
                                {
                                    // Date prompts store start and end as "start,end".
                                    new_param_values = m1.Prompt_StartDate + "," + m1.Prompt_EndDate;
                                    new_param_collection = new_param_collection + m1.Prompt_Label + " = " +
                                        m1.Prompt_Type + "#_#" + new_param_values + "&";
                                }
                                else
                                {
                                    // All other prompt types use the default value.
                                    new_param_collection = new_param_collection + m1.Prompt_Label + " = " +
                                                           m1.Prompt_Type + "#_#" + new_param_values + "&";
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
                else if (connModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY &&
                         string.IsNullOrEmpty(parameters.Trim()))
                {
                    parameters = await MicroStrategyServiceContext.Instance
                        .GetMicroStrategyParametersXMLAsync(connModel, false, obj_cuid, msg);
                    Logger4Net.Write(LogLevel.Info, msg);
                }
            });

            // Runs after the task completes, so the merged string is what gets stored.
            if (report_type.ToUpper() == "SOURCE_REPORT")
            {
                report.Source_Parameters = parameters;
            }
            else if (report_type.ToUpper() == "TARGET_REPORT")
            {
                report.Target_Parameters = parameters;
            }
        }

        /// <summary>
        /// async void. It refreshes the connections and tree before titling. A non-string item
        /// becomes null through `as`, and it or an unknown tab leaves the title unchanged.
        /// </summary>
        public async void NavigationAction(object item)
        {
            await LoadConnectionAsync();
            UpdateTreeData();

            string TabToNavigate = item as string;
            if (TabToNavigate == TB_HOME1)
            {
                TitleService.Title = "Setup";
            }
            else if (TabToNavigate == TB_Source_Connection)
            {
                TitleService.Title = "BI Source";
            }
            else if (TabToNavigate == TB_TARGET_CONNECTION)
            {
                TitleService.Title = "BI Target";
            }
            else if (TabToNavigate == TB_Source_Query)
            {
                TitleService.Title = "Source Report";
            }
            else if (TabToNavigate == TB_TARGET_Query)
            {
                TitleService.Title = "Target Report";
            }
            else if (TabToNavigate == TB_Settings)
            {
                TitleService.Title = "Settings";
            }
        }

        private async Task CreateMainSourceAndTarget(DataCompareModel dc_model, DataCompareModelType report_type)
        {
            switch (report_type)
            {
                // For BI reports, prompts are requested with a timeout of 240 (60*4). Exceptions
                // are logged and swallowed, so the method still completes.
                case DataCompareModelType.BI:
                    {
                        try
                        {
                            var report_prompts = await SAPBOServiceContext.Instance.GetReportPromptsAsync(dc_model.BICONN_ID_TWO,dc_model.Target_Name, report_type , 60*4);
                        }
                        catch (Exception exception)
                        {

                            Logger4Net.WriteException(exception);
                        }
                      break;
                    }
                default:
                {
                    // DB and ETL targets build a work-scheme connection under a progress task.
                    var task1 = await TaskManager.StartTaskAsync("Creating Target Connection ... ", async () =>
                    {
                        var testsuite_work_scheme = new ETLTestSuiteModel();
                        var testcase_work_scheme = new ETLTestCaseModel();
                        var tc_work_scheme = new ETLTestComponentModel();
                        var mains_work_scheme = new ComponentConnection();

                        ComponentConnection connection = null;
                        // Cleared first so the collection holds only the result of this run.
                        ETLWorkschemaCollection.Clear();

                        var cloudComponent = new ETLTestComponentModel();
                        if (dc_model.Target_ModelType == DataCompareModelType.ETL)
                        {
                            // ETL targets take their test folder settings from the current step's
                            // parameters.
                            cloudComponent.TestFolder_Settings =
                                CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.DC_ETLTestFolderSettings) as
                                    ETLTestFolderSettings;

                            var etl_model = new Selvivik.Entities.DBModel();

                            var current_target_cloud_component = DataCompare_Model.TargetETLComponent;

                            // When syncing, the target dataset is registered as an additional
                            // schema if it differs from both the cloud component's schema and the
                            // first workbench schema, compared trimmed and lower-cased.
                            if (DataCompare_Model.ETL_Settings.Sync_Source_And_Target)
                            {
                                if (current_target_cloud_component != null && current_target_cloud_component.IsCloudConnection &&
                                    !DataCompare_Model.Target_Dataset_1.Trim().ToLower().Equals(
                                        current_target_cloud_component.Schema.Trim().ToLower()) &&
                                    !DataCompare_Model.Target_Dataset_1.Trim().ToLower().Equals(
                                        DataCompare_Model.WorkBench_Schema_ONE.Trim().ToLower()))
                                {
                                    if (current_target_cloud_component.Additional_Parameters == null)
                                    {
                                        // The first registration creates "dc_additional_schemas"
                                        // with a trailing comma. For example, dataset "SALES"
                                        // gives "SALES,".
                                        var parameter = new NameTypeValues
                                        {
                                            Name = "dc_additional_schemas",
                                            Value = DataCompare_Model.Target_Dataset_1.Trim() + ","
                                        };
                                        current_target_cloud_component.Additional_Parameters = parameter;
                                        DataCompare_Model.TargetETLComponent.Additional_Parameters = parameter;
                                    }
                                    else
                                    {
                                        // Later registrations split on commas and prepend the
                                        // dataset if it is absent. For example, "SALES," with "HR"
                                        // becomes "HR,SALES,". This membership check is
                                        // case-sensitive.
                                        var current_addition_parameter_split =
                                            current_target_cloud_component.Additional_Parameters.Value.Trim().Split(',')
                                                .ToList();

                                        if (!current_addition_parameter_split.Contains(DataCompare_Model.Target_Dataset_1.Trim()))
                                            current_target_cloud_component.Additional_Parameters.Value =
                                                DataCompare_Model.Target_Dataset_1.Trim() + "," +
                                                current_target_cloud_component.Additional_Parameters.Value;


                                        DataCompare_Model.TargetETLComponent = current_target_cloud_component;
                                    }
                                }
                            }

                            // Cloud and SFDC-cloud targets, other than Power BI, use the target DB
                            // model itself. DBModel is a reference type, so setting its
                            // other-token settings also changes dc_model.Target_DB_Model_One.
                            if ((dc_model.Target_DB_Model_One.Base_Modeltype == ModelType.CLOUD ||
                                 dc_model.Target_DB_Model_One.Base_Modeltype == ModelType.SFDC_CLOUD) && !Settings.Target_Is_PowerBI)
                            {
                                etl_model = dc_model.Target_DB_Model_One;
                                etl_model.OtherToken_CloudSettings =
                                    CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.TargetOtherToken_CloudSettings) as
                                        DBModel;
                                etl_model.ConnectionName = etl_model.ConnectionName;
                            }
                            else
                            {
                                // Otherwise a fresh DBModel is used, with the source DB model as
                                // its other-token settings.
                                etl_model.OtherToken_CloudSettings = dc_model.Source_DB_Model;
                                etl_model.ConnectionName = etl_model.ConnectionName;
                            }

                            connection = await DbQueryExecutor.GetConnectionProvider(etl_model, true);
                        }
                        else if (dc_model.Target_ModelType == DataCompareModelType.DB)
                        {
                            var db_model = dc_model.Target_DB_Model_One;
                            connection = await DbQueryExecutor.GetConnectionProvider(db_model, false);
                        }

                        // The workbench connection component copies its database name, schema,
                        // cloud flag and additional parameters from the resolved connection.
                        mains_work_scheme.Name = "Workbench";
                        mains_work_scheme.TestComponentType = TestComponentType.UNDEFINED;
                        mains_work_scheme.ConnectionName = connection.DBName;
                        mains_work_scheme.ComponentName = "DataCompare";
                        mains_work_scheme.IsConnectionIdentical = true;
                        mains_work_scheme.DBName = connection.DBName;
                        mains_work_scheme.Schema = connection.Schema;
                        mains_work_scheme.TestFolder_Settings = cloudComponent.TestFolder_Settings;
                        mains_work_scheme.IsCloudConnection = connection.IsCloudConnection;
                        mains_work_scheme.Additional_Parameters = connection.Additional_Parameters;

                        // The suite nests as test case, then test component, then connection
                        // component, which is the shape the converter below expects.
                        testcase_work_scheme.TestPlanName = "ETL WorkScheme";
                        testcase_work_scheme.TestComponents.Add(tc_work_scheme);

                        tc_work_scheme.Name = "WorkBench";
                        tc_work_scheme.TestComponentType = TestComponentType.UNDEFINED;
                        tc_work_scheme.SourceConnectionName = connection.DBName;
                        tc_work_scheme.ConnectionName = connection.DBName;
                        tc_work_scheme.ComponentName = "DataCompare";
                        tc_work_scheme.IsConnectionIdentical = true;
                        tc_work_scheme.DBName = connection.DBName;
                        tc_work_scheme.Schema = connection.Schema;
                        tc_work_scheme.TestFolder_Settings = cloudComponent.TestFolder_Settings;
                        tc_work_scheme.IsCloudConnection = connection.IsCloudConnection;
                        tc_work_scheme.Additional_Parameters = connection.Additional_Parameters;
                        tc_work_scheme.Components.Add(mains_work_scheme);

                        testsuite_work_scheme.TestPlanName = "ETL WorkScheme";
                        testsuite_work_scheme.TestCaseCollection.Add(testcase_work_scheme);
                        // Fills ETLWorkschemaCollection from the suite. Loading underneath is
                        // enabled only when at least one work scheme was produced.
                        await EtlQueryExecutor.ConvertSequenceAndParallelToComponents(testsuite_work_scheme,
                            ETLWorkschemaCollection, true);
                        EnableLoadUnderneath = ETLWorkschemaCollection.Count > 0;
                    });
                }
                break;
            }

        }

    }
}
