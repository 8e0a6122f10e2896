/*
 * Builds the editable parameter list for a BI report model by comparing its stored parameter
 * string with the prompts the model's BI platform reports. For BusinessObjects (Webi or Crystal),
 * Cognos and BI Publisher, the single async method fetches prompt XML on a worker thread; for
 * MicroStrategy it gets a prompt collection from its service context. For new BusinessObjects,
 * Cognos and BI Publisher models it appends a default entry to model.Parameters for each prompt
 * not yet named there, while MicroStrategy's list is rebuilt entirely from its prompts. It then
 * splits the "&"-separated "name=value" string and turns each pair into a
 * Parameter_Collection_Values item in Param_Collection, decoding markers such as "#_#", "#-#",
 * "(#0#)" and "(#1#)" into types and selections. The prompt XML and MicroStrategy prompts fetched
 * in the first stage are read again in the second, so the two stages must run in this order.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Selvivik.Lib;
using Selvivik.Data;
using Selvivik.Common.Logging;
using System.Windows.Threading;

using Selvivik.Entities;
using System.Data;
using Selvivik.Common.Data;
using System.Linq;

using System.Data.Common;

using System.Web;
using Selvivik.Common;
using Selvivik.Common.Core;
using Selvivik.Common.Helper;
using BusinessObjects.DSWS.Session;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Nothing is returned: the result is the refilled Param_Collection and, for new
        /// BusinessObjects, Cognos or BI Publisher models, a possibly longer model.Parameters. A
        /// null model leaves the collection empty. Exceptions raised inside the try are logged
        /// rather than rethrown.
        /// </summary>
        private async System.Threading.Tasks.Task LoadParameterCollection(BIReportModel model)
        {
            // Cleared before the try, so a null model or a failure during loading never leaves
            // parameters from a previously loaded model in the list.
            Param_Collection.Clear();
            try
            {
                // Declared outside the platform branches because the second stage deserializes
                // this same XML again for the REST BusinessObjects and Cognos cases. It stays
                // empty for MicroStrategy and whenever no XML was fetched.
                string promptXml = string.Empty;
                if (model != null)
                {
                    // "&" separates pairs and "=" separates a name from its value, both when
                    // stored pairs are checked and when the final list is split.
                    string[] parameterSeparator = new string[] { "&" };
                    string[] valueSeparator = new string[] { "=" };
                    string addedParameters = string.Empty;
                    string msParameters = string.Empty;
                    // Filled only by the MicroStrategy branch and searched again when each
                    // MicroStrategy parameter is matched to its prompt. If the service returns
                    // null or no prompts, msParameters ends up empty, so no parameter reaches that
                    // lookup.
                    MicroPromptModelCollection msPrompts = new MicroPromptModelCollection();

                    if (model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        // Taken before anything is appended, so the existence check below compares
                        // prompts only against pairs the model already stored.
                        string[] existingParameters = model.Parameters.Split(parameterSeparator, StringSplitOptions.RemoveEmptyEntries);
                        string docId = SAPBOServiceContext.Instance.GetReportID(model.BIModel, model.SAP_REPORT_CUID);
                        // PagePath holds segments joined by "--", and only the first is used:
                        // "abc_7--rest" gives pageId "abc_7".
                        string pageId = model.PagePath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                        string[] underscoreSeparator = new string[] { "_" };
                        string[] pageParts = pageId.Split(underscoreSeparator, StringSplitOptions.RemoveEmptyEntries);
                        // When the page id has a second underscore-separated piece, it is appended
                        // to the report id: pageId "abc_7" turns docId "D" into "D_7". Later
                        // pieces are ignored.
                        if (pageParts.Count() > 1)
                        {
                            docId = docId + "_" + pageParts[1];
                        }

                        // Report and Document models fetch Webi prompts and CrystalReport models
                        // fetch Crystal prompts. Any other model type fetches nothing, so only the
                        // join below touches Parameters.
                        if (model.Model_type == BIModelType.Report || model.Model_type == BIModelType.Document)
                        {
                            string tempDocId = docId;
                            if (model.Model_type == BIModelType.Document)
                            {
                                tempDocId = docId;
                            }
                            else
                            {
                                // Reports use only the text before the first underscore, which
                                // drops the page suffix added above: "D_7" becomes "D". Documents
                                // keep the full id.
                                string[] docIdSeparator = new string[] { "_" };
                                string[] docIdParts = docId.Split(docIdSeparator, StringSplitOptions.RemoveEmptyEntries);
                                if (docIdParts.Count() > 0)
                                {
                                    tempDocId = docIdParts[0];
                                }
                            }
                            // Task.Run moves the service call off the calling thread, and the
                            // method resumes once the prompt XML is available.
                            promptXml = await System.Threading.Tasks.Task.Run(() => GetWebiPromptXml(model, tempDocId));
                        }
                        else if (model.Model_type == BIModelType.CrystalReport)
                        {
                            promptXml = await System.Threading.Tasks.Task.Run(() => GetCrystalPromptXml(model, docId));
                        }

                        // Empty XML leaves nothing to compare; the join below still runs and
                        // returns the stored string unchanged.
                        if (!string.IsNullOrEmpty(promptXml))
                        {
                            SAPPromptModelCollection sapPrompts = XmlHelper.Deserialize<SAPPromptModelCollection>(promptXml);
                            foreach (SAPPromptModel prompt in sapPrompts)
                            {
                                bool exists = false;
                                foreach (string parameter in existingParameters)
                                {
                                    string[] nameValue = parameter.Split(valueSeparator, StringSplitOptions.RemoveEmptyEntries);
                                    // A prompt counts as present when the URL-decoded,
                                    // upper-cased, trimmed name of any stored pair contains its
                                    // decoded label. Because the test is containment rather than
                                    // equality, names carrying a prefix, such as the type text the
                                    // SOAP branch puts before the label, still match. A label that
                                    // is a substring of another name also counts as present.
                                    if (nameValue.Length >= 1 && HttpUtility.UrlDecode(nameValue[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(prompt.Prompt_Label_URL).ToUpper().Trim()))
                                    {
                                        exists = true;
                                        break;
                                    }
                                }

                                // Only new models receive default entries; for other models the
                                // stored string is not extended.
                                if (!exists && model.Is_New)
                                {
                                    // SOAP entries are written as type text followed directly by
                                    // the label, then " = " and the URL default values. With type
                                    // text "IsS" and label "Country" the entry is "IsSCountry =
                                    // <defaults>&"; the second stage reads the first three
                                    // characters back as the type.
                                    if ((model.Model_type == BIModelType.Report || model.Model_type == BIModelType.Document)
                                        && model.BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.SOAP)
                                    {
                                        string defaultValues = prompt.Prompt_DefaultValues_URL;
                                        addedParameters = addedParameters + prompt.Prompt_Type.ToString() + prompt.Prompt_Label_URL + " = " + defaultValues + "&";
                                        continue;
                                    }
                                    // REST entries carry only the label and the REST default
                                    // values, with no type prefix, so the second stage matches
                                    // them back to prompts by label.
                                    if ((model.Model_type == BIModelType.Report || model.Model_type == BIModelType.Document)
                                        && model.BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                                    {
                                        string defaultValues = prompt.Prompt_DefaultValues_REST;
                                        addedParameters = addedParameters + prompt.Prompt_Label_URL + " = " + defaultValues + "&";
                                        continue;
                                    }
                                    // Crystal entries put the parameter kind before the label and
                                    // the value type before the current values. Kind "K", label
                                    // "L", value type "T" and values "v" give "K#_#L = T #-# v&",
                                    // which the second stage splits on "#_#" and "#-#". This check
                                    // does not look at the SDK type.
                                    if (model.Model_type == BIModelType.CrystalReport)
                                    {
                                        string currentValues = prompt.CrystalPrompt_CurrentValues;
                                        currentValues = prompt.CrystalPromptValue_Type + " #-# " + currentValues;
                                        addedParameters = addedParameters + prompt.CrystalPrompt_Type.ToString() + "#_#" + prompt.Prompt_Label + " = " + currentValues + "&";
                                    }
                                }
                            }
                        }

                        // Joins stored and added pairs with "&" and drops one trailing "&". Stored
                        // "a=1" plus added "b = 2&" gives "a=1&b = 2"; with nothing added, "a=1&"
                        // is trimmed back to "a=1". An empty stored string leaves a leading "&",
                        // which the RemoveEmptyEntries split later ignores.
                        model.Parameters = model.Parameters + "&" + addedParameters;
                        if (model.Parameters.EndsWith("&"))
                        {
                            model.Parameters = model.Parameters.Substring(0, model.Parameters.Length - 1);
                        }
                    }
                    else if (model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        string[] existingParameters = model.Parameters.Split(parameterSeparator, StringSplitOptions.RemoveEmptyEntries);
                        // For Cognos, the first "--" segment of PagePath itself is the id sent to
                        // the prompt service, with no underscore handling.
                        string docId = model.PagePath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                        promptXml = await System.Threading.Tasks.Task.Run(() => GetCognosPromptXml(model, docId));

                        if (!string.IsNullOrEmpty(promptXml))
                        {
                            CognosPromptModelCollection cognosPrompts = XmlHelper.Deserialize<CognosPromptModelCollection>(promptXml);
                            foreach (CognosPromptModel prompt in cognosPrompts)
                            {
                                bool exists = false;
                                foreach (string parameter in existingParameters)
                                {
                                    string[] nameValue = parameter.Split(valueSeparator, StringSplitOptions.RemoveEmptyEntries);
                                    // Same containment test as for BusinessObjects, but against
                                    // the plain Prompt_Label.
                                    if (nameValue.Length >= 1 && HttpUtility.UrlDecode(nameValue[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(prompt.Prompt_Label).ToUpper().Trim()))
                                    {
                                        exists = true;
                                        break;
                                    }
                                }

                                if (!exists && model.Is_New)
                                {
                                    // For a new model, every value the prompt offers is marked
                                    // selected, so the default entry preselects all of them.
                                    Dictionary<string, bool> promptData = new Dictionary<string, bool>();
                                    foreach (KeyValuePair<string, bool> item in prompt.Prompt_Data_List)
                                    {
                                        promptData.Add(item.Key, true);
                                    }
                                    // This replaces the list only on this deserialized copy. The
                                    // second stage deserializes promptXml again and rebuilds the
                                    // selection from the parameter string.
                                    prompt.Prompt_Data_List = promptData;

                                    string selectedValues = string.Empty;
                                    foreach (KeyValuePair<string, bool> item in prompt.Prompt_Data_List)
                                    {
                                        if (item.Value)
                                        {
                                            selectedValues = selectedValues + item.Key + "#_#";
                                        }
                                    }

                                    // The "(#0#)" marker before the values is read back as value
                                    // type 0 in the second stage. Label "Region" with values "A"
                                    // and "B" gives "Region = (#0#)A#_#B#_#", keeping the trailing
                                    // separator.
                                    string promptParameter = prompt.Prompt_Label + " = (#0#)" + selectedValues;
                                    if (!string.IsNullOrEmpty(promptParameter))
                                    {
                                        addedParameters = addedParameters + promptParameter + "&";
                                    }
                                }
                            }
                        }

                        // Same join and single trailing-"&" trim as the BusinessObjects branch.
                        model.Parameters = model.Parameters + "&" + addedParameters;
                        if (model.Parameters.EndsWith("&"))
                        {
                            model.Parameters = model.Parameters.Substring(0, model.Parameters.Length - 1);
                        }
                    }
                    else if (model.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                    {
                        string[] existingParameters = model.Parameters.Split(parameterSeparator, StringSplitOptions.RemoveEmptyEntries);
                        // BI Publisher prompts are fetched from the model alone, without a
                        // page-derived id.
                        promptXml = await System.Threading.Tasks.Task.Run(() => GetBIPPromptXml(model));

                        if (!string.IsNullOrEmpty(promptXml))
                        {
                            BIP_PromptModelCollection bipPrompts = XmlHelper.Deserialize<BIP_PromptModelCollection>(promptXml);
                            foreach (BIP_PromptModel prompt in bipPrompts)
                            {
                                bool exists = false;
                                foreach (string parameter in existingParameters)
                                {
                                    string[] nameValue = parameter.Split(valueSeparator, StringSplitOptions.RemoveEmptyEntries);
                                    if (nameValue.Length >= 1 && HttpUtility.UrlDecode(nameValue[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(prompt.Prompt_Label).ToUpper().Trim()))
                                    {
                                        exists = true;
                                        break;
                                    }
                                }

                                if (!exists && model.Is_New)
                                {
                                    string defaultValue = prompt.Prompt_DefaultValue;
                                    // Text prompts keep Prompt_DefaultValue. Menus use all offered
                                    // values joined by commas, and dates use the start and end
                                    // joined by a comma; values "X" and "Y" give "X,Y".
                                    if (prompt.Prompt_Type == BIP_UIType.Text)
                                    {
                                    }
                                    else if (prompt.Prompt_Type == BIP_UIType.Menu)
                                    {
                                        defaultValue = string.Join(",", prompt.Prompt_Values);
                                    }
                                    else if (prompt.Prompt_Type == BIP_UIType.Date)
                                    {
                                        defaultValue = prompt.Prompt_StartDate + "," + prompt.Prompt_EndDate;
                                    }
                                    // Entries read "Label = Type#_#default&". A Menu prompt "P"
                                    // offering "X" and "Y" becomes "P = Menu#_#X,Y&", which the
                                    // second stage splits on "#_#" into type and value.
                                    addedParameters = addedParameters + prompt.Prompt_Label.ToString() + " = " + prompt.Prompt_Type.ToString() + "#_#" + defaultValue + "&";
                                }
                            }
                        }

                        model.Parameters = model.Parameters + "&" + addedParameters;
                        if (model.Parameters.EndsWith("&"))
                        {
                            model.Parameters = model.Parameters.Substring(0, model.Parameters.Length - 1);
                        }
                    }
                    else if (model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        // MicroStrategy uses neither Is_New nor an existence check. The stored
                        // string goes to the service with the request, and the parameter list is
                        // then rebuilt from the prompts it returns.
                        msParameters = model.Parameters;
                        string serviceLog = string.Empty;
                        // Report models pass false as the second argument and every other model
                        // type passes true; both calls fill serviceLog through ref.
                        if (model.Model_type == BIModelType.Report)
                        {
                            msPrompts = MicroStrategyServiceContext.Instance.GetMicroStrategyPromptsData(model.BIModel, false, model.SAP_REPORT_CUID, ref serviceLog, true, msParameters);
                        }
                        else
                        {
                            msPrompts = MicroStrategyServiceContext.Instance.GetMicroStrategyPromptsData(model.BIModel, true, model.SAP_REPORT_CUID, ref serviceLog, true, msParameters);
                        }
                        // The service's log text is written at Info level whether or not prompts
                        // came back.
                        Logger4Net.Write(LogLevel.Info, serviceLog);

                        if (msPrompts != null && msPrompts.Count > 0)
                        {
                            foreach (MicroPromptModel prompt in msPrompts)
                            {
                                prompt.Prompt_Data_selected = new Dictionary<string, string>();
                                foreach (KeyValuePair<string, string> item in prompt.Prompt_Data)
                                {
                                    // A value counts as selected when its key appears in the
                                    // stored string wrapped in double quotes. The ContainsKey test
                                    // keeps only the first occurrence if Prompt_Data yields a key
                                    // twice.
                                    if (msParameters.Contains("\"" + item.Key + "\"") && !prompt.Prompt_Data_selected.ContainsKey(item.Key))
                                    {
                                        if (prompt.Prompt_Type == EnumWebPromptType.WebPromptTypeConstant)
                                        {
                                            // Constant prompts take the value parsed out of the
                                            // stored string for that key, and fall back to the
                                            // offered value when parsing yields nothing.
                                            string constantValue = MicroStrategyServiceContext.Instance.ParseMSConstantPrompt(msParameters, item.Key);
                                            if (!string.IsNullOrEmpty(constantValue))
                                            {
                                                prompt.Prompt_Data_selected.Add(item.Key, constantValue);
                                            }
                                            else
                                            {
                                                prompt.Prompt_Data_selected.Add(item.Key, item.Value);
                                            }
                                        }
                                        else
                                        {
                                            prompt.Prompt_Data_selected.Add(item.Key, item.Value);
                                        }
                                    }
                                }

                                // Builds "<numeric prompt type>#_#<values joined by commas>". With
                                // type value n and selections "x" and "y" the result is "n#_#x,y";
                                // with nothing selected it is "n#_#". Any exception here is
                                // swallowed, so the prompt still contributes its display string.
                                try
                                {
                                    prompt.Prompt_Selected_values = string.Empty;
                                    foreach (KeyValuePair<string, string> selected in prompt.Prompt_Data_selected)
                                    {
                                        prompt.Prompt_Selected_values = prompt.Prompt_Selected_values + selected.Value + ",";
                                    }
                                    if (prompt.Prompt_Selected_values.EndsWith(","))
                                    {
                                        prompt.Prompt_Selected_values = prompt.Prompt_Selected_values.Substring(0, prompt.Prompt_Selected_values.Length - 1);
                                    }
                                    prompt.Prompt_Selected_values = (int)prompt.Prompt_Type + "#_#" + prompt.Prompt_Selected_values;
                                }
                                catch
                                {
                                }

                                // Only a non-empty display string becomes a parameter entry;
                                // prompts returning null or empty are left out of the rebuilt
                                // list.
                                string displayString = prompt.GetPromptDisplayBoxString();
                                if (!string.IsNullOrEmpty(displayString))
                                {
                                    addedParameters = addedParameters + displayString + "&";
                                }
                            }
                        }

                        // The rebuilt list replaces the stored one rather than extending it, and
                        // model.Parameters itself is not modified. With no prompts, "&" is trimmed
                        // to an empty string and no parameters are produced.
                        msParameters = "&" + addedParameters;
                        if (msParameters.EndsWith("&"))
                        {
                            msParameters = msParameters.Substring(0, msParameters.Length - 1);
                        }
                    }

                    string[] parameters = null;
                    // MicroStrategy reads its rebuilt string; every other platform reads
                    // model.Parameters as extended above. A platform matched by none of the
                    // branches below keeps plain decoded names and values.
                    if (model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        parameters = msParameters.Split(parameterSeparator, StringSplitOptions.RemoveEmptyEntries);
                    }
                    else
                    {
                        parameters = model.Parameters.Split(parameterSeparator, StringSplitOptions.RemoveEmptyEntries);
                    }

                    foreach (string parameter in parameters)
                    {
                        // With RemoveEmptyEntries, a pair with nothing after "=" yields only a
                        // name, and "=v" yields "v" as the name. Text after a second "=" is not
                        // read.
                        string[] nameValue = parameter.Split(valueSeparator, StringSplitOptions.RemoveEmptyEntries);
                        Parameter_Collection_Values newNameValuePair = new Parameter_Collection_Values();
                        newNameValuePair.model_id = model.Id;
                        if (nameValue.Length >= 1)
                        {
                            // Names and values are URL-decoded, which also turns "+" into a space,
                            // and then trimmed, so the " = " spacing written by the first stage
                            // disappears.
                            newNameValuePair.Parameter_Name = HttpUtility.UrlDecode(nameValue[0]).Trim();
                        }
                        if (nameValue.Length >= 2)
                        {
                            newNameValuePair.Parameter_Value = HttpUtility.UrlDecode(nameValue[1]).Trim();
                        }

                        // SOAP BusinessObjects names begin with the three-letter type text written
                        // by the first stage.
                        if (model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS
                            && (model.Model_type == BIModelType.Report || model.Model_type == BIModelType.Document)
                            && model.BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.SOAP)
                        {
                            // The prefix is compared case-insensitively and selects the entry in
                            // Parameter_Type_Collection whose Item is that enum name. An unknown
                            // prefix leaves Parameter_Type as it was.
                            if (newNameValuePair.Parameter_Name.ToUpper().StartsWith("ISS"))
                            {
                                newNameValuePair.Parameter_Type = newNameValuePair.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.IsS.ToString()).FirstOrDefault();
                            }
                            else if (newNameValuePair.Parameter_Name.ToUpper().StartsWith("ISM"))
                            {
                                newNameValuePair.Parameter_Type = newNameValuePair.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.IsM.ToString()).FirstOrDefault();
                            }
                            else if (newNameValuePair.Parameter_Name.ToUpper().StartsWith("ISR"))
                            {
                                newNameValuePair.Parameter_Type = newNameValuePair.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.IsR.ToString()).FirstOrDefault();
                            }
                            // The first three characters are removed whether or not the prefix was
                            // recognised, so "IsSCountry" becomes "Country".
                            newNameValuePair.Parameter_Name = newNameValuePair.Parameter_Name.Trim().Substring(3, newNameValuePair.Parameter_Name.Trim().Length - 3);
                        }
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS
                            && (model.Model_type == BIModelType.Report || model.Model_type == BIModelType.Document)
                            && model.BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                        {
                            // REST names have no prefix, so the prompt definitions are needed to
                            // rebuild the selectable values. Without prompt XML the pair keeps its
                            // plain name and value.
                            if (!string.IsNullOrEmpty(promptXml))
                            {
                                // Deserialized afresh for each parameter, so changes made to these
                                // prompt objects do not carry over to the next parameter.
                                SAPPromptModelCollection sapPrompts = XmlHelper.Deserialize<SAPPromptModelCollection>(promptXml);
                                foreach (SAPPromptModel prompt in sapPrompts)
                                {
                                    // Same containment test as in the first stage, on the plain
                                    // label. If several prompts match, each one overwrites the
                                    // item's list and current value, so the last match wins.
                                    if (HttpUtility.UrlDecode(newNameValuePair.Parameter_Name).ToUpper().Trim().Contains(HttpUtility.UrlDecode(prompt.Prompt_Label).ToUpper().Trim()))
                                    {
                                        newNameValuePair.Prompt_Data_List = new CognosPromptTypeItemCollection();
                                        newNameValuePair.Is_Required = prompt.Is_Required;
                                        string selectedValues = string.Empty;
                                        string[] itemSeparator = new string[] { "#_#" };
                                        sappromptitemCollection promptItems = new sappromptitemCollection();
                                        // A stored value may begin with "(#0#)" or "(#1#)".
                                        // Splitting on both markers strips it, and only the first
                                        // remaining piece is read as the "#_#"-separated list of
                                        // selected ids.
                                        if (!string.IsNullOrEmpty(newNameValuePair.Parameter_Value))
                                        {
                                            string values = string.Empty;
                                            string[] valueTypeSeparators = new string[] { "(#0#)", "(#1#)" };
                                            string[] valueParts = newNameValuePair.Parameter_Value.Trim().Split(valueTypeSeparators, StringSplitOptions.RemoveEmptyEntries);
                                            if (valueParts.Count() > 0)
                                            {
                                                values = valueParts[0];
                                            }
                                            // For "(#1#)A#_#C" the stripped text is "A#_#C",
                                            // giving the ids "A" and "C".
                                            string[] selectedItems = values.Split(itemSeparator, StringSplitOptions.None);
                                            foreach (sappromptitem item in prompt.Prompt_Data_List)
                                            {
                                                bool isSelected = false;
                                                string match = selectedItems.Where(s => s == item.Id).FirstOrDefault();
                                                // An offered id is selected only when it equals a
                                                // stored id exactly; an empty piece, as left by a
                                                // trailing "#_#", selects nothing.
                                                if (!string.IsNullOrEmpty(match))
                                                {
                                                    isSelected = true;
                                                }
                                                promptItems.Add(new sappromptitem() { Id = item.Id, Is_selected = isSelected });
                                            }
                                            prompt.Prompt_Data_List = promptItems;
                                        }
                                        else
                                        {
                                            // With no stored value, every offered id is listed
                                            // unselected.
                                            foreach (sappromptitem item in prompt.Prompt_Data_List)
                                            {
                                                bool isSelected = false;
                                                promptItems.Add(new sappromptitem() { Id = item.Id, Is_selected = isSelected });
                                            }
                                            prompt.Prompt_Data_List = promptItems;
                                        }

                                        // Copies each offered id into the item's list and joins
                                        // the selected ids with "#_#", dropping one trailing
                                        // separator: selections A and C give "A#_#C".
                                        foreach (sappromptitem item in prompt.Prompt_Data_List)
                                        {
                                            if (item.Is_selected)
                                            {
                                                selectedValues = selectedValues + item.Id + "#_#";
                                            }
                                            newNameValuePair.Prompt_Data_List.Add(new CognosPromptTypeItem(item.Id, item.Is_selected));
                                        }
                                        if (selectedValues.EndsWith("#_#"))
                                        {
                                            selectedValues = selectedValues.Substring(0, selectedValues.Length - 3);
                                        }

                                        // Runs whenever the stored value differs from the rebuilt
                                        // join, for example when it begins with a marker. The
                                        // marker sets the value type to the entry with Id 0 or 1,
                                        // and the text after the marker replaces selectedValues:
                                        // "(#1#)A#_#C" gives Id 1 and "A#_#C". An empty value
                                        // keeps the rebuilt join.
                                        if (string.IsNullOrEmpty(newNameValuePair.Parameter_Value) || newNameValuePair.Parameter_Value != selectedValues)
                                        {
                                            string[] valueTypeSeparators = new string[] { "(#0#)", "(#1#)" };
                                            if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
                                            {
                                                newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                            }
                                            else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
                                            {
                                                newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                            }
                                            string[] valueParts = newNameValuePair.Parameter_Value.Trim().Split(valueTypeSeparators, StringSplitOptions.RemoveEmptyEntries);
                                            if (valueParts.Count() > 0)
                                            {
                                                selectedValues = valueParts[0];
                                            }
                                        }

                                        // Each listed item gets the same selection text; the first
                                        // of them becomes Cognos_Parameter_Value below.
                                        foreach (CognosPromptTypeItem item in newNameValuePair.Prompt_Data_List)
                                        {
                                            item.Selection = selectedValues;
                                        }

                                        // With no offered values, a standalone item built from the
                                        // selection text serves as the current value.
                                        if (newNameValuePair.Prompt_Data_List.Count > 0)
                                        {
                                            newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
                                            newNameValuePair.Cognos_Parameter_Value.Selection = selectedValues;
                                        }
                                        else
                                        {
                                            newNameValuePair.Cognos_Parameter_Value = new CognosPromptTypeItem(selectedValues, false, selectedValues);
                                            newNameValuePair.Cognos_Parameter_Value.Selection = selectedValues;
                                        }
                                    }
                                    else if (prompt == sapPrompts.Last()
                                        && !sapPrompts.Any(p => HttpUtility.UrlDecode(newNameValuePair.Parameter_Name).ToUpper().Trim().Contains(HttpUtility.UrlDecode(p.Prompt_Label).ToUpper().Trim())))
                                    {
                                        // Runs once, at the last prompt, when no prompt label matched.
                                        string[] valueTypeSeparators = new string[] { "(#0#)", "(#1#)" };
                                        // With no matching prompt, the stored value itself becomes
                                        // the only selected item. The marker sets the value type,
                                        // and the text after it ("x" from "(#0#)x") becomes the
                                        // item id and selection.
                                        if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
                                        {
                                            newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                        }
                                        else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
                                        {
                                            newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                        }
                                        string[] valueParts = newNameValuePair.Parameter_Value.Trim().Split(valueTypeSeparators, StringSplitOptions.RemoveEmptyEntries);
                                        if (valueParts.Count() > 0)
                                        {
                                            newNameValuePair.Prompt_Data_List.Add(new CognosPromptTypeItem(valueParts[0], true, valueParts[0]));
                                            if (newNameValuePair.Prompt_Data_List.Count > 0)
                                            {
                                                newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
                                                newNameValuePair.Cognos_Parameter_Value.Selection = valueParts[0];
                                            }
                                            else
                                            {
                                                newNameValuePair.Cognos_Parameter_Value = new CognosPromptTypeItem(valueParts[0], false, valueParts[0]);
                                                newNameValuePair.Cognos_Parameter_Value.Selection = valueParts[0];
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS && model.Model_type == BIModelType.CrystalReport)
                        {
                            // Crystal names carry the parameter kind before "#_#", and values
                            // carry the value type before "#-#", as written by the first stage.
                            string[] nameSeparator = new string[] { "#_#" };
                            string[] valueTypeSeparator = new string[] { "#-#" };
                            string[] nameParts = newNameValuePair.Parameter_Name.Split(nameSeparator, StringSplitOptions.RemoveEmptyEntries);
                            if (nameParts.Length >= 1)
                            {
                                // None of the three kind names contains another, so at most one of
                                // these tests matches. "ParameterFieldDiscreteValue#_#Region"
                                // selects the discrete kind, and the name becomes "Region".
                                if (nameParts[0].ToUpper().Contains("PARAMETERFIELDRANGEVALUE"))
                                {
                                    newNameValuePair.Parameter_Crystal_Type = newNameValuePair.Parameter_CrystalType_Collection.Where(r => r.Item == SAPPromptType.ParameterFieldRangeValue.ToString()).FirstOrDefault();
                                }
                                if (nameParts[0].ToUpper().Contains("PARAMETERFIELDDISCRETEVALUE"))
                                {
                                    newNameValuePair.Parameter_Crystal_Type = newNameValuePair.Parameter_CrystalType_Collection.Where(r => r.Item == SAPPromptType.ParameterFieldDiscreteValue.ToString()).FirstOrDefault();
                                }
                                if (nameParts[0].ToUpper().Contains("PARAMETERFIELDDISCRETERANGEVALUE"))
                                {
                                    newNameValuePair.Parameter_Crystal_Type = newNameValuePair.Parameter_CrystalType_Collection.Where(r => r.Item == SAPPromptType.ParameterFieldDiscreteRangeValue.ToString()).FirstOrDefault();
                                }
                                // Without a second piece, the name keeps its full text.
                                if (nameParts.Length >= 2)
                                {
                                    newNameValuePair.Parameter_Name = nameParts[1].ToString();
                                }
                            }

                            // A value "T #-# v" splits into "T " and " v"; the second piece, with
                            // its leading space, becomes the value.
                            string[] valueParts = newNameValuePair.Parameter_Value.Split(valueTypeSeparator, StringSplitOptions.RemoveEmptyEntries);
                            // String is the value type unless a first piece parses to another
                            // member.
                            newNameValuePair.Parameter_Attribute_Type = newNameValuePair.Parameter_CrystalValueType_Collection.AsEnumerable().Where(r => r.Item == SAPCrystalAttributeType.String.ToString()).FirstOrDefault();
                            if (valueParts.Length >= 1)
                            {
                                // Parsed case-insensitively. A first piece that is not a
                                // SAPCrystalAttributeType member makes Enum.Parse throw, which
                                // ends the whole load in the outer catch.
                                SAPCrystalAttributeType attributeType = (SAPCrystalAttributeType)Enum.Parse(typeof(SAPCrystalAttributeType), valueParts[0].ToString(), true);
                                newNameValuePair.Parameter_Attribute_Type = newNameValuePair.Parameter_CrystalValueType_Collection.AsEnumerable().Where(r => r.Item == attributeType.ToString()).FirstOrDefault();
                                if (valueParts.Length >= 2)
                                {
                                    newNameValuePair.Parameter_Value = valueParts[1].ToString();
                                }
                            }
                        }
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                        {
                            // Cognos prompts are read again from the fetched XML. Without XML, an
                            // empty collection sends every pair to the unmatched branch below.
                            CognosPromptModelCollection cognosPrompts = string.IsNullOrEmpty(promptXml) ? new CognosPromptModelCollection() : XmlHelper.Deserialize<CognosPromptModelCollection>(promptXml);
                            // Here the label must equal the decoded name exactly, unlike the
                            // containment test of the first stage; the first equal prompt is used.
                            CognosPromptModel cognosPrompt = cognosPrompts.Where(r => r.Prompt_Label == newNameValuePair.Parameter_Name).FirstOrDefault();
                            if (cognosPrompt != null)
                            {
                                newNameValuePair.Prompt_Data_List = new CognosPromptTypeItemCollection();
                                string selectedValues = string.Empty;
                                string[] itemSeparator = new string[] { "#_#" };
                                Dictionary<string, bool> promptData = new Dictionary<string, bool>();
                                // Same decoding as the REST BusinessObjects case, with the
                                // prompt's values held as a key-to-selected dictionary.
                                // "(#0#)A#_#B#_#" strips to "A#_#B#_#", splits into "A", "B" and
                                // an empty piece, and marks keys A and B.
                                if (!string.IsNullOrEmpty(newNameValuePair.Parameter_Value))
                                {
                                    string values = string.Empty;
                                    string[] valueTypeSeparators = new string[] { "(#0#)", "(#1#)" };
                                    string[] valueParts = newNameValuePair.Parameter_Value.Trim().Split(valueTypeSeparators, StringSplitOptions.RemoveEmptyEntries);
                                    if (valueParts.Count() > 0)
                                    {
                                        values = valueParts[0];
                                    }
                                    string[] selectedItems = values.Split(itemSeparator, StringSplitOptions.None);
                                    foreach (KeyValuePair<string, bool> item in cognosPrompt.Prompt_Data_List)
                                    {
                                        bool isSelected = false;
                                        string match = selectedItems.Where(s => s == item.Key).FirstOrDefault();
                                        if (!string.IsNullOrEmpty(match))
                                        {
                                            isSelected = true;
                                        }
                                        promptData.Add(item.Key, isSelected);
                                    }
                                    cognosPrompt.Prompt_Data_List = promptData;
                                }
                                else
                                {
                                    foreach (KeyValuePair<string, bool> item in cognosPrompt.Prompt_Data_List)
                                    {
                                        bool isSelected = false;
                                        promptData.Add(item.Key, isSelected);
                                    }
                                    cognosPrompt.Prompt_Data_List = promptData;
                                }

                                // Rebuilds the item list in dictionary order and joins the
                                // selected keys with "#_#", trimming one trailing separator.
                                foreach (KeyValuePair<string, bool> item in cognosPrompt.Prompt_Data_List)
                                {
                                    if (item.Value)
                                    {
                                        selectedValues = selectedValues + item.Key + "#_#";
                                    }
                                    newNameValuePair.Prompt_Data_List.Add(new CognosPromptTypeItem(item.Key, item.Value));
                                }
                                if (selectedValues.EndsWith("#_#"))
                                {
                                    selectedValues = selectedValues.Substring(0, selectedValues.Length - 3);
                                }

                                // Continuing the example, the stored value differs from "A#_#B".
                                // The type becomes the entry with Id 0, and the selection becomes
                                // "A#_#B#_#", the text after the marker including its trailing
                                // separator.
                                if (string.IsNullOrEmpty(newNameValuePair.Parameter_Value) || newNameValuePair.Parameter_Value != selectedValues)
                                {
                                    string[] valueTypeSeparators = new string[] { "(#0#)", "(#1#)" };
                                    if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
                                    {
                                        newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                    }
                                    else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
                                    {
                                        newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                    }
                                    string[] valueParts = newNameValuePair.Parameter_Value.Trim().Split(valueTypeSeparators, StringSplitOptions.RemoveEmptyEntries);
                                    if (valueParts.Count() > 0)
                                    {
                                        selectedValues = valueParts[0];
                                    }
                                }

                                foreach (CognosPromptTypeItem item in newNameValuePair.Prompt_Data_List)
                                {
                                    item.Selection = selectedValues;
                                }

                                // The first listed value becomes Cognos_Parameter_Value; with
                                // none, a new item made from the selection text is used.
                                if (newNameValuePair.Prompt_Data_List.Count > 0)
                                {
                                    newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
                                    newNameValuePair.Cognos_Parameter_Value.Selection = selectedValues;
                                }
                                else
                                {
                                    newNameValuePair.Cognos_Parameter_Value = new CognosPromptTypeItem(selectedValues, false, selectedValues);
                                    newNameValuePair.Cognos_Parameter_Value.Selection = selectedValues;
                                }
                            }
                            else
                            {
                                // An unmatched name keeps its stored value as a single selected
                                // item once the marker is read into the value type. A value that
                                // is only a marker yields no item, and Cognos_Parameter_Value is
                                // not assigned here.
                                string[] valueTypeSeparators = new string[] { "(#0#)", "(#1#)" };
                                if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
                                {
                                    newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                }
                                else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
                                {
                                    newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                }
                                string[] valueParts = newNameValuePair.Parameter_Value.Trim().Split(valueTypeSeparators, StringSplitOptions.RemoveEmptyEntries);
                                if (valueParts.Count() > 0)
                                {
                                    newNameValuePair.Prompt_Data_List.Add(new CognosPromptTypeItem(valueParts[0], true, valueParts[0]));
                                    if (newNameValuePair.Prompt_Data_List.Count > 0)
                                    {
                                        newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
                                        newNameValuePair.Cognos_Parameter_Value.Selection = valueParts[0];
                                    }
                                    else
                                    {
                                        newNameValuePair.Cognos_Parameter_Value = new CognosPromptTypeItem(valueParts[0], false, valueParts[0]);
                                        newNameValuePair.Cognos_Parameter_Value.Selection = valueParts[0];
                                    }
                                }
                            }
                        }
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                        {
                            // BI Publisher values are "Type#_#value". StringSplitOptions.None
                            // keeps empty pieces, so "Text#_#" still yields an empty second piece.
                            string[] typeSeparator = new string[] { "#_#" };
                            string[] valueParts = newNameValuePair.Parameter_Value.Split(typeSeparator, StringSplitOptions.None);
                            if (valueParts.Length >= 1)
                            {
                                // The type piece is matched case-insensitively by containment
                                // against TEXT, DATE and MENU. Each test assigns independently, so
                                // a piece containing more than one of these words ends with the
                                // last one that matches.
                                if (valueParts[0].ToUpper().Contains("TEXT"))
                                {
                                    newNameValuePair.BIP_Parameter_Type = newNameValuePair.BIP_Parameter_Type_Collection.Where(r => r.Item == BIPPromptType.Text.ToString()).FirstOrDefault();
                                }
                                if (valueParts[0].ToUpper().Contains("DATE"))
                                {
                                    newNameValuePair.BIP_Parameter_Type = newNameValuePair.BIP_Parameter_Type_Collection.Where(r => r.Item == BIPPromptType.Date.ToString()).FirstOrDefault();
                                }
                                if (valueParts[0].ToUpper().Contains("MENU"))
                                {
                                    newNameValuePair.BIP_Parameter_Type = newNameValuePair.BIP_Parameter_Type_Collection.Where(r => r.Item == BIPPromptType.Menu.ToString()).FirstOrDefault();
                                }
                                // Only the second piece is kept as the value: "Menu#_#X,Y" becomes
                                // "X,Y". A value without "#_#" is left whole, and anything after a
                                // further "#_#" is dropped.
                                if (valueParts.Length >= 2)
                                {
                                    newNameValuePair.Parameter_Value = valueParts[1].ToString();
                                }
                            }
                        }
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                        {
                            // MicroStrategy names must equal a prompt label exactly. The prompts
                            // are the ones fetched in the first stage, and the prompt's Id becomes
                            // the item's list key.
                            MicroPromptModel msPrompt = msPrompts.Where(r => r.Prompt_Label == newNameValuePair.Parameter_Name).FirstOrDefault();
                            if (msPrompt != null)
                            {
                                newNameValuePair.Prompt_Data_List_MS = new MSPromptTypeItemCollection();
                                newNameValuePair.Prompt_Data_List_MS_Key = msPrompt.Id;
                                string selectedValues = string.Empty;
                                string[] itemSeparator = new string[] { "," };
                                MSPromptTypeItemCollection promptItems = new MSPromptTypeItemCollection();
                                // Stored values are read as "<type id>#_#<comma-separated
                                // values>". The first piece picks the value type whose Id prints
                                // the same, and the second piece, when present, lists the selected
                                // values.
                                if (!string.IsNullOrEmpty(newNameValuePair.Parameter_Value))
                                {
                                    string valueCheck = string.Empty;
                                    string[] typeSeparator = new string[] { "#_#" };
                                    string[] valueParts = newNameValuePair.Parameter_Value.Trim().Split(typeSeparator, StringSplitOptions.RemoveEmptyEntries);
                                    if (valueParts.Count() > 0)
                                    {
                                        valueCheck = valueParts[0];
                                        string valueType = valueCheck;
                                        newNameValuePair.Selected_MS_PromptValueType = newNameValuePair.MS_Prompt_Value_Type.Where(r => r.Id.ToString() == valueType).FirstOrDefault();
                                    }
                                    // With only one piece, that piece serves both as the type id
                                    // and as the value list.
                                    if (valueParts.Count() > 1)
                                    {
                                        valueCheck = valueParts[1];
                                    }
                                    string[] selectedItems = valueCheck.Split(itemSeparator, StringSplitOptions.None);
                                    foreach (MSPromptTypeItem item in msPrompt.Prompt_Data_List)
                                    {
                                        bool isSelected = false;
                                        // Offered items are matched on their Value, not their Key.
                                        // Each is copied with its Key, Value and existing
                                        // Selection while the selected flag is recomputed.
                                        string match = selectedItems.Where(s => s == item.Value).FirstOrDefault();
                                        if (!string.IsNullOrEmpty(match))
                                        {
                                            isSelected = true;
                                        }
                                        promptItems.Add(new MSPromptTypeItem(item.Key, item.Value, isSelected, item.Selection));
                                    }
                                    msPrompt.Prompt_Data_List = promptItems;
                                }
                                else
                                {
                                    foreach (MSPromptTypeItem item in msPrompt.Prompt_Data_List)
                                    {
                                        bool isSelected = false;
                                        promptItems.Add(new MSPromptTypeItem(item.Key, item.Value, isSelected, item.Selection));
                                    }
                                    msPrompt.Prompt_Data_List = promptItems;
                                }

                                // Joins the selected values with commas, dropping one trailing
                                // comma, and copies every item into the parameter's own list.
                                foreach (MSPromptTypeItem item in msPrompt.Prompt_Data_List)
                                {
                                    if (item.Selected)
                                    {
                                        selectedValues = selectedValues + item.Value + ",";
                                    }
                                    newNameValuePair.Prompt_Data_List_MS.Add(new MSPromptTypeItem(item.Key, item.Value, item.Selected, item.Selection));
                                }
                                if (selectedValues.EndsWith(","))
                                {
                                    selectedValues = selectedValues.Substring(0, selectedValues.Length - 1);
                                }

                                // Runs whenever the stored value differs from the comma join, for
                                // example when it contains "#_#". The type is read again, and the
                                // selection becomes the text after "#_#": "n#_#x,y" gives "x,y".
                                // With a single piece, the rebuilt join is kept.
                                if (string.IsNullOrEmpty(newNameValuePair.Parameter_Value) || newNameValuePair.Parameter_Value != selectedValues)
                                {
                                    string[] typeSeparator = new string[] { "#_#" };
                                    string[] valueParts = newNameValuePair.Parameter_Value.Trim().Split(typeSeparator, StringSplitOptions.RemoveEmptyEntries);
                                    if (valueParts.Count() > 0)
                                    {
                                        string valueType = valueParts[0];
                                        newNameValuePair.Selected_MS_PromptValueType = newNameValuePair.MS_Prompt_Value_Type.Where(r => r.Id.ToString() == valueType).FirstOrDefault();
                                    }
                                    if (valueParts.Count() > 1)
                                    {
                                        selectedValues = valueParts[1];
                                    }
                                }

                                foreach (MSPromptTypeItem item in newNameValuePair.Prompt_Data_List_MS)
                                {
                                    item.Selection = selectedValues;
                                }

                                // The first copied item becomes MS_Parameter_Value and carries the
                                // final selection text.
                                newNameValuePair.MS_Parameter_Value = newNameValuePair.Prompt_Data_List_MS.FirstOrDefault();
                                newNameValuePair.MS_Parameter_Value.Selection = selectedValues;
                            }
                            else
                            {
                                // An unmatched name takes the value type from the first piece.
                                // When a second piece exists, it becomes a single selected item
                                // whose key, value and selection are all that text.
                                string[] typeSeparator = new string[] { "#_#" };
                                string[] valueParts = newNameValuePair.Parameter_Value.Trim().Split(typeSeparator, StringSplitOptions.RemoveEmptyEntries);
                                if (valueParts.Count() > 0)
                                {
                                    string valueType = valueParts[0];
                                    newNameValuePair.Selected_MS_PromptValueType = newNameValuePair.MS_Prompt_Value_Type.Where(r => r.Id.ToString() == valueType).FirstOrDefault();
                                }
                                if (valueParts.Count() > 1)
                                {
                                    newNameValuePair.Prompt_Data_List_MS.Add(new MSPromptTypeItem(valueParts[1], valueParts[1], true, valueParts[1]));
                                    newNameValuePair.MS_Parameter_Value = newNameValuePair.Prompt_Data_List_MS.FirstOrDefault();
                                    newNameValuePair.MS_Parameter_Value.Selection = valueParts[1];
                                }
                            }
                        }

                        // Every parameter produces one item, whether or not it matched a prompt,
                        // in the order the string lists them.
                        Param_Collection.Add(newNameValuePair);
                    }
                    Parameters_Collection = null;
                }
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown; Param_Collection keeps whatever items were
                // added before it.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Running in finally, this leaves Parameters_Collection null after both success
                // and failure.
                Parameters_Collection = null;
            }
        }
    }
}
