using System;
using Selvivik.Entities;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using System.Collections.Generic;
using Selvivik.Common.Configuration;
using System.Linq;
using Selvivik.Common.Behaviors;
using DataCompareTypes = Selvivik.Entities.DataCompareTypes;
using System.Windows;
using Selvivik.Common.Command;
using System.Text;
using System.Collections.ObjectModel;
using Selvivik.Common.Logging;
using Selvivik.Common;
using Selvivik.Common.Helper;
using System.IO;
using DataCompareModelType = Selvivik.TestPlans.BIDataCompare.DataCompareModelType;
using System.Collections.Concurrent;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.Data;
using System.Threading.Tasks;
using System.Web;
using TreeModel = Selvivik.Entities.DBModel;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// This module is for creating the parameter collection of the source or target report.
        /// Steps:
        /// 1. Set the culture settings and declare the variables
        /// 2. Pick the BI connection, parameters, path, report id and model type of the source or target report
        /// 3. For SAP BO, read the Webi, full client or Crystal Report prompts and
        /// append the default values of the prompts missing from the parameters of a new report
        /// 4. For Cognos and BI Publisher, do the same with their report prompts
        /// 5. For MicroStrategy without parameters, fetch the parameters XML
        /// 6. Write the parameters back to the report on the dispatcher
        /// Default fail action:
        /// logs the exception
        /// </summary>
        /// <param name="report">The data compare model</param>
        /// <param name="report_type">SOURCE_REPORT or TARGET_REPORT</param>
        #region CreateParameterCollection
        public void CreateParameterCollectionExecute(DataCompareModel report, string report_type)
        {
            // Applies the configured culture settings on the current thread before any strings are
            // split, compared or built below; this method usually runs on a worker thread started
            // by CreateParameterCollection.
            ConfigurationHelper.SetCultureSettings();
            // "&" splits the stored parameter string into entries and "=" splits an entry to get
            // its name: "Region=East&Year=2020" gives "Region=East" and "Year=2020", and the first
            // of these gives the name "Region".
            var list_of_params = new string[] { "&" };
            var list_of_prompts = new string[] { "=" };
            // Collects one "&"-terminated entry for each prompt the stored string lacks; it is
            // joined to the stored string once, after the prompt loop of the chosen BI type.
            var component_parameter = string.Empty;
            var prompt_string = string.Empty;
            var parameter_list = new MicroPromptModelCollection();
            BIModel BIModel = null;
            var fetchingParameters = string.Empty;
            string source_path = string.Empty, sap_report_id = string.Empty;
            // If report_type matches neither "SOURCE_REPORT" nor "TARGET_REPORT", BIModel stays
            // null, the BI_Type read below throws, the catch logs it and the report keeps its
            // parameters.
            BIModelType modelType = BIModelType.WebI;

            try
            {
                // The comparison upper-cases report_type, so "source_report" selects the source
                // side as well; each side clears Param_Collection before its values are read.
                if (report_type.ToUpper() == "SOURCE_REPORT")
                {
                    Param_Collection.Clear();
                    BIModel = report.BICONN_ID_ONE;
                    fetchingParameters = report.Source_Parameters;
                    source_path = report.Source_Path;
                    sap_report_id = report.Source_SAP_REPORT_CUID;
                    modelType = report.Source_ModelType;
                }
                else if (report_type.ToUpper() == "TARGET_REPORT")
                {
                    Param_Collection.Clear();
                    BIModel = report.BICONN_ID_TWO;
                    fetchingParameters = report.Target_Parameters;
                    source_path = report.Target_Path;
                    sap_report_id = report.Target_SAP_REPORT_CUID;
                    modelType = report.Target_ModelType;
                }

                // Only Business Objects, Cognos, BI Publisher, and MicroStrategy with an empty
                // parameter string change fetchingParameters; for any other BI type the stored
                // string is written back unchanged.
                if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    // RemoveEmptyEntries drops the empty pieces produced by "&&" or by a leading
                    // or trailing "&", so each element is a real entry.
                    var originalParams = fetchingParameters.Split(list_of_params, StringSplitOptions.RemoveEmptyEntries);

                    // Resolves the report id on the SAP side from the stored CUID through the
                    // connection.
                    var report_id = SAPBOServiceContext.Instance.GetReportID(BIModel, sap_report_id);

                    // The part of the path before the first "--" is split on "_", and a second
                    // segment, if present, is appended to the report id: path "Sales_42--Folder"
                    // gives "Sales_42", then ["Sales","42"], so report_id becomes "<id>_42". An
                    // empty path yields no pieces and the [0] index throws, which the catch logs.
                    var tsString = source_path.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    var tsArr = tsString.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                    if (tsArr.Count() > 1)
                    {
                        report_id = report_id + "_" + tsArr[1];
                    }

                    if (modelType == BIModelType.WebI || modelType == BIModelType.FullClient)
                    {
                        // WebI asks for prompts with only the part of the id before the first "_",
                        // so "123_42" becomes "123"; FullClient keeps the whole id including the
                        // suffix.
                        var tReportId = report_id;

                        if (modelType != BIModelType.FullClient)
                        {
                            var newIds = report_id.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                            if (newIds.Count() > 0)
                            {
                                tReportId = newIds[0];
                            }
                        }

                        // The service returns the prompts as XML; a null or empty answer skips the
                        // matching below, and nothing is appended.
                        prompt_string = SAPBOServiceContext.Instance.GetReportPrompts(BIModel, tReportId, modelType, Settings.TimeOut);
                    }
                    else if (modelType == BIModelType.CrystalReport)
                    {
                        // Crystal reports are queried with the full report id, including any
                        // suffix added from the path.
                        prompt_string = SAPBOServiceContext.Instance.GetCrystalReportPrompts(BIModel, report_id, Settings.TimeOut);
                    }

                    if (!string.IsNullOrEmpty(prompt_string))
                    {
                        // Each deserialized prompt is checked against every stored entry before a
                        // default is considered.
                        var report_param_collection = XmlHelper.Deserialize<SAPPromptModelCollection>(prompt_string);
                        foreach (var report_param in report_param_collection)
                        {
                            // A prompt counts as present when the URL-decoded, upper-cased,
                            // trimmed name of any stored entry contains its decoded label. This is
                            // containment, not equality: label "YEAR" matches an entry named
                            // "FISCAL YEAR". An entry made only of "=" signs splits into nothing
                            // and is skipped.
                            var params_check = false;
                            foreach (var param in originalParams)
                            {
                                var param_check = param.Split(list_of_prompts, StringSplitOptions.RemoveEmptyEntries);
                                if (param_check.Length >= 1)
                                {
                                    if (HttpUtility.UrlDecode(param_check[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(report_param.Prompt_Label_URL).ToUpper().Trim()))
                                    {
                                        params_check = true;
                                        break;
                                    }
                                }
                            }
                            // Defaults are added only when the report is new; an existing report
                            // keeps exactly the entries it already stores, even if prompts are
                            // missing.
                            if (!params_check && report.Is_New)
                            {
                                if (modelType == BIModelType.WebI || modelType == BIModelType.FullClient)
                                {
                                    // With the SAP BO SDK the entry is the prompt type written
                                    // directly before the URL label, then " = ", the URL default
                                    // values and "&".
                                    if (BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.SAPBOSdk)
                                    {
                                        var prompt_values = (report_param.Prompt_DefaultValues_URL);
                                        component_parameter = component_parameter + report_param.Prompt_Type + report_param.Prompt_Label_URL + " = " + prompt_values + "&";
                                    }
                                }
                                if (modelType == BIModelType.WebI || modelType == BIModelType.FullClient)
                                {
                                    // With the REST SDK the entry carries no type prefix: URL
                                    // label, " = ", the REST default values and "&". A WebI or
                                    // FullClient prompt under any other SDK type adds nothing.
                                    if (BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                                    {
                                        string rest_values = report_param.Prompt_DefaultValues_REST;
                                        component_parameter = component_parameter + report_param.Prompt_Label_URL + " = " + rest_values + "&";
                                    }
                                }
                                else if (modelType == BIModelType.CrystalReport)
                                {
                                    // Crystal entries take the form type "#_#" label " = " value
                                    // type " #-# " current values "&". Type T, label L, value type
                                    // V and current value C give "T#_#L = V #-# C&".
                                    var prompt_value_url = report_param.CrystalPrompt_CurrentValues;
                                    prompt_value_url = report_param.CrystalPromptValue_Type + " #-# " + prompt_value_url;
                                    component_parameter = component_parameter + report_param.CrystalPrompt_Type
                                                            + "#_#" + report_param.Prompt_Label
                                                            + " = " + prompt_value_url + "&";
                                }
                            }
                        }
                    }
                    // The stored string and the new entries are joined with "&", then one trailing
                    // "&" is removed. Stored "A=1" plus "B = 2&" gives "A=1&B = 2"; with nothing
                    // appended "A=1&" becomes "A=1"; an empty stored string gives "&B = 2", whose
                    // leading "&" the "&" split with RemoveEmptyEntries ignores.
                    fetchingParameters = fetchingParameters + "&" + component_parameter;
                    if (fetchingParameters.EndsWith("&"))
                    {
                        fetchingParameters = fetchingParameters.Substring(0, fetchingParameters.Length - 1);
                    }
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    // Cognos uses the path part before the first "--" as the report URL and passes
                    // "PDF" and the stored report id to the prompt call.
                    var originalParams = fetchingParameters.Split(list_of_params, StringSplitOptions.RemoveEmptyEntries);
                    var report_url = source_path.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    prompt_string = CognosServiceContext.Instance.GetReportPrompts(BIModel, report_url, "PDF", sap_report_id, Settings.TimeOut);
                    if (!string.IsNullOrEmpty(prompt_string))
                    {
                        var report_param_collection = XmlHelper.Deserialize<CognosPromptModelCollection>(prompt_string);
                        foreach (var report_param in report_param_collection)
                        {
                            var params_check = false;
                            foreach (var param in originalParams)
                            {
                                var param_check = param.Split(list_of_prompts, StringSplitOptions.RemoveEmptyEntries);
                                if (param_check.Length >= 1)
                                {
                                    // Cognos matches on the plain Prompt_Label, decoded and
                                    // upper-cased in the same containment test as the other
                                    // branches.
                                    if (HttpUtility.UrlDecode(param_check[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(report_param.Prompt_Label).ToUpper().Trim()))
                                    {
                                        params_check = true;
                                        break;
                                    }
                                }
                            }
                            if (!params_check && report.Is_New)
                            {
                                // The prompt model supplies the whole entry text; an empty result
                                // adds nothing for that prompt.
                                var prompt_items = report_param.GetPromptDisplayBoxString();

                                if (!string.IsNullOrEmpty(prompt_items))
                                {
                                    component_parameter = component_parameter + prompt_items + "&";
                                }
                            }
                        }
                    }
                    // Joined and trimmed in the same way as the Business Objects branch.
                    fetchingParameters = fetchingParameters + "&" + component_parameter;
                    if (fetchingParameters.EndsWith("&"))
                    {
                        fetchingParameters = fetchingParameters.Substring(0, fetchingParameters.Length - 1);
                    }
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                {
                    var originalParams = fetchingParameters.Split(list_of_params, StringSplitOptions.RemoveEmptyEntries);
                    // BI Publisher is queried with the full source path, without any "--" split.
                    prompt_string = BIPublisherServiceContext.Instance.GetReportPrompts(BIModel, source_path, Settings.TimeOut);
                    if (!string.IsNullOrEmpty(prompt_string))
                    {
                        var report_param_collection = XmlHelper.Deserialize<BIP_PromptModelCollection>(prompt_string);
                        foreach (var report_param in report_param_collection)
                        {
                            var params_check = false;
                            foreach (var param in originalParams)
                            {
                                var param_check = param.Split(list_of_prompts, StringSplitOptions.RemoveEmptyEntries);
                                if (param_check.Length >= 1)
                                {
                                    if (HttpUtility.UrlDecode(param_check[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(report_param.Prompt_Label).ToUpper().Trim()))
                                    {
                                        params_check = true;
                                        break;
                                    }
                                }
                            }
                            if (!params_check && report.Is_New)
                            {
                                // Every BI Publisher entry is label " = " prompt type "#_#" values
                                // "&". Box and unlisted types use the default value; CheckBox
                                // joins Prompt_Values with commas; DateRange uses "start,end". A
                                // DateRange prompt "Period" with start S and end E gives "Period =
                                // " + type + "#_#S,E&".
                                string prompt_values = report_param.Prompt_DefaultValue;

                                if (report_param.Prompt_Type == BIP_UIType.Box)
                                {
                                    component_parameter = component_parameter + report_param.Prompt_Label + " = " + report_param.Prompt_Type + "#_#" + prompt_values + "&";
                                }
                                else if (report_param.Prompt_Type == BIP_UIType.CheckBox)
                                {
                                    prompt_values = string.Join(",", report_param.Prompt_Values);
                                    component_parameter = component_parameter + report_param.Prompt_Label + " = " + report_param.Prompt_Type + "#_#" + prompt_values + "&";
                                }
                                else if (report_param.Prompt_Type == BIP_UIType.DateRange)
                                {
                                    prompt_values = report_param.Prompt_StartDate + "," + report_param.Prompt_EndDate;
                                    component_parameter = component_parameter + report_param.Prompt_Label + " = " + report_param.Prompt_Type + "#_#" + prompt_values + "&";
                                }
                                else
                                {
                                    component_parameter = component_parameter + report_param.Prompt_Label + " = " + report_param.Prompt_Type + "#_#" + prompt_values + "&";
                                }
                            }
                        }
                    }
                    // Joined and trimmed in the same way as the other prompt branches.
                    fetchingParameters = fetchingParameters + "&" + component_parameter;
                    if (fetchingParameters.EndsWith("&"))
                    {
                        fetchingParameters = fetchingParameters.Substring(0, fetchingParameters.Length - 1);
                    }

                }
                else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY && string.IsNullOrEmpty(fetchingParameters.Trim()))
                {
                    // MicroStrategy is handled only when the stored string is empty or whitespace;
                    // the XML from the service then replaces it wholesale, with no merging, and
                    // the dataset id comes back through the ref argument.
                    string dataset_id = string.Empty;
                    fetchingParameters = MicroStrategyServiceContext.Instance.GetMicroStrategyParametersXML(BIModel, false, sap_report_id, ref dataset_id);

                    // Writes the dataset id returned through ref to the log.
                    Logger4Net.Write(LogLevel.Error, dataset_id);
                }

                // The write-back goes through the application dispatcher because
                // CreateParameterCollection runs this method inside Task.Run; report_type again
                // picks the source or target property.
                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    if (report_type.ToUpper() == "SOURCE_REPORT")
                    {
                        report.Source_Parameters = fetchingParameters;
                    }
                    else if (report_type.ToUpper() == "TARGET_REPORT")
                    {
                        report.Target_Parameters = fetchingParameters;
                    }
                }));
            }
            catch (Exception ex)
            {
                // Any failure from a service, XML or index step lands here; since the write-back
                // is the last step, the report keeps its previous parameters.
                Logger4Net.WriteException(ex);
            }
        }
        #endregion
        /// <summary>
        /// This module executes the above module for creating the parameter collection 
        /// as an asynchronous process when the report is not being edited
        /// </summary>
        /// <param name="report">The data compare model</param>
        /// <param name="report_type">SOURCE_REPORT or TARGET_REPORT</param>
        /// <param name="is_edit">True when the report is being edited</param>
        public async void CreateParameterCollection(DataCompareModel report, string report_type, bool is_edit)
        {
            // With is_edit true the method does nothing: no busy indicator is shown and no
            // parameters are rebuilt.
            if (!is_edit)
            {
                // The indicator is set on the calling thread before the work moves to the thread
                // pool; the method is async void, so the caller resumes at the first await and
                // cannot wait for it.
                Is_BusyModel.SetBusyIndicator(true, "Creating Parameters Collection ...");

                // CreateParameterCollectionExecute catches and logs its own exceptions, so this
                // await completes and the indicator below is still cleared.
                await Task.Run(() =>
                {
                    CreateParameterCollectionExecute(report, report_type);
                });

                // The indicator is cleared through the dispatcher because the continuation after
                // the task may not run on the UI thread.
                await ApplicationDispatcher.Instance.InvokeAsync(new Action(() =>
                {
                    Is_BusyModel.SetBusyIndicator(false, "");
                }));
            }
        }



        /// <summary>
        /// This module handles the return from another screen.
        /// Steps:
        /// 1. Collect all the non-empty params in query string
        /// 2. For the RLS screen, set the selected security model and refresh the security model collection
        /// 3. Read the test case and test suite ids
        /// 4. Fill the parameter collection and the target parameters
        /// 5. After the RLS screen, navigate back to the target tab
        /// </summary>
        /// <param name="item"></param>
        public async void NavigationAction(object item)
        {
            // Every failure in the handling below is logged, and navigation and state changes stop
            // at that point.
            try
            {
                // The step bar's navigation command hands over the name of the view to show, as the
                // source report step does.
                if (item is string view_name)
                {
                    // A string argument is treated only as a view name; the query-string handling
                    // below is skipped.
                    Navigate(view_name);
                    return;
                }
                // Another screen (the RLS screen) returns here with its query string.
                var screen_params = item as IDictionary<string, string>;
                if (screen_params != null)
                {
                    var workspace_id = string.Empty;
                    var workflow_id = string.Empty;

                    // Only keys with non-empty values are copied, so each ContainsKey check below
                    // also means a usable value is present.
                    var query_string = new Dictionary<string, string>();
                    foreach (var param in screen_params)
                    {
                        if (!string.IsNullOrEmpty(param.Value))
                        {
                            query_string.Add(param.Key, param.Value);
                        }
                    }

                    if (query_string.ContainsKey(QueryStringParams.Component_Id))
                    {
                        // Only for component "8" is the security model rebuilt from the returned
                        // values.
                        if (query_string["component_id"] == "8")
                        {
                            // The selected model is read only when its key was kept as
                            // non-empty.
                            if (query_string.ContainsKey(QueryStringParams.RLS_SelectedModel))
                            {
                                // GetUninitializedObject creates the model without running any
                                // constructor or field initializers, so every field starts at its
                                // default; the chained assignment makes Settings and the view
                                // model share this one instance.
                                Settings.Target_Selected_SecurityModel = Target_Selected_SecurityModel = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(RLS_PowerBI_Model)) as RLS_PowerBI_Model;
                                Target_Selected_SecurityModel.TableName = query_string[QueryStringParams.RLS_SelectedModel];
                                // The model list is optional; without it the selected model keeps
                                // only its TableName and the collection below ends up empty.
                                string strModelListFromRLSWindow = query_string.ContainsKey(QueryStringParams.RLS_ModelList) ? query_string[QueryStringParams.RLS_ModelList] : null;
                                List<RLS_PowerBI_Model> rlsmodelList = null;
                                if (strModelListFromRLSWindow != null)
                                {
                                    // The list text is split on ";" and each part is parsed by
                                    // CreateRLSModelObjectFromString, with null results dropped:
                                    // "A;B" gives up to two models.
                                    rlsmodelList = strModelListFromRLSWindow.Split(';').Select(x => CreateRLSModelObjectFromString(x)).Where(x => x != null).ToList();
                                    // Id and Partition are copied from the first parsed model
                                    // whose TableName equals the selected one; with no match both
                                    // keep their default values.
                                    var temp = rlsmodelList.Where(x => x.TableName == Target_Selected_SecurityModel.TableName);
                                    if (temp != null && temp.Count() > 0)
                                    {
                                        Target_Selected_SecurityModel.Id = temp.First().Id;
                                        Target_Selected_SecurityModel.Partition = temp.First().Partition;
                                    }

                                }

                                // The collection is cleared even when no list came back, so it is
                                // left empty in that case before the change is announced.
                                SecurityPowerbiCollection.Clear();
                                if (rlsmodelList != null && rlsmodelList.Count > 0)
                                {
                                    SecurityPowerbiCollection.AddRange(rlsmodelList);
                                }

                                OnPropertyChanged(() => SecurityPowerbiCollection);
                            }

                        }

                    }

                    if (query_string.ContainsKey(QueryStringParams.TestCaseId))
                    {
                        if (!string.IsNullOrEmpty(query_string[QueryStringParams.TestCaseId]))
                        {
                            workflow_id = query_string[QueryStringParams.TestCaseId];
                        }
                    }
                    if (query_string.ContainsKey(QueryStringParams.TestSuiteId))
                    {
                        if (!string.IsNullOrEmpty(query_string[QueryStringParams.TestSuiteId]))
                        {
                            workspace_id = query_string[QueryStringParams.TestSuiteId];
                        }
                    }

                    if (query_string.ContainsKey(QueryStringParams.ParametersCollection))
                    {
                        if (!string.IsNullOrEmpty(query_string[QueryStringParams.ParametersCollection]))
                        {
                            // The returned XML is split two ways: each Required parameter becomes
                            // a Param_Collection row, and each Selected one adds "Text=Value&" to
                            // the string. With A required and selected and B only selected,
                            // Param_Collection holds A and Target_Parameters becomes "A=a&B=b&",
                            // its trailing "&" kept.
                            Param_Collection.Clear();
                            StringBuilder value_collection = new StringBuilder();
                            var param_values = query_string[QueryStringParams.ParametersCollection];
                            var param_collection = XmlHelper.Deserialize<Parameter_Collection_ModelCollection>(param_values);
                            foreach (var param in param_collection)
                            {
                                if (param.Required)
                                {
                                    Param_Collection.Add(new Parameter_Collection_Values { Parameter_Name = param.Text, Parameter_Value = param.Value });
                                }
                                if (param.Selected)
                                {
                                    value_collection.Append(param.Text + "=" + param.Value + "&");
                                }
                            }
                            // Target_Parameters is set only when at least one parameter was
                            // Required; otherwise it is emptied even if some parameters were
                            // Selected.
                            if (Param_Collection.Count > 0)
                            {
                                Target_Parameters = value_collection.ToString();
                            }
                            else
                            {
                                Target_Parameters = string.Empty;
                            }
                            OnPropertyChanged(() => Param_Collection);
                        }
                    }
                }

                // After returning from the RLS screen (component "8") the target step is shown again.
                if (screen_params != null && screen_params.TryGetValue(QueryStringParams.Component_Id, out var component_id) && component_id == "8")
                {
                    // Setting NavigateToName on the step mapping moves the step bar back to the
                    // report B step.
                    CurrentStep_Mapping.NavigateToName = "REPORT B";
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// This method is used to validate the UI object in target port 
        /// To check whether the Target name, Target path, Target query, Target testcase or Target component is empty,
        /// If any of the above condition is true then return the error messages.
        /// </summary>
        /// <returns></returns>
        private string Validate_Details()
        {
            // Collects one line per missing item; an empty result means the target is complete,
            // and compare types other than the three below always pass.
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
                if (SelectedTestCase == null)
                {
                    sb.AppendLine("Please Choose Target Test Case");
                }
                else
                {
                    // The selected node is cast to ETLTestCaseModel to read IsVerified; an
                    // unverified test case is reported even when a component is chosen.
                    if (!((ETLTestCaseModel)SelectedTestCase).IsVerified)
                    {
                        sb.AppendLine("Target Test Case is not verified.");
                    }
                }

                if (SelectedComponent == null)
                {
                    sb.AppendLine("Please Choose Target Test Case Component.");
                }
            }
            // Trim drops the line break AppendLine adds after the last message, so one message
            // comes back without a trailing newline.
            return sb.ToString().Trim();
        }
        /// <summary>
        /// This method is used to validate that the target has correct values:
        /// Target name, Target path, Target query, Target testcase or Target component
        /// If any of them is missing then return the error messages
        /// </summary>
        /// <returns></returns>
        private string Validate_DetailsTarget()
        {
            // Runs the same checks for the same compare types and returns the same messages as
            // Validate_Details.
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
                if (SelectedTestCase == null)
                {
                    sb.AppendLine("Please Choose Target Test Case");
                }
                else
                {
                    if (!((ETLTestCaseModel)SelectedTestCase).IsVerified)
                    {
                        sb.AppendLine("Target Test Case is not verified.");
                    }
                }


                if (SelectedComponent == null)
                {
                    sb.AppendLine("Please Choose Target Test Case Component.");
                }
            }
            // Returns an empty string when nothing is missing; the trailing newline is trimmed
            // away.
            return sb.ToString().Trim();
        }
        /// <summary>
        /// This method is for loading the ETL information of the source or target.
        /// Steps: 
        /// 1. current area set to busy
        /// 2. In advanced UI mode, validate the ETL test data of each detail
        /// 3. Load the interval data of the details from the metadata tables
        /// 4. Load the ETL connection mappings
        /// 5. Load the test data folders into the work schema list
        /// </summary>
        /// <param name="dc_model"></param>
        /// <param name="report_type"></param>
        /// <returns></returns>
        #region CreateMainSourceAndTarget
        private async Task CreateMainSourceAndTarget(DataCompareModel dc_model, DataCompareModelType report_type)
        {
            // The busy indicator wraps the whole task; each side catches and logs its own
            // exceptions, so the indicator is cleared after the await even when loading fails part
            // way.
            Is_BusyModel.SetBusyIndicator(true, "Loading Reports Information ...");
            await Task.Run(() =>
            {
                // Only the AdvancedUI mode loads anything; in any other mode the task returns at
                // once.
                if (dc_model.DC_Mode == DataCompareModes.AdvancedUI)
                {


                    // Exactly one side runs per call, chosen by report_type; OnViewModelLoaded
                    // passes TargetReport.
                    if (report_type == DataCompareModelType.SourceReport)
                    {
                        try
                        {
                            // The per-connection dictionary is replaced, and the mapping list is
                            // created when missing and then emptied, so no entries from an earlier
                            // load survive.
                            dc_model.Source_DB_Mappings = new Dictionary<string, List<MappingModel>>();
                            if (dc_model.Source_DB_Mapping == null)
                            {
                                dc_model.Source_DB_Mapping = new List<MappingModel>();
                            }
                            dc_model.Source_DB_Mapping.Clear();


                            int vi = 0;
                            int detailIndex = 0;
                            var vis = new ConcurrentBag<int>();
                            var wss = new ConcurrentBag<int>();
                            var wss_id = 0;
                            bool isviewinterval = false;
                            string vi_s = "";
                            string wf_s = "";
                            string wft_s = "";
                            string v_s = "";
                            // For each detail the ETL test data is validated, and each detail with
                            // interval data adds one numbered OR term per column: details 0 and 2
                            // give "testsuite_id = :testsuite_id0 or testsuite_id = :testsuite_id2
                            // or ".
                            foreach (var item in dc_model.Details)
                            {
                                if (item.Access_Source_Details != null)
                                    item.Access_Source_Details.ValidateETLTestData(dc_model.Source_DataBase_Type, dc_model.Source_BICONN_ID.BI_Type, dc_model.Source_DBCONN_ID, Settings.TimeOut);

                                if (item.Interval_Details != null && item.Interval_Details.Interval_Data != null && item.Interval_Details.Interval_Data.Count > 0)
                                {
                                    isviewinterval = true;

                                    int currentInt = detailIndex;
                                    vi_s += "testsuite_id = :testsuite_id" + currentInt + " or ";
                                    wf_s += "testcase_id = :testcase_id" + currentInt + " or ";
                                    wft_s += "workflow_id = :workflow_id" + currentInt + " or ";
                                    v_s += "view_id = :view_id" + currentInt + " or ";
                                    // vis records placeholder numbers, which are also used as
                                    // indexes into Details. Each entry is the position of its
                                    // detail in Details.
                                    vis.Add(currentInt);
                                }
                                if (item.Access_Source_Details != null)
                                {
                                    var workflow_detail = item.Access_Source_Details;
                                    if (workflow_detail.TestSuiteId > 0)
                                    {
                                        wss_id = workflow_detail.TestDataFolderId;
                                    }
                                }
                                // detailIndex advances for every detail, including skipped ones,
                                // so each number in the query equals that detail's position in
                                // Details.
                                detailIndex++;
                            }

                            // The metadata query runs on a second task, which this thread then
                            // blocks on with Wait, so the steps below see its results.
                            var task_vi_s = Task.Factory.StartNew(() =>
                            {
                                if (isviewinterval == true)
                                {
                                    DataTable dtTestSuiteProjects = ETLMetaxService.Instance.GetETLProjects(dc_model.Source_BICONN_ID, "metax.") as DataTable;
                                    if (dtTestSuiteProjects != null && dtTestSuiteProjects.Rows != null && dtTestSuiteProjects.Rows.Count > 0)
                                    {
                                        // Substring(0, Length - 4) removes the final " or " from
                                        // each OR list. The two IN lists are the RepositoryId and
                                        // CompanyId columns of the projects table joined with
                                        // commas, so ids 3 and 5 give "in (3,5)".
                                        var query = " select distinct t.testsuite_id,t.testcase_id,v.view_id,t.workflow_id,v.component_name,w.mapping_id,t.testsuite_name,t.testcase_name from " +
                                            "selvivik_metax.dg_testsuite t, selvivik_metax.dg_testcase w, selvivik_metax.dg_component v " +
                                            " where t.testsuite_id in (" + string.Join(",", dtTestSuiteProjects.AsEnumerable().Select(r => r.Field<int>("RepositoryId")).Select(r => r.ToString()).ToArray()) + ") AND " +
                                            vi_s.Substring(0, vi_s.Length - 4) + " and " +
                                            "t.testsuite_id = w.testsuite_id " +
                                            " and w." + wf_s.Substring(0, wf_s.Length - 4) + " and " +
                                            " w.testcase_id= v.testcase_id and v." + v_s.Substring(0, v_s.Length - 4) + " and " +
                                            " t.company_id in (" + string.Join(",", dtTestSuiteProjects.AsEnumerable().Select(r => r.Field<int>("CompanyId")).Select(r => r.ToString()).ToArray()) + ") ";


                                        var dt = ETLMetaxService.Instance.GetEtlDataTable(dc_model.Source_DBCONN_ID, query, dc_model.Source_BICONN_ID, "metax.");


                                        if (dt != null)
                                        {
                                            foreach (DataRow dr in dt.Rows)
                                            {

                                                // Only the first row is read here, for its test
                                                // suite id and name, and the loop breaks after
                                                // adding it.
                                                var ws_lbl = new MappingModel
                                                {
                                                    Key = Convert.ToString(dr["TESTSUITE_ID"]),
                                                    Value = Convert.ToString(dr["TESTSUITE_NAME"])
                                                };
                                                dc_model.Source_DB_Mapping.Add(ws_lbl);
                                                break;
                                            }

                                            // The interval data of each recorded detail is emptied
                                            // before the rows below refill it.
                                            foreach (var id in vis)
                                            { dc_model.Details[id].Interval_Details.Interval_Data.Clear(); }

                                            // Rows with mapping id "1" add a TESTCASE_ID key and
                                            // rows with "2" a WORKFLOW_ID key, each labelled "test
                                            // case name   -->   component name"; rows with other
                                            // ids add nothing, and vi advances for every row.
                                            foreach (DataRow dr in dt.Rows)
                                            {
                                                string val = Convert.ToString(dr["MAPPING_ID"]);
                                                if (val == "1")
                                                {
                                                    if (dc_model.Details[vi - 1].Interval_Details.Interval_Data == null)
                                                    {
                                                        dc_model.Details[vi - 1].Interval_Details.Interval_Data = new List<MappingModel>();
                                                    }
                                                    dc_model.Details[vi - 1].Interval_Details.Interval_Data.Add(new MappingModel { Key = Convert.ToString(dr["TESTCASE_ID"]), Value = dr["TESTCASE_NAME"] + "   -->   " + dr["COMPONENT_NAME"] });
                                                }
                                                else if (val == "2")
                                                {
                                                    if (dc_model.Details[vi - 1].Interval_Details.Interval_Data == null)
                                                        dc_model.Details[vi - 1].Interval_Details.Interval_Data = new List<MappingModel>();
                                                    dc_model.Details[vi - 1].Interval_Details.Interval_Data.Add(new MappingModel { Key = Convert.ToString(dr["WORKFLOW_ID"]), Value = dr["TESTCASE_NAME"] + "   -->   " + dr["COMPONENT_NAME"] });
                                                }
                                                vi++;
                                            }
                                        }
                                    }
                                }

                            });
                            task_vi_s.Wait();

                            bool isstreaming = false;

                            if (!isstreaming)
                            {
                                // The list is emptied again here, so it ends up holding only the
                                // connection entries filled below, not the suite entry added from
                                // the query.
                                dc_model.Source_DB_Mapping.Clear();
                                Tuple<bool, string, string> t = null;

                                if (!SelvivikViewModelBase.isBulkExec)
                                {
                                    // Outside bulk execution the connection details are fetched
                                    // once; an earlier list stored in the step parameters is
                                    // cleared and the parameter is replaced with the returned
                                    // Item2 string.
                                    t = ETLService.Instance.GetConnectionDBButch(dc_model.Source_DBCONN_ID);
                                    var temp = CurrentStep_Mapping.Parameters.GetParameterValue(ContextConstantNames.Source_etl_connections);
                                    if (temp != null)
                                    {
                                        var source_etl_connections = temp as List<MappingModel>;
                                        if (source_etl_connections != null)
                                        {
                                            source_etl_connections.Clear();
                                        }
                                    }

                                    CurrentStep_Mapping.Parameters.SetParameterValue(ContextConstantNames.Source_etl_connections, t.Item2);
                                }


                                if ((SelvivikViewModelBase.isBulkExec))
                                {
                                    // In bulk execution the cached list for this connection id is
                                    // taken; a failed TryGetValue sets the field to null, and it
                                    // is then replaced by a single "-- No ETl Connections --"
                                    // entry with key "0".
                                    bool result = SelvivikViewModelBase.SourceEtlmapping.TryGetValue(dc_model.Source_DBCONN_ID.Id, out dc_model.Source_DB_Mapping);

                                    if (!result)
                                    {
                                        List<MappingModel> dcmodel = new List<MappingModel>();
                                        {
                                            MappingModel eTLconnmapping = new MappingModel();
                                            eTLconnmapping.Key = "0";
                                            eTLconnmapping.Value = "-- No ETl Connections --";

                                            dcmodel.Add(eTLconnmapping);
                                        }

                                        dc_model.Source_DB_Mapping = dcmodel;

                                    }

                                }
                                else if (SelvivikViewModelBase.isBulkExec == false)
                                {

                                    // Connections are added only when the fetch reports success
                                    // and its XML deserializes to a non-empty list; either failure
                                    // shows a warning and leaves the list empty.
                                    if (t != null && t.Item1)
                                    {
                                        string conn_mapping = t.Item2;
                                        List<MappingModel> connections = Selvivik.Common.Helper.XmlHelper.Deserialize<List<MappingModel>>(conn_mapping);
                                        if (connections != null && connections.Count > 0)
                                        {
                                            dc_model.Source_DB_Mapping.AddRange(connections);
                                        }
                                        else
                                        {
                                            MessageBox.Show("Unable to retrieve ETL connection(s) from Test Suite:- " + dc_model.Source_TestSuiteName + ", Check services ", Constants.Consoleapplicationname,
                                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                                        }
                                    }
                                    else
                                    {
                                        MessageBox.Show("Unable to retrieve ETL connection(s) from Test Suite:-" + dc_model.Source_TestSuiteName + " and/or connections not found in source workspace ", Constants.Consoleapplicationname,
                                                MessageBoxButton.OK, MessageBoxImage.Warning);
                                    }
                                }
                            }

                            // The folder ids are joined with commas into the IN list; a non-null
                            // result replaces Source_WorkSchema_List with one key/value entry per
                            // row.
                            string query1 = "select o.testdata_folder_id,GetProject(o.testdata_folder_id) as testdata_folder_name  from  selvivik_metax.dg_testdata_folder o where  testdata_folder_id in (" + string.Join(",", wss.ToArray()) + ") order by folder_name ";
                            DataTable dt1 = ETLMetaxService.Instance.GetEtlDataTable(dc_model.Source_DBCONN_ID, query1, dc_model.Source_BICONN_ID, Constants.MetaXtable_prefix);

                            if (dt1 != null)
                            {
                                dc_model.Source_WorkSchema_List = new List<MappingModel>();
                                foreach (DataRow dr in dt1.Rows)
                                {
                                    var ws_lbl = new MappingModel();

                                    ws_lbl.Key = Convert.ToString(dr["TESTDATA_FOLDER_ID"]);
                                    ws_lbl.Value = Convert.ToString(dr["TESTDATA_FOLDER_NAME"]);

                                    dc_model.Source_WorkSchema_List.Add(ws_lbl);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                    }
                    if (report_type == DataCompareModelType.TargetReport)
                    {
                        try
                        {
                            // The target side follows the same steps as the source side, with
                            // these differences: it reads the "selvivik_metax." prefix, it checks
                            // for a null connection, and it fills the model through
                            // FillTargetDBModelAction.
                            dc_model.Target_DB_Mappings = new Dictionary<string, List<MappingModel>>();
                            // An existing target list is emptied at once; a missing one is created
                            // further down, before the second clear.
                            if (dc_model.Target_DB_Mapping != null)
                            {
                                dc_model.Target_DB_Mapping.Clear();
                            }

                            if (SelvivikViewModelBase.isBulkExec == false)
                            {
                                // t starts as (true, null, null), so for a Db_To_Db plan or a
                                // missing target connection the step parameter is set to null and
                                // the fill below runs with a null string.
                                Tuple<bool, string, string> t = new Tuple<bool, string, string>(true, null, null);
                                if (!SelvivikViewModelBase.isBulkExec)
                                {
                                    if (dc_model.Target_Test_Plan.Compare_Type != DataCompareTypes.Db_To_Db && dc_model.Target_DBCONN_ID != null)
                                    {
                                        t = ETLService.Instance.GetConnectionDBButch(dc_model.Target_DBCONN_ID);
                                    }

                                    var temp = CurrentStep_Mapping.Parameters.GetParameterValue(ContextConstantNames.Target_etl_connections);
                                    if (temp != null)
                                    {
                                        var target_etl_connections = temp as List<MappingModel>;
                                        if (target_etl_connections != null)
                                        {
                                            target_etl_connections.Clear();
                                        }
                                    }
                                    // The target_etl_connections parameter now holds the
                                    // connection XML string, or null, instead of the old list.
                                    CurrentStep_Mapping.Parameters.SetParameterValue(ContextConstantNames.Target_etl_connections, t.Item2);
                                }

                                // A missing target mapping list is created here before it is
                                // cleared, as on the source side.
                                if (dc_model.Target_DB_Mapping == null)
                                {
                                    dc_model.Target_DB_Mapping = new List<MappingModel>();
                                }
                                dc_model.Target_DB_Mapping.Clear();


                                // The target work schema decides below between the warning dialog
                                // and filling the target model.
                                string _BIMetaCollection = dc_model.Target_WorkSchema;
                                // Declared beside the folder query below, which reads it; as on the source side, nothing fills it.
                                var wss = new ConcurrentBag<int>();
                                {
                                    int vi = 0;
                                    int detailIndex = 0;
                                    var vis = new ConcurrentBag<int>();
                                    var wss_id = 0;
                                    bool isviewinterval = false;
                                    string vi_s = "";
                                    string wf_s = "";
                                    string wft_s = "";
                                    string v_s = "";
                                    // Same per-detail loop as the source side: target details are
                                    // validated and numbered OR terms are built for details with
                                    // interval data.
                                    foreach (var item in dc_model.Details)
                                    {
                                        if (item.Target_Details != null)
                                            item.Target_Details.ValidateETLTestData(dc_model.Target_DataBase_Type, dc_model.Target_BICONN_ID.BI_Type, dc_model.Target_DBCONN_ID, Settings.TimeOut);


                                        if (item.Interval_Details != null && item.Interval_Details.Interval_Data != null && item.Interval_Details.Interval_Data.Count > 0)
                                        {
                                            isviewinterval = true;

                                            int currentInt = detailIndex;
                                            vi_s += "testsuite_id = :testsuite_id" + currentInt + " or ";
                                            wf_s += "testcase_id = :testcase_id" + currentInt + " or ";
                                            wft_s += "workflow_id = :workflow_id" + currentInt + " or ";
                                            v_s += "view_id = :view_id" + currentInt + " or ";
                                            vis.Add(currentInt);
                                        }

                                        if (item.Target_Details != null)
                                        {
                                            var workflow_detail = item.Target_Details;

                                            if (workflow_detail.TestSuiteId > 0)
                                            {
                                                wss_id = workflow_detail.TestDataFolderId;
                                            }
                                        }
                                        detailIndex++;
                                    }

                                    var task_vi_t = Task.Factory.StartNew(() =>
                                    {
                                        {
                                            if (isviewinterval == true)
                                            {
                                                // The target side passes "selvivik_metax." as the
                                                // table prefix to both the project lookup and the
                                                // data query.
                                                DataTable dtTestSuiteProjects = ETLMetaxService.Instance.GetETLProjects(dc_model.Target_BICONN_ID, "selvivik_metax.") as DataTable;

                                                if (dtTestSuiteProjects != null && dtTestSuiteProjects.Rows != null && dtTestSuiteProjects.Rows.Count > 0)
                                                {
                                                    var query = " select distinct t.testsuite_id,t.testcase_id,v.view_id,t.workflow_id,v.component_name,w.mapping_id,t.testsuite_name,t.testcase_name from " +
                                                        "selvivik_metax.dg_testsuite t, selvivik_metax.dg_testcase w, selvivik_metax.dg_component v " +
                                                        " where t.testsuite_id in (" + string.Join(",", dtTestSuiteProjects.AsEnumerable().Select(r => r.Field<int>("RepositoryId")).Select(r => r.ToString()).ToArray()) + ") AND " +
                                                        vi_s.Substring(0, vi_s.Length - 4) + " and " +
                                                        "t.testsuite_id = w.testsuite_id " +
                                                        " and w." + wf_s.Substring(0, wf_s.Length - 4) + " and " +
                                                        " w.testcase_id = v.testcase_id and v." + v_s.Substring(0, v_s.Length - 4) + " and " +
                                                        " t.company_id in (" + string.Join(",", dtTestSuiteProjects.AsEnumerable().Select(r => r.Field<int>("CompanyId")).Select(r => r.ToString()).ToArray()) + ") ";

                                                    var dt = ETLMetaxService.Instance.GetEtlDataTable(dc_model.Target_DBCONN_ID, query, dc_model.Target_BICONN_ID, "selvivik_metax.");

                                                    if (dt != null)
                                                    {
                                                        foreach (DataRow dr in dt.Rows)
                                                        {
                                                            var ws_lbl = new MappingModel();

                                                            ws_lbl.Key = Convert.ToString(dr["TESTSUITE_ID"]);
                                                            ws_lbl.Value = Convert.ToString(dr["TESTSUITE_NAME"]);
                                                            dc_model.Target_DB_Mapping.Add(ws_lbl);
                                                            break;
                                                        }
                                                        foreach (var id in vis)
                                                        {
                                                            dc_model.Details[id].Interval_Details.Interval_Data.Clear();
                                                        }


                                                        foreach (DataRow dr in dt.Rows)
                                                        {
                                                            string val = Convert.ToString(dr["MAPPING_ID"]);
                                                            if (val == "1")
                                                            {
                                                                if (dc_model.Details[vi - 1].Interval_Details.Interval_Data == null)
                                                                    dc_model.Details[vi - 1].Interval_Details.Interval_Data = new List<MappingModel>();
                                                                dc_model.Details[vi - 1].Interval_Details.Interval_Data.Add(new MappingModel { Key = Convert.ToString(dr["TESTCASE_ID"]), Value = dr["TESTCASE_NAME"] + "   -->   " + dr["COMPONENT_NAME"] });
                                                            }
                                                            else if (val == "2")
                                                            {
                                                                if (dc_model.Details[vi - 1].Interval_Details.Interval_Data == null)
                                                                    dc_model.Details[vi - 1].Interval_Details.Interval_Data = new List<MappingModel>();
                                                                dc_model.Details[vi - 1].Interval_Details.Interval_Data.Add(new MappingModel { Key = Convert.ToString(dr["WORKFLOW_ID"]), Value = dr["TESTCASE_NAME"] + "   -->   " + dr["COMPONENT_NAME"] });
                                                            }
                                                            vi++;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    });
                                    task_vi_t.Wait();

                                    // An empty target work schema shows the warning; otherwise the
                                    // model is filled from the connection XML when the plan is not
                                    // Db_To_Db and the fetch succeeded.
                                    if (string.IsNullOrEmpty(_BIMetaCollection))
                                    {
                                        MessageBox.Show("Unable to retrieve ETL connection(s) from Test Suite:- " + dc_model.Target_TestSuiteName + ", Check services ", Constants.Consoleapplicationname,
                                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                                    }
                                    else
                                    {
                                        if (dc_model.Target_Test_Plan.Compare_Type != DataCompareTypes.Db_To_Db && t != null && t.Item1)
                                        {
                                            DataCompareParams.FillTargetDBModelAction(t.Item2, dc_model);
                                        }

                                    }
                                    // Logs the target connection type, the target name and the
                                    // names of the loaded connections joined with commas.
                                    SelvivikViewModelBase.ThrowHelpOutput(string.Concat("Loaded Connections:-ConnectionType:-", dc_model.Target_DataBase_Type, "        ConnectionName:-", dc_model.Target_Name, "       Connecitons List:-", string.Join(",", dc_model.Target_DB_Mapping.Select(m => m.Value))), LogLevel.Info);
                                }
                                bool isstreaming = false;

                                if (!isstreaming)
                                {

                                    if (dc_model.Target_Test_Plan.Compare_Type != DataCompareTypes.Db_To_Db && t != null && t.Item1)
                                    {
                                        DataCompareParams.FillTargetDBModelAction(t.Item2, dc_model);
                                    }

                                }

                                // Builds the folder query the same way as the source side; a
                                // non-null result replaces Target_WorkSchema_List.
                                string query1 = "select o.testdata_folder_id,GetProject(o.testdata_folder_id) as testdata_folder_name  from  selvivik_metax.dg_testdata_folder o where  testdata_folder_id in (" + string.Join(",", wss.ToArray()) + ") order by folder_name ";


                                DataTable dt1 = ETLMetaxService.Instance.GetEtlDataTable(dc_model.Target_DBCONN_ID, query1, dc_model.Target_BICONN_ID, Constants.MetaXtable_prefix);

                                if (dt1 != null)
                                {
                                    dc_model.Target_WorkSchema_List = new List<MappingModel>();
                                    foreach (DataRow dr in dt1.Rows)
                                    {
                                        var ws_lbl = new MappingModel();

                                        ws_lbl.Key = Convert.ToString(dr["TESTDATA_FOLDER_ID"]);
                                        ws_lbl.Value = Convert.ToString(dr["TESTDATA_FOLDER_NAME"]);

                                        dc_model.Target_WorkSchema_List.Add(ws_lbl);
                                    }
                                }
                            }

                            else if (SelvivikViewModelBase.isBulkExec == true)
                            {

                                dc_model.Target_DB_Mappings.TryGetValue(dc_model.Target_DBCONN_Id, out dc_model.Target_DB_Mapping);
                                CurrentStep_Mapping.Parameters.SetParameterValue(ContextConstantNames.Target_etl_connections, dc_model.Target_DB_Mapping);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                    }
                }
            });
            // The indicator is cleared on the caller's context once the task has finished,
            // whichever side ran.
            Is_BusyModel.SetBusyIndicator(false, "");
        }
        #endregion

        /// <summary>
        /// This Method reads the parameters of the CurrentStep_Mapping Model into the view model.
        /// Steps: 
        /// 1. Read the test plan
        /// 2. If the settings parameter is set, load the settings and the RLS values
        /// (security model collection, apply RLS, user and roles and the selected security model),
        /// otherwise store the current settings as parameter
        /// 3. Read the BI connections, the DB connection and the data compare model and
        /// update the connections of the data compare model
        /// 4. Initialize the data, read the ETL data and change the connections tree
        /// </summary>
        public void RefreshModelLoaded()
        {
            Test_Plan = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
            Test_Plan = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
            try
            {
                // A stored settings value is loaded from its string form; without one, the current
                // Settings object is stored so that later visits find it.
                var settingValue = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.Settings);
                if (settingValue != null)
                {
                    Settings.LoadSettings(settingValue.ToString());
                    try
                    {
                        // The security model collection is taken from the shared TreeModelData
                        // instance before the saved selection is matched against it.
                        SecurityPowerbiCollection = TreeModelData.Instance.SecurityPowerbiCollection;

                        if (Settings.Target_Apply_RLS)
                        {
                            Target_Apply_RLS = true;
                        }
                        else
                        {
                            Target_Apply_RLS = false;
                        }

                        // The user and roles are copied into a new object; the saved security
                        // model is looked up by Id only when that Id is above zero, and no match
                        // gives null.
                        if (Settings.Target_UserandRoles != null)
                        {
                            Target_UserandRoles = new UserandRoles();
                            Target_UserandRoles.UserName = Settings.Target_UserandRoles.UserName;
                            Target_UserandRoles.Roles = Settings.Target_UserandRoles.Roles;

                            if (Settings.Target_Selected_SecurityModel != null && Settings.Target_Selected_SecurityModel.Id > 0)
                            {
                                Target_Selected_SecurityModel = SecurityPowerbiCollection.Where(p => p.Id.Equals(Settings.Target_Selected_SecurityModel.Id)).FirstOrDefault();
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
            // The connections are read with "as", so a missing or mistyped parameter gives null. A
            // missing data compare model makes the next line throw, and OnViewModelLoaded logs it
            // and stops loading.
            BIModel_One = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_One) as BIModel;
            BIModel_Two = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_Two) as BIModel;
            DBModel = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.SelectedDBConnection) as DBModel;
            DataCompare_Model = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.DataCompareModel) as DataCompareModel;

            DataCompare_Model.BICONN_ID_ONE = BIModel_One;
            DataCompare_Model.BICONN_ID_TWO = BIModel_Two;
            DataCompare_Model.DBCONN_ID_TWO = DBModel;
            OnPropertyChanged(() => DataCompare_Model);

            // Data is initialized first, then the ETL collections are taken from the parameters,
            // then the connections tree is changed, which relies on the model and connections set
            // above.
            InitializeData();
            GetETLDataFromParameters();
            Change_Connections_Tree();

        }

        /// <summary>
        /// This Method is for getting the ETL test suite Collection and the work schema Collection from the Parameter Collection and 
        /// assigning them to the ViewModel
        /// </summary>
        private void GetETLDataFromParameters()
        {
            // Only ReportToETL plans read these collections; the casts are direct, so a stored
            // value of another type throws instead of being ignored.
            if (Test_Plan.Compare_Type == DataCompareTypes.ReportToETL)
            {

                var etlTestCaseValue = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.ETLTestCaseCollection);
                if (etlTestCaseValue != null)
                {
                    TestSuiteCollection = (ObservableCollection<IETLTestCaseModel>)etlTestCaseValue;
                }
                var etlWorkschemaValue = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.ETLWorkschemaCollection);
                if (etlWorkschemaValue != null)
                {
                    EtlWorkschemaCollection = (List<DBModel>)etlWorkschemaValue;
                }
            }
        }
        #region OnViewModelLoaded
        /// <summary>
        /// This method is used to initialize the target port screen 
        /// Steps:
        /// 1. Change the busy indicator to "Loading..."
        /// 2. If the test plan is ETL_To_Report, load the ETL sessions, mappings and test suites
        /// and map the test suites to the work schemas, flagging any mismatch
        /// 3. Add the selected security model to the security model collection
        /// 4. Load the target ETL information
        /// 5. Load the ETL connection data for the target test plan
        /// </summary>

        public async void OnViewModelLoaded()
        {
            // A first visit reads the plan, connections and test case from the step parameters as a later one does.
            if (CurrentStep_Mapping == null || CurrentStep_Mapping.Parameters == null) return;
            // A failure while reading the parameters is logged, and loading stops before the busy
            // indicator is shown.
            try { RefreshModelLoaded(); } catch (Exception ex) { Logger4Net.WriteException(ex); return; }
            Is_BusyModel.SetBusyIndicator(true, "Loading...");
            Is_BusyModel.SetBusyIndicator(true, "Loading...");
            if (Test_Plan.Compare_Type == DataCompareTypes.ReportToETL)
            {

                // Sessions and mappings are loaded before the test suites of the first BI
                // connection. An "as" cast that fails sets null, which the TestSuiteCollection
                // getter turns into a new empty collection.
                await Task.Run(() =>
                {
                    ETLService.Instance.GetEtlSessionsAndMappings();
                    TestSuiteCollection = ETLService.Instance.LoadEtlTestSuite(DataCompare_Model.BICONN_ID_ONE) as ObservableCollection<IETLTestCaseModel>;
                    var workschemaValue = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.ETLWorkschemaCollection);
                    if (workschemaValue != null)
                    {
                        var workschemaCollection = workschemaValue as List<TreeModel>;
                        if (TestSuiteCollection != null && workschemaCollection != null)
                        {
                            // The mismatch flag is the negation of the mapping result and is
                            // copied from the plan to the step.
                            var result = ETLMetaxService.Instance.MapETLTestSuiteToWorkSchema(TestSuiteCollection, workschemaCollection);
                            Test_Plan.Is_DataComparePort_Info_Mismatch = !result;
                            CurrentStep_Mapping.Is_DataComparePort_Info_Mismatch = Test_Plan.Is_DataComparePort_Info_Mismatch;
                        }
                    }

                });
            }
            // The selected security model, for example one restored from the RLS screen, is added
            // when no entry has the same TableName, so it stays selectable.
            if (Target_Selected_SecurityModel != null && !string.IsNullOrEmpty(Target_Selected_SecurityModel.TableName))
            {
                if (!SecurityPowerbiCollection.Any(m => m.TableName == Target_Selected_SecurityModel.TableName))
                {
                    SecurityPowerbiCollection.Add(Target_Selected_SecurityModel);
                }
            }

            var dc_model = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.DataCompareModel) as DataCompareModel;
            DataCompareModelType report_type = DataCompareModelType.TargetReport;
            // Awaited, so the target ETL information is loaded before the connection data below.
            await CreateMainSourceAndTarget(dc_model, report_type);

            var target_testplan = (dc_model.Target_Test_Plan_Ref as TestPlan);
            if (target_testplan != null)
            {
                // ReportToETL starts LoadETLConnectionData without waiting for it; Db_To_Db calls
                // LoadTargetETLConnetionData directly on this thread.
                if (target_testplan.Compare_Type == Entities.DataCompareTypes.ReportToETL)
                {
                    LoadETLConnectionData();
                }
                else if (target_testplan.Compare_Type == Entities.DataCompareTypes.Db_To_Db)
                {
                    LoadTargetETLConnetionData();
                }
            }

            // Cleared here even while a LoadETLConnectionData run may still be working; that
            // method clears the indicator again when it finishes.
            Is_BusyModel.SetBusyIndicator(false, "");
        }
        #endregion
        #region RefreshETLDataCommand
        /// <summary>
        /// This command refreshes the ETL data of the screen.
        /// </summary>
        public DelegateCommand<object> RefreshETLDataCommand
        {
            get
            {
                // The command is created on the first read and that same instance is returned
                // afterwards.
                if (_refreshETLDataCommand == null)
                {
                    _refreshETLDataCommand = new DelegateCommand<object>(RefreshEtlDataAction);
                }
                return _refreshETLDataCommand;
            }
        }
        /// <summary>
        /// This module is for refreshing the ETL data of the screen
        /// Steps:
        /// 1.set the busy indicator to "Loading ..."
        /// 2.Load the ETL Connections
        /// </summary>
        /// <param name="obj"></param>
        private void RefreshEtlDataAction(object obj)
        {

            // The indicator set here is cleared by LoadETLConnectionData after its task completes;
            // this action returns before loading finishes.
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");

            LoadETLConnectionData();
        }
        #endregion
        #region TestSuiteCollection
        /// <summary>
        /// The collection of ETL test suites, created empty when not set
        /// </summary>
        public ObservableCollection<IETLTestCaseModel> TestSuiteCollection
        {
            get
            {
                // The getter does not return null: after the backing field is set to null, the
                // next read creates a fresh empty collection.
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

        #endregion
        #region TestCaseCollection
        /// <summary>
        /// The collection of ETL test cases, created empty when not set
        /// </summary>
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
        #endregion
        #region SelectedTestSuite
        /// <summary>
        /// This property finds the test suite in Target port by the target site id in data compare model,
        /// or takes the first test suite.
        /// When a test suite is selected, the first test folder of it is selected.
        /// </summary>
        public IETLTestCaseModel SelectedTestSuite
        {
            get
            {
                // Resolved lazily on read: Target_SiteId converted with ToInt picks the suite with
                // that Id when above zero, otherwise the first suite; "12" selects the suite with
                // Id 12. The getter does not go through the setter, so it changes no ids and no
                // child selections.
                if (_selectedTestSuite == null)
                {
                    var tsId = DataCompare_Model.Target_SiteId.ToInt();
                    _selectedTestSuite = tsId > 0 ? TestSuiteCollection.Where(t => t.Id == tsId).FirstOrDefault() : TestSuiteCollection.FirstOrDefault();
                }
                return _selectedTestSuite;
            }
            set
            {
                // One assignment resets the whole chain: the first folder is set through
                // SelectedTestFolder, which sets its first test case, which sets its first
                // component, and each level overwrites its id in DataCompare_Model. A null value
                // changes no ids.
                _selectedTestSuite = value;
                if (value != null)
                {
                    DataCompare_Model.Target_SiteId = value.Id.ToString();
                    SelectedTestFolder = ((ETLTestCaseModel)value).Children.FirstOrDefault();
                }
                OnPropertyChanged(() => SelectedTestSuite);
            }
        }
        #endregion
        #region SelectedTestFolder
        /// <summary>
        /// This property finds the test folder in Target port by the target project id in data compare model,
        /// or takes the first test folder of the selected test suite.
        /// When a test folder is selected, the first test case of it is selected.
        /// </summary>
        public IETLTestCaseModel SelectedTestFolder
        {
            get
            {
                // The getter reads the suite's backing field, not the property, so before a suite
                // has been resolved it returns null instead of triggering the suite lookup.
                if (_selectedTestFolder == null && _selectedTestSuite != null)
                {
                    // Target_Project_Id selects the folder when above zero; otherwise the suite's
                    // first child is used, and a missing Id gives null.
                    var tfId = DataCompare_Model.Target_Project_Id.ToInt();
                    var testsuite = _selectedTestSuite as ETLTestCaseModel;
                    _selectedTestFolder = tfId > 0 ? testsuite.Children.Where(t => t.Id == tfId).FirstOrDefault() : testsuite.Children.FirstOrDefault();
                }
                return _selectedTestFolder;
            }
            set
            {
                _selectedTestFolder = value;
                if (value != null)
                {
                    // Stores the folder id, then selects its first test case, which in turn resets
                    // the component.
                    DataCompare_Model.Target_Project_Id = value.Id.ToString();
                    SelectedTestCase = ((ETLTestCaseModel)value).Children.FirstOrDefault();
                }
                OnPropertyChanged(() => SelectedTestFolder);
            }
        }
        #endregion
        #region SelectedTestCase
        /// <summary>
        /// This property finds the test case in Target port by the target workbook id in data compare model,
        /// or takes the first test case of the selected test folder.
        /// When a test case is selected, the first component of it is selected.
        /// </summary>
        public IETLTestCaseModel SelectedTestCase
        {
            get
            {
                // Resolved only once a folder is held; Target_Workbook_id above zero picks the
                // matching child, otherwise the first one.
                if (_selectedTestCase == null && _selectedTestFolder != null)
                {
                    var tcId = DataCompare_Model.Target_Workbook_id.ToInt();
                    var testFolder = _selectedTestFolder as ETLTestCaseModel;
                    _selectedTestCase = tcId > 0 ? testFolder.Children.Where(t => t.Id == tcId).FirstOrDefault() : testFolder.Children.FirstOrDefault();
                }
                return _selectedTestCase;
            }
            set
            {
                _selectedTestCase = value;
                if (value != null)
                {
                    // Stores the test case id, then selects its first component, which overwrites
                    // Target_View_id.
                    DataCompare_Model.Target_Workbook_id = value.Id.ToString();
                    SelectedComponent = ((ETLTestCaseModel)value).Children.FirstOrDefault();
                }
                OnPropertyChanged(() => SelectedTestCase);

            }
        }
        #endregion
        #region SelectedComponent
        /// <summary>
        /// This property finds the Test case component in Target port by the target view id in data compare model,
        /// or takes the first component of the selected test case.
        /// </summary>
        public IETLTestCaseModel SelectedComponent
        {
            get
            {
                // Resolved only once a test case is held; Target_View_id above zero picks the
                // matching child, otherwise the first one.
                if (_selectedComponent == null && _selectedTestCase != null)
                {
                    var compId = DataCompare_Model.Target_View_id.ToInt();
                    var testCase = _selectedTestCase as ETLTestCaseModel;
                    _selectedComponent = compId > 0 ? testCase.Children.Where(t => t.Id == compId).FirstOrDefault() : testCase.Children.FirstOrDefault();
                }
                return _selectedComponent;
            }
            set
            {
                _selectedComponent = value;
                if (value != null)
                {
                    // The component is the last level, so only its id is written back.
                    DataCompare_Model.Target_View_id = value.Id.ToString();
                }
                OnPropertyChanged(() => SelectedComponent);
            }
        }
        #endregion


        /// <summary>
        /// This method is used to Load the ETL connection data of the target port.
        /// Steps:
        /// 1. Read the target connection's ETL sessions again and reload its test suites
        /// 2. Reset the busy indicator
        /// </summary>
        private async void LoadETLConnectionData()
        {
            // The loading runs on the thread pool; because the method is async void, callers
            // return at once, and the busy indicator is cleared only after the task completes.
            await Task.Run(() => LoadTargetETLConnetionData());
            Is_BusyModel.SetBusyIndicator(false, "");
        }

        public void DisposeViewModel()
        {
            // Delegates to Dispose, so disposing the view model here and disposing it directly
            // have the same effect.
            Dispose();
        }
    }
}
