/*
 * Rebuilds the parameter list of a data-compare model so each report prompt can be shown and
 * edited. LoadParametersAsync works in two phases. First it asks the service for the model's BI
 * type for the report's prompts and builds default "name = value" entries: for BUSINESS_OBJECTS,
 * COGNOS and BI_PUBLISHER these are appended to the stored "&"-joined string for prompts it lacks,
 * and for MICROSTRATEGY the whole list is rebuilt. Then it splits that list again and turns each
 * entry into a Parameter_Collection_Values added to Param_Collection, reusing the fetched prompts
 * to mark selected values. Phase one writes inline markers such as "#_#", "#-#", "(#0#)" and
 * "(#1#)" that phase two parses, so both sides must change together; any exception ends the load
 * and is only logged.
 */
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class SelectPagesViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Clears Param_Collection and refills it with one entry per "&amp;"-separated item. The
        /// model is changed along the way: for three of the BI types default entries are appended
        /// to Source_Parameters, and prompt objects fetched from the services are rewritten while
        /// selections are marked. The blocking service calls for BUSINESS_OBJECTS, COGNOS and
        /// BI_PUBLISHER run on the thread pool through Task.Run and are awaited; the MICROSTRATEGY
        /// call runs on the calling thread.
        /// </summary>
        public async Task LoadParametersAsync(Selvivik.CommonControls.Model.DataCompare.DataCompareModel model)
        {
            // Cleared before the null check, so a null model leaves an empty list, and each call
            // fully replaces the earlier result instead of merging with it.
            Param_Collection.Clear();
            try
            {
                // With a null model nothing else runs; the finally block still clears
                // Parameters_Collection.
                if (model != null)
                {
                    // Entries are separated by "&" and each entry splits its name from its value
                    // at "="; both splits drop empty pieces, so an entry with several "=" keeps
                    // only the first two pieces, e.g. "A=b=c" yields name "A" and value "b".
                    string[] separatingStrings = { "&" };
                    string[] sourceStrings = { "=" };
                    // Phase-one results kept for phase two: result_SAP and result_Cog are
                    // deserialized again for each entry further down, while sourceParameters
                    // collects the default entries to append.
                    var result_SAP = string.Empty;
                    var result_Cog = string.Empty;
                    var sourceParameters = string.Empty;
                    string result_BIP = string.Empty;
                    string sourceParameters_MS = string.Empty;
                    // Starts as an empty collection and is replaced only in the MICROSTRATEGY
                    // branch, which is also the only branch whose phase-two lookup reads it.
                    MicroPromptModelCollection MicroStrategyPrompts = new MicroPromptModelCollection();

                    if (model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        // Existing entries are split before any defaults are added, so the prompt
                        // matching below only sees what was already stored. Source_Parameters must
                        // be non-null here or Split throws and the outer catch ends the load.
                        var srcParamsArr = model.Source_Parameters.Split(separatingStrings, StringSplitOptions.RemoveEmptyEntries);
                        var doc_id = string.Empty;

                        // The document id is looked up from the report CUID; Source_Path only
                        // contributes an optional suffix to it.
                        doc_id = SAPBOServiceContext.Instance.GetReportID(model.BICONN_ID_ONE, model.Source_SAP_REPORT_CUID);

                        var doc_tmp = model.Source_Path;
                        // Source_Path is cut at the first "--" and the head is split at "_"; when
                        // there is a second piece it is appended to the id. Example: a Source_Path
                        // of "Sales_7--x" and a looked-up id "1234" give doc_id "1234_7", while
                        // "Sales--x" leaves "1234".
                        var doc_id_tmp = doc_tmp.Split(new[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                        var splitForDocID = doc_id_tmp.Split(new[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                        if (splitForDocID.Count() > 1)
                        {
                            doc_id = doc_id + "_" + splitForDocID[1];
                        }

                        // Document and FlashReport read prompts through getSAP_Parameter_Values2
                        // and CrystalReport through getSAP_UNX_ParametersJson; any other model
                        // type leaves result_SAP empty, so no defaults are added.
                        if (model.Model_type == BIModelType.Document || model.Model_type == BIModelType.FlashReport)
                        {
                            string temp_docid = doc_id;
                            // FlashReport passes doc_id as it stands, while Document uses only the
                            // part before the first "_", so "1234_7" becomes "1234". Either way
                            // the value must parse as a 64-bit integer, or Convert.ToInt64 throws
                            // and the whole load ends.
                            if (model.Model_type == BIModelType.FlashReport)
                            {
                                temp_docid = doc_id;
                            }
                            else
                            {
                                var temp_docid_list = doc_id.Split(new[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                                if (temp_docid_list.Count() > 0)
                                {
                                    temp_docid = temp_docid_list[0];
                                }
                            }
                            // Task.Run moves the blocking service call off the calling thread; the
                            // await resumes here with its string result.
                            result_SAP = await Task.Run(() =>
                            {
                                return SAPBOServiceContext.Instance.getSAP_Parameter_Values2(model.BICONN_ID_ONE, Convert.ToInt64(temp_docid));
                            });
                        }
                        else if (model.Model_type == BIModelType.CrystalReport)
                        {
                            // Crystal reports pass the full doc_id, suffix included, as a string
                            // with an empty third argument.
                            result_SAP = await Task.Run(() => SAPBOServiceContext.Instance.getSAP_UNX_ParametersJson(model.BICONN_ID_ONE, doc_id, ""));
                        }

                        if (!string.IsNullOrEmpty(result_SAP))
                        {
                            var items = XmlHelper.Deserialize<SAPPromptModelCollection>(result_SAP);
                            foreach (var d in items)
                            {
                                bool flag = false;
                                foreach (var i in srcParamsArr)
                                {
                                    var splitArray1 = i.Split(sourceStrings, StringSplitOptions.RemoveEmptyEntries);
                                    // A prompt counts as present when some entry's name,
                                    // URL-decoded, upper-cased and trimmed, contains the prompt's
                                    // URL label treated the same way. Containment is used, not
                                    // equality: a label "YEAR" is found in a name "ISSFISCAL
                                    // YEAR", and a short label can be found inside a longer
                                    // unrelated name.
                                    if (splitArray1.Length >= 1 && System.Web.HttpUtility.UrlDecode(splitArray1[0]).ToUpper().Trim().Contains(System.Web.HttpUtility.UrlDecode(d.Prompt_Label_URL).ToUpper().Trim()))
                                    {
                                        flag = true;
                                        break;
                                    }
                                }
                                // Defaults are added only for models flagged Is_New; for an
                                // existing model only what is already stored is shown.
                                if (flag == false && model.Is_New == true)
                                {
                                    // Windows SDK entries glue the prompt type's text straight
                                    // onto the label with no separator; phase two reads an ISS,
                                    // ISM or ISR prefix from the name and drops its first three
                                    // characters, so these two formats must stay in step.
                                    if ((model.Model_type == BIModelType.Document || model.Model_type == BIModelType.FlashReport) && model.BICONN_ID_ONE.sap_bi_sdk_type.softwareType == SAPSdkType.Windows)
                                    {
                                        var defValues = d.Prompt_DefaultValues_URL;
                                        sourceParameters = sourceParameters + d.Prompt_Type.ToString() + d.Prompt_Label_URL + " = " + defValues + "&";
                                    }
                                    else if ((model.Model_type == BIModelType.Document || model.Model_type == BIModelType.FlashReport) && model.BICONN_ID_ONE.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                                    {
                                        // REST SDK entries carry the label alone, and the REST
                                        // default-value text becomes the value, which phase two
                                        // parses for a "(#0#)" or "(#1#)" marker and "#_#"-joined
                                        // item ids.
                                        var defValues = d.Prompt_DefaultValues_REST;
                                        sourceParameters = sourceParameters + d.Prompt_Label_URL + " = " + defValues + "&";
                                    }
                                    else if (model.Model_type == BIModelType.CrystalReport)
                                    {
                                        // Crystal entries pack two fields into each side: the name
                                        // is "<prompt type>#_#<label>" and the value is "<value
                                        // type> #-# <current values>", which phase two splits at
                                        // "#_#" and "#-#" respectively.
                                        string tempvalue = d.CrystalPrompt_CurrentValues;
                                        tempvalue = d.CrystalPromptValue_Type + " #-# " + tempvalue;
                                        sourceParameters = sourceParameters + d.CrystalPrompt_Type.ToString() + "#_#" + d.Prompt_Label + " = " + tempvalue + "&";
                                    }
                                }
                            }
                        }
                        // The defaults are joined after an "&" and one trailing "&" is removed.
                        // Example: "A=1" plus "B = x&" gives "A=1&B = x&", then "A=1&B = x". With
                        // nothing to add, "A=1&" becomes "A=1"; with an empty original a leading
                        // "&" remains, which the later split drops as an empty piece.
                        model.Source_Parameters = string.Concat(model.Source_Parameters, "&", sourceParameters);

                        if(model.Source_Parameters.EndsWith("&"))
                        {
                            model.Source_Parameters = model.Source_Parameters.Substring(0, model.Source_Parameters.Length-1);   
                        }
                    }
                    else if (model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        var srcParamsArr = model.Source_Parameters.Split(separatingStrings, StringSplitOptions.RemoveEmptyEntries);
                        // The Cognos document id is the part of Source_Path before the first "--",
                        // passed to the service as a string.
                        var doc_id = model.Source_Path.Split(new[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                        result_Cog = await Task.Run(() => CognosServiceContext.Instance.GetCognos_Parameter_Values2(model.BICONN_ID_ONE, doc_id));

                        if (!string.IsNullOrEmpty(result_Cog))
                        {
                            var items = XmlHelper.Deserialize<CognosPromptModelCollection>(result_Cog);
                            foreach (var d in items)
                            {
                                bool flag = false;
                                foreach (var i in srcParamsArr)
                                {
                                    var splitArray1 = i.Split(sourceStrings, StringSplitOptions.RemoveEmptyEntries);
                                    // Same containment test as the BUSINESS_OBJECTS branch, but on
                                    // Prompt_Label, and again defaults are added only for Is_New
                                    // models.
                                    if (splitArray1.Length >= 1 && System.Web.HttpUtility.UrlDecode(splitArray1[0]).ToUpper().Trim().Contains(System.Web.HttpUtility.UrlDecode(d.Prompt_Label).ToUpper().Trim()))
                                    {
                                        flag = true;
                                        break;
                                    }
                                }
                                if (flag == false && model.Is_New == true)
                                {
                                    // Every value of a newly added prompt is marked selected by
                                    // rebuilding its Prompt_Data_List with all keys set to true;
                                    // the rebuilt dictionary then yields the "#_#"-joined key list
                                    // below.
                                    Dictionary<string, bool> selectiondata = new Dictionary<string, bool>();
                                    foreach (var si in d.Prompt_Data_List)
                                    {
                                        selectiondata.Add(si.Key, true);
                                    }
                                    d.Prompt_Data_List = selectiondata;
                                    var tempP = string.Empty;
                                    foreach (var si in d.Prompt_Data_List)
                                    {
                                        if (si.Value == true)
                                        {
                                            tempP = tempP + si.Key + "#_#";
                                        }
                                    }
                                    // The "(#0#)" marker is read back in phase two, where a value
                                    // starting with "(#0#)" picks the Cognos value type with Id 0
                                    // and "(#1#)" the one with Id 1. Example: keys A and B under
                                    // label Region give "Region = (#0#)A#_#B#_#".
                                    var result = d.Prompt_Label + " = (#0#)" + tempP;
                                    if (!string.IsNullOrEmpty(result))
                                    {
                                        sourceParameters = sourceParameters + result + "&";
                                    }

                                }
                            }
                        }
                        // Appended and trimmed as in the BUSINESS_OBJECTS branch; only one
                        // trailing "&" is removed.
                        model.Source_Parameters = model.Source_Parameters + "&" + sourceParameters;
                        
                        if (model.Source_Parameters.EndsWith("&"))
                        {
                            model.Source_Parameters = model.Source_Parameters.Substring(0, model.Source_Parameters.Length - 1);
                        }
                    }

                    else if (model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                    {
                        var srcParamsArr = model.Source_Parameters.Split(separatingStrings, StringSplitOptions.RemoveEmptyEntries);
                        // Backslashes in Source_Path are turned into forward slashes before the
                        // path is sent to the service.
                        result_BIP = await Task.Run(() => BipServiceContext.Instance.GetBIP_Parameter_Values2(model.BICONN_ID_ONE, model.Source_Path.Replace("\\", "/")));

                        if (!string.IsNullOrEmpty(result_BIP))
                        {
                            var items = XmlHelper.Deserialize<BIP_PromptModelCollection>(result_BIP);

                            foreach (var d in items)
                            {
                                bool flag = false;
                                foreach (var i in srcParamsArr)
                                {
                                    var splitArray1 = i.Split(sourceStrings, StringSplitOptions.RemoveEmptyEntries);
                                    // Same containment test on Prompt_Label; only Is_New models
                                    // get defaults.
                                    if (splitArray1.Length >= 1 && System.Web.HttpUtility.UrlDecode(splitArray1[0]).ToUpper().Trim().Contains(System.Web.HttpUtility.UrlDecode(d.Prompt_Label).ToUpper().Trim()))
                                    {
                                        flag = true;
                                        break;
                                    }
                                }
                                if (flag == false && model.Is_New == true)
                                {
                                    // Each default is written as "<prompt type>#_#<values>", and
                                    // phase two reads the type text before "#_#" and keeps the
                                    // rest as the value. Choice prompts join all their values with
                                    // commas, and Date prompts send start and end joined by a
                                    // comma, e.g. "Period = Date#_#<start>,<end>".
                                    var def_values = d.Prompt_DefaultValue;
                                    if (d.Prompt_Type == BIP_UIType.Text)
                                    {
                                        sourceParameters = sourceParameters + d.Prompt_Label.ToString() + " = " + d.Prompt_Type + "#_#" + def_values + "&";
                                    }
                                    else if (d.Prompt_Type == BIP_UIType.Choice)
                                    {
                                        var values = string.Join(",", d.Prompt_Values);
                                        sourceParameters = sourceParameters + d.Prompt_Label.ToString() + " = " + d.Prompt_Type + "#_#" + values + "&";
                                    }
                                    else if (d.Prompt_Type == BIP_UIType.Date)
                                    {
                                        var Prompt_DefaultValues = d.Prompt_StartDate + "," + d.Prompt_EndDate;
                                        sourceParameters = sourceParameters + d.Prompt_Label.ToString() + " = " + d.Prompt_Type + "#_#" + Prompt_DefaultValues + "&";
                                    }
                                    else
                                    {
                                        sourceParameters = sourceParameters + d.Prompt_Label.ToString() + " = " + d.Prompt_Type + "#_#" + def_values + "&";
                                    }
                                }
                            }
                        }
                        // Appended and trimmed as in the other branches.
                        model.Source_Parameters = model.Source_Parameters + "&" + sourceParameters;

                        if (model.Source_Parameters.EndsWith("&"))
                        {
                            model.Source_Parameters = model.Source_Parameters.Substring(0, model.Source_Parameters.Length - 1);
                        }

                    }
                    else if (model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        // The original string is passed to the service and kept for the quoted-key
                        // search below; model.Source_Parameters itself is not changed in this
                        // branch.
                        sourceParameters_MS = model.Source_Parameters;
                        var promptsFolder = string.Empty;
                        // Runs synchronously, unlike the other service calls. promptsFolder is
                        // filled through ref and then written to the log at error level.
                        MicroStrategyPrompts = MicroStrategyServiceContext.Instance.GetMicroStrategyPromptsData(model.BICONN_ID_ONE, false, model.Source_SAP_REPORT_CUID, ref promptsFolder, true, sourceParameters_MS);
                        Logger4Net.Write(LogLevel.Error, promptsFolder);
                        // A null or empty result adds no entries, so sourceParameters_MS ends as
                        // an empty string and phase two creates nothing.
                        if (MicroStrategyPrompts != null && MicroStrategyPrompts.Count > 0)
                        {
                            foreach (var d in MicroStrategyPrompts)
                            {
                                // Selections are rebuilt for every returned prompt whether or not
                                // the model is new, whereas the other branches only add prompts
                                // that are missing, and only for Is_New models.
                                d.Prompt_Data_selected = new Dictionary<string, string>();
                                foreach (var i in d.Prompt_Data)
                                {
                                    // A value is selected when its key appears wrapped in double
                                    // quotes anywhere in the original string. The ContainsKey
                                    // check keeps a key from being added twice, which
                                    // Dictionary.Add would reject.
                                    if (sourceParameters_MS.Contains("\"" + i.Key + "\"") && d.Prompt_Data_selected.ContainsKey(i.Key) == false)
                                    {
                                        // For object prompts the service parses the stored text
                                        // for that key; when it returns nothing, the value from
                                        // Prompt_Data is used instead.
                                        if (d.Prompt_Type == EnumWebPromptType.WebPromptTypeObjects)
                                        {
                                            var result = MicroStrategyServiceContext.Instance.ParseMSConstantPrompt(sourceParameters_MS, i.Key);
                                            if (!string.IsNullOrEmpty(result))
                                            {
                                                d.Prompt_Data_selected.Add(i.Key, result);
                                            }
                                            else
                                            {
                                                d.Prompt_Data_selected.Add(i.Key, i.Value);
                                            }

                                        }
                                        else
                                        {
                                            d.Prompt_Data_selected.Add(i.Key, i.Value);
                                        }

                                    }
                                }
                                // Builds "<numeric prompt type>#_#v1,v2" from the selected values
                                // in dictionary order, e.g. values X and Y with a type whose
                                // integer value is n give "n#_#X,Y". Any exception here is
                                // swallowed, leaving the string as far as it got, and the prompt
                                // is still rendered below.
                                try
                                {
                                    d.Prompt_Selected_values = string.Empty;
                                    foreach (var i in d.Prompt_Data_selected)
                                    {
                                        d.Prompt_Selected_values = d.Prompt_Selected_values + i.Value + ",";
                                    }
                                    if (d.Prompt_Selected_values.EndsWith(","))
                                    {
                                        d.Prompt_Selected_values = d.Prompt_Selected_values.Substring(0, d.Prompt_Selected_values.Length - 1);
                                    }
                                    d.Prompt_Selected_values = String.Concat(((int)d.Prompt_Type).ToString(), "#_#", d.Prompt_Selected_values);
                                }
                                catch (Exception)
                                {

                                }
                                // The prompt renders its own entry text; empty results are skipped
                                // so no empty "&" pieces are added.
                                var tempP = d.GetPromptDisplayBoxString();
                                if (!string.IsNullOrEmpty(tempP))
                                {
                                    sourceParameters = sourceParameters + tempP + "&";
                                }
                            }
                        }
                        // Unlike the other branches, the rebuilt list replaces the stored one for
                        // phase two instead of being appended to it.
                        sourceParameters_MS = "&" + sourceParameters;

                        if (sourceParameters_MS.EndsWith("&"))
                        {
                            sourceParameters_MS = sourceParameters_MS.Substring(0, sourceParameters_MS.Length - 1);
                        }

                    }
                    // MICROSTRATEGY reads the rebuilt local string, and every other type reads the
                    // model's updated Source_Parameters. Types outside the four branches still get
                    // one plain name/value entry per item.
                    string[] srcParamsArrBIP = null;
                    if (model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        srcParamsArrBIP = sourceParameters_MS.Split(separatingStrings, StringSplitOptions.RemoveEmptyEntries);
                    }
                    else
                    {
                        srcParamsArrBIP = model.Source_Parameters.Split(separatingStrings, StringSplitOptions.RemoveEmptyEntries);
                    }
                    Parameter_Collection_Values tmpParam_Values;

                    foreach (var i in srcParamsArrBIP)
                    {
                        // Each entry gets a fresh object tagged with the model's TestCaseId.
                        tmpParam_Values = new Parameter_Collection_Values();
                        tmpParam_Values.model_id = model.TestCaseId;
                        var splitArray1 = i.Split(sourceStrings, StringSplitOptions.RemoveEmptyEntries);
                        // Name and value are URL-decoded and trimmed. An entry without "=" sets
                        // only the name, and one that starts with "=" loses the empty piece, so
                        // "=x" gives the name "x".
                        if (splitArray1.Length >= 1)
                        {
                            tmpParam_Values.Parameter_Name = System.Web.HttpUtility.UrlDecode(splitArray1[0]).Trim();
                        }
                        if (splitArray1.Length >= 2)
                        {
                            tmpParam_Values.Parameter_Value = System.Web.HttpUtility.UrlDecode(splitArray1[1]).Trim();
                        }

                        // Windows SDK names carry the three-letter prefix written in phase one:
                        // ISS maps to Text, ISM to Value_Picker and ISR to Refresh, each looked up
                        // by item text in Parameter_Type_Collection.
                        if (model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS && (model.Model_type == BIModelType.Document || model.Model_type == BIModelType.FlashReport) && model.BICONN_ID_ONE.sap_bi_sdk_type.softwareType == SAPSdkType.Windows)
                        {
                            if (tmpParam_Values.Parameter_Name.ToUpper().StartsWith("ISS"))
                            {
                                tmpParam_Values.Parameter_Type = tmpParam_Values.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.Text.ToString()).FirstOrDefault();
                            }
                            else if (tmpParam_Values.Parameter_Name.ToUpper().StartsWith("ISM"))
                            {
                                tmpParam_Values.Parameter_Type = tmpParam_Values.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.Value_Picker.ToString()).FirstOrDefault();
                            }
                            else if (tmpParam_Values.Parameter_Name.ToUpper().StartsWith("ISR"))
                            {
                                tmpParam_Values.Parameter_Type = tmpParam_Values.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.Refresh.ToString()).FirstOrDefault();
                            }
                            // The first three characters are removed whatever the prefix was, e.g.
                            // "ISSYear" becomes "Year". A trimmed name shorter than three
                            // characters makes Substring throw, which ends the whole load.
                            tmpParam_Values.Parameter_Name = tmpParam_Values.Parameter_Name.Trim().Substring(3, tmpParam_Values.Parameter_Name.Trim().Length - 3);
                        }
                        else if (model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS && (model.Model_type == BIModelType.Document || model.Model_type == BIModelType.FlashReport) && model.BICONN_ID_ONE.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                        {
                            // The XML from phase one is deserialized again for every entry, so
                            // changes made to prompt objects here do not carry over to the next
                            // entry. When result_SAP is empty the entry keeps just its name and
                            // value.
                            if (!string.IsNullOrEmpty(result_SAP))
                            {
                                var items = XmlHelper.Deserialize<SAPPromptModelCollection>(result_SAP);
                                foreach (var t_model in items)
                                {
                                    // This loop runs over every prompt. Each prompt whose label is
                                    // contained in this parameter's name adds items to the same
                                    // Prompt_Data_List. When no prompt label matches, the else
                                    // branch appends the raw value once as one selected item.
                                    if (HttpUtility.UrlDecode(tmpParam_Values.Parameter_Name).ToUpper().Trim().Contains(HttpUtility.UrlDecode(t_model.Prompt_Label).ToUpper().Trim()))
                                    {
                                        // Each matching prompt starts a fresh Prompt_Data_List and
                                        // overwrites Is_Required, so when several labels are
                                        // contained in the same name, the last matching prompt's
                                        // items and flag are what remain.
                                        tmpParam_Values.Prompt_Data_List = new CognosPromptTypeItemCollection();
                                        tmpParam_Values.Is_Required = t_model.Is_Required;
                                        var tmpSel = string.Empty;
                                        string[] tmpSplitSelparam = { "#_#" };
                                        sappromptitemCollection temPchecks = new sappromptitemCollection();
                                        if (!string.IsNullOrEmpty(tmpParam_Values.Parameter_Value))
                                        {
                                            var tstStr = string.Empty;
                                            var arrStr = new[] { "(#0#)", "(#1#)" };
                                            // The "(#0#)" or "(#1#)" marker is split away and the
                                            // first remaining piece is split at "#_#" into the
                                            // stored ids. Example: "(#0#)A#_#B" gives the ids A
                                            // and B.
                                            var arrS = tmpParam_Values.Parameter_Value.Trim().Split(arrStr, StringSplitOptions.RemoveEmptyEntries);
                                            if (arrS.Count() > 0)
                                            {
                                                tstStr = arrS[0];
                                            }
                                            var defValues = tstStr.Split(tmpSplitSelparam, StringSplitOptions.None);

                                            foreach (var item_S in t_model.Prompt_Data_List)
                                            {
                                                bool selected = false;
                                                // An item is selected when its URL-decoded Id equals
                                                // one of the stored ids exactly, including case.
                                                // With items A, B and C and stored "A#_#B", A and B
                                                // are selected and C is not.
                                                var a = defValues.Where(x => System.Web.HttpUtility.UrlDecode(x) == System.Web.HttpUtility.UrlDecode(item_S.Id)).FirstOrDefault();
                                                if (string.IsNullOrEmpty(a) == false)
                                                {
                                                    selected = true;
                                                }
                                                temPchecks.Add(new sappromptitem() { Id = item_S.Id, Is_selected = selected });
                                            }
                                            // The prompt's list is replaced by the marked copy;
                                            // with no stored value, the else branch leaves every
                                            // item unselected.
                                            t_model.Prompt_Data_List = temPchecks;
                                        }
                                        else
                                        {
                                            foreach (var item_S in t_model.Prompt_Data_List)
                                            {
                                                bool selected = false;
                                                temPchecks.Add(new sappromptitem() { Id = item_S.Id, Is_selected = selected });
                                            }
                                            t_model.Prompt_Data_List = temPchecks;
                                        }
                                        // Selected ids are rejoined with "#_#" and every item is
                                        // copied into the entry's list with its flag. After the
                                        // trim below, the example gives tmpSel "A#_#B".
                                        foreach (var item_S in t_model.Prompt_Data_List)
                                        {
                                            if (item_S.Is_selected)
                                            {
                                                tmpSel = tmpSel + item_S.Id + "#_#";
                                            }
                                            tmpParam_Values.Prompt_Data_List.Add(new CognosPromptTypeItem(item_S.Id, item_S.Is_selected));
                                        }

                                        if (tmpSel.EndsWith("#_#"))
                                        {
                                            tmpSel = tmpSel.ToString().Substring(0, tmpSel.ToString().Length - 3);
                                        }

                                        // When the stored value differs from the rebuilt ids, as
                                        // it does whenever it carries a marker, the marker sets
                                        // the value type to Id 0 or Id 1 and tmpSel becomes the
                                        // stored text without it. With "(#0#)A#_#B" the Id 0 type
                                        // is chosen and tmpSel is "A#_#B"; a value without a
                                        // marker leaves the type unchanged.
                                        if (string.IsNullOrEmpty(tmpParam_Values.Parameter_Value) || tmpParam_Values.Parameter_Value != tmpSel)
                                        {
                                            var arr = new[] { "(#0#)", "(#1#)" };
                                            var paramArr = tmpParam_Values.Parameter_Value.Trim().Split(arr, StringSplitOptions.RemoveEmptyEntries);
                                            if (tmpParam_Values.Parameter_Value.Trim().StartsWith("(#0#)"))
                                            {
                                                tmpParam_Values.Selected_Cognos_PromptValueType = tmpParam_Values.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                            }
                                            else if (tmpParam_Values.Parameter_Value.Trim().StartsWith("(#1#)"))
                                            {
                                                tmpParam_Values.Selected_Cognos_PromptValueType = tmpParam_Values.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                            }
                                            if (paramArr.Count() > 0)
                                            {
                                                tmpSel = paramArr[0];
                                            }
                                        }
                                        // Every item and the entry's current value share the same
                                        // Selection text. Cognos_Parameter_Value is the first
                                        // item, or a new unselected item holding tmpSel when the
                                        // prompt has no values.
                                        foreach (var item_S in tmpParam_Values.Prompt_Data_List)
                                        {
                                            item_S.Selection = tmpSel;
                                        }
                                        if (tmpParam_Values.Prompt_Data_List.Count > 0)
                                        {
                                            tmpParam_Values.Cognos_Parameter_Value = tmpParam_Values.Prompt_Data_List.FirstOrDefault();
                                            tmpParam_Values.Cognos_Parameter_Value.Selection = tmpSel;

                                        }
                                        else
                                        {
                                            tmpParam_Values.Cognos_Parameter_Value = new CognosPromptTypeItem(tmpSel, false, tmpSel);
                                            tmpParam_Values.Cognos_Parameter_Value.Selection = tmpSel;
                                        }
                                    }
                                    else if (!items.Any(r => HttpUtility.UrlDecode(tmpParam_Values.Parameter_Name).ToUpper().Trim().Contains(HttpUtility.UrlDecode(r.Prompt_Label).ToUpper().Trim())))
                                    {
                                        var arr = new[] { "(#0#)", "(#1#)" };
                                        var paramArr = tmpParam_Values.Parameter_Value.Trim().Split(arr, StringSplitOptions.RemoveEmptyEntries);
                                        if (tmpParam_Values.Parameter_Value.Trim().StartsWith("(#0#)"))
                                        {
                                            tmpParam_Values.Selected_Cognos_PromptValueType = tmpParam_Values.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                        }
                                        else if (tmpParam_Values.Parameter_Value.Trim().StartsWith("(#1#)"))
                                        {
                                            tmpParam_Values.Selected_Cognos_PromptValueType = tmpParam_Values.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                        }
                                        if (paramArr.Count() > 0)
                                        {
                                            tmpParam_Values.Prompt_Data_List.Add(new CognosPromptTypeItem(paramArr[0], true, paramArr[0]));
                                            if (tmpParam_Values.Prompt_Data_List.Count > 0)
                                            {
                                                tmpParam_Values.Cognos_Parameter_Value = tmpParam_Values.Prompt_Data_List.FirstOrDefault();
                                                tmpParam_Values.Cognos_Parameter_Value.Selection = paramArr[0];
                                            }
                                            else
                                            {
                                                tmpParam_Values.Cognos_Parameter_Value = new CognosPromptTypeItem(paramArr[0], false, paramArr[0]);
                                                tmpParam_Values.Cognos_Parameter_Value.Selection = paramArr[0];
                                            }
                                        }
                                        break;
                                    }
                                }
                            }

                        }
                        else if (model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS && model.Model_type == BIModelType.CrystalReport)
                        {
                            string[] sep_crystal_1 = { "#_#" };
                            string[] sep_crystal_2 = { "#-#" };
                            // The name written in phase one is "<crystal type>#_#<label>". The
                            // three type names checked below do not contain one another, so at
                            // most one of them matches; a name without "#_#" is checked as a whole
                            // and kept unchanged.
                            var temCry = tmpParam_Values.Parameter_Name.Split(sep_crystal_1, StringSplitOptions.RemoveEmptyEntries);

                            if (temCry.Length >= 1)
                            {
                                if (temCry[0].ToUpper().Contains("PARAMETERFIELDRANGEVALUE"))
                                {
                                    tmpParam_Values.Parameter_Crystal_Type = tmpParam_Values.Parameter_CrystalType_Collection.Where(r => r.Item == SAPPromptType.ParameterFieldRangeValue.ToString()).FirstOrDefault();
                                }
                                if (temCry[0].ToUpper().Contains("PARAMETERFIELDDISCRETEVALUE"))
                                {
                                    tmpParam_Values.Parameter_Crystal_Type = tmpParam_Values.Parameter_CrystalType_Collection.Where(r => r.Item == SAPPromptType.ParameterFieldDiscreteValue.ToString()).FirstOrDefault();
                                }
                                if (temCry[0].ToUpper().Contains("PARAMETERFIELDDISCRETERANGEVALUE"))
                                {
                                    tmpParam_Values.Parameter_Crystal_Type = tmpParam_Values.Parameter_CrystalType_Collection.Where(r => r.Item == SAPPromptType.ParameterFieldDiscreteRangeValue.ToString()).FirstOrDefault();
                                }
                                if (temCry.Length >= 2)
                                {
                                    // Example: "ParameterFieldDiscreteValue#_#Region" sets the
                                    // discrete-value type and renames the entry "Region".
                                    tmpParam_Values.Parameter_Name = temCry[1].ToString();
                                }
                            }
                            // The value type defaults to Type. When a value has a "#-#" part, the
                            // prefix is parsed as SAPCrystalAttributeType, ignoring case. An
                            // unknown name throws and ends the whole load. A value with no "#-#"
                            // part keeps the default type and its text.
                            var temArr = tmpParam_Values.Parameter_Value.Split(sep_crystal_2, StringSplitOptions.None);
                            tmpParam_Values.Parameter_Attribute_Type = tmpParam_Values.Parameter_CrystalValueType_Collection.AsEnumerable().Where(r => r.Item == SAPCrystalAttributeType.Type.ToString()).FirstOrDefault();
                            if (temArr.Length >= 2)
                            {
                                var att_type = (SAPCrystalAttributeType)Enum.Parse(typeof(SAPCrystalAttributeType), temArr[0].ToString(), true);

                                tmpParam_Values.Parameter_Attribute_Type = tmpParam_Values.Parameter_CrystalValueType_Collection.AsEnumerable().Where(r => r.Item == att_type.ToString()).FirstOrDefault();
                                // Only the text between the first and any second "#-#" becomes the
                                // value; anything after a second "#-#" is dropped.
                                tmpParam_Values.Parameter_Value = temArr[1].ToString();
                            }
                        }
                        else if (model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.COGNOS)
                        {
                            // result_Cog from phase one is deserialized again for each entry, so
                            // edits to item_SX stay local to this entry.
                            var items = XmlHelper.Deserialize<CognosPromptModelCollection>(result_Cog);
                            // The match runs the other way from phase one: a prompt is chosen when
                            // its label contains the entry name, and the first such prompt wins.
                            var item_SX = items.Where(r => System.Web.HttpUtility.UrlDecode(r.Prompt_Label).ToUpper().Trim().Contains(System.Web.HttpUtility.UrlDecode(tmpParam_Values.Parameter_Name).ToUpper().Trim()))
                                .FirstOrDefault();

                            if (item_SX != null)
                            {

                                tmpParam_Values.Prompt_Data_List = new CognosPromptTypeItemCollection();

                                var tmpSel = string.Empty;
                                string[] tmpSplitSelparam = { "#_#" };

                                var dictTemp = new Dictionary<string, Boolean>();
                                // Same marker stripping and "#_#" split as the REST branch, but
                                // items are dictionary keys, and a key is selected when its
                                // URL-decoded text equals a stored piece exactly.
                                if (!string.IsNullOrEmpty(tmpParam_Values.Parameter_Value))
                                {
                                    var tstStr = string.Empty;
                                    var arrStr = new[] { "(#0#)", "(#1#)" };
                                    var arrS = tmpParam_Values.Parameter_Value.Trim().Split(arrStr, StringSplitOptions.RemoveEmptyEntries);
                                    if (arrS.Count() > 0)
                                    {
                                        tstStr = arrS[0];
                                    }
                                    var defValues = tstStr.Split(tmpSplitSelparam, StringSplitOptions.None);
                                    foreach (var item_S in item_SX.Prompt_Data_List)
                                    {
                                        bool selected = false;
                                        var a = defValues.Where(x => System.Web.HttpUtility.UrlDecode(x) == System.Web.HttpUtility.UrlDecode(item_S.Key)).FirstOrDefault();
                                        if (string.IsNullOrEmpty(a) == false)
                                        {
                                            selected = true;
                                        }

                                        dictTemp.Add(item_S.Key, selected);


                                    }
                                    // item_SX's values are replaced by the marked dictionary; with
                                    // no stored value, the else branch leaves every key
                                    // unselected.
                                    item_SX.Prompt_Data_List = dictTemp;
                                }
                                else
                                {
                                    foreach (var item_S in item_SX.Prompt_Data_List)
                                    {
                                        bool selected = false;
                                        dictTemp.Add(item_S.Key, selected);
                                    }
                                    item_SX.Prompt_Data_List = dictTemp;
                                }
                                // Selected keys are rejoined with "#_#" in dictionary order so
                                // they can be compared with the stored value below.
                                foreach (var item_S in item_SX.Prompt_Data_List)
                                {
                                    if (item_S.Value)
                                    {
                                        tmpSel = tmpSel + item_S.Key + "#_#";
                                    }
                                    tmpParam_Values.Prompt_Data_List.Add(new CognosPromptTypeItem(item_S.Key, item_S.Value));
                                }

                                if (tmpSel.EndsWith("#_#"))
                                {
                                    tmpSel = tmpSel.ToString().Substring(0, tmpSel.ToString().Length - 3);
                                }
                                // A marker in the stored value makes it differ from tmpSel, so the
                                // marker picks value type Id 0 or 1 and tmpSel becomes the stored
                                // text without the marker.
                                if (string.IsNullOrEmpty(tmpParam_Values.Parameter_Value) || tmpParam_Values.Parameter_Value != tmpSel)
                                {
                                    var arr = new[] { "(#0#)", "(#1#)" };
                                    var paramArr = tmpParam_Values.Parameter_Value.Trim().Split(arr, StringSplitOptions.RemoveEmptyEntries);

                                    if (tmpParam_Values.Parameter_Value.Trim().StartsWith("(#0#)"))
                                    {
                                        tmpParam_Values.Selected_Cognos_PromptValueType = tmpParam_Values.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                    }
                                    else if (tmpParam_Values.Parameter_Value.Trim().StartsWith("(#1#)"))
                                    {
                                        tmpParam_Values.Selected_Cognos_PromptValueType = tmpParam_Values.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                    }
                                    if (paramArr.Count() > 0)
                                    {
                                        tmpSel = paramArr[0];
                                    }

                                }
                                foreach (var item_S in tmpParam_Values.Prompt_Data_List)
                                {
                                    item_S.Selection = tmpSel;
                                }
                                // Cognos_Parameter_Value is the first item carrying the shared
                                // selection, or a new unselected item when the prompt has no
                                // values.
                                if (tmpParam_Values.Prompt_Data_List.Count > 0)
                                {
                                    tmpParam_Values.Cognos_Parameter_Value = tmpParam_Values.Prompt_Data_List.FirstOrDefault();
                                    tmpParam_Values.Cognos_Parameter_Value.Selection = tmpSel;

                                }
                                else
                                {
                                    tmpParam_Values.Cognos_Parameter_Value = new CognosPromptTypeItem(tmpSel, false, tmpSel);
                                    tmpParam_Values.Cognos_Parameter_Value.Selection = tmpSel;
                                }
                            }
                            else
                            {
                                // No prompt label contains the name: the marker sets the value
                                // type and the text after it becomes one selected item, as in the
                                // REST fallback.
                                var arr = new[] { "(#0#)", "(#1#)" };
                                var paramArr = tmpParam_Values.Parameter_Value.Trim().Split(arr, StringSplitOptions.RemoveEmptyEntries);
                                if (tmpParam_Values.Parameter_Value.Trim().StartsWith("(#0#)"))
                                {
                                    tmpParam_Values.Selected_Cognos_PromptValueType = tmpParam_Values.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                }
                                else if (tmpParam_Values.Parameter_Value.Trim().StartsWith("(#1#)"))
                                {
                                    tmpParam_Values.Selected_Cognos_PromptValueType = tmpParam_Values.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                }
                                if (paramArr.Count() > 0)
                                {
                                    tmpParam_Values.Prompt_Data_List.Add(new CognosPromptTypeItem(paramArr[0], true, paramArr[0]));
                                    if (tmpParam_Values.Prompt_Data_List.Count > 0)
                                    {
                                        tmpParam_Values.Cognos_Parameter_Value = tmpParam_Values.Prompt_Data_List.FirstOrDefault();
                                        tmpParam_Values.Cognos_Parameter_Value.Selection = paramArr[0];
                                    }
                                    else
                                    {
                                        tmpParam_Values.Cognos_Parameter_Value = new CognosPromptTypeItem(paramArr[0], false, paramArr[0]);
                                        tmpParam_Values.Cognos_Parameter_Value.Selection = paramArr[0];
                                    }
                                }
                            }
                        }

                        else if (model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                        {
                            string[] separatingS = { "#_#" };
                            // Phase one writes "<type>#_#<value>". The type text is tested for
                            // TEXT, DATE and MENU in that order, each test overwriting the last,
                            // so text containing more than one of them ends on the later match,
                            // and text containing none keeps the default type.
                            var arrT = tmpParam_Values.Parameter_Value.Split(separatingS, StringSplitOptions.None);
                            if (arrT.Length >= 1)
                            {
                                if (arrT[0].ToUpper().Contains("TEXT"))
                                {
                                    tmpParam_Values.BIP_Parameter_Type = tmpParam_Values.BIP_Parameter_Type_Collection.Where(r => r.Item == BIPPromptType.Text.ToString()).FirstOrDefault();
                                }
                                if (arrT[0].ToUpper().Contains("DATE"))
                                {
                                    tmpParam_Values.BIP_Parameter_Type = tmpParam_Values.BIP_Parameter_Type_Collection.Where(r => r.Item == BIPPromptType.Date.ToString()).FirstOrDefault();
                                }
                                if (arrT[0].ToUpper().Contains("MENU"))
                                {
                                    tmpParam_Values.BIP_Parameter_Type = tmpParam_Values.BIP_Parameter_Type_Collection.Where(r => r.Item == BIPPromptType.Menu.ToString()).FirstOrDefault();
                                }
                                if (arrT.Length >= 2)
                                {
                                    // Only the text between the first and any second "#_#" becomes
                                    // the value; a value with no "#_#" is left as it was.
                                    tmpParam_Values.Parameter_Value = arrT[1].ToString();
                                }
                            }
                        }
                        else if (model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                        {
                            // A prompt is chosen when its URL-decoded Id contains the entry name,
                            // and the first match wins; Prompt_Data_List_MS_Key keeps that Id.
                            var item_MS = MicroStrategyPrompts.Where(r => System.Web.HttpUtility.UrlDecode(r.Id).ToUpper().Trim().Contains(System.Web.HttpUtility.UrlDecode(tmpParam_Values.Parameter_Name).ToUpper().Trim()))
                                .FirstOrDefault();

                            if (item_MS != null)
                            {

                                tmpParam_Values.Prompt_Data_List_MS = new MSPromptTypeItemCollection();
                                tmpParam_Values.Prompt_Data_List_MS_Key = item_MS.Id;

                                var tmpSel = string.Empty;
                                string[] tmpSplitSelparam = { "," };

                                var dictTemp = new MSPromptTypeItemCollection();
                                // The stored value is read as "<value type id>#_#<comma-separated
                                // keys>": the first piece picks the value type by Id, and the
                                // second is split at "," so that an item is selected when its Key
                                // equals a piece exactly. Example: "1#_#K1,K2" picks the type with
                                // Id "1" and selects K1 and K2. With only one piece, it serves as
                                // both type id and key list.
                                if (!string.IsNullOrEmpty(tmpParam_Values.Parameter_Value))
                                {
                                    string val_check = string.Empty;
                                    var arrStr = new[] { "#_#" };
                                    var arrS = tmpParam_Values.Parameter_Value.Trim().Split(arrStr, StringSplitOptions.RemoveEmptyEntries);
                                    if (arrS.Count() > 0)
                                    {
                                        val_check = arrS[0];
                                        tmpParam_Values.Selected_MS_PromptValueType = tmpParam_Values.MS_Prompt_Value_Type.Where(r => r.Id == val_check).FirstOrDefault();
                                    }

                                    if (arrS.Count() > 1)
                                    {
                                        val_check = arrS[1];
                                    }

                                    var defValues = val_check.Split(tmpSplitSelparam, StringSplitOptions.None);
                                    foreach (var item_S in item_MS.Prompt_Data_List)
                                    {
                                        bool selected = false;
                                        var a = defValues.Where(x => x == item_S.Key).FirstOrDefault();
                                        if (string.IsNullOrEmpty(a) == false)
                                        {
                                            selected = true;
                                        }

                                        dictTemp.Add(new MSPromptTypeItem(item_S.Key, item_S.Value, selected, item_S.Selection));


                                    }
                                    // The prompt's list is replaced by the marked copy, keeping
                                    // each item's Value and Selection.
                                    item_MS.Prompt_Data_List = dictTemp;
                                }
                                else
                                {
                                    foreach (var item_S in item_MS.Prompt_Data_List)
                                    {
                                        bool selected = false;
                                        dictTemp.Add(new MSPromptTypeItem(item_S.Key, item_S.Value, selected, item_S.Selection));
                                    }
                                    item_MS.Prompt_Data_List = dictTemp;
                                }
                                // tmpSel joins the Values, not the Keys, of the selected items
                                // with commas.
                                foreach (var item_S in item_MS.Prompt_Data_List)
                                {
                                    if (item_S.Selected)
                                    {
                                        tmpSel = tmpSel + item_S.Value + ",";
                                    }
                                    tmpParam_Values.Prompt_Data_List_MS.Add(new MSPromptTypeItem(item_S.Key, item_S.Value, item_S.Selected, item_S.Selection));
                                }

                                if (tmpSel.EndsWith(","))
                                {
                                    tmpSel = tmpSel.ToString().Substring(0, tmpSel.ToString().Length - 1);
                                }
                                // When the stored value differs from the joined values, as it does
                                // whenever it carries a "#_#" type part, the type comes from the
                                // first piece and tmpSel from the second. A stored value with a
                                // single piece keeps the joined values.
                                if (string.IsNullOrEmpty(tmpParam_Values.Parameter_Value) || tmpParam_Values.Parameter_Value != tmpSel)
                                {
                                    string[] tmpSplitSelp = { "#_#" };
                                    var paramArr = tmpParam_Values.Parameter_Value.Trim().Split(tmpSplitSelp, StringSplitOptions.RemoveEmptyEntries);
                                    if (paramArr.Count() > 0)
                                    {
                                        tmpParam_Values.Selected_MS_PromptValueType = tmpParam_Values.MS_Prompt_Value_Type.Where(r => r.Id == paramArr[0].ToString()).FirstOrDefault();
                                    }
                                    if (paramArr.Count() > 1)
                                    {
                                        tmpSel = paramArr[1];
                                    }

                                }
                                foreach (var item_S in tmpParam_Values.Prompt_Data_List_MS)
                                {
                                    item_S.Selection = tmpSel;
                                }

                                // When the prompt has no values, FirstOrDefault returns null and
                                // the getter gives an empty item that takes the selection.
                                tmpParam_Values.MS_Parameter_Value = tmpParam_Values.Prompt_Data_List_MS.FirstOrDefault();
                                tmpParam_Values.MS_Parameter_Value.Selection = tmpSel;
                            }
                            else
                            {
                                // No prompt Id contains the name: the first piece sets the value
                                // type, and the second, when present, becomes one selected item
                                // that is also the current value. With one piece only, no item is
                                // added and MS_Parameter_Value is left as it was.
                                var paramArr = tmpParam_Values.Parameter_Value.Trim().Split(new[] { "#_#" }, StringSplitOptions.RemoveEmptyEntries);
                                if (paramArr.Count() > 0)
                                {
                                    tmpParam_Values.Selected_MS_PromptValueType = tmpParam_Values.MS_Prompt_Value_Type.Where(r => r.Id == paramArr[0].ToString()).FirstOrDefault();
                                }
                                if (paramArr.Count() > 1)
                                {
                                    var temVal = paramArr[1];
                                    tmpParam_Values.Prompt_Data_List_MS.Add(new MSPromptTypeItem(temVal, temVal, true, temVal));
                                    tmpParam_Values.MS_Parameter_Value = tmpParam_Values.Prompt_Data_List_MS.FirstOrDefault();
                                    tmpParam_Values.MS_Parameter_Value.Selection = temVal;
                                }
                            }
                        }

                        // Every entry is added, whether or not a prompt matched it.
                        Param_Collection.Add(tmpParam_Values);
                    }
                }
            }
            catch (Exception ex)
            {

                // The exception is logged and not rethrown, so the await completes normally.
                // Param_Collection keeps the entries added before the failure, and the model keeps
                // any change already made to Source_Parameters.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Parameters_Collection, a different member from Param_Collection, is set to null
                // on every exit, including a null model or a failure.
                Parameters_Collection = null;
            }

        }


    }

}
