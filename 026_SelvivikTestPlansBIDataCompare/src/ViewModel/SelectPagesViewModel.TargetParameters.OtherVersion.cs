/*
 * Rebuilds the editable prompt rows for one side of a data-compare test from the model's
 * Target_Parameters string. It first asks the report service for BICONN_ID_TWO's BI type for the
 * report's prompt definitions, and for a new test it appends default entries for prompts not yet
 * present. It then splits the resulting '&'-separated string into name/value pairs. Each pair
 * becomes a Parameter_Collection_Values row, which a branch per BI product fills with its type,
 * value kind and selectable items before it is added to Param_Collection. Param_Collection is
 * cleared on entry, and Parameters_Collection is set to null on every exit, including after a
 * logged exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class SelectPagesViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Works in two passes over shared locals: strPrompts (the raw XML prompt definitions),
        /// prm_parameters (default entries from the first pass) and, for MicroStrategy,
        /// micropromptModelCollection and str_Microstrategy. The row pass reads those same locals
        /// to type each row, so the first pass must finish before it. A null model skips both
        /// passes and leaves Param_Collection empty. An exception anywhere stops further rows, but
        /// rows already added stay in Param_Collection.
        /// </summary>
        private async Task ProcessTargetParameterAsync(Selvivik.CommonControls.Model.DataCompare.DataCompareModel model)
        {
            // Cleared before the try, so a null model or an early failure never leaves rows from a
            // previous call in the collection.
            Param_Collection.Clear();

            try
            {
                if (model != null)
                {
                    string strPrompts = string.Empty;

                    // strKey splits the whole string into 'name=value' entries on '&', and
                    // strKeyValue splits each entry on '='. Every branch and the row loop below
                    // reuse both arrays.
                    string[] strKey = new string[1];
                    strKey[0] = "&";

                    string[] strKeyValue = new string[1];
                    strKeyValue[0] = "=";

                    // prm_parameters gathers default entries, each ending in '&'.
                    // str_Microstrategy holds the MicroStrategy string, which replaces
                    // Target_Parameters as the source of rows for that BI type.
                    string prm_parameters = string.Empty;
                    string str_Microstrategy = string.Empty;

                    // Starts as an empty collection. For MicroStrategy it is replaced by the
                    // service result, and the row loop then searches it by prompt name for each
                    // row.
                    Selvivik.Data.MicroPromptModelCollection micropromptModelCollection = new MicroPromptModelCollection();

                    // Prompt fetching and default filling depend on BICONN_ID_TWO's BI type. A
                    // type that matches none of the four branches goes straight to row building
                    // from Target_Parameters as it stands.
                    if (model.BICONN_ID_TWO.BI_Type.softwareType == Selvivik.Entities.BISoftware.BUSINESS_OBJECTS)
                    {
                        // Existing entries are taken before any defaults are appended, so the
                        // presence check below sees only what the model already held. Empty
                        // pieces, such as the one between '&&', are dropped.
                        string[] strArr = model.Target_Parameters.Split(strKey, StringSplitOptions.RemoveEmptyEntries);

                        string docID = Selvivik.Data.SAPBOServiceContext.Instance.GetReportID(model.BICONN_ID_TWO, model.Target_SAP_REPORT_CUID);

                        // The report id from the service can get a suffix from Target_Path. The
                        // part before the first '--' is split on '_', and its second piece is
                        // appended. A path that begins 'Sales_3--' gives strA = ['Sales', '3'], so
                        // docID becomes docID + '_3'. A path with no '_' before the '--' leaves
                        // docID unchanged.
                        string temp = model.Target_Path.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];

                        string[] strA = temp.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);

                        if (strA.Count() > 1)
                            docID = docID + "_" + strA[1];

                        if ((model.Model_type == BIModelType.DISCO_AppDefined) || (model.Model_type == BIModelType.WebI))
                        {
                            // WebI sends the full docID to the prompt call. For DISCO_AppDefined
                            // only the part of docID before its first '_' is sent, which removes
                            // any suffix added above, so 'ABC_3' is sent as 'ABC'.
                            string temp_docid = docID;

                            if (model.Model_type == BIModelType.WebI)
                                temp_docid = docID;
                            else
                            {
                                string[] arrIDT = docID.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);

                                if (arrIDT.Count() > 0)
                                {
                                    temp_docid = arrIDT[0];
                                }
                            }

                            // Task.Run moves the synchronous service call onto the thread pool,
                            // and awaiting it keeps the calling thread free while the prompts are
                            // fetched. The result is an XML string that is checked for null or
                            // empty below.
                            strPrompts = await Task.Run(() => Selvivik.Data.SAPBOServiceContext.Instance.GetWebiReportPrompts(model.Target_Path, model.BICONN_ID_TWO, temp_docid, true));
                        }
                        else if (model.Model_type == BIModelType.CrystalReport)
                        {
                            // Crystal reports use a separate prompt call and send the full docID,
                            // suffix included. Any other model type under Business Objects leaves
                            // strPrompts empty, so it gets no defaults.
                            strPrompts = await Task.Run(() => Selvivik.Data.SAPBOServiceContext.Instance.GetReportRESTPrompts(model.BICONN_ID_TWO, docID));
                        }

                        if (!string.IsNullOrEmpty(strPrompts))
                        {
                            // The XML becomes SAP prompt models. strPrompts is kept as a string
                            // because the REST row branch deserializes it again later.
                            Selvivik.Data.SAPPromptModelCollection sapPromptModelCollection = Selvivik.Common.Helper.XmlHelper.Deserialize<Selvivik.Data.SAPPromptModelCollection>(strPrompts);

                            foreach (Selvivik.Data.SAPPromptModel promptM in sapPromptModelCollection)
                            {
                                bool isExistsOrig = false;

                                foreach (string str in strArr)
                                {
                                    string[] key_valueorig = str.Split(strKeyValue, StringSplitOptions.RemoveEmptyEntries);

                                    // A prompt counts as present when any existing entry's name
                                    // contains the prompt's Prompt_Label_URL, both URL-decoded,
                                    // upper-cased and trimmed. The test is containment, not
                                    // equality, so a label 'REGION' is also found in an entry
                                    // named 'SUBREGION'. UrlDecode also turns '+' into a space
                                    // before the comparison.
                                    if ((key_valueorig.Length >= 1) && HttpUtility.UrlDecode(key_valueorig[0]).ToUpper().Trim().Contains((HttpUtility.UrlDecode(promptM.Prompt_Label_URL).ToUpper().Trim())))
                                    {
                                        isExistsOrig = true;
                                        break;
                                    }
                                }

                                // Defaults are added only when the test is new and the prompt was
                                // not found above. An existing test keeps its saved entries as
                                // they are.
                                if (!isExistsOrig && model.Is_New)
                                {
                                    if ((model.Model_type == BIModelType.DISCO_AppDefined) || (model.Model_type == BIModelType.WebI))
                                    {
                                        // JS SDK entries put the prompt type's text in front of
                                        // the label and use Prompt_DefaultValues_URL. For type
                                        // text 'IsM', label 'Country' and default 'X', the entry
                                        // is 'IsMCountry = X&'. The row loop later reads a leading
                                        // ISS, ISM or ISR from such names. continue skips the REST
                                        // and Crystal checks for this prompt.
                                        if (model.BICONN_ID_TWO.sap_bi_sdk_type.softwareType == Selvivik.Entities.SAPSdkType.JS_SDK)
                                        {
                                            string temp1___ = promptM.Prompt_DefaultValues_URL;

                                            prm_parameters = prm_parameters + promptM.Prompt_Type.ToString() + promptM.Prompt_Label_URL + " = " + temp1___ + "&";

                                            continue;
                                        }
                                    }

                                    if ((model.Model_type == BIModelType.DISCO_AppDefined) || (model.Model_type == BIModelType.WebI))
                                    {
                                        // REST entries have no type prefix and take
                                        // Prompt_DefaultValues_REST. A WebI or DISCO_AppDefined
                                        // prompt under an SDK type other than JS SDK or REST adds
                                        // nothing.
                                        if (model.BICONN_ID_TWO.sap_bi_sdk_type.softwareType == Selvivik.Entities.SAPSdkType.REST)
                                        {
                                            string temp1___ = promptM.Prompt_DefaultValues_REST;

                                            prm_parameters = prm_parameters + promptM.Prompt_Label_URL + " = " + temp1___ + "&";

                                            continue;
                                        }
                                    }

                                    if (model.Model_type == BIModelType.CrystalReport)
                                    {
                                        // Crystal entries pack two extra fields. The name is
                                        // 'CrystalPrompt_Type#_#Prompt_Label' and the value is
                                        // 'CrystalPromptValue_Type #-# current values'. Type T,
                                        // label L, value kind RangeValue and value V give 'T#_#L =
                                        // RangeValue #-# V&'. The Crystal row branch splits these
                                        // back apart on '#_#' and '#-#'.
                                        string temp_cr_pmt_ca_value = promptM.CrystalPrompt_CurrentValues;

                                        temp_cr_pmt_ca_value = promptM.CrystalPromptValue_Type + " #-# " + temp_cr_pmt_ca_value;

                                        prm_parameters = prm_parameters + promptM.CrystalPrompt_Type + "#_#" + promptM.Prompt_Label + " = " + temp_cr_pmt_ca_value + "&";
                                    }
                                }
                            }
                        }

                        // Defaults are joined with an '&', and one trailing '&' is then cut. 'a=1'
                        // with defaults 'b = 2&' gives 'a=1&b = 2&', then 'a=1&b = 2'. With no
                        // defaults, 'a=1' becomes 'a=1&' and then 'a=1' again. A doubled '&' that
                        // can remain does no harm, because later splits drop empty entries.
                        model.Target_Parameters = model.Target_Parameters + "&" + prm_parameters;

                        if (model.Target_Parameters.EndsWith("&"))
                        {
                            model.Target_Parameters = model.Target_Parameters.Substring(0, model.Target_Parameters.Length - 1);
                        }
                    }
                    else if (model.BICONN_ID_TWO.BI_Type.softwareType == Selvivik.Entities.BISoftware.COGNOS)
                    {
                        string[] strArr = model.Target_Parameters.Split(strKey, StringSplitOptions.RemoveEmptyEntries);

                        // For Cognos, the id passed to the service is the whole part of
                        // Target_Path before the first '--', with no '_' handling.
                        string docID = model.Target_Path.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];

                        strPrompts = await Task.Run(() => Selvivik.Data.CognosBIServiceContext.Instance.GetCognosReportPrompts(model.BICONN_ID_TWO, model.Target_SAP_REPORT_CUID, docID));

                        // Null or empty XML skips default filling, but Target_Parameters still
                        // goes through the '&' join and trim below.
                        if (!string.IsNullOrEmpty(strPrompts))
                        {
                            Selvivik.Data.CognosPromptModelCollection cognosPromptModelCollection = Selvivik.Common.Helper.XmlHelper.Deserialize<Selvivik.Data.CognosPromptModelCollection>(strPrompts);

                            foreach (Selvivik.Data.CognosPromptModel promptM in cognosPromptModelCollection)
                            {
                                bool isExists = false;

                                foreach (string str in strArr)
                                {
                                    string[] key_value = str.Split(strKeyValue, StringSplitOptions.RemoveEmptyEntries);

                                    // The same containment test as for Business Objects, checked
                                    // against the decoded Prompt_Label.
                                    if ((key_value.Length >= 1) && HttpUtility.UrlDecode(key_value[0]).ToUpper().Trim().Contains((HttpUtility.UrlDecode(promptM.Prompt_Label).ToUpper().Trim())))
                                    {
                                        isExists = true;
                                        break;
                                    }
                                }

                                if (!isExists && model.Is_New)
                                {
                                    // For a new, missing prompt, every data item is marked
                                    // selected. The item keys are copied into a new dictionary
                                    // with the value true, and that dictionary replaces
                                    // Prompt_Data_List on the prompt object. Dictionary.Add throws
                                    // on a repeated key, which would end processing at the outer
                                    // catch.
                                    Dictionary<string, bool> temp_dict_itm = new Dictionary<string, bool>();

                                    foreach (var item_S in promptM.Prompt_Data_List)
                                    {
                                        temp_dict_itm.Add(item_S.Key, true);
                                    }

                                    promptM.Prompt_Data_List = temp_dict_itm;

                                    string strchkValData = string.Empty;

                                    foreach (var cogPmtD in promptM.Prompt_Data_List)
                                    {
                                        if (cogPmtD.Value)
                                        {
                                            strchkValData = strchkValData + cogPmtD.Key + "#_#";
                                        }
                                    }

                                    // The entry has the form 'Label = (#0#)key1#_#key2#_#', with a
                                    // trailing '#_#'. For keys A and B it is 'Region =
                                    // (#0#)A#_#B#_#'. The Cognos row branch reads the '(#0#)'
                                    // marker to choose the value type with Id 0. This string is
                                    // never empty, so the check below always passes.
                                    string prompt_param = promptM.Prompt_Label + " = (#0#)" + strchkValData;

                                    if (!string.IsNullOrEmpty(prompt_param))
                                    {
                                        prm_parameters = prm_parameters + prompt_param + "&";
                                    }
                                }
                            }
                        }

                        // The same join with '&' and trailing '&' trim as the Business Objects
                        // branch.
                        model.Target_Parameters = model.Target_Parameters + "&" + prm_parameters;

                        if (model.Target_Parameters.EndsWith("&"))
                        {
                            model.Target_Parameters = model.Target_Parameters.Substring(0, model.Target_Parameters.Length - 1);
                        }
                    }
                    else if (model.BICONN_ID_TWO.BI_Type.softwareType == Selvivik.Entities.BISoftware.BI_PUBLISHER)
                    {
                        string[] strArr = model.Target_Parameters.Split(strKey, StringSplitOptions.RemoveEmptyEntries);

                        // BI Publisher passes the whole Target_Path to the prompt call, not just a
                        // part of it.
                        strPrompts = await Task.Run(() => Selvivik.Data.BIPServiceContext.Instance.GetBIPReportPrompts(model.BICONN_ID_TWO, model.Target_SAP_REPORT_CUID, model.Target_Path));

                        if (!string.IsNullOrEmpty(strPrompts))
                        {
                            Selvivik.Data.BIP_PromptModelCollection bipPromptModelCollection = Selvivik.Common.Helper.XmlHelper.Deserialize<Selvivik.Data.BIP_PromptModelCollection>(strPrompts);

                            foreach (Selvivik.Data.BIP_PromptModel promptM in bipPromptModelCollection)
                            {
                                bool isExists = false;

                                foreach (string str in strArr)
                                {
                                    string[] key_value = str.Split(strKeyValue, StringSplitOptions.RemoveEmptyEntries);

                                    if ((key_value.Length >= 1) && HttpUtility.UrlDecode(key_value[0]).ToUpper().Trim().Contains((HttpUtility.UrlDecode(promptM.Prompt_Label).ToUpper().Trim())))
                                    {
                                        isExists = true;
                                        break;
                                    }
                                }

                                if (!isExists && model.Is_New)
                                {
                                    // Each entry value is 'PromptType#_#token'. Text, and any type
                                    // not tested here, use Prompt_DefaultValue as the token. Menu
                                    // joins Prompt_Values with commas, and Date joins the start
                                    // and end dates with a comma. A Menu prompt with values X and
                                    // Y gives 'Label = Menu#_#X,Y&'.
                                    string token = promptM.Prompt_DefaultValue;

                                    if (promptM.Prompt_Type == Selvivik.Data.BIP_UIType.Text)
                                    {
                                        prm_parameters = prm_parameters + promptM.Prompt_Label.ToString() + " = " + promptM.Prompt_Type.ToString() + "#_#" + token + "&";
                                    }
                                    else if (promptM.Prompt_Type == Selvivik.Data.BIP_UIType.Menu)
                                    {
                                        token = string.Join(",", promptM.Prompt_Values);

                                        prm_parameters = prm_parameters + promptM.Prompt_Label.ToString() + " = " + promptM.Prompt_Type.ToString() + "#_#" + token + "&";
                                    }
                                    else if (promptM.Prompt_Type == Selvivik.Data.BIP_UIType.Date)
                                    {
                                        token = promptM.Prompt_StartDate + "," + promptM.Prompt_EndDate;

                                        prm_parameters = prm_parameters + promptM.Prompt_Label.ToString() + " = " + promptM.Prompt_Type.ToString() + "#_#" + token + "&";
                                    }
                                    else
                                    {
                                        prm_parameters = prm_parameters + promptM.Prompt_Label.ToString() + " = " + promptM.Prompt_Type.ToString() + "#_#" + token + "&";
                                    }
                                }
                            }
                        }

                        // The same join with '&' and trailing '&' trim as the other branches.
                        model.Target_Parameters = model.Target_Parameters + "&" + prm_parameters;

                        if (model.Target_Parameters.EndsWith("&"))
                        {
                            model.Target_Parameters = model.Target_Parameters.Substring(0, model.Target_Parameters.Length - 1);
                        }
                    }
                    else if (model.BICONN_ID_TWO.BI_Type.softwareType == Selvivik.Entities.BISoftware.MICROSTRATEGY)
                    {
                        // For MicroStrategy, the current string is passed to the service, which
                        // returns prompt models with their data. Rows are later built only from
                        // the rebuilt str_Microstrategy, and Target_Parameters itself is not
                        // changed on this path.
                        str_Microstrategy = model.Target_Parameters;

                        string errmsg = string.Empty;

                        // This call runs on the calling thread, not through Task.Run. errmsg is
                        // filled by reference and then logged at Info level whatever it holds.
                        micropromptModelCollection = Selvivik.Data.MicroStrategyServiceContext.Instance.GetMicroStrategyPromptsData(model.BICONN_ID_TWO, false, model.Target_SAP_REPORT_CUID, ref errmsg, true, str_Microstrategy);

                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, errmsg);

                        // A null or empty result adds no entries, so str_Microstrategy ends up
                        // empty and no MicroStrategy rows are built.
                        if ((micropromptModelCollection != null) && micropromptModelCollection.Count > 0)
                        {
                            foreach (Selvivik.Data.MicroPromptModel promptM in micropromptModelCollection)
                            {
                                promptM.Prompt_Data_selected = new Dictionary<string, string>();

                                // A data item counts as chosen when its key appears in double
                                // quotes anywhere in the original string, so key ABC matches the
                                // text "ABC". Prompt_Data_selected is rebuilt for every prompt,
                                // and the ContainsKey check keeps a key from being added twice.
                                foreach (var kvpDataItem in promptM.Prompt_Data)
                                {
                                    if (str_Microstrategy.Contains("\"" + kvpDataItem.Key + "\""))
                                    {
                                        if (!promptM.Prompt_Data_selected.ContainsKey(kvpDataItem.Key))
                                        {
                                            // For constant prompts, ParseMSConstantPrompt takes
                                            // the value from the string, and an empty result falls
                                            // back to the item's stored value. All other prompt
                                            // types use the stored value.
                                            if (promptM.Prompt_Type == Selvivik.Entities.EnumWebPromptType.WebPromptTypeConstant)
                                            {
                                                string temp_constPath = Selvivik.Data.MicroStrategyServiceContext.Instance.ParseMSConstantPrompt(str_Microstrategy, kvpDataItem.Key);

                                                if (!string.IsNullOrEmpty(temp_constPath))
                                                {
                                                    promptM.Prompt_Data_selected.Add(kvpDataItem.Key, temp_constPath);
                                                }
                                                else
                                                {
                                                    promptM.Prompt_Data_selected.Add(kvpDataItem.Key, kvpDataItem.Value);
                                                }
                                            }
                                            else
                                            {
                                                promptM.Prompt_Data_selected.Add(kvpDataItem.Key, kvpDataItem.Value);
                                            }
                                        }
                                    }
                                }

                                try
                                {
                                    // Prompt_Selected_values becomes the numeric prompt type, then
                                    // '#_#', then the chosen values joined by commas. For type 2
                                    // with values X and Y, 'X,Y,' is trimmed to 'X,Y' and prefixed
                                    // to give '2#_#X,Y'. With nothing chosen it is just '2#_#'.
                                    // Any exception in this block is caught and ignored, so the
                                    // display string below is still requested.
                                    promptM.Prompt_Selected_values = string.Empty;

                                    foreach (var j in promptM.Prompt_Data_selected)
                                    {
                                        promptM.Prompt_Selected_values = promptM.Prompt_Selected_values + j.Value + ",";
                                    }

                                    if (promptM.Prompt_Selected_values.EndsWith(","))
                                    {
                                        promptM.Prompt_Selected_values = promptM.Prompt_Selected_values.Substring(0, promptM.Prompt_Selected_values.Length - 1);
                                    }

                                    promptM.Prompt_Selected_values = (int)promptM.Prompt_Type + "#_#" + promptM.Prompt_Selected_values;
                                }
                                catch
                                {

                                }

                                // GetPromptDisplayBoxString turns the prompt into one entry for
                                // the rebuilt string. An empty result adds nothing.
                                string temp_MSPrompt_DisplayBox = promptM.GetPromptDisplayBoxString();

                                if (!string.IsNullOrEmpty(temp_MSPrompt_DisplayBox))
                                {
                                    prm_parameters = prm_parameters + temp_MSPrompt_DisplayBox + "&";
                                }
                            }
                        }

                        // The rebuilt string replaces the original: '&' plus the entries, with one
                        // trailing '&' removed. The leading '&' makes an empty first piece, which
                        // the split below drops.
                        str_Microstrategy = "&" + prm_parameters;

                        if (str_Microstrategy.EndsWith("&"))
                        {
                            str_Microstrategy = str_Microstrategy.Substring(0, str_Microstrategy.Length - 1);
                        }
                    }

                    string[] strArr_final;

                    // Rows come from str_Microstrategy for MicroStrategy targets and from the
                    // possibly extended Target_Parameters for all others.
                    if (model.BICONN_ID_TWO.BI_Type.softwareType == Selvivik.Entities.BISoftware.MICROSTRATEGY)
                        strArr_final = str_Microstrategy.Split(strKey, StringSplitOptions.RemoveEmptyEntries);
                    else
                        strArr_final = model.Target_Parameters.Split(strKey, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string str in strArr_final)
                    {
                        // Each entry is split on every '=' with empty pieces dropped, and only the
                        // first two pieces are used. 'a = b = c' gives name 'a' and value 'b', and
                        // '=x' gives name 'x' with no value.
                        string[] key_value = str.Split(strKeyValue, StringSplitOptions.RemoveEmptyEntries);

                        // A new row is made for each entry and tagged with the test case id. It is
                        // added to Param_Collection only after the branch for its BI type has
                        // filled it in.
                        var newNameValuePair = new Selvivik.Entities.Parameter_Collection_Values();

                        newNameValuePair.model_id = model.TestCaseId;

                        if (key_value.Length >= 1)
                        {
                            // Name and value are URL-decoded and trimmed. An entry with no value
                            // part keeps the row's initial Parameter_Value.
                            newNameValuePair.Parameter_Name = HttpUtility.UrlDecode(key_value[0]).Trim();
                        }

                        if (key_value.Length >= 2)
                        {
                            newNameValuePair.Parameter_Value = HttpUtility.UrlDecode(key_value[1]).Trim();
                        }

                        // Exactly one typing branch runs per row. The Business Objects and Cognos
                        // branches test BICONN_ID_ONE, and the BI Publisher and MicroStrategy
                        // branches test BICONN_ID_TWO. JS SDK rows take their type from a leading
                        // ISS, ISM or ISR in the name, compared case-insensitively.
                        if ((model.BICONN_ID_ONE.BI_Type.softwareType == Selvivik.Entities.BISoftware.BUSINESS_OBJECTS)
                            && ((model.Model_type == BIModelType.DISCO_AppDefined) || (model.Model_type == BIModelType.WebI))
                            && (model.BICONN_ID_ONE.sap_bi_sdk_type.softwareType == Selvivik.Entities.SAPSdkType.JS_SDK))
                        {
                            if (newNameValuePair.Parameter_Name.ToUpper().StartsWith("ISS"))
                            {
                                newNameValuePair.Parameter_Type = newNameValuePair.Parameter_Type_Collection.Where(r => r.Item == Selvivik.Entities.SAPPromptType.IsS.ToString()).FirstOrDefault();
                            }
                            else if (newNameValuePair.Parameter_Name.ToUpper().StartsWith("ISM"))
                            {
                                newNameValuePair.Parameter_Type = newNameValuePair.Parameter_Type_Collection.Where(r => r.Item == Selvivik.Entities.SAPPromptType.IsM.ToString()).FirstOrDefault();
                            }
                            else if (newNameValuePair.Parameter_Name.ToUpper().StartsWith("ISR"))
                            {
                                newNameValuePair.Parameter_Type = newNameValuePair.Parameter_Type_Collection.Where(r => r.Item == Selvivik.Entities.SAPPromptType.IsR.ToString()).FirstOrDefault();
                            }

                            // The first three characters of the trimmed name are removed whether
                            // or not a prefix matched, so 'IsMCountry' becomes 'Country'. A name
                            // shorter than three characters makes Substring throw, which ends the
                            // row loop at the outer catch.
                            newNameValuePair.Parameter_Name = newNameValuePair.Parameter_Name.Trim().Substring(3, newNameValuePair.Parameter_Name.Trim().Length - 3);
                        }
                        else if ((model.BICONN_ID_ONE.BI_Type.softwareType == Selvivik.Entities.BISoftware.BUSINESS_OBJECTS)
                            && ((model.Model_type == BIModelType.DISCO_AppDefined) || (model.Model_type == BIModelType.WebI))
                            && (model.BICONN_ID_ONE.sap_bi_sdk_type.softwareType == Selvivik.Entities.SAPSdkType.REST))
                        {
                            // REST rows are matched to SAP prompts by the same containment test as
                            // before, this time using the decoded Prompt_Label. Each matching
                            // prompt rebuilds the row's item list, so when several labels are
                            // contained in the name, the last matching prompt decides the result.
                            // An empty strPrompts leaves the row untyped.
                            if (!string.IsNullOrEmpty(strPrompts))
                            {
                                Selvivik.Data.SAPPromptModelCollection sapPromptModelCollection = Selvivik.Common.Helper.XmlHelper.Deserialize<Selvivik.Data.SAPPromptModelCollection>(strPrompts);

                                foreach (Selvivik.Data.SAPPromptModel promptM in sapPromptModelCollection)
                                {
                                    if (HttpUtility.UrlDecode(newNameValuePair.Parameter_Name).ToUpper().Trim().Contains((HttpUtility.UrlDecode(promptM.Prompt_Label).ToUpper().Trim())))
                                    {
                                        newNameValuePair.Prompt_Data_List = new CognosPromptTypeItemCollection();

                                        newNameValuePair.Is_Required = promptM.Is_Required;

                                        string strchkValData = string.Empty;

                                        string[] strKeyn = new string[1];
                                        strKeyn[0] = "#_#";

                                        var sappromptitemCollection = new Selvivik.Data.sappromptitemCollection();
                                        if (!string.IsNullOrEmpty(newNameValuePair.Parameter_Value))
                                        {
                                            string strchkVal = string.Empty;

                                            string[] strKeys = new string[2];
                                            strKeys[0] = "(#0#)";
                                            strKeys[1] = "(#1#)";

                                            // A value such as '(#1#)A#_#B' is reduced to the text
                                            // after the marker and then split on '#_#' with empty
                                            // pieces kept, giving ['A', 'B']. A trailing '#_#'
                                            // adds an empty piece, which matches no item with a
                                            // non-empty Id. Only the first non-empty piece after
                                            // the marker split is used.
                                            string[] strArr_val = newNameValuePair.Parameter_Value.Trim().Split(strKeys, StringSplitOptions.RemoveEmptyEntries);

                                            if (strArr_val.Count() > 0)
                                            {
                                                strchkVal = strArr_val[0];
                                            }

                                            string[] strArr1 = strchkVal.Split(strKeyn, StringSplitOptions.None);

                                            // Each of the prompt's items is copied into a new
                                            // collection, with Is_selected set when any piece
                                            // equals its Id after trimming, URL-decoding and
                                            // upper-casing, so piece 'a' selects Id 'A'. That
                                            // collection then replaces the prompt's own
                                            // Prompt_Data_List.
                                            foreach (Selvivik.Data.sappromptitem item_S in promptM.Prompt_Data_List)
                                            {
                                                bool itflag = false;

                                                var item_SU = item_S;

                                                string grp = strArr1.Where(r =>
                                                {
                                                    var item_SUU = item_SU;

                                                    if (HttpUtility.UrlDecode(r.Trim()).ToUpper() == HttpUtility.UrlDecode(item_SUU.Id.Trim()).ToUpper())
                                                    {
                                                        return true;
                                                    }
                                                    else
                                                    {
                                                        return false;
                                                    }
                                                }).FirstOrDefault();

                                                if (!string.IsNullOrEmpty(grp))
                                                {
                                                    itflag = true;
                                                }

                                                sappromptitemCollection.Add(new Selvivik.Data.sappromptitem() { Id = item_S.Id, Is_selected = itflag });
                                            }

                                            promptM.Prompt_Data_List = sappromptitemCollection;
                                        }
                                        else
                                        {
                                            // With no value, every item is copied unselected.
                                            foreach (Selvivik.Data.sappromptitem item_S in promptM.Prompt_Data_List)
                                            {
                                                bool itflag = false;

                                                sappromptitemCollection.Add(new Selvivik.Data.sappromptitem() { Id = item_S.Id, Is_selected = itflag });
                                            }

                                            promptM.Prompt_Data_List = sappromptitemCollection;
                                        }

                                        // The selected ids are joined with '#_#', and every item
                                        // is also copied onto the row as a CognosPromptTypeItem
                                        // with its selected flag. Selected A and B give
                                        // 'A#_#B#_#', which is trimmed to 'A#_#B' below.
                                        foreach (Selvivik.Data.sappromptitem item_S in promptM.Prompt_Data_List)
                                        {
                                            if (item_S.Is_selected)
                                            {
                                                strchkValData = strchkValData + item_S.Id + "#_#";
                                            }

                                            newNameValuePair.Prompt_Data_List.Add(new Selvivik.Entities.CognosPromptTypeItem(item_S.Id, item_S.Is_selected));
                                        }

                                        if (strchkValData.EndsWith("#_#"))
                                        {
                                            strchkValData = strchkValData.ToString().Substring(0, strchkValData.ToString().Length - 3);
                                        }

                                        // When the value differs from the rebuilt id list, for
                                        // example because it starts with '(#0#)' or '(#1#)', the
                                        // marker picks the row's value type (Id 0 or 1).
                                        // strchkValData then becomes the raw text after the
                                        // marker. For '(#1#)A#_#B' the type with Id 1 is chosen
                                        // and strchkValData is 'A#_#B'.
                                        if ((string.IsNullOrEmpty(newNameValuePair.Parameter_Value)) || (newNameValuePair.Parameter_Value != strchkValData))
                                        {
                                            string[] strKeys = new string[2];
                                            strKeys[0] = "(#0#)";
                                            strKeys[1] = "(#1#)";

                                            if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
                                            {
                                                newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                            }
                                            else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
                                            {
                                                newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                            }

                                            string[] strArr_val = newNameValuePair.Parameter_Value.Trim().Split(strKeys, StringSplitOptions.RemoveEmptyEntries);

                                            if (strArr_val.Count() > 0)
                                            {
                                                strchkValData = strArr_val[0];
                                            }
                                        }

                                        // Every item on the row gets the same Selection text.
                                        foreach (Selvivik.Entities.CognosPromptTypeItem cp_ml2 in newNameValuePair.Prompt_Data_List)
                                        {
                                            cp_ml2.Selection = strchkValData;
                                        }

                                        // With items present, the first one becomes
                                        // Cognos_Parameter_Value. With none, a new item is made
                                        // from the selection text alone.
                                        if (newNameValuePair.Prompt_Data_List.Count > 0)
                                        {
                                            newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
                                            newNameValuePair.Cognos_Parameter_Value.Selection = strchkValData;
                                        }
                                        else
                                        {
                                            newNameValuePair.Cognos_Parameter_Value = new Selvivik.Entities.CognosPromptTypeItem(strchkValData, false, strchkValData);
                                            newNameValuePair.Cognos_Parameter_Value.Selection = strchkValData;
                                        }
                                    }
                                    else if (promptM == sapPromptModelCollection.Last()
                                        && !sapPromptModelCollection.Any(p => HttpUtility.UrlDecode(newNameValuePair.Parameter_Name).ToUpper().Trim().Contains(HttpUtility.UrlDecode(p.Prompt_Label).ToUpper().Trim())))
                                    {
                                        // Runs once, at the last prompt, when no prompt label is
                                        // contained in the row name.
                                        string[] strKeyn = new string[2];
                                        strKeyn[0] = "(#0#)";
                                        strKeyn[1] = "(#1#)";

                                        // Here the row keeps its own value. The marker sets the
                                        // value type, and the text after it becomes one selected
                                        // item that is also Cognos_Parameter_Value. A value with
                                        // nothing after the marker, such as '(#0#)', adds no item.
                                        string[] strArr_vln = newNameValuePair.Parameter_Value.Trim().Split(strKeyn, StringSplitOptions.RemoveEmptyEntries);

                                        if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
                                        {
                                            newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                        }
                                        else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
                                        {
                                            newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                        }

                                        if (strArr_vln.Count() > 0)
                                        {
                                            newNameValuePair.Prompt_Data_List.Add(new Selvivik.Entities.CognosPromptTypeItem(strArr_vln[0], true, strArr_vln[0]));

                                            if (newNameValuePair.Prompt_Data_List.Count > 0)
                                            {
                                                newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
                                                newNameValuePair.Cognos_Parameter_Value.Selection = strArr_vln[0];
                                            }
                                            else
                                            {
                                                newNameValuePair.Cognos_Parameter_Value = new Selvivik.Entities.CognosPromptTypeItem(strArr_vln[0], false, strArr_vln[0]);
                                                newNameValuePair.Cognos_Parameter_Value.Selection = strArr_vln[0];
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if ((model.BICONN_ID_ONE.BI_Type.softwareType == Selvivik.Entities.BISoftware.BUSINESS_OBJECTS) && (model.Model_type == BIModelType.CrystalReport))
                        {
                            string[] strKeysn = new string[1];
                            strKeysn[0] = "#_#";

                            string[] strKeysv = new string[1];
                            strKeysv[0] = "#-#";

                            // Reverses the Crystal default format. The name 'Type#_#Label' is
                            // split on '#_#', the first piece sets Parameter_Crystal_Type, and the
                            // second piece becomes the name. 'ParameterFieldRangeValue#_#Year'
                            // gives type ParameterFieldRangeValue and name 'Year'. A name without
                            // '#_#' keeps its text.
                            string[] strArrCr_prompt_type = newNameValuePair.Parameter_Name.Split(strKeysn, StringSplitOptions.RemoveEmptyEntries);

                            if (strArrCr_prompt_type.Length >= 1)
                            {
                                // These are three separate ifs, but none of the three upper-case
                                // type names contains another, so at most one of them matches.
                                if (strArrCr_prompt_type[0].ToUpper().Contains("PARAMETERFIELDRANGEVALUE"))
                                {
                                    newNameValuePair.Parameter_Crystal_Type = newNameValuePair.Parameter_CrystalType_Collection.Where(r => r.Item == Selvivik.Entities.SAPPromptType.ParameterFieldRangeValue.ToString()).FirstOrDefault();
                                }

                                if (strArrCr_prompt_type[0].ToUpper().Contains("PARAMETERFIELDDISCRETEVALUE"))
                                {
                                    newNameValuePair.Parameter_Crystal_Type = newNameValuePair.Parameter_CrystalType_Collection.Where(r => r.Item == Selvivik.Entities.SAPPromptType.ParameterFieldDiscreteValue.ToString()).FirstOrDefault();
                                }

                                if (strArrCr_prompt_type[0].ToUpper().Contains("PARAMETERFIELDDISCRETERANGEVALUE"))
                                {
                                    newNameValuePair.Parameter_Crystal_Type = newNameValuePair.Parameter_CrystalType_Collection.Where(r => r.Item == Selvivik.Entities.SAPPromptType.ParameterFieldDiscreteRangeValue.ToString()).FirstOrDefault();
                                }

                                if (strArrCr_prompt_type.Length >= 2)
                                {
                                    newNameValuePair.Parameter_Name = strArrCr_prompt_type[1].ToString();
                                }
                            }

                            // The value 'Kind #-# text' is split on '#-#'.
                            // Parameter_Attribute_Type defaults to RangeValue and is then replaced
                            // by the kind in the first piece, parsed case-insensitively as
                            // SAPCrystalAttributeType. Text that names no member throws and ends
                            // at the outer catch. A value with no '#-#' is parsed whole as the
                            // kind.
                            string[] strArrCr_val = newNameValuePair.Parameter_Value.Split(strKeysv, StringSplitOptions.RemoveEmptyEntries);

                            newNameValuePair.Parameter_Attribute_Type = newNameValuePair.Parameter_CrystalValueType_Collection.AsEnumerable().Where(r => r.Item == Selvivik.Entities.SAPCrystalAttributeType.RangeValue.ToString()).FirstOrDefault();

                            if (strArrCr_val.Length >= 1)
                            {
                                Selvivik.Entities.SAPCrystalAttributeType sap_crystal_attribute_type = (Selvivik.Entities.SAPCrystalAttributeType)Enum.Parse(typeof(Selvivik.Entities.SAPCrystalAttributeType), strArrCr_val[0].ToString(), true);

                                newNameValuePair.Parameter_Attribute_Type = newNameValuePair.Parameter_CrystalValueType_Collection.AsEnumerable().Where(r => r.Item == sap_crystal_attribute_type.ToString()).FirstOrDefault();

                                if (strArrCr_val.Length >= 2)
                                {
                                    // The second piece is stored without trimming, so 'RangeValue
                                    // #-# V' leaves ' V' with its leading space.
                                    newNameValuePair.Parameter_Value = strArrCr_val[1].ToString();
                                }
                            }
                        }
                        else if (model.BICONN_ID_ONE.BI_Type.softwareType == Selvivik.Entities.BISoftware.COGNOS)
                        {
                            // The Cognos prompt XML is read again, and the first prompt whose
                            // decoded label is contained in the row name is used. A row named
                            // 'Region' or 'Sales Region' both match a prompt labelled 'Region'.
                            Selvivik.Data.CognosPromptModelCollection cognosPromptModelCollection = Selvivik.Common.Helper.XmlHelper.Deserialize<Selvivik.Data.CognosPromptModelCollection>(strPrompts);

                            Selvivik.Data.CognosPromptModel tempCognosPrompt = cognosPromptModelCollection.Where(r => HttpUtility.UrlDecode(newNameValuePair.Parameter_Name).ToUpper().Trim().Contains((HttpUtility.UrlDecode(r.Prompt_Label).ToUpper().Trim()))).FirstOrDefault();

                            if (tempCognosPrompt != null)
                            {
                                newNameValuePair.Prompt_Data_List = new CognosPromptTypeItemCollection();

                                string strchkValData = string.Empty;

                                string[] strKeys = new string[1];
                                strKeys[0] = "#_#";

                                Dictionary<string, bool> temp_dict_itm = new Dictionary<string, bool>();

                                if (!string.IsNullOrEmpty(newNameValuePair.Parameter_Value))
                                {
                                    string strchkVal = string.Empty;

                                    string[] strKeysn = new string[2];
                                    strKeysn[0] = "(#0#)";
                                    strKeysn[1] = "(#1#)";

                                    // The same parsing as the SAP REST branch. The text after
                                    // '(#0#)' or '(#1#)' is split on '#_#', and each of the
                                    // prompt's data keys is marked selected when a piece equals
                                    // it, ignoring case after URL-decoding. The new dictionary
                                    // replaces the prompt's Prompt_Data_List.
                                    string[] strArr_val = newNameValuePair.Parameter_Value.Trim().Split(strKeysn, StringSplitOptions.RemoveEmptyEntries);

                                    if (strArr_val.Count() > 0)
                                    {
                                        strchkVal = strArr_val[0];
                                    }

                                    string[] strArrn = strchkVal.Split(strKeys, StringSplitOptions.None);

                                    foreach (var item_S in tempCognosPrompt.Prompt_Data_List)
                                    {
                                        bool itflag = false;

                                        var item_SU = item_S;

                                        string grp = strArrn.Where(r =>
                                        {
                                            var item_SUU = item_SU;

                                            if (HttpUtility.UrlDecode(r.Trim()).ToUpper() == HttpUtility.UrlDecode(item_SUU.Key.Trim()).ToUpper())
                                            {
                                                return true;
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }).FirstOrDefault();

                                        if (!string.IsNullOrEmpty(grp))
                                        {
                                            itflag = true;
                                        }

                                        temp_dict_itm.Add(item_S.Key, itflag);
                                    }

                                    tempCognosPrompt.Prompt_Data_List = temp_dict_itm;
                                }
                                else
                                {
                                    foreach (var item_S in tempCognosPrompt.Prompt_Data_List)
                                    {
                                        bool itflag = false;

                                        temp_dict_itm.Add(item_S.Key, itflag);
                                    }

                                    tempCognosPrompt.Prompt_Data_List = temp_dict_itm;
                                }

                                // Selected keys are joined with '#_#', and every key is copied
                                // onto the row with its flag, in the dictionary's enumeration
                                // order.
                                foreach (var cogPmtD in tempCognosPrompt.Prompt_Data_List)
                                {
                                    if (cogPmtD.Value)
                                    {
                                        strchkValData = strchkValData + cogPmtD.Key + "#_#";
                                    }

                                    newNameValuePair.Prompt_Data_List.Add(new Selvivik.Entities.CognosPromptTypeItem(cogPmtD.Key, cogPmtD.Value));
                                }

                                if (strchkValData.EndsWith("#_#"))
                                {
                                    strchkValData = strchkValData.ToString().Substring(0, strchkValData.ToString().Length - 3);
                                }

                                // As in the SAP branch, a differing value takes its type from the
                                // marker, and its raw text after the marker becomes the selection.
                                // '(#0#)A#_#B#_#' selects type Id 0 and keeps 'A#_#B#_#', trailing
                                // separator included.
                                if ((string.IsNullOrEmpty(newNameValuePair.Parameter_Value)) || (newNameValuePair.Parameter_Value != strchkValData))
                                {
                                    string[] strKeysn = new string[2];
                                    strKeysn[0] = "(#0#)";
                                    strKeysn[1] = "(#1#)";

                                    if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
                                    {
                                        newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                    }
                                    else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
                                    {
                                        newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                    }

                                    string[] strArr_val = newNameValuePair.Parameter_Value.Trim().Split(strKeysn, StringSplitOptions.RemoveEmptyEntries);

                                    if (strArr_val.Count() > 0)
                                        strchkValData = strArr_val[0];
                                }

                                foreach (Selvivik.Entities.CognosPromptTypeItem cp_ml2 in newNameValuePair.Prompt_Data_List)
                                {
                                    cp_ml2.Selection = strchkValData;
                                }

                                if (newNameValuePair.Prompt_Data_List.Count > 0)
                                {
                                    newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
                                    newNameValuePair.Cognos_Parameter_Value.Selection = strchkValData;
                                }
                                else
                                {
                                    newNameValuePair.Cognos_Parameter_Value = new Selvivik.Entities.CognosPromptTypeItem(strchkValData, false, strchkValData);
                                    newNameValuePair.Cognos_Parameter_Value.Selection = strchkValData;
                                }
                            }
                            else
                            {
                                // No prompt label fits the row name, so the row is kept as free
                                // text. The marker sets the value type, and the text after it
                                // becomes one selected item. A value with nothing after the marker
                                // adds no item and leaves Cognos_Parameter_Value unchanged.
                                string[] strKeyn = new string[2];
                                strKeyn[0] = "(#0#)";
                                strKeyn[1] = "(#1#)";

                                string[] strArr_vln = newNameValuePair.Parameter_Value.Trim().Split(strKeyn, StringSplitOptions.RemoveEmptyEntries);

                                if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
                                {
                                    newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                }
                                else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
                                {
                                    newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                }

                                if (strArr_vln.Count() > 0)
                                {
                                    newNameValuePair.Prompt_Data_List.Add(new Selvivik.Entities.CognosPromptTypeItem(strArr_vln[0], true, strArr_vln[0]));

                                    if (newNameValuePair.Prompt_Data_List.Count > 0)
                                    {
                                        newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
                                        newNameValuePair.Cognos_Parameter_Value.Selection = strArr_vln[0];
                                    }
                                    else
                                    {
                                        newNameValuePair.Cognos_Parameter_Value = new Selvivik.Entities.CognosPromptTypeItem(strArr_vln[0], false, strArr_vln[0]);
                                        newNameValuePair.Cognos_Parameter_Value.Selection = strArr_vln[0];
                                    }
                                }
                            }
                        }
                        else if (model.BICONN_ID_TWO.BI_Type.softwareType == Selvivik.Entities.BISoftware.BI_PUBLISHER)
                        {
                            string[] strKeyn = new string[1];
                            strKeyn[0] = "#_#";

                            // Reverses the BI Publisher format 'Type#_#token'. The first piece
                            // sets BIP_Parameter_Type by upper-case containment of TEXT, DATE or
                            // MENU, with a later match overriding an earlier one. The second piece
                            // becomes the value, so 'Menu#_#X,Y' gives type Menu and value 'X,Y'.
                            // Empty pieces are kept, so 'Text#_#' yields an empty value. A value
                            // with no '#_#' keeps its text and only sets the type.
                            string[] strArr_bip = newNameValuePair.Parameter_Value.Split(strKeyn, StringSplitOptions.None);

                            if (strArr_bip.Length >= 1)
                            {
                                if (strArr_bip[0].ToUpper().Contains("TEXT"))
                                {
                                    newNameValuePair.BIP_Parameter_Type = newNameValuePair.BIP_Parameter_Type_Collection.Where(r => r.Item == Selvivik.Entities.BIPPromptType.Text.ToString()).FirstOrDefault();
                                }

                                if (strArr_bip[0].ToUpper().Contains("DATE"))
                                {
                                    newNameValuePair.BIP_Parameter_Type = newNameValuePair.BIP_Parameter_Type_Collection.Where(r => r.Item == Selvivik.Entities.BIPPromptType.Date.ToString()).FirstOrDefault();
                                }

                                if (strArr_bip[0].ToUpper().Contains("MENU"))
                                {
                                    newNameValuePair.BIP_Parameter_Type = newNameValuePair.BIP_Parameter_Type_Collection.Where(r => r.Item == Selvivik.Entities.BIPPromptType.Menu.ToString()).FirstOrDefault();
                                }

                                if (strArr_bip.Length >= 2)
                                {
                                    newNameValuePair.Parameter_Value = strArr_bip[1].ToString();
                                }
                            }
                        }
                        else if (model.BICONN_ID_TWO.BI_Type.softwareType == Selvivik.Entities.BISoftware.MICROSTRATEGY)
                        {
                            // The row is matched to the first prompt in the collection fetched
                            // earlier whose decoded Prompt_Name is contained in the row name.
                            // Prompt_Data_List_MS_Key records that prompt's Id.
                            Selvivik.Data.MicroPromptModel tempMSStrategyPrompt = micropromptModelCollection.Where(r => HttpUtility.UrlDecode(newNameValuePair.Parameter_Name).ToUpper().Trim().Contains((HttpUtility.UrlDecode(r.Prompt_Name).ToUpper().Trim()))).FirstOrDefault();

                            if (tempMSStrategyPrompt != null)
                            {
                                newNameValuePair.Prompt_Data_List_MS = new MSPromptTypeItemCollection();

                                newNameValuePair.Prompt_Data_List_MS_Key = tempMSStrategyPrompt.Id;

                                string strchkValData = string.Empty;

                                string[] strKeys = new string[1];
                                strKeys[0] = ",";

                                Selvivik.Entities.MSPromptTypeItemCollection MSPromptTypeItemColl = new Selvivik.Entities.MSPromptTypeItemCollection();
                                if (!string.IsNullOrEmpty(newNameValuePair.Parameter_Value))
                                {
                                    string val_check = string.Empty;

                                    string[] strKeysn = new string[1];
                                    strKeysn[0] = "#_#";

                                    // The value is read as a number, then '#_#', then
                                    // comma-separated text. Convert.ToInt32 turns the number into
                                    // the Id for Selected_MS_PromptValueType and throws on
                                    // non-numeric text, which ends at the outer catch. When
                                    // nothing follows '#_#', val_check still holds the number, and
                                    // that number is what gets compared with the item keys.
                                    string[] strArr_val = newNameValuePair.Parameter_Value.Trim().Split(strKeysn, StringSplitOptions.RemoveEmptyEntries);

                                    if (strArr_val.Count() > 0)
                                    {
                                        val_check = strArr_val[0];

                                        newNameValuePair.Selected_MS_PromptValueType = newNameValuePair.MS_Prompt_Value_Type.Where(r => r.Id == Convert.ToInt32(val_check)).FirstOrDefault();
                                    }

                                    if (strArr_val.Count() > 1)
                                    {
                                        val_check = strArr_val[1];
                                    }

                                    string[] strArr1 = val_check.Split(strKeys, StringSplitOptions.None);

                                    // Each item is copied with Selected set when a piece equals
                                    // its Key after trimming, URL-decoding and upper-casing. Key,
                                    // Value and Selection carry over unchanged.
                                    foreach (Selvivik.Entities.MSPromptTypeItem item_S in tempMSStrategyPrompt.Prompt_Data_List)
                                    {
                                        bool itflag = false;

                                        var item_SU = item_S;

                                        string grp = strArr1.Where(r =>
                                        {
                                            var item_SUU = item_SU;

                                            if (HttpUtility.UrlDecode(r.Trim()).ToUpper() == HttpUtility.UrlDecode(item_SUU.Key.Trim()).ToUpper())
                                            {
                                                return true;
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }).FirstOrDefault();

                                        if (!string.IsNullOrEmpty(grp))
                                        {
                                            itflag = true;
                                        }

                                        MSPromptTypeItemColl.Add(new Selvivik.Entities.MSPromptTypeItem(item_S.Key, item_S.Value, itflag, item_S.Selection));
                                    }

                                    tempMSStrategyPrompt.Prompt_Data_List = MSPromptTypeItemColl;
                                }
                                else
                                {
                                    foreach (Selvivik.Entities.MSPromptTypeItem item_S in tempMSStrategyPrompt.Prompt_Data_List)
                                    {
                                        bool itflag = false;

                                        MSPromptTypeItemColl.Add(new Selvivik.Entities.MSPromptTypeItem(item_S.Key, item_S.Value, itflag, item_S.Selection));
                                    }

                                    tempMSStrategyPrompt.Prompt_Data_List = MSPromptTypeItemColl;
                                }

                                // The Value, not the Key, of each selected item is joined with
                                // commas into strchkValData, and every item is also copied onto
                                // the row.
                                foreach (Selvivik.Entities.MSPromptTypeItem item_S in tempMSStrategyPrompt.Prompt_Data_List)
                                {
                                    if (item_S.Selected)
                                    {
                                        strchkValData = strchkValData + item_S.Value + ",";
                                    }

                                    newNameValuePair.Prompt_Data_List_MS.Add(new Selvivik.Entities.MSPromptTypeItem(item_S.Key, item_S.Value, item_S.Selected, item_S.Selection));
                                }

                                if (strchkValData.EndsWith(","))
                                {
                                    strchkValData = strchkValData.ToString().Substring(0, strchkValData.ToString().Length - 1);
                                }

                                // A differing value resets the value type from its number and,
                                // when text follows '#_#', uses that raw text as the selection.
                                // '1#_#A,B' chooses Id 1 and keeps 'A,B'.
                                if ((string.IsNullOrEmpty(newNameValuePair.Parameter_Value)) || (newNameValuePair.Parameter_Value != strchkValData))
                                {
                                    string[] strKeysn = new string[1];
                                    strKeysn[0] = "#_#";

                                    string[] strArr_val = newNameValuePair.Parameter_Value.Trim().Split(strKeysn, StringSplitOptions.RemoveEmptyEntries);

                                    if (strArr_val.Count() > 0)
                                    {
                                        newNameValuePair.Selected_MS_PromptValueType = newNameValuePair.MS_Prompt_Value_Type.Where(r => r.Id == Convert.ToInt32(strArr_val[0])).FirstOrDefault();
                                    }

                                    if (strArr_val.Count() > 1)
                                    {
                                        strchkValData = strArr_val[1];
                                    }
                                }

                                foreach (Selvivik.Entities.MSPromptTypeItem cp_ml2 in newNameValuePair.Prompt_Data_List_MS)
                                {
                                    cp_ml2.Selection = strchkValData;
                                }

                                // MS_Parameter_Value is the first copied item and carries the same
                                // selection as all the others.
                                newNameValuePair.MS_Parameter_Value = newNameValuePair.Prompt_Data_List_MS.FirstOrDefault();
                                newNameValuePair.MS_Parameter_Value.Selection = strchkValData;
                            }
                            else
                            {
                                // No prompt name fits the row. The number before '#_#' sets the
                                // value type, and the text after it becomes one selected item that
                                // is also MS_Parameter_Value. With no text after '#_#', only the
                                // type is set.
                                string[] strKeyn = new string[1];
                                strKeyn[0] = "#_#";

                                string[] strArr_vln = newNameValuePair.Parameter_Value.Trim().Split(strKeyn, StringSplitOptions.RemoveEmptyEntries);

                                if (strArr_vln.Count() > 0)
                                {
                                    newNameValuePair.Selected_MS_PromptValueType = newNameValuePair.MS_Prompt_Value_Type.Where(r => r.Id == Convert.ToInt32(strArr_vln[0])).FirstOrDefault();
                                }

                                if (strArr_vln.Count() > 1)
                                {
                                    newNameValuePair.Prompt_Data_List_MS.Add(new Selvivik.Entities.MSPromptTypeItem(strArr_vln[1], strArr_vln[1], true, strArr_vln[1]));

                                    newNameValuePair.MS_Parameter_Value = newNameValuePair.Prompt_Data_List_MS.FirstOrDefault();
                                    newNameValuePair.MS_Parameter_Value.Selection = strArr_vln[1];
                                }
                            }
                        }

                        // Rows are added in the order their entries appear in the string, and only
                        // after typing, so a row whose typing throws is never added.
                        Param_Collection.Add(newNameValuePair);
                    }
                }
            }
            catch (Exception excep)
            {
                // Any failure is logged and ends processing. Rows added before it stay in
                // Param_Collection.
                Selvivik.Common.Logging.Logger4Net.WriteException(excep);
            }
            finally
            {
                // Runs on every exit path, including a null model and a logged exception.
                Parameters_Collection = null;
            }
        }
    }
}
