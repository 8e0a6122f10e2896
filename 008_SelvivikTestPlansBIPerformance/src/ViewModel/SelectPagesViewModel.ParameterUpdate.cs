/*
 * Fetches the prompt definitions of a BI report from its platform's service and adds default pairs
 * for prompts that are missing from the model's stored parameter string. It then rebuilds
 * Param_Collection with one editable entry per name=value pair of that string. The single method
 * works in two passes. The first branches on the platform of model.BIModel: Business Objects,
 * Cognos and BI Platform fetch prompt XML on the thread pool and may append defaults to
 * model.Parameters. MicroStrategy instead fetches prompts directly and builds a separate string
 * from each prompt's current selections. The second pass splits the chosen string and decodes the
 * markers packed into names and values, such as three-letter prefixes, '#_#', '#-#' and
 * '(#0#)'/'(#1#)', into types, item lists and selections, while the counter field lets only the
 * latest of overlapping calls add entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using System.Linq;
using System.Web;

using Selvivik.Lib;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Data;
using Selvivik.Data.Cognos;
using Selvivik.Entities;
using Selvivik.Common.Logging;
using System.Xml.Serialization;
using Selvivik.Common.Exceptions;

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Running count of calls to the method below. Each call keeps its incremented value as its
        /// own number and adds an entry to Param_Collection only while that number still equals
        /// this count. A call that a newer call overtook while it was awaiting a service therefore
        /// adds nothing more.
        /// </summary>
        private int _updateParametersCallCount;

        /// <summary>
        /// Being async void, callers cannot await it or observe its exceptions, and control returns
        /// to the caller at the first await that is not yet complete. Failures inside the try are
        /// only logged. A null model skips both passes and leaves Param_Collection empty.
        /// </summary>
        public async void UpdateModelWithSelectedParameters(BIComparisonModel model)
        {
            // The list is cleared before any await, so it is empty from the moment a call starts,
            // even if an earlier call is still waiting on its service.
            this.Param_Collection.Clear();
            // Pre-increment gives the first call 1 and the second call 2. If call 1 is still
            // awaiting when call 2 starts, call 1 later compares 1 with 2 and adds no entries,
            // although it still finishes its other work.
            int callNumber = ++this._updateParametersCallCount;

            try
            {
                // Only the MicroStrategy branch fills this string. It starts as the stored
                // parameters, is used to detect selections, and is then replaced by the rebuilt
                // string that the second pass splits instead of model.Parameters.
                string result_Parameters = string.Empty;
                if (model != null)
                {
                    // Pairs are separated by '&', and a name is separated from its value by '='.
                    // Both splits drop empty entries, so a leading or doubled '&' is ignored. A
                    // value that itself contains '=' keeps only the text before that '=', and a
                    // pair that starts with '=' has its value read as the name.
                    string[] param_Splitter = new string[1];
                    param_Splitter[0] = "&";
                    string[] _nameValueSplitter = new string[1];
                    _nameValueSplitter[0] = "=";

                    // model_parameters gathers the pairs built in the first pass, each ending in
                    // '&'. new_parameters holds the prompt XML from the service and is
                    // deserialized again in the second pass for Cognos and for Business Objects
                    // REST.
                    string model_parameters = string.Empty;
                    string new_parameters = string.Empty;
                    // Apart from the MicroStrategy branch, which replaces it with the service
                    // result and searches it in the second pass, this stays an empty collection.
                    MicroPromptModelCollection promptModelCollection = new MicroPromptModelCollection();
                    // Business Objects: the report id is resolved from the model's CUID, and
                    // prompt XML is fetched for Webi or Crystal documents. For a new model,
                    // prompts absent from the stored string then get default pairs.
                    if (model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        string doc_id = string.Empty;
                        string[] param_Collection = model.Parameters.Split(param_Splitter, StringSplitOptions.RemoveEmptyEntries);
                        doc_id = Selvivik.Data.SAPBOServiceContext.Instance.GetReportID(model.BIModel, model.SAP_REPORT_CUID);
                        // The part of PagePath before the first '--' is split on '_', and a second
                        // piece, if present, is appended to the id. For example, 'Sales_2--Page1'
                        // gives 'Sales' and '2', so id R becomes 'R_2'. A PagePath without '_'
                        // leaves the id unchanged.
                        string tempid = model.PagePath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                        string[] _underscoreSplitter = new string[1];
                        _underscoreSplitter[0] = "_";
                        var strArray = tempid.Split(_underscoreSplitter, StringSplitOptions.RemoveEmptyEntries);
                        if (strArray.Count() > 1)
                        {
                            doc_id = doc_id + "_" + strArray[1];
                        }

                        // For Webi, the .NET variant sends the id with its suffix. The other
                        // variant sends only the text before the first '_' of the id, so 'R_2'
                        // goes out as 'R'. An id that itself contains '_' is also cut at that
                        // point.
                        if (model.Model_type == BIModelType.SAPBO_Webi_Wav || model.Model_type == BIModelType.SAPBO_Webi_Wav_Dot_Net)
                        {
                            string temp_docid = doc_id;
                            if (model.Model_type == BIModelType.SAPBO_Webi_Wav_Dot_Net)
                            {
                                temp_docid = doc_id;
                            }
                            else
                            {
                                string[] _spliter = new string[1];
                                _spliter[0] = "_";
                                var splitarr = doc_id.Split(_spliter, StringSplitOptions.RemoveEmptyEntries);
                                if (splitarr.Count() > 0)
                                {
                                    temp_docid = splitarr[0];
                                }
                            }
                            // The service call runs on a thread-pool thread. Execution after this
                            // await may run well after the caller regained control, which is why
                            // the later adds are guarded by the call number.
                            new_parameters = await Task.Run(() => Selvivik.Data.SAPBOServiceContext.Instance.GetWebiValues(model.BIModel, temp_docid));
                        }
                        else if (model.Model_type == BIModelType.SAPBO_Crystal)
                        {
                            // Crystal documents use the id with its suffix. Any other Business
                            // Objects model type fetches nothing, so new_parameters stays empty,
                            // no defaults are added, and the REST decoding in the second pass is
                            // skipped.
                            new_parameters = await Task.Run(() => Selvivik.Data.SAPBOServiceContext.Instance.GetCrystalValues(model.BIModel, doc_id));
                        }

                        if (!string.IsNullOrEmpty(new_parameters))
                        {
                            // The XML becomes one prompt model per prompt. Each prompt is looked
                            // for among the stored pairs before a default is considered.
                            SAPPromptModelCollection promptModels = XmlHelper.Deserialize<SAPPromptModelCollection>(new_parameters);
                            foreach (SAPPromptModel promptModel in promptModels)
                            {
                                bool Is_Any_Parameter_Found = false;
                                // A prompt counts as present when the URL-decoded, upper-cased,
                                // trimmed name of any stored pair contains its decoded URL label.
                                // For example, 'ISSRegion' matches the label 'Region'. Because
                                // this is containment, a short label can also match a longer name.
                                // This check keeps a repeated call from appending the same
                                // defaults twice.
                                foreach (string str_parameter in param_Collection)
                                {
                                    string[] _nameValueCollection = str_parameter.Split(_nameValueSplitter, StringSplitOptions.RemoveEmptyEntries);
                                    if (_nameValueCollection.Length >= 1)
                                    {
                                        if (System.Web.HttpUtility.UrlDecode(_nameValueCollection[0]).ToUpper().Trim().Contains(System.Web.HttpUtility.UrlDecode(promptModel.Prompt_Label_URL).ToUpper().Trim()))
                                        {
                                            Is_Any_Parameter_Found = true;
                                            break;
                                        }
                                    }
                                }
                                if (!Is_Any_Parameter_Found)
                                {
                                    // Defaults are written only for a missing prompt of a model
                                    // flagged Is_New. For other models, a missing prompt simply
                                    // gets no pair.
                                    if (model.Is_New)
                                    {
                                        if ((model.Model_type == BIModelType.SAPBO_Webi_Wav || model.Model_type == BIModelType.SAPBO_Webi_Wav_Dot_Net))
                                        {
                                            // SDK format: the prompt type text is placed directly
                                            // in front of the URL label, so type text T, label L
                                            // and default D give 'TL = D&'. The second pass
                                            // removes a three-character prefix from such names.
                                            // The spaces around '=' disappear there because name
                                            // and value are trimmed.
                                            if (model.BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.SAPBOSdk)
                                            {
                                                string defultValue = promptModel.Prompt_DefaultValues_URL;
                                                model_parameters = model_parameters + promptModel.Prompt_Type.ToString() + promptModel.Prompt_Label_URL + " = " + defultValue + "&";
                                            }
                                        }
                                        if ((model.Model_type == BIModelType.SAPBO_Webi_Wav || model.Model_type == BIModelType.SAPBO_Webi_Wav_Dot_Net))
                                        {
                                            // REST format has no type prefix, only 'Label =
                                            // Default&'. REST names are matched back to prompts by
                                            // label in the second pass.
                                            if (model.BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                                            {
                                                string defultValue = promptModel.Prompt_DefaultValues_REST;
                                                model_parameters = model_parameters + promptModel.Prompt_Label_URL + " = " + defultValue + "&";
                                            }
                                        }
                                        if (model.Model_type == BIModelType.SAPBO_Crystal)
                                        {
                                            // The Crystal default packs both types: it gives
                                            // 'CrystalType#_#Label = ValueType #-#
                                            // CurrentValues&'. The second pass splits the name on
                                            // '#_#' and the value on '#-#' to recover them.
                                            string defultValue = promptModel.CrystalPrompt_CurrentValues;
                                            defultValue = promptModel.CrystalPromptValue_Type + " #-# " + defultValue;
                                            model_parameters = model_parameters + promptModel.CrystalPrompt_Type + "#_#" + promptModel.Prompt_Label + " = " + defultValue + "&";
                                        }
                                    }
                                }
                            }
                        }
                        // The new pairs are joined to the stored ones, and the single trailing '&'
                        // is removed. For example, 'a=1' plus 'b = 2&' gives 'a=1&b = 2'. With
                        // nothing added, 'a=1&' becomes 'a=1'. An empty stored string leaves a
                        // leading '&', which the split in the second pass ignores.
                        model.Parameters = model.Parameters + "&" + model_parameters;
                        if (model.Parameters.EndsWith("&"))
                        {
                            model.Parameters = model.Parameters.Substring(0, model.Parameters.Length - 1);
                        }
                    }
                    else if (model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        string[] param_Collection = model.Parameters.Split(param_Splitter, StringSplitOptions.RemoveEmptyEntries);
                        // Cognos prompts are fetched by document name, which is the part of
                        // PagePath before the first '--'.
                        string doc_name = model.PagePath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                        new_parameters = await Task.Run(() => Selvivik.Data.Cognos.CognosServiceContext.Instance.GetCognosValues(model.BIModel, doc_name));

                        if (!string.IsNullOrEmpty(new_parameters))
                        {
                            CognosPromptModelCollection promptModels = XmlHelper.Deserialize<CognosPromptModelCollection>(new_parameters);
                            foreach (CognosPromptModel promptModel in promptModels)
                            {
                                bool Is_Any_Parameter_Found = false;
                                foreach (string str_parameter in param_Collection)
                                {
                                    string[] _nameValueCollection = str_parameter.Split(_nameValueSplitter, StringSplitOptions.RemoveEmptyEntries);
                                    if (_nameValueCollection.Length >= 1)
                                    {
                                        if (System.Web.HttpUtility.UrlDecode(_nameValueCollection[0]).ToUpper().Trim().Contains(System.Web.HttpUtility.UrlDecode(promptModel.Prompt_Label).ToUpper().Trim()))
                                        {
                                            Is_Any_Parameter_Found = true;
                                            break;
                                        }
                                    }
                                }

                                if (!Is_Any_Parameter_Found)
                                {
                                    if (model.Is_New)
                                    {

                                        // The prompt's items are replaced by a dictionary with
                                        // every key set to true, so a new model's default selects
                                        // every item of the prompt.
                                        Dictionary<string, bool> temp_pd_list = new Dictionary<string, bool>();
                                        foreach (var item in promptModel.Prompt_Data_List)
                                        {
                                            temp_pd_list.Add(item.Key, true);
                                        }
                                        promptModel.Prompt_Data_List = temp_pd_list;

                                        string temp_selected_values = string.Empty;
                                        foreach (var item in promptModel.Prompt_Data_List)
                                        {
                                            if (item.Value)
                                            {
                                                temp_selected_values = temp_selected_values + item.Key + "#_#";
                                            }
                                        }
                                        // For example, keys A and B give 'Label = (#0#)A#_#B#_#'.
                                        // The second pass reads '(#0#)' as value type 0 and then
                                        // uses the text after it as the selection.
                                        string defultValue = promptModel.Prompt_Label + " = " + "(#0#)" + temp_selected_values + "";
                                        if (!string.IsNullOrEmpty(defultValue))
                                        {
                                            model_parameters = model_parameters + defultValue + "&";
                                        }
                                    }
                                }
                            }
                        }
                        model.Parameters = model.Parameters + "&" + model_parameters;
                        if (model.Parameters.EndsWith("&"))
                        {
                            model.Parameters = model.Parameters.Substring(0, model.Parameters.Length - 1);
                        }
                    }
                    else if (model.BIModel.BI_Type.softwareType == BISoftware.BIPlatform)
                    {
                        string[] param_Collection = model.Parameters.Split(param_Splitter, StringSplitOptions.RemoveEmptyEntries);
                        // BI Platform prompt XML comes from the model's own GetPromptData, which
                        // is run on the thread pool.
                        new_parameters = await Task.Run(() => model.GetPromptData());
                        if (!string.IsNullOrEmpty(new_parameters))
                        {
                            BIP_PromptModelCollection promptModels = XmlHelper.Deserialize<BIP_PromptModelCollection>(new_parameters);
                            foreach (var promptModel in promptModels)
                            {
                                bool Is_Any_Parameter_Found = false;
                                foreach (string str_parameter in param_Collection)
                                {
                                    string[] _nameValueCollection = str_parameter.Split(_nameValueSplitter, StringSplitOptions.RemoveEmptyEntries);
                                    if (_nameValueCollection.Length >= 1)
                                    {
                                        if (System.Web.HttpUtility.UrlDecode(_nameValueCollection[0]).ToUpper().Trim().Contains(System.Web.HttpUtility.UrlDecode(promptModel.Prompt_Label).ToUpper().Trim()))
                                        {
                                            Is_Any_Parameter_Found = true;
                                            break;
                                        }
                                    }
                                }

                                if (!Is_Any_Parameter_Found)
                                {
                                    if (model.Is_New)
                                    {
                                        // Every BI Platform default is written as 'Label =
                                        // Type#_#Value', where Type is the enum name. Only the
                                        // choice of value differs by type. A date-time prompt uses
                                        // its stored default.
                                        string defualtValue = promptModel.Prompt_DefaultValue;
                                        if (promptModel.Prompt_Type == Selvivik.Data.BIP_UIType.DateTime)
                                        {
                                            model_parameters = model_parameters + promptModel.Prompt_Label.ToString() + " = " + promptModel.Prompt_Type + "#_#" + defualtValue + "&";
                                        }
                                        else if (promptModel.Prompt_Type == Selvivik.Data.BIP_UIType.Menu)
                                        {
                                            // A menu default lists all of its values, so values a
                                            // and b give 'Label = Menu#_#a,b'.
                                            defualtValue = string.Join(",", promptModel.Prompt_Values);
                                            model_parameters = model_parameters + promptModel.Prompt_Label.ToString() + " = " + promptModel.Prompt_Type + "#_#" + defualtValue + "&";
                                        }
                                        else if (promptModel.Prompt_Type == Selvivik.Data.BIP_UIType.DateRange)
                                        {
                                            // A date range joins start and end with ',', giving
                                            // 'Label = DateRange#_#start,end'.
                                            defualtValue = promptModel.Prompt_StartDate + "," + promptModel.Prompt_EndDate;
                                            model_parameters = model_parameters + promptModel.Prompt_Label.ToString() + " = " + promptModel.Prompt_Type + "#_#" + defualtValue + "&";
                                        }
                                        else
                                        {
                                            model_parameters = model_parameters + promptModel.Prompt_Label.ToString() + " = " + promptModel.Prompt_Type + "#_#" + defualtValue + "&";
                                        }
                                    }
                                }
                            }
                        }

                        model.Parameters = model.Parameters + "&" + model_parameters;
                        if (model.Parameters.EndsWith("&"))
                        {
                            model.Parameters = model.Parameters.Substring(0, model.Parameters.Length - 1);
                        }
                    }
                    else if (model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        // MicroStrategy: no await is reached on this path, so for this platform
                        // the whole method runs synchronously on the calling thread.
                        result_Parameters = model.Parameters;
                        string sessionErrorString = string.Empty;
                        // The second argument is false only for the report model type.
                        // sessionErrorString is filled by reference and written to the log at
                        // Error level whatever it contains.
                        if (model.Model_type == BIModelType.MICROSTRATEGYREPORT)
                            promptModelCollection = Selvivik.Data.MicroStrategyServiceContext.Instance.GetMicroStrategyPromptsData(model.BIModel, false, model.SAP_REPORT_CUID, ref sessionErrorString, true, result_Parameters);
                        else
                            promptModelCollection = Selvivik.Data.MicroStrategyServiceContext.Instance.GetMicroStrategyPromptsData(model.BIModel, true, model.SAP_REPORT_CUID, ref sessionErrorString, true, result_Parameters);
                        Logger4Net.Write(LogLevel.Error, sessionErrorString);
                        if (promptModelCollection != null)
                        {
                            if (promptModelCollection.Count > 0)
                            {
                                foreach (var promptModel in promptModelCollection)
                                {
                                    // Selections are recomputed from the stored string. An item is
                                    // selected when its key appears in double quotes anywhere in
                                    // it, so key K needs the text "K". A key is added only once.
                                    // Constant prompts take the value returned by
                                    // ParseMSConstantPrompt and fall back to the item value when
                                    // that result is empty.
                                    promptModel.Prompt_Data_selected = new Dictionary<string, string>();
                                    foreach (var item in promptModel.Prompt_Data)
                                    {
                                        if ((result_Parameters.Contains("\"" + item.Key + "\"")))
                                        {
                                            if (!promptModel.Prompt_Data_selected.ContainsKey(item.Key))
                                            {
                                                if (promptModel.Prompt_Type == EnumWebPromptType.WebPromptTypeConstant)
                                                {
                                                    string constantKey = MicroStrategyServiceContext.Instance.ParseMSConstantPrompt(result_Parameters, item.Key);
                                                    if (!string.IsNullOrEmpty(constantKey))
                                                    {
                                                        promptModel.Prompt_Data_selected.Add(item.Key, constantKey);
                                                    }
                                                    else
                                                    {
                                                        promptModel.Prompt_Data_selected.Add(item.Key, item.Value);
                                                    }
                                                }
                                                else
                                                {
                                                    promptModel.Prompt_Data_selected.Add(item.Key, item.Value);
                                                }
                                            }
                                        }
                                    }

                                    // This builds 'TypeNumber#_#v1,v2': the selected values joined
                                    // by ',' behind the prompt type cast to int. Any exception
                                    // here is swallowed, leaving whatever was built so far, and
                                    // the prompt's display string is still taken below.
                                    try
                                    {
                                        promptModel.Prompt_Selected_values = string.Empty;
                                        foreach (var item in promptModel.Prompt_Data_selected)
                                        {
                                            promptModel.Prompt_Selected_values = promptModel.Prompt_Selected_values + item.Value + ",";
                                        }
                                        if (promptModel.Prompt_Selected_values.EndsWith(","))
                                        {
                                            promptModel.Prompt_Selected_values = promptModel.Prompt_Selected_values.Substring(0, promptModel.Prompt_Selected_values.Length - 1);
                                        }
                                        promptModel.Prompt_Selected_values = ((int)promptModel.Prompt_Type) + "#_#" + promptModel.Prompt_Selected_values;
                                    }
                                    catch { }

                                    // Every prompt contributes its display string, not only
                                    // missing ones, and model.Parameters is left untouched in this
                                    // branch. The second pass therefore reads a string rebuilt
                                    // from the service's view of the prompts.
                                    string defaultValue = promptModel.GetPromptDisplayBoxString();
                                    if (!string.IsNullOrEmpty(defaultValue))
                                    {
                                        model_parameters = model_parameters + defaultValue + "&";
                                    }
                                }
                            }
                        }
                        // The leading '&' is harmless because the split below drops empty entries.
                        // Only the single trailing '&' is trimmed.
                        result_Parameters = "&" + model_parameters;
                        if (result_Parameters.EndsWith("&"))
                        {
                            result_Parameters = result_Parameters.Substring(0, result_Parameters.Length - 1);
                        }
                    }

                    // MicroStrategy reads its rebuilt string. Every other platform, including any
                    // not handled above, reads model.Parameters as updated by the first pass.
                    string[] param_Collection2 = null;
                    if (model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        param_Collection2 = result_Parameters.Split(param_Splitter, StringSplitOptions.RemoveEmptyEntries);
                    }
                    else
                    {
                        param_Collection2 = model.Parameters.Split(param_Splitter, StringSplitOptions.RemoveEmptyEntries);
                    }
                    // Second pass: each non-empty pair becomes one entry, tagged with the model's
                    // test case id. Its name and value are URL-decoded and trimmed before the
                    // platform-specific decoding below. A pair without '=' leaves the value unset.
                    foreach (string str_parameter in param_Collection2)
                    {
                        var newNameValuePair = new Parameter_Collection_Values();
                        string[] _nameValueCollection = str_parameter.Split(_nameValueSplitter, StringSplitOptions.RemoveEmptyEntries);
                        newNameValuePair.model_id = model.TestCaseId;
                        if (_nameValueCollection.Length >= 1)
                        {
                            newNameValuePair.Parameter_Name = System.Web.HttpUtility.UrlDecode(_nameValueCollection[0]).Trim();
                        }
                        if (_nameValueCollection.Length >= 2)
                        {
                            newNameValuePair.Parameter_Value = System.Web.HttpUtility.UrlDecode(_nameValueCollection[1]).Trim();
                        }
                        if (model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                        {
                            if (model.Model_type == BIModelType.SAPBO_Webi_Wav || model.Model_type == BIModelType.SAPBO_Webi_Wav_Dot_Net)
                            {
                                if (model.BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.SAPBOSdk)
                                {
                                    // A name starting with ISS, ISM or ISR in any case picks the
                                    // matching entry of Parameter_Type_Collection. FirstOrDefault
                                    // gives null if the collection has no such item.
                                    if (newNameValuePair.Parameter_Name.ToUpper().StartsWith("ISS"))
                                    {
                                        newNameValuePair.Parameter_Type = newNameValuePair.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.SELECTION.ToString()).FirstOrDefault();
                                    }
                                    else if (newNameValuePair.Parameter_Name.ToUpper().StartsWith("ISM"))
                                    {
                                        newNameValuePair.Parameter_Type = newNameValuePair.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.IsM.ToString()).FirstOrDefault();
                                    }
                                    else if (newNameValuePair.Parameter_Name.ToUpper().StartsWith("ISR"))
                                    {
                                        newNameValuePair.Parameter_Type = newNameValuePair.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.IsR.ToString()).FirstOrDefault();
                                    }
                                    // The first three characters are removed whether or not a
                                    // prefix matched, so 'ISSRegion' becomes 'Region'. This needs
                                    // a name of at least three characters, because a shorter one
                                    // throws and the outer catch then ends the whole pass.
                                    newNameValuePair.Parameter_Name = newNameValuePair.Parameter_Name.Trim().Substring(3, newNameValuePair.Parameter_Name.Trim().Length - 3);
                                }
                            }
                        }
                        if (model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                        {
                            if (model.Model_type == BIModelType.SAPBO_Webi_Wav || model.Model_type == BIModelType.SAPBO_Webi_Wav_Dot_Net)
                            {
                                if (model.BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                                {
                                    if (!string.IsNullOrEmpty(new_parameters))
                                    {
                                        // REST: the Webi prompt XML from the first pass is
                                        // deserialized again for each pair. Each prompt whose
                                        // decoded label lies inside the decoded name recreates the
                                        // pair's item list, so if several labels match, the last
                                        // one wins.
                                        SAPPromptModelCollection promptModels = XmlHelper.Deserialize<SAPPromptModelCollection>(new_parameters);
                                        foreach (SAPPromptModel promptModel in promptModels)
                                        {
                                            if (System.Web.HttpUtility.UrlDecode(newNameValuePair.Parameter_Name).ToUpper().Trim().Contains(System.Web.HttpUtility.UrlDecode(promptModel.Prompt_Label).ToUpper().Trim()))
                                            {
                                                newNameValuePair.Prompt_Data_List = new CognosPromptTypeItemCollection();
                                                newNameValuePair.Is_Required = promptModel.Is_Required;

                                                string temp_selected_values = string.Empty;
                                                string[] _value_splitter = new string[1];
                                                _value_splitter[0] = "#_#";

                                                sappromptitemCollection temp_sapPromptItemCollection = new sappromptitemCollection();
                                                if (!string.IsNullOrEmpty(newNameValuePair.Parameter_Value))
                                                {
                                                    string temp_parameter = string.Empty;
                                                    string[] _value_type_splitter = { "(#0#)", "(#1#)" };
                                                    // The '(#0#)' or '(#1#)' marker is removed and the
                                                    // rest is split on '#_#' with empty pieces kept. For
                                                    // example, '(#0#)A#_#B#_#' gives 'A', 'B' and ''.
                                                    var tempArrayValueType = newNameValuePair.Parameter_Value.Trim().Split(_value_type_splitter, StringSplitOptions.RemoveEmptyEntries);
                                                    if (tempArrayValueType.Count() > 0)
                                                    {
                                                        temp_parameter = tempArrayValueType[0];
                                                    }
                                                    string[] _nameValueCollection_SAP = temp_parameter.Split(_value_splitter, StringSplitOptions.None);
                                                    foreach (sappromptitem item_S in promptModel.Prompt_Data_List)
                                                    {
                                                        bool selected = false;
                                                        // An item is selected when any piece contains its
                                                        // id. An id 'A' is therefore also selected by a
                                                        // piece 'AB', while the empty piece never matches a
                                                        // non-empty id.
                                                        string str_parameter_SAP = _nameValueCollection_SAP.Where(r => r.Contains(item_S.Id)).FirstOrDefault();
                                                        if (!string.IsNullOrEmpty(str_parameter_SAP))
                                                        {
                                                            selected = true;
                                                        }
                                                        temp_sapPromptItemCollection.Add(new Selvivik.Data.sappromptitem { Id = item_S.Id, Is_selected = selected });
                                                    }

                                                    promptModel.Prompt_Data_List = temp_sapPromptItemCollection;
                                                }
                                                else
                                                {
                                                    // With no stored value, every item is copied
                                                    // unselected.
                                                    foreach (sappromptitem item_S in promptModel.Prompt_Data_List)
                                                    {
                                                        bool selected = false;
                                                        temp_sapPromptItemCollection.Add(new Selvivik.Data.sappromptitem { Id = item_S.Id, Is_selected = selected });
                                                    }
                                                    promptModel.Prompt_Data_List = temp_sapPromptItemCollection;
                                                }

                                                // Selected ids are joined with '#_#', and the
                                                // trailing separator is trimmed below. Every item,
                                                // selected or not, is copied into the pair's list
                                                // together with its flag.
                                                foreach (sappromptitem item_S in promptModel.Prompt_Data_List)
                                                {
                                                    if (item_S.Is_selected)
                                                    {
                                                        temp_selected_values = temp_selected_values + item_S.Id + "#_#";
                                                    }

                                                    newNameValuePair.Prompt_Data_List.Add(new CognosPromptTypeItem(item_S.Id, item_S.Is_selected));
                                                }
                                                if (temp_selected_values.EndsWith("#_#"))
                                                {
                                                    temp_selected_values = temp_selected_values.ToString().Substring(0, temp_selected_values.ToString().Length - 3);
                                                }
                                                // A stored value that carries a marker cannot equal
                                                // the join of bare ids, so this branch normally
                                                // runs. The marker sets
                                                // Selected_Cognos_PromptValueType to the entry with
                                                // Id 0 or 1, and the selection becomes the text
                                                // after the marker. For example, '(#0#)A#_#B#_#'
                                                // ends as 'A#_#B#_#', not the joined 'A#_#B'.
                                                if (string.IsNullOrEmpty(newNameValuePair.Parameter_Value) || newNameValuePair.Parameter_Value != temp_selected_values)
                                                {
                                                    string[] _value_type_splitter = { "(#0#)", "(#1#)" };
                                                    if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
                                                    {
                                                        newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                                    }
                                                    else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
                                                    {
                                                        newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                                    }
                                                    var tempArray = newNameValuePair.Parameter_Value.Trim().Split(_value_type_splitter, StringSplitOptions.RemoveEmptyEntries);
                                                    if (tempArray.Count() > 0)
                                                    {
                                                        temp_selected_values = tempArray[0];
                                                    }
                                                }
                                                // Every item carries the same selection text. The
                                                // first item becomes Cognos_Parameter_Value. If
                                                // there are no items, a new unselected item built
                                                // from the selection text is used instead.
                                                foreach (CognosPromptTypeItem item_c in newNameValuePair.Prompt_Data_List)
                                                {
                                                    item_c.Selection = temp_selected_values;
                                                }

                                                if (newNameValuePair.Prompt_Data_List.Count > 0)
                                                {
                                                    newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
                                                    newNameValuePair.Cognos_Parameter_Value.Selection = temp_selected_values;
                                                }
                                                else
                                                {
                                                    newNameValuePair.Cognos_Parameter_Value = new CognosPromptTypeItem(temp_selected_values, false, temp_selected_values);
                                                    newNameValuePair.Cognos_Parameter_Value.Selection = temp_selected_values;
                                                }
                                            }
                                            else if (promptModel == promptModels.Last()
                                                && !promptModels.Any(p => System.Web.HttpUtility.UrlDecode(newNameValuePair.Parameter_Name).ToUpper().Trim().Contains(System.Web.HttpUtility.UrlDecode(p.Prompt_Label).ToUpper().Trim())))
                                            {
                                                // Runs once, at the last prompt, when no prompt label
                                                // is in the name: the stored value minus its marker
                                                // is added as one selected item.
                                                string[] _value_type_splitter = { "(#0#)", "(#1#)" };
                                                // The marker picks the value type as in the matched
                                                // case. Without a marker, the type is left as it
                                                // was.
                                                if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
                                                {
                                                    newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                                }
                                                else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
                                                {
                                                    newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                                }
                                                var tempArray = newNameValuePair.Parameter_Value.Trim().Split(_value_type_splitter, StringSplitOptions.RemoveEmptyEntries);
                                                if (tempArray.Count() > 0)
                                                {
                                                    newNameValuePair.Prompt_Data_List.Add(new CognosPromptTypeItem(tempArray[0], true, tempArray[0]));
                                                    if (newNameValuePair.Prompt_Data_List.Count > 0)
                                                    {
                                                        newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
                                                        newNameValuePair.Cognos_Parameter_Value.Selection = tempArray[0];
                                                    }
                                                    else
                                                    {
                                                        newNameValuePair.Cognos_Parameter_Value = new CognosPromptTypeItem(tempArray[0], false, tempArray[0]);
                                                        newNameValuePair.Cognos_Parameter_Value.Selection = tempArray[0];
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Crystal entries hold a type in the name and an attribute type in the
                        // value. For example, a name such as 'ParameterFieldDiscreteValue#_#Year'
                        // sets the discrete type and leaves the name 'Year'. The three checks run
                        // in turn, and a later match overwrites an earlier one.
                        if (model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS && model.Model_type == BIModelType.SAPBO_Crystal)
                        {
                            string[] _splitterKey = { "#_#" };
                            string[] _splitterVal = { "#-#" };
                            var temp_array_Keys = newNameValuePair.Parameter_Name.Split(_splitterKey, StringSplitOptions.RemoveEmptyEntries);
                            if (temp_array_Keys.Length >= 1)
                            {
                                if (temp_array_Keys[0].ToUpper().Contains("PARAMETERFIELDRANGEVALUE"))
                                {
                                    newNameValuePair.Parameter_Crystal_Type = newNameValuePair.Parameter_CrystalType_Collection.Where(r => r.Item == SAPPromptType.ParameterFieldRangeValue.ToString()).FirstOrDefault();
                                }
                                if (temp_array_Keys[0].ToUpper().Contains("PARAMETERFIELDDISCRETEVALUE"))
                                {
                                    newNameValuePair.Parameter_Crystal_Type = newNameValuePair.Parameter_CrystalType_Collection.Where(r => r.Item == SAPPromptType.ParameterFieldDiscreteValue.ToString()).FirstOrDefault();
                                }
                                if (temp_array_Keys[0].ToUpper().Contains("PARAMETERFIELDDISCRETERANGEVALUE"))
                                {
                                    newNameValuePair.Parameter_Crystal_Type = newNameValuePair.Parameter_CrystalType_Collection.Where(r => r.Item == SAPPromptType.ParameterFieldDiscreteRangeValue.ToString()).FirstOrDefault();
                                }
                                if (temp_array_Keys.Length >= 2)
                                {
                                    newNameValuePair.Parameter_Name = temp_array_Keys[1].ToString();
                                }
                            }
                            // The attribute type defaults to Value. A value such as 'Value #-#
                            // 2020' splits into 'Value ' and ' 2020'. The first piece is parsed
                            // case-insensitively as SAPCrystalAttributeType, and a name that does
                            // not parse throws to the outer catch. The second piece, as split,
                            // becomes the value.
                            var temp_array_Values = newNameValuePair.Parameter_Value.Split(_splitterVal, StringSplitOptions.RemoveEmptyEntries);
                            newNameValuePair.Parameter_Attribute_Type = newNameValuePair.Parameter_CrystalValueType_Collection.AsEnumerable().Where(r => r.Item == SAPCrystalAttributeType.Value.ToString()).FirstOrDefault();
                            if (temp_array_Values.Length >= 1)
                            {
                                var att_type = (SAPCrystalAttributeType)Enum.Parse(typeof(SAPCrystalAttributeType), temp_array_Values[0].ToString(), true);
                                newNameValuePair.Parameter_Attribute_Type = newNameValuePair.Parameter_CrystalValueType_Collection.AsEnumerable().Where(r => r.Item == att_type.ToString()).FirstOrDefault();
                                if (temp_array_Values.Length >= 2)
                                {
                                    newNameValuePair.Parameter_Value = temp_array_Values[1].ToString();
                                }
                            }
                        }
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                        {
                            // Cognos: the prompt XML is deserialized again for each pair, or an
                            // empty collection is used if none was fetched. Unlike the first pass,
                            // the label is not URL-decoded here, and the first prompt whose label
                            // lies inside the decoded name is used.
                            CognosPromptModelCollection promptModels = string.IsNullOrEmpty(new_parameters) ? new CognosPromptModelCollection() : XmlHelper.Deserialize<CognosPromptModelCollection>(new_parameters);
                            CognosPromptModel promptModel = promptModels.Where(a => System.Web.HttpUtility.UrlDecode(newNameValuePair.Parameter_Name).ToUpper().Trim().Contains(a.Prompt_Label.ToUpper().Trim())).FirstOrDefault();
                            if (promptModel != null)
                            {
                                newNameValuePair.Prompt_Data_List = new CognosPromptTypeItemCollection();
                                string temp_selected_values = string.Empty;
                                string[] _value_splitter = new string[1];
                                _value_splitter[0] = "#_#";
                                Dictionary<string, bool> temp_citc = new Dictionary<string, bool>();
                                if (!string.IsNullOrEmpty(newNameValuePair.Parameter_Value))
                                {
                                    string temp_parameter = string.Empty;
                                    string[] _value_type_splitter = { "(#0#)", "(#1#)" };
                                    // As in the REST case, the marker is removed and the rest is
                                    // split on '#_#' with empty pieces kept. A key is selected
                                    // when any piece contains it.
                                    var tempArrayValueType = newNameValuePair.Parameter_Value.Trim().Split(_value_type_splitter, StringSplitOptions.RemoveEmptyEntries);
                                    if (tempArrayValueType.Count() > 0)
                                    {
                                        temp_parameter = tempArrayValueType[0];
                                    }
                                    string[] _nameValueCollection_Cognos = temp_parameter.Split(_value_splitter, StringSplitOptions.None);
                                    foreach (var item_S in promptModel.Prompt_Data_List)
                                    {
                                        bool selected = false;
                                        string str_parameter_SAP = _nameValueCollection_Cognos.Where(r => r.Contains(item_S.Key)).FirstOrDefault();
                                        if (!string.IsNullOrEmpty(str_parameter_SAP))
                                        {
                                            selected = true;
                                        }
                                        temp_citc.Add(item_S.Key, selected);
                                    }

                                    promptModel.Prompt_Data_List = temp_citc;
                                }
                                else
                                {
                                    // With no stored value, every key is copied unselected.
                                    foreach (var item_S in promptModel.Prompt_Data_List)
                                    {
                                        bool selected = false;
                                        temp_citc.Add(item_S.Key, selected);
                                    }
                                    promptModel.Prompt_Data_List = temp_citc;
                                }

                                // Selected keys are joined with '#_#', and every key is copied
                                // into the pair's list with its flag.
                                foreach (var item_S in promptModel.Prompt_Data_List)
                                {
                                    if (item_S.Value)
                                    {
                                        temp_selected_values = temp_selected_values + item_S.Key + "#_#";
                                    }

                                    newNameValuePair.Prompt_Data_List.Add(new CognosPromptTypeItem(item_S.Key, item_S.Value));
                                }
                                if (temp_selected_values.EndsWith("#_#"))
                                {
                                    temp_selected_values = temp_selected_values.ToString().Substring(0, temp_selected_values.ToString().Length - 3);
                                }
                                // This follows the same rule as the REST case: a marked stored
                                // value differs from the join, so the marker picks value type 0 or
                                // 1 and the text after the marker becomes the selection for every
                                // item.
                                if (string.IsNullOrEmpty(newNameValuePair.Parameter_Value) || newNameValuePair.Parameter_Value != temp_selected_values)
                                {
                                    string[] _value_type_splitter = { "(#0#)", "(#1#)" };
                                    if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
                                    {
                                        newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                    }
                                    else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
                                    {
                                        newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                    }
                                    var tempArray = newNameValuePair.Parameter_Value.Trim().Split(_value_type_splitter, StringSplitOptions.RemoveEmptyEntries);
                                    if (tempArray.Count() > 0)
                                    {
                                        temp_selected_values = tempArray[0];
                                    }
                                }
                                foreach (CognosPromptTypeItem item_c in newNameValuePair.Prompt_Data_List)
                                {
                                    item_c.Selection = temp_selected_values;
                                }

                                if (newNameValuePair.Prompt_Data_List.Count > 0)
                                {
                                    newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
                                    newNameValuePair.Cognos_Parameter_Value.Selection = temp_selected_values;
                                }
                                else
                                {
                                    newNameValuePair.Cognos_Parameter_Value = new CognosPromptTypeItem(temp_selected_values, false, temp_selected_values);
                                    newNameValuePair.Cognos_Parameter_Value.Selection = temp_selected_values;
                                }
                            }
                            else
                            {
                                // No prompt label matches this name. The marker still sets the
                                // value type, and the text after the marker is added as one
                                // selected item that also becomes Cognos_Parameter_Value.
                                string[] _value_type_splitter = { "(#0#)", "(#1#)" };
                                if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
                                {
                                    newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                }
                                else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
                                {
                                    newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                }
                                var tempArray = newNameValuePair.Parameter_Value.Trim().Split(_value_type_splitter, StringSplitOptions.RemoveEmptyEntries);
                                if (tempArray.Count() > 0)
                                {
                                    newNameValuePair.Prompt_Data_List.Add(new CognosPromptTypeItem(tempArray[0], true, tempArray[0]));
                                    if (newNameValuePair.Prompt_Data_List.Count > 0)
                                    {
                                        newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
                                        newNameValuePair.Cognos_Parameter_Value.Selection = tempArray[0];
                                    }
                                    else
                                    {
                                        newNameValuePair.Cognos_Parameter_Value = new CognosPromptTypeItem(tempArray[0], false, tempArray[0]);
                                        newNameValuePair.Cognos_Parameter_Value.Selection = tempArray[0];
                                    }
                                }
                            }
                        }
                        else
                        {
                            // BI Platform values come back as 'Type#_#Value'. For example,
                            // 'Menu#_#a,b' sets the Menu type and leaves 'a,b'. The checks run in
                            // order, Text, Date, Menu, so both 'DateTime' and 'DateRange' contain
                            // DATE and map to Date. A value without '#_#' keeps its text and gets
                            // a type only if that text contains one of the words.
                            if (model.BIModel.BI_Type.softwareType == BISoftware.BIPlatform)
                            {
                                string[] _splitterKey = { "#_#" };
                                var tempArrayValueType = newNameValuePair.Parameter_Value.Split(_splitterKey, StringSplitOptions.None);
                                if (tempArrayValueType.Count() >= 1)
                                {
                                    if (tempArrayValueType[0].ToUpper().Contains("TEXT"))
                                    {
                                        newNameValuePair.BIP_Parameter_Type = newNameValuePair.BIP_Parameter_Type_Collection.Where(r => r.Item == BIPPromptType.Text.ToString()).FirstOrDefault();
                                    }
                                    if (tempArrayValueType[0].ToUpper().Contains("DATE"))
                                    {
                                        newNameValuePair.BIP_Parameter_Type = newNameValuePair.BIP_Parameter_Type_Collection.Where(r => r.Item == BIPPromptType.Date.ToString()).FirstOrDefault();
                                    }
                                    if (tempArrayValueType[0].ToUpper().Contains("MENU"))
                                    {
                                        newNameValuePair.BIP_Parameter_Type = newNameValuePair.BIP_Parameter_Type_Collection.Where(r => r.Item == BIPPromptType.Menu.ToString()).FirstOrDefault();
                                    }
                                    if (tempArrayValueType.Length >= 2)
                                    {
                                        newNameValuePair.Parameter_Value = tempArrayValueType[1].ToString();
                                    }
                                }
                            }
                            else
                            {
                                if (model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                                {
                                    // MicroStrategy: the first prompt whose label lies inside the
                                    // decoded name supplies the item list, and its Id is kept as
                                    // the pair's list key.
                                    MicroPromptModel promptModel = promptModelCollection.Where(a => System.Web.HttpUtility.UrlDecode(newNameValuePair.Parameter_Name).ToUpper().Trim().Contains(a.Prompt_Label.ToUpper().Trim())).FirstOrDefault();
                                    if (promptModel != null)
                                    {
                                        newNameValuePair.Prompt_Data_List_MS = new MSPromptTypeItemCollection();
                                        newNameValuePair.Prompt_Data_List_MS_Key = promptModel.Id;

                                        string temp_selected_values = string.Empty;
                                        string[] _value_splitter = new string[1];
                                        _value_splitter[0] = ",";
                                        MSPromptTypeItemCollection temp_msptc = new MSPromptTypeItemCollection();
                                        if (!string.IsNullOrEmpty(newNameValuePair.Parameter_Value))
                                        {
                                            string val_check = string.Empty;
                                            string[] _valueSplitter = { "#_#" };
                                            // The rebuilt value has the form 'TypeId#_#v1,v2'. The
                                            // first piece selects Selected_MS_PromptValueType by
                                            // matching Id as text, and the second piece is the
                                            // comma list of selections.
                                            var tempArrayValueType = newNameValuePair.Parameter_Value.Trim().Split(_valueSplitter, StringSplitOptions.RemoveEmptyEntries);
                                            if (tempArrayValueType.Count() > 0)
                                            {
                                                val_check = tempArrayValueType[0];
                                                newNameValuePair.Selected_MS_PromptValueType = newNameValuePair.MS_Prompt_Value_Type.Where(r => r.Id == val_check).FirstOrDefault();
                                            }
                                            if (tempArrayValueType.Count() > 1)
                                            {
                                                val_check = tempArrayValueType[1];
                                            }

                                            string[] _nameValueCollection_Micro = val_check.Split(_value_splitter, StringSplitOptions.None);
                                            foreach (var item_S in promptModel.Prompt_Data_List)
                                            {
                                                bool selected = false;
                                                // An item is selected when any comma piece contains
                                                // its key. For example, '2#_#North,South' gives the
                                                // pieces 'North' and 'South', so key North is
                                                // selected and key East is not.
                                                string str_parameter_Micro = _nameValueCollection_Micro.Where(r => r.Contains(item_S.Key)).FirstOrDefault();
                                                if (!string.IsNullOrEmpty(str_parameter_Micro))
                                                {
                                                    selected = true;
                                                }
                                                temp_msptc.Add(new Selvivik.Entities.MSPromptTypeItem(item_S.Key, item_S.Value, selected, item_S.Selection));
                                            }

                                            promptModel.Prompt_Data_List = temp_msptc;
                                        }
                                        else
                                        {
                                            // With no stored value, every item is copied
                                            // unselected, keeping its key, value and selection
                                            // text.
                                            foreach (var item_S in promptModel.Prompt_Data_List)
                                            {
                                                bool selected = false;
                                                temp_msptc.Add(new Selvivik.Entities.MSPromptTypeItem(item_S.Key, item_S.Value, selected, item_S.Selection));
                                            }
                                            promptModel.Prompt_Data_List = temp_msptc;
                                        }


                                        // The join uses each selected item's Value, not its Key,
                                        // while every item is copied into the pair's MicroStrategy
                                        // list.
                                        foreach (var item_S in promptModel.Prompt_Data_List)
                                        {
                                            if (item_S.Selected)
                                            {
                                                temp_selected_values = temp_selected_values + item_S.Value + ",";
                                            }

                                            newNameValuePair.Prompt_Data_List_MS.Add(new Selvivik.Entities.MSPromptTypeItem(item_S.Key, item_S.Value, item_S.Selected, item_S.Selection));
                                        }

                                        if (temp_selected_values.EndsWith(","))
                                        {
                                            temp_selected_values = temp_selected_values.ToString().Substring(0, temp_selected_values.ToString().Length - 1);
                                        }
                                        // The stored text begins with the type id, so it normally
                                        // differs from the join. The type is then taken again from
                                        // the first piece, and the selection becomes the second
                                        // piece. In the example above, the join 'North' is
                                        // replaced by 'North,South'.
                                        if (string.IsNullOrEmpty(newNameValuePair.Parameter_Value) || newNameValuePair.Parameter_Value != temp_selected_values)
                                        {
                                            string[] _valueSplitter = { "#_#" };
                                            var tempArrayValueType = newNameValuePair.Parameter_Value.Trim().Split(_valueSplitter, StringSplitOptions.RemoveEmptyEntries);
                                            if (tempArrayValueType.Count() > 0)
                                            {
                                                string val_check = tempArrayValueType[0];
                                                newNameValuePair.Selected_MS_PromptValueType = newNameValuePair.MS_Prompt_Value_Type.Where(r => r.Id == val_check).FirstOrDefault();
                                            }
                                            if (tempArrayValueType.Count() > 1)
                                            {
                                                temp_selected_values = tempArrayValueType[1];
                                            }
                                        }
                                        // All items share the selection text, and the first item
                                        // becomes MS_Parameter_Value.
                                        foreach (MSPromptTypeItem item_c in newNameValuePair.Prompt_Data_List_MS)
                                        {
                                            item_c.Selection = temp_selected_values;
                                        }
                                        newNameValuePair.MS_Parameter_Value = newNameValuePair.Prompt_Data_List_MS.FirstOrDefault();
                                        newNameValuePair.MS_Parameter_Value.Selection = temp_selected_values;
                                    }
                                    else
                                    {
                                        // No prompt label matches this name. The first piece still
                                        // sets the type, and a second piece, if present, is added
                                        // as one selected item that becomes MS_Parameter_Value.
                                        string[] _valueSplitter = { "#_#" };
                                        var tempArrayValueType = newNameValuePair.Parameter_Value.Trim().Split(_valueSplitter, StringSplitOptions.RemoveEmptyEntries);
                                        if (tempArrayValueType.Count() > 0)
                                        {
                                            string val_check = tempArrayValueType[0];
                                            newNameValuePair.Selected_MS_PromptValueType = newNameValuePair.MS_Prompt_Value_Type.Where(r => r.Id == val_check).FirstOrDefault();
                                        }
                                        if (tempArrayValueType.Count() > 1)
                                        {
                                            newNameValuePair.Prompt_Data_List_MS.Add(new Selvivik.Entities.MSPromptTypeItem(tempArrayValueType[1], tempArrayValueType[1], true, tempArrayValueType[1]));
                                            newNameValuePair.MS_Parameter_Value = newNameValuePair.Prompt_Data_List_MS.FirstOrDefault();
                                            newNameValuePair.MS_Parameter_Value.Selection = tempArrayValueType[1];
                                        }
                                    }
                                }
                            }
                        }
                        // One entry per stored pair, in stored order, added only by the latest call.
                        if (callNumber == this._updateParametersCallCount)
                        {
                            this.Param_Collection.Add(newNameValuePair);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the whole pass. Entries already added remain in
                // Param_Collection, and model.Parameters keeps any defaults appended before the
                // failure.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // This runs on every exit, including a null model, a logged exception and a call
                // overtaken by a newer one.
                this.Parameters_Collection = null;
            }
        }
    }
}
