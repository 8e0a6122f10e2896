/*
 * Builds the editable parameter rows for a scheduled report by merging the parameter string stored
 * on the schedule with the prompts that the BI server reports for that report.
 * FillReportParameters branches on the BI software type: Business Objects, Cognos, Power BI or
 * MicroStrategy. Each branch fetches the server's prompts, and when the schedule is new it adds
 * entries for prompts that the stored string does not yet name. A second loop then splits the
 * resulting "name=value&..." string into Parameter_Collection_Values rows. It decodes each row and
 * reads platform markers such as "#_#", "#-#", "(#0#)" and "(#1#)" back into type selections and
 * item lists. The Business Objects, Cognos and Power BI branches write the merged string back to
 * model.Parameters; the MicroStrategy branch keeps its rebuilt string local.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Controls;
using Selvivik.Controls.Browser;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.Formatting;
using Telerik.Windows.Documents.Spreadsheet.Model;
namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        #region Public Methods

        /// <summary>
        /// Declared async void, so callers cannot await it. Param_Collection is filled only after
        /// the awaited prompt fetches resume, and every exception is handled inside the method
        /// instead of reaching the caller.
        /// </summary>
        public async void FillReportParameters(ScheduleViewModel model)
        {
            // Cleared before the try, so a null model or a failed fetch leaves an empty list
            // rather than rows from a previously shown schedule.
            Param_Collection.Clear();
            try
            {
                // With a null model no rows are added, but the finally block still runs.
                if (model != null)
                {
                    // Holds the raw prompt XML from whichever platform fetch ran. It is declared
                    // outside the branches because the row loop below deserializes it again for
                    // Business Objects REST rows and for Cognos rows.
                    String sapPrompts = string.Empty;
                    // Used only by the MicroStrategy path, which keeps its stored string here and
                    // later replaces it with the rebuilt one.
                    string parameters = string.Empty;

                    // "&" separates entries and "=" separates a name from its value. Both splits
                    // drop empty pieces, so "a==b" still gives ["a","b"], and "a=" gives only
                    // ["a"].
                    string[] reportParametersSplitArray1 = new[] { "&" };
                    string[] reportParametersSplitArray2 = new[] { "=" };
                    string[] reportParametersNameValueArray = null;
                    // Collects the "label = value&" entries added for prompts that the stored
                    // string lacks; each platform branch appends it to its parameter string at the
                    // end.
                    string reportParsAll = string.Empty;
                    string[] reportParametersArray = null;

                    // Filled only by the MicroStrategy branch, and read again when that platform's
                    // rows are matched to prompts by label.
                    MicroPromptModelCollection microPromptList = new MicroPromptModelCollection();

                    if (model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        string docId = null;
                        // The stored entries, used only to decide which server prompts already
                        // have a value.
                        reportParametersArray = model.Parameters.Split(reportParametersSplitArray1, StringSplitOptions.RemoveEmptyEntries);
                        // The document id comes from the Business Objects service, looked up by
                        // the report's CUID.
                        docId = SAPBOServiceContext.Instance.GetReportID(model.BIModel, model.sap_Report_CUID);
                        // Only the part of ReportPath before the first "--" is used. For example,
                        // "Sales_2--x" gives "Sales_2", which the next split turns into
                        // ["Sales","2"].
                        String repPath = model.ReportPath.Split(new[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                        String[] repPathArray = new[] { "_" };
                        string[] docidStr = repPath.Split(repPathArray, StringSplitOptions.RemoveEmptyEntries);
                        // With two or more underscore-separated parts, only the second is appended
                        // to the id. "Sales_2" turns docId "D" into "D_2", and "A_B_C" appends
                        // "_B".
                        if (docidStr.Count() > 1)
                        {
                            docId = docId + "_" + docidStr[1];
                        }

                        //Get Updated Schedule Parameters
                        if (model.ModelType == BIModelType.WebIntelligence_Connection || model.ModelType == BIModelType.FullClient)
                        {
                            // The suffix added above is kept for FullClient models and stripped
                            // again for WebIntelligence ones.
                            String temp_docid = docId;
                            if (model.ModelType != BIModelType.FullClient)
                            {
                                // For WebIntelligence, only the text before the first "_" is sent
                                // to the SDK, so "D_2" becomes "D". An id with no underscore
                                // passes through unchanged.
                                string[] repArray = new[] { "_" };
                                string[] repPathArray2 = temp_docid.Split(repArray, StringSplitOptions.RemoveEmptyEntries);
                                if (repPathArray2.Count() > 0)
                                {
                                    temp_docid = repPathArray2[0];
                                }
                            }

                            // Task.Run moves the blocking SDK call off the calling thread. The
                            // await resumes on the captured context, so the collection updates
                            // below happen where the method started. The call receives the plain
                            // user name and the decrypted password.
                            sapPrompts = await System.Threading.Tasks.Task.Run(() =>
                              SAPBOServiceContext.Instance.GetSAPPromptsDataByCOMSDK(model.BIModel.server_name, model.BIModel.plain_user_name, model.BIModel.password_decrypted, model.BIModel.port, model.BIModel.sap_bi_sdk_type.softwareType.ToString(), model.BIModel.sap_auth_type.ToString(), temp_docid));
                        }
                        else if (model.ModelType == BIModelType.Crystal_reports_Project)
                        {
                            // Crystal prompts are fetched with the full docId, suffix included,
                            // unlike the WebIntelligence path.
                            sapPrompts = await System.Threading.Tasks.Task.Run(() =>
                                SAPBOServiceContext.Instance.GetCrystalPromptsDataByCOMSDK(model.BIModel.server_name, model.BIModel.plain_user_name, model.BIModel.password_decrypted, model.BIModel.port, model.BIModel.sap_bi_sdk_type.softwareType.ToString(), model.BIModel.sap_auth_type.ToString(), docId));
                        }

                        // If the server returns no prompts, nothing is added, although the "&"
                        // join below still runs.
                        if (!string.IsNullOrEmpty(sapPrompts))
                        {
                            // The collection is deserialized here only to add missing prompts; the
                            // row loop deserializes the same XML again for REST rows.
                            SAPPromptModelCollection outFileList = XmlHelper.Deserialize<SAPPromptModelCollection>(sapPrompts);

                            foreach (var item in outFileList)
                            {
                                // Set when any stored entry already covers this prompt; such
                                // prompts are left alone.
                                bool Is_Defined = false;

                                // A prompt counts as present when the decoded, upper-cased stored
                                // name contains its decoded label. Containment lets a prefixed SDK
                                // name match: stored "ISSRegion=East" covers label "Region"
                                // because "ISSREGION" contains "REGION".
                                foreach (string param in reportParametersArray)
                                {
                                    reportParametersNameValueArray = param.Split(reportParametersSplitArray2, StringSplitOptions.RemoveEmptyEntries);
                                    if ((reportParametersNameValueArray.Length >= 1) && (HttpUtility.UrlDecode(reportParametersNameValueArray[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(item.Prompt_Label_URL).ToUpper().Trim())))
                                    {
                                        Is_Defined = true;
                                        break;
                                    }
                                }

                                // Missing prompts get entries only when the schedule is new, so an
                                // existing schedule keeps its stored entries and gains nothing
                                // here.
                                if (!Is_Defined && model.Is_New)
                                {
                                    if (model.ModelType == BIModelType.FullClient || model.ModelType == BIModelType.WebIntelligence_Connection)
                                    {
                                        // For the Business Objects SDK, the new name is the prompt
                                        // type followed by the label. The row loop later reads the
                                        // first three characters of such names as the type prefix
                                        // and strips them.
                                        if (model.BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.SAPBOSdk)
                                        {
                                            string promptDefaultString = item.Prompt_DefaultValues_URL;

                                            // Entry form: "<Prompt_Type><label> = <default
                                            // values>&". The spaces around "=" are removed later
                                            // by Trim when the row is built.
                                            reportParsAll = reportParsAll + item.Prompt_Type + item.Prompt_Label_URL + " = " + promptDefaultString + "&";
                                        }
                                    }
                                    if (model.ModelType == BIModelType.FullClient || model.ModelType == BIModelType.WebIntelligence_Connection)
                                    {
                                        // For REST, the name is the bare label and the value comes
                                        // from the REST defaults. The row loop later rematches it
                                        // to the server prompt by label.
                                        if (model.BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                                        {
                                            string promptDefaultString = item.Prompt_DefaultValues_REST;

                                            reportParsAll = reportParsAll + item.Prompt_Label_URL + " = " + promptDefaultString + "&";
                                        }
                                    }
                                    if (model.ModelType == BIModelType.Crystal_reports_Project)
                                    {
                                        // The value type and current values are joined by "#-#",
                                        // which the Crystal row handling splits back apart.
                                        String pcurvals = item.CrystalPrompt_CurrentValues;
                                        pcurvals = item.CrystalPromptValue_Type + " #-# " + pcurvals;
                                        // Entry form: "<CrystalPrompt_Type>#_#<label> = <value
                                        // type> #-# <values>&". The row loop splits the name on
                                        // "#_#" to get the Crystal type and the label, and splits
                                        // the value on "#-#".
                                        reportParsAll = reportParsAll + item.CrystalPrompt_Type + "#_#" + item.Prompt_Label + " = " + pcurvals + "&";
                                    }
                                }
                            }
                        }
                        // Always appends "&" plus the new entries, then removes one trailing "&".
                        // For example, "a=1" with "b=2&" becomes "a=1&b=2". With no additions,
                        // "a=1&" goes back to "a=1". An empty stored string with no additions
                        // becomes "".
                        model.Parameters = model.Parameters + "&" + reportParsAll;

                        // Only one trailing "&" is removed. A leading "&" from an empty stored
                        // string stays, but the later split drops the empty entry it produces.
                        if (model.Parameters.EndsWith("&"))
                        {
                            model.Parameters = model.Parameters.Substring(0, model.Parameters.Length - 1);
                        }
                    }
                    else if (model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        // Cognos needs no service lookup: the document id is ReportPath up to the
                        // first "--".
                        reportParametersArray = model.Parameters.Split(reportParametersSplitArray1, StringSplitOptions.RemoveEmptyEntries);
                        String docId = model.ReportPath.Split(new[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];

                        // The Cognos fetch also runs on a worker thread; its XML is kept in
                        // sapPrompts for the Cognos rows built below.
                        sapPrompts = await System.Threading.Tasks.Task.Run(() =>
                          CognosServiceContext.Instance.GetPromptsData(model.BIModel, false, docId));

                        if (!string.IsNullOrEmpty(sapPrompts))
                        {
                            CognosPromptModelCollection outFileList = XmlHelper.Deserialize<CognosPromptModelCollection>(sapPrompts);

                            foreach (var item in outFileList)
                            {
                                bool Is_Defined = false;

                                foreach (string param in reportParametersArray)
                                {
                                    reportParametersNameValueArray = param.Split(reportParametersSplitArray2, StringSplitOptions.RemoveEmptyEntries);
                                    // The same containment match as the Business Objects path, but
                                    // against Prompt_Label rather than the URL form of the label.
                                    if ((reportParametersNameValueArray.Length >= 1) && (HttpUtility.UrlDecode(reportParametersNameValueArray[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(item.Prompt_Label).ToUpper().Trim())))
                                    {
                                        Is_Defined = true;
                                        break;
                                    }
                                }

                                if (!Is_Defined && model.Is_New)
                                {
                                    // Rebuilds the prompt's value list with every key marked true,
                                    // so a new schedule's default entry selects every value the
                                    // server offers.
                                    Dictionary<string, bool> dictionaryData = new Dictionary<string, bool>();
                                    foreach (KeyValuePair<string, bool> item_S in item.Prompt_Data_List)
                                    {
                                        dictionaryData.Add(item_S.Key, true);
                                    }

                                    item.Prompt_Data_List = dictionaryData;

                                    string parameterValue_ = string.Empty;
                                    // Joins the selected keys with "#_#", including a trailing
                                    // one. Keys A and B give "A#_#B#_#".
                                    foreach (KeyValuePair<string, bool> item_S in item.Prompt_Data_List)
                                    {
                                        if (item_S.Value == true)
                                            parameterValue_ += item_S.Key + "#_#";
                                    }

                                    // Entry form: "<label> = (#0#)<keys>". The row loop strips the
                                    // "(#0#)" marker, uses it to pick the value type with Id 0,
                                    // and splits the rest on "#_#".
                                    string tempPs = item.Prompt_Label + " = (#0#)" + parameterValue_;
                                    if (!string.IsNullOrEmpty(tempPs))
                                    {
                                        reportParsAll = reportParsAll + tempPs + "&";
                                    }
                                }
                            }
                        }

                        model.Parameters = model.Parameters + "&" + reportParsAll;

                        if (model.Parameters.EndsWith("&"))
                        {
                            model.Parameters = model.Parameters.Substring(0, model.Parameters.Length - 1);
                        }
                    }
                    else if (model.BIModel.BI_Type.softwareType == BISoftware.POWER_BI)
                    {
                        // Power BI looks up prompts by the report CUID, not by ReportPath.
                        reportParametersArray = model.Parameters.Split(reportParametersSplitArray1, StringSplitOptions.RemoveEmptyEntries);

                        sapPrompts = await System.Threading.Tasks.Task.Run(() =>
                          PowerBIServiceContext.Instance.GetPromptsData(model.BIModel, false, model.sap_Report_CUID));

                        if (!string.IsNullOrEmpty(sapPrompts))
                        {
                            BIP_PromptModelCollection outFileList = XmlHelper.Deserialize<BIP_PromptModelCollection>(sapPrompts);

                            foreach (var item in outFileList)
                            {
                                bool Is_Defined = false;

                                foreach (string param in reportParametersArray)
                                {
                                    reportParametersNameValueArray = param.Split(reportParametersSplitArray2, StringSplitOptions.RemoveEmptyEntries);
                                    if ((reportParametersNameValueArray.Length >= 1) && (HttpUtility.UrlDecode(reportParametersNameValueArray[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(item.Prompt_Label).ToUpper().Trim())))
                                    {
                                        Is_Defined = true;
                                        break;
                                    }
                                }

                                if (!Is_Defined && model.Is_New)
                                {
                                    // Each new entry has the form "<label> = <prompt
                                    // type>#_#<value>". The Power BI row handling reads the type
                                    // text before "#_#" and keeps the part after it as the value.
                                    string tempStr = item.Prompt_DefaultValue;
                                    // A strict list takes the prompt's default value as it stands.
                                    if (item.Prompt_Type == BIP_UIType.StrictList)
                                    {
                                        reportParsAll = reportParsAll + item.Prompt_Label.ToString() + " = " + item.Prompt_Type.ToString() + @"#_#" + tempStr + "&";
                                    }
                                    else if (item.Prompt_Type == BIP_UIType.Menu)
                                    {
                                        // A menu takes all offered values joined by commas, so
                                        // values X and Y give "Region = Menu#_#X,Y&".
                                        tempStr = String.Join(",", item.Prompt_Values);
                                        reportParsAll = reportParsAll + item.Prompt_Label.ToString() + " = " + item.Prompt_Type.ToString() + @"#_#" + tempStr + "&";
                                    }
                                    else if (item.Prompt_Type == BIP_UIType.Calendar)
                                    {
                                        // A calendar's value is its start and end joined by a
                                        // comma.
                                        tempStr = item.Prompt_StartDate + "," + item.Prompt_EndDate;
                                        reportParsAll = reportParsAll + item.Prompt_Label.ToString() + " = " + item.Prompt_Type.ToString() + @"#_#" + tempStr + "&";
                                    }
                                    else
                                    {
                                        // Any other prompt type falls back to the default value,
                                        // as a strict list does.
                                        reportParsAll = reportParsAll + item.Prompt_Label.ToString() + " = " + item.Prompt_Type.ToString() + @"#_#" + tempStr + "&";
                                    }
                                }
                            }
                        }

                        model.Parameters = model.Parameters + "&" + reportParsAll;

                        if (model.Parameters.EndsWith("&"))
                        {
                            model.Parameters = model.Parameters.Substring(0, model.Parameters.Length - 1);
                        }
                    }
                    else if (model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        // The stored string is kept in the local variable and also passed to the
                        // service, which receives it as its last argument.
                        parameters = model.Parameters;
                        String errorMsg = string.Empty;
                        // Unlike the other platforms, this fetch is not wrapped in Task.Run; it
                        // runs on the calling thread and reports problems through errorMsg.
                        microPromptList = MicroStrategyServiceContext.Instance.GetMicroStrategyPromptsData(model.BIModel, false, model.sap_Report_CUID, ref errorMsg, true, parameters);
                        Logger4Net.Write(LogLevel.Error, errorMsg);
                        // A null or empty prompt list adds nothing, leaving the rebuilt string as
                        // just "&", which is trimmed to "".
                        if (microPromptList != null && microPromptList.Count > 0)
                        {
                            foreach (MicroPromptModel item in microPromptList)
                            {
                                // The selected values are rebuilt from scratch for each prompt, so
                                // values from a previous fill do not carry over.
                                item.Prompt_Data_selected = new Dictionary<string, string>();
                                foreach (KeyValuePair<string, string> item_S in item.Prompt_Data)
                                {
                                    // A server value counts as selected when its key appears in
                                    // double quotes anywhere in the stored string. ContainsKey
                                    // keeps a repeated key from being added twice.
                                    if (parameters.Contains("\"" + item_S.Key + "\"") && !item.Prompt_Data_selected.ContainsKey(item_S.Key))
                                    {
                                        if (item.Prompt_Type == EnumWebPromptType.WebPromptTypeConstant)
                                        {
                                            // For a constant prompt, the value is parsed back out
                                            // of the stored string. When parsing gives an empty
                                            // result, the server's own value is used instead.
                                            String temp_mscc = MicroStrategyServiceContext.Instance.ParseMSConstantPrompt(parameters, item_S.Key);
                                            if (!string.IsNullOrEmpty(temp_mscc))
                                            {
                                                item.Prompt_Data_selected.Add(item_S.Key, temp_mscc);
                                            }
                                            else
                                            {
                                                item.Prompt_Data_selected.Add(item_S.Key, item_S.Value);
                                            }
                                        }
                                        else
                                        {
                                            item.Prompt_Data_selected.Add(item_S.Key, item_S.Value);
                                        }
                                    }
                                }

                                //Seleted Values
                                try
                                {
                                    // Builds "<numeric Prompt_Type>#_#v1,v2" from the selected
                                    // values, dropping the trailing comma. The MicroStrategy row
                                    // handling splits this on "#_#" and looks up the value type by
                                    // the first piece.
                                    item.Prompt_Selected_values = String.Empty;

                                    foreach (KeyValuePair<string, string> item_Sk in item.Prompt_Data_selected)
                                    {
                                        item.Prompt_Selected_values = item.Prompt_Selected_values + item_Sk.Value + ",";
                                    }
                                    if (item.Prompt_Selected_values.EndsWith(","))
                                    {
                                        item.Prompt_Selected_values = item.Prompt_Selected_values.Substring(0, item.Prompt_Selected_values.Length - 1);
                                    }

                                    item.Prompt_Selected_values = ((int)item.Prompt_Type) + "#_#" + (item.Prompt_Selected_values);
                                }
                                catch
                                { }
                                // The prompt's display string becomes one "&"-separated entry;
                                // empty strings are skipped so they add no blank rows.
                                String reportParametersAllString = item.GetPromptDisplayBoxString();

                                if (!string.IsNullOrEmpty(reportParametersAllString))
                                {
                                    reportParsAll = reportParsAll + reportParametersAllString + "&";
                                }
                            }
                        }

                        // Unlike the other platforms, the stored entries are replaced rather than
                        // merged: only entries rebuilt from the server prompts remain, and
                        // model.Parameters itself is not changed.
                        parameters = "&" + reportParsAll;

                        // As above, only one trailing "&" is removed; the leading "&" gives an
                        // empty entry that the split drops.
                        if (parameters.EndsWith("&"))
                        {
                            parameters = parameters.Substring(0, parameters.Length - 1);
                        }
                    }

                    // MicroStrategy rows come from the rebuilt local string; every other platform
                    // uses model.Parameters, now including any added defaults.
                    if (model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        reportParametersArray = parameters.Split(reportParametersSplitArray1, StringSplitOptions.RemoveEmptyEntries);
                    }
                    else
                    {
                        reportParametersArray = model.Parameters.Split(reportParametersSplitArray1, StringSplitOptions.RemoveEmptyEntries);
                    }

                    // Every entry becomes one row tagged with the schedule's TestCaseId, whether
                    // or not it matches a server prompt.
                    foreach (string item in reportParametersArray)
                    {
                        reportParametersNameValueArray = item.Split(reportParametersSplitArray2, StringSplitOptions.RemoveEmptyEntries);
                        Parameter_Collection_Values newNameValuePair = new Parameter_Collection_Values();
                        newNameValuePair.model_id = model.TestCaseId;
                        // An entry without "=" gets a name only, and its value keeps the row's
                        // initial value. Pieces after the second "=" are ignored.
                        if (reportParametersNameValueArray.Length >= 1)
                        {
                            // Names and values are URL-decoded and trimmed, which also removes the
                            // spaces around " = " in the entries built above.
                            newNameValuePair.Parameter_Name = HttpUtility.UrlDecode(reportParametersNameValueArray[0]).Trim();
                        }
                        if (reportParametersNameValueArray.Length >= 2)
                        {
                            newNameValuePair.Parameter_Value = HttpUtility.UrlDecode(reportParametersNameValueArray[1]).Trim();
                        }

                        if (model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS
                            && (model.ModelType == BIModelType.FullClient || model.ModelType == BIModelType.WebIntelligence_Connection)
                            && model.BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.SAPBOSdk)
                        {
                            // The first three characters select the prompt type: "ISS" gives
                            // ListOfValues, "ISM" gives IsM and "ISR" gives IsR.
                            if (newNameValuePair.Parameter_Name.ToUpper().StartsWith("ISS"))
                            {
                                newNameValuePair.Parameter_Type = newNameValuePair.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.ListOfValues.ToString()).FirstOrDefault();
                            }
                            else if (newNameValuePair.Parameter_Name.ToUpper().StartsWith("ISM"))
                            {
                                newNameValuePair.Parameter_Type = newNameValuePair.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.IsM.ToString()).FirstOrDefault();
                            }
                            else if (newNameValuePair.Parameter_Name.ToUpper().StartsWith("ISR"))
                            {
                                newNameValuePair.Parameter_Type = newNameValuePair.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.IsR.ToString()).FirstOrDefault();
                            }

                            // The three-character prefix is removed whether or not one matched, so
                            // "ISSRegion" becomes "Region". A name shorter than three characters
                            // makes Substring throw, and the outer catch then ends the whole fill.
                            newNameValuePair.Parameter_Name = newNameValuePair.Parameter_Name.Trim().Substring(3, newNameValuePair.Parameter_Name.Trim().Length - 3);
                        }
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS
                            && (model.ModelType == BIModelType.FullClient || model.ModelType == BIModelType.WebIntelligence_Connection)
                            && model.BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                        {
                            // REST rows rematch the stored entry to the prompt XML fetched
                            // earlier. With no XML, the row keeps its decoded name and value only.
                            if (!string.IsNullOrEmpty(sapPrompts))
                            {
                                // Deserialized again for each row, so the list rewrites below
                                // apply only to this row's copy of the prompts.
                                SAPPromptModelCollection outFileList = XmlHelper.Deserialize<SAPPromptModelCollection>(sapPrompts);

                                foreach (var item_ in outFileList)
                                {
                                    // The same label-containment match as before, checked against
                                    // each server prompt in turn.
                                    if (HttpUtility.UrlDecode(newNameValuePair.Parameter_Name).ToUpper().Trim().Contains(HttpUtility.UrlDecode(item_.Prompt_Label).ToUpper().Trim()))
                                    {
                                        // A fresh list per matching prompt. Is_Required is copied
                                        // so the row reflects the server's rule.
                                        newNameValuePair.Prompt_Data_List = new CognosPromptTypeItemCollection();
                                        newNameValuePair.Is_Required = item_.Is_Required;
                                        string parameterValue_ = String.Empty;
                                        string[] parameterValueTrimmed = new[] { "#_#" };
                                        sappromptitemCollection dicList_ = new sappromptitemCollection();
                                        // The stored value is "<marker><ids>", and the marker is
                                        // stripped before the ids are split. "(#1#)10#_#20" gives
                                        // pieces ["10","20"], so the items with Ids 10 and 20 are
                                        // marked selected.
                                        if (!string.IsNullOrEmpty(newNameValuePair.Parameter_Value))
                                        {
                                            String parameterValue_S = string.Empty;
                                            string[] parameterValueTrimmed_S = new[] { "(#0#)", "(#1#)" };
                                            string[] parameterValueTrimmed_S1 = newNameValuePair.Parameter_Value.Trim().Split(parameterValueTrimmed_S, StringSplitOptions.RemoveEmptyEntries);
                                            if (parameterValueTrimmed_S1.Count() > 0)
                                            {
                                                parameterValue_S = parameterValueTrimmed_S1[0];
                                            }

                                            string[] selectedItems_ = parameterValue_S.Split(parameterValueTrimmed, StringSplitOptions.None);
                                            foreach (var item_S in item_.Prompt_Data_List)
                                            {
                                                Boolean validFlag_ = false;
                                                // Ids and pieces are compared as trimmed strings. An
                                                // empty piece, such as one left by a trailing "#_#",
                                                // never marks anything because of the IsNullOrEmpty
                                                // check.
                                                var item_S_Search = selectedItems_.Where(s => (item_S.Id.ToString().Trim() == s.ToString().Trim())).FirstOrDefault();
                                                if (!string.IsNullOrEmpty(item_S_Search))
                                                {
                                                    validFlag_ = true;
                                                }

                                                dicList_.Add(new sappromptitem()
                                                {
                                                    Id = item_S.Id,
                                                    Is_selected = validFlag_
                                                });
                                            }
                                            item_.Prompt_Data_List = dicList_;
                                        }
                                        else
                                        {
                                            // With no stored value, every offered item starts
                                            // unselected.
                                            foreach (var item_S in item_.Prompt_Data_List)
                                            {
                                                Boolean validFlag_ = false;

                                                dicList_.Add(new sappromptitem()
                                                {
                                                    Id = item_S.Id,
                                                    Is_selected = validFlag_
                                                });
                                            }
                                            item_.Prompt_Data_List = dicList_;
                                        }

                                        // Copies every item into the row and joins the selected
                                        // Ids with "#_#", then drops the trailing separator. The
                                        // example above gives "10#_#20".
                                        foreach (var item_S in item_.Prompt_Data_List)
                                        {
                                            if (item_S.Is_selected == true)
                                            {
                                                parameterValue_ += item_S.Id + "#_#";
                                            }
                                            newNameValuePair.Prompt_Data_List.Add(new CognosPromptTypeItem(item_S.Id, item_S.Is_selected));
                                        }
                                        if (parameterValue_.EndsWith("#_#"))
                                        {
                                            parameterValue_ = parameterValue_.ToString().Substring(0, parameterValue_.ToString().Length - 3);
                                        }
                                        // A stored value that carries a marker never equals the
                                        // rebuilt string, so this block normally runs. It takes
                                        // the value type from the marker (Id 0 or 1) and replaces
                                        // the rebuilt string with the stored text minus its
                                        // marker.
                                        if (string.IsNullOrEmpty(newNameValuePair.Parameter_Value) || (newNameValuePair.Parameter_Value != parameterValue_))
                                        {
                                            String[] pvts = new[] { "(#0#)", "(#1#)" };
                                            if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
                                            {
                                                newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                            }
                                            else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
                                            {
                                                newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                            }
                                            // Only the text before any later marker is kept.
                                            // "(#1#)10#_#20" keeps "10#_#20".
                                            string[] pvts1 = newNameValuePair.Parameter_Value.Trim().Split(pvts, StringSplitOptions.RemoveEmptyEntries);
                                            if (pvts1.Count() > 0)
                                            {
                                                parameterValue_ = pvts1[0];
                                            }
                                        }

                                        // Every item shares the same selection string, which the
                                        // row uses as its current value.
                                        foreach (var item_S in newNameValuePair.Prompt_Data_List)
                                        {
                                            item_S.Selection = parameterValue_;
                                        }

                                        // The row's current value is the first offered item. When
                                        // the prompt offers none, a standalone item is built from
                                        // the selection string.
                                        if (newNameValuePair.Prompt_Data_List.Count > 0)
                                        {
                                            newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
                                            newNameValuePair.Cognos_Parameter_Value.Selection = parameterValue_;
                                        }
                                        else
                                        {
                                            newNameValuePair.Cognos_Parameter_Value = new CognosPromptTypeItem(parameterValue_, false, parameterValue_);
                                            newNameValuePair.Cognos_Parameter_Value.Selection = parameterValue_;
                                        }
                                    }
                                    else if (item_ == outFileList.Last()
                                        && !outFileList.Any(p => HttpUtility.UrlDecode(newNameValuePair.Parameter_Name).ToUpper().Trim().Contains(HttpUtility.UrlDecode(p.Prompt_Label).ToUpper().Trim())))
                                    {
                                        // Runs once, at the last prompt, when no server prompt
                                        // matches the row: the stored value, without its marker,
                                        // becomes the only selected item.
                                        String[] pvts = new[] { "(#0#)", "(#1#)" };
                                        // The marker prefix, if any, selects the value type
                                        // exactly as in the matched case above.
                                        if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
                                        {
                                            newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                        }
                                        else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
                                        {
                                            newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                        }
                                        // The stored value without its marker becomes one item
                                        // that is marked selected; a value that is only a marker
                                        // adds nothing.
                                        string[] pvts1 = newNameValuePair.Parameter_Value.Trim().Split(pvts, StringSplitOptions.RemoveEmptyEntries);
                                        if (pvts1.Count() > 0)
                                        {
                                            newNameValuePair.Prompt_Data_List.Add(new CognosPromptTypeItem(pvts1[0], true, pvts1[0]));
                                            if (newNameValuePair.Prompt_Data_List.Count > 0)
                                            {
                                                newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
                                                newNameValuePair.Cognos_Parameter_Value.Selection = pvts1[0];
                                            }
                                            else
                                            {
                                                newNameValuePair.Cognos_Parameter_Value = new CognosPromptTypeItem(pvts1[0], false, pvts1[0]);
                                                newNameValuePair.Cognos_Parameter_Value.Selection = pvts1[0];
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS && model.ModelType == BIModelType.Crystal_reports_Project)
                        {
                            // The name is split on "#_#": the part before it names the Crystal
                            // type and the part after it is the label.
                            // "ParameterFieldDiscreteValue#_#Year" gives the discrete type and the
                            // name "Year".
                            string[] promptTypeArray1 = new[] { "#_#" };
                            string[] promptTypeArray2 = new[] { "#-#" };
                            string[] promptNameType = newNameValuePair.Parameter_Name.Split(promptTypeArray1, StringSplitOptions.RemoveEmptyEntries);
                            if (promptNameType.Length >= 1)
                            {
                                // The three checks run in sequence, and none of the three type
                                // texts contains another, so at most one of them sets the type.
                                if (promptNameType[0].ToUpper().Contains("PARAMETERFIELDRANGEVALUE"))
                                {
                                    newNameValuePair.Parameter_Crystal_Type = newNameValuePair.Parameter_CrystalType_Collection.Where(r => r.Item == SAPPromptType.ParameterFieldRangeValue.ToString()).FirstOrDefault();
                                }
                                if (promptNameType[0].ToUpper().Contains("PARAMETERFIELDDISCRETEVALUE"))
                                {
                                    newNameValuePair.Parameter_Crystal_Type = newNameValuePair.Parameter_CrystalType_Collection.Where(r => r.Item == SAPPromptType.ParameterFieldDiscreteValue.ToString()).FirstOrDefault();
                                }
                                if (promptNameType[0].ToUpper().Contains("PARAMETERFIELDDISCRETERANGEVALUE"))
                                {
                                    newNameValuePair.Parameter_Crystal_Type = newNameValuePair.Parameter_CrystalType_Collection.Where(r => r.Item == SAPPromptType.ParameterFieldDiscreteRangeValue.ToString()).FirstOrDefault();
                                }
                                // A name without "#_#" keeps its full text as the label.
                                if (promptNameType.Length >= 2)
                                {
                                    newNameValuePair.Parameter_Name = promptNameType[1].ToString();
                                }
                            }

                            // The value is split on "#-#", keeping empty pieces, so a value with
                            // no "#-#" gives a single piece and keeps the default attribute type.
                            string[] promptValueArray2 = newNameValuePair.Parameter_Value.Split(promptTypeArray2, StringSplitOptions.None);
                            // The attribute type defaults to Value before the stored type is
                            // checked.
                            newNameValuePair.Parameter_Attribute_Type = newNameValuePair.Parameter_CrystalValueType_Collection.AsEnumerable().Where(r => r.Item == SAPCrystalAttributeType.Value.ToString()).FirstOrDefault();
                            if (promptValueArray2.Length >= 2)
                            {
                                // The first piece is parsed case-insensitively as an attribute
                                // type, and the second piece becomes the shown value. An unknown
                                // type name makes Enum.Parse throw, ending the fill through the
                                // outer catch.
                                SAPCrystalAttributeType att_type = (SAPCrystalAttributeType)Enum.Parse(typeof(SAPCrystalAttributeType), promptValueArray2[0].ToString(), true);
                                newNameValuePair.Parameter_Attribute_Type = newNameValuePair.Parameter_CrystalValueType_Collection.AsEnumerable().Where(r => r.Item == att_type.ToString()).FirstOrDefault();
                                newNameValuePair.Parameter_Value = promptValueArray2[1].ToString();
                            }
                        }
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                        {
                            // With no prompt XML the collection is empty, so every row takes the
                            // no-match branch below.
                            CognosPromptModelCollection outFileList = string.IsNullOrEmpty(sapPrompts) ? new CognosPromptModelCollection() : XmlHelper.Deserialize<CognosPromptModelCollection>(sapPrompts);
                            // Picks the first server prompt whose decoded label is contained in
                            // the row's decoded name. The copy is deserialized for this row only,
                            // so editing its list affects no other row.
                            var currentDatasource = outFileList.FirstOrDefault(r => HttpUtility.UrlDecode(newNameValuePair.Parameter_Name).ToUpper().Trim().Contains(HttpUtility.UrlDecode(r.Prompt_Label).ToUpper().Trim()));
                            if (currentDatasource != null)
                            {
                                String selectedFilters = String.Empty;
                                string[] pvts = new[] { "#_#" };
                                Dictionary<string, bool> dictList_ = new Dictionary<string, bool>();

                                newNameValuePair.Prompt_Data_List = new CognosPromptTypeItemCollection();

                                // The marker is stripped and the rest is split on "#_#". Here each
                                // piece is compared with the entry's Value, while the rebuilt list
                                // is keyed by the entry's Key.
                                if (!string.IsNullOrEmpty(newNameValuePair.Parameter_Value))
                                {
                                    String parameterValue_S = string.Empty;
                                    string[] parameterValueTrimmed_S = new[] { "(#0#)", "(#1#)" };
                                    string[] parameterValueTrimmed_S1 = newNameValuePair.Parameter_Value.Trim().Split(parameterValueTrimmed_S, StringSplitOptions.RemoveEmptyEntries);
                                    if (parameterValueTrimmed_S1.Count() > 0)
                                    {
                                        parameterValue_S = parameterValueTrimmed_S1[0];
                                    }

                                    string[] selectedItems_ = parameterValue_S.Split(pvts, StringSplitOptions.None);
                                    foreach (var item_S in currentDatasource.Prompt_Data_List)
                                    {
                                        Boolean validFlag_ = false;
                                        var item_S_Search = selectedItems_.Where(s => (item_S.Value.Trim() == s.Trim())).FirstOrDefault();
                                        if (!string.IsNullOrEmpty(item_S_Search))
                                        {
                                            validFlag_ = true;
                                        }
                                        dictList_.Add(item_S.Key, validFlag_);
                                    }
                                }
                                else
                                {
                                    // With no stored value, every offered entry starts unselected.
                                    foreach (var item_S in currentDatasource.Prompt_Data_List)
                                    {
                                        Boolean validFlag_ = false;
                                        dictList_.Add(item_S.Key, validFlag_);
                                    }
                                }

                                currentDatasource.Prompt_Data_List = dictList_;

                                // Copies every entry into the row and collects the selected keys,
                                // joined by "#_#", with the trailing separator removed below.
                                foreach (var item_S in currentDatasource.Prompt_Data_List)
                                {
                                    if (item_S.Value == true)
                                        selectedFilters += item_S.Key + "#_#";

                                    newNameValuePair.Prompt_Data_List.Add(new CognosPromptTypeItem(item_S.Key, item_S.Value));
                                }
                                if (selectedFilters.EndsWith("#_#"))
                                {
                                    selectedFilters = selectedFilters.ToString().Substring(0, selectedFilters.ToString().Length - 3);
                                }
                                // As in the REST path, a stored value with a marker differs from
                                // the rebuilt keys. In that case the marker sets the value type
                                // and the stored text minus its marker becomes the selection.
                                if (string.IsNullOrEmpty(newNameValuePair.Parameter_Value) || (newNameValuePair.Parameter_Value != selectedFilters))
                                {
                                    String[] pvts2 = new[] { "(#0#)", "(#1#)" };
                                    if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
                                    {
                                        newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                    }
                                    else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
                                    {
                                        newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                    }
                                    string[] pvts1 = newNameValuePair.Parameter_Value.Trim().Split(pvts2, StringSplitOptions.RemoveEmptyEntries);
                                    if (pvts1.Count() > 0)
                                    {
                                        selectedFilters = pvts1[0];
                                    }
                                }

                                // Every item gets the same selection string.
                                foreach (var item_S in newNameValuePair.Prompt_Data_List)
                                {
                                    item_S.Selection = selectedFilters;
                                }

                                // The first item becomes the current value, or a standalone item
                                // is built from the selection string when the prompt has no
                                // entries.
                                if (newNameValuePair.Prompt_Data_List.Count > 0)
                                {
                                    newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
                                    newNameValuePair.Cognos_Parameter_Value.Selection = selectedFilters;
                                }
                                else
                                {
                                    newNameValuePair.Cognos_Parameter_Value = new CognosPromptTypeItem(selectedFilters, false, selectedFilters);
                                    newNameValuePair.Cognos_Parameter_Value.Selection = selectedFilters;
                                }
                            }
                            else
                            {
                                // With no matching prompt, the marker still sets the value type
                                // and the stored value becomes one selected item.
                                String[] pvts = new[] { "(#0#)", "(#1#)" };
                                if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
                                {
                                    newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                }
                                else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
                                {
                                    newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                }
                                string[] pvts1 = newNameValuePair.Parameter_Value.Trim().Split(pvts, StringSplitOptions.RemoveEmptyEntries);
                                if (pvts1.Count() > 0)
                                {
                                    newNameValuePair.Prompt_Data_List.Add(new CognosPromptTypeItem(pvts1[0], true, pvts1[0]));
                                    if (newNameValuePair.Prompt_Data_List.Count > 0)
                                    {
                                        newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
                                        newNameValuePair.Cognos_Parameter_Value.Selection = pvts1[0];
                                    }
                                    else
                                    {
                                        newNameValuePair.Cognos_Parameter_Value = new CognosPromptTypeItem(pvts1[0], false, pvts1[0]);
                                        newNameValuePair.Cognos_Parameter_Value.Selection = pvts1[0];
                                    }
                                }
                            }
                        }
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.POWER_BI)
                        {
                            // Splits the value on "#_#". "Menu#_#X,Y" gives type text "Menu" and
                            // value "X,Y".
                            string[] promptValueToSplitArray2 = new[] { "#_#" };
                            string[] promptValueArray2 = newNameValuePair.Parameter_Value.Split(promptValueToSplitArray2, StringSplitOptions.None);
                            if (promptValueArray2.Length >= 1)
                            {
                                // The type is found by containment in the upper-cased type text.
                                // The checks run in order, so if several match, the last one
                                // checked wins.
                                if (promptValueArray2[0].ToUpper().Contains("TEXT"))
                                {
                                    newNameValuePair.BIP_Parameter_Type = newNameValuePair.BIP_Parameter_Type_Collection.Where(r => r.Item == BIPPromptType.Text.ToString()).FirstOrDefault();
                                }
                                if (promptValueArray2[0].ToUpper().Contains("DATE"))
                                {
                                    newNameValuePair.BIP_Parameter_Type = newNameValuePair.BIP_Parameter_Type_Collection.Where(r => r.Item == BIPPromptType.Date.ToString()).FirstOrDefault();
                                }
                                if (promptValueArray2[0].ToUpper().Contains("MENU"))
                                {
                                    newNameValuePair.BIP_Parameter_Type = newNameValuePair.BIP_Parameter_Type_Collection.Where(r => r.Item == BIPPromptType.Menu.ToString()).FirstOrDefault();
                                }
                                // Only the second piece is kept; text after any further "#_#" is
                                // dropped.
                                if (promptValueArray2.Length >= 2)
                                {
                                    newNameValuePair.Parameter_Value = promptValueArray2[1].ToString();
                                }
                            }
                        }
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                        {
                            // Unlike the other platforms, MicroStrategy rows match a prompt by
                            // exact label, ignoring case.
                            var currentDatasource_MS = microPromptList.FirstOrDefault(r => r.Prompt_Label.Equals(newNameValuePair.Parameter_Name, StringComparison.OrdinalIgnoreCase));
                            if (currentDatasource_MS != null)
                            {
                                newNameValuePair.Prompt_Data_List_MS = new MSPromptTypeItemCollection();
                                // The prompt's Id is kept with the row's item list as its key.
                                newNameValuePair.Prompt_Data_List_MS_Key = currentDatasource_MS.Id;

                                String selectedFilters = String.Empty;
                                string[] pvts = new[] { "," };
                                MSPromptTypeItemCollection listCollection = new MSPromptTypeItemCollection();

                                // Stored values have the form "<type id>#_#<v1>,<v2>". The first
                                // piece selects the value type by string Id, and the second is the
                                // comma list. A value without "#_#" is used whole as the list.
                                if (!string.IsNullOrEmpty(newNameValuePair.Parameter_Value))
                                {
                                    string val_check = String.Empty;
                                    string[] pvts_check_1 = new[] { "#_#" };
                                    string[] pvts_check_2 = newNameValuePair.Parameter_Value.Trim().Split(pvts_check_1, StringSplitOptions.RemoveEmptyEntries);
                                    if (pvts_check_2.Count() > 0)
                                    {
                                        val_check = pvts_check_2[0];
                                        newNameValuePair.Selected_MS_PromptValueType = newNameValuePair.MS_Prompt_Value_Type.Where(r => r.Id == val_check).FirstOrDefault();
                                    }
                                    if (pvts_check_2.Count() > 1)
                                    {
                                        val_check = pvts_check_2[1];
                                    }

                                    // Items whose trimmed Key equals a listed piece are marked
                                    // selected. Each copy keeps the item's key, value and earlier
                                    // Selection.
                                    string[] selectedItems_ = val_check.Split(pvts, StringSplitOptions.None);
                                    foreach (MSPromptTypeItem item_S in currentDatasource_MS.Prompt_Data_List)
                                    {
                                        Boolean validFlag_ = false;
                                        var item_S_Search = selectedItems_.Where(s => (item_S.Key.Trim() == s.Trim())).FirstOrDefault();
                                        if (!string.IsNullOrEmpty(item_S_Search))
                                        {
                                            validFlag_ = true;
                                        }

                                        listCollection.Add(new MSPromptTypeItem(item_S.Key, item_S.Value, validFlag_, item_S.Selection));
                                    }

                                    currentDatasource_MS.Prompt_Data_List = listCollection;
                                }
                                else
                                {
                                    // With no stored value, every offered item starts unselected,
                                    // keeping its earlier Selection text.
                                    foreach (MSPromptTypeItem item_S in currentDatasource_MS.Prompt_Data_List)
                                    {
                                        Boolean validFlag_ = false;
                                        listCollection.Add(new MSPromptTypeItem(item_S.Key, item_S.Value, validFlag_, item_S.Selection));
                                    }

                                    currentDatasource_MS.Prompt_Data_List = listCollection;
                                }

                                // Copies every item to the row and joins the selected items'
                                // Values, not their Keys, with commas.
                                foreach (MSPromptTypeItem item_S in currentDatasource_MS.Prompt_Data_List)
                                {
                                    if (item_S.Selected == true)
                                        selectedFilters += item_S.Value + ",";

                                    newNameValuePair.Prompt_Data_List_MS.Add(new MSPromptTypeItem(item_S.Key, item_S.Value, item_S.Selected, item_S.Selection));
                                }
                                if (selectedFilters.EndsWith(","))
                                {
                                    selectedFilters = selectedFilters.ToString().Substring(0, selectedFilters.ToString().Length - 1);
                                }
                                // A stored value with a type prefix differs from the rebuilt list,
                                // so the type is read again from it. The stored list replaces the
                                // rebuilt one only when a second piece exists.
                                if (string.IsNullOrEmpty(newNameValuePair.Parameter_Value) || (newNameValuePair.Parameter_Value != selectedFilters))
                                {
                                    String[] pvts2 = new[] { "#_#" };
                                    String[] pvts1 = newNameValuePair.Parameter_Value.Trim().Split(pvts2, StringSplitOptions.RemoveEmptyEntries);
                                    if (pvts1.Count() > 0)
                                    {
                                        var val_check = pvts1[0];
                                        newNameValuePair.Selected_MS_PromptValueType = newNameValuePair.MS_Prompt_Value_Type.Where(r => r.Id == val_check).FirstOrDefault();
                                    }
                                    if (pvts1.Count() > 1)
                                    {
                                        selectedFilters = pvts1[1];
                                    }
                                }

                                // Every item shares the selection string, and the first item
                                // becomes the row's current value.
                                foreach (MSPromptTypeItem item_S in newNameValuePair.Prompt_Data_List_MS)
                                {
                                    item_S.Selection = selectedFilters;
                                }

                                newNameValuePair.MS_Parameter_Value = newNameValuePair.Prompt_Data_List_MS.FirstOrDefault();
                                newNameValuePair.MS_Parameter_Value.Selection = selectedFilters;
                            }
                            else
                            {
                                // With no matching prompt, the first piece still sets the value
                                // type. A second piece becomes one selected item and the row's
                                // current value.
                                String[] pvts = new[] { "#_#" };
                                String[] pvts1 = newNameValuePair.Parameter_Value.Trim().Split(pvts, StringSplitOptions.RemoveEmptyEntries);
                                if (pvts1.Count() > 0)
                                {
                                    var val_check = pvts1[0];
                                    newNameValuePair.Selected_MS_PromptValueType = newNameValuePair.MS_Prompt_Value_Type.Where(r => r.Id == val_check).FirstOrDefault();
                                }
                                if (pvts1.Count() > 1)
                                {
                                    newNameValuePair.Prompt_Data_List_MS.Add(new MSPromptTypeItem(pvts1[1], pvts1[1], true, pvts1[1]));
                                    newNameValuePair.MS_Parameter_Value = newNameValuePair.Prompt_Data_List_MS.FirstOrDefault();
                                    newNameValuePair.MS_Parameter_Value.Selection = pvts1[1];
                                }
                            }
                        }

                        // Rows are added one by one, so if a later entry throws, the rows added
                        // before it stay in Param_Collection.
                        Param_Collection.Add(newNameValuePair);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in fetching, parsing or row building is logged here and ends the
                // fill.
                Logger4Net.WriteException(e);
            }
            finally
            {
                // Runs on every path, including a null model and a logged exception, and clears
                // Parameters_Collection, which is a different member from Param_Collection.
                Parameters_Collection = null;
            }
        }
        #endregion
    }
}
