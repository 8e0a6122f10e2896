/*
 * Rebuilds the prompt parameters of one side of a data-compare report, source or target, from the
 * BI server's prompt definitions and the stored '&'-joined name=value string. For Business Objects
 * and Cognos, prompts the stored string does not name are appended: with defaults for new reports,
 * or in Cognos edit mode with every item selected. For MicroStrategy the list is rebuilt from the
 * server's prompt models. In edit mode the merged string is split again into
 * Parameter_Collection_Values items, each given its prompt type, value type and selectable items,
 * and added to the view model's Param_Collection. Otherwise only the busy flag is cleared through
 * the application dispatcher. Errors are logged, and Parameters_Collection is set to null on every
 * exit.
 */
using Selvivik.Common;
using Selvivik.Common.Configuration;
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
    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {
        #region Methods
        /// <summary>
        /// report_type picks the half of the report to use, 'SOURCE_REPORT' or 'TARGET_REPORT',
        /// compared after upper-casing. is_edit chooses between only clearing the busy flag and
        /// filling viewModel.Param_Collection. Results go onto viewModel. Server prompt models
        /// parsed here have their item lists replaced during the edit pass.
        /// </summary>
        public async Task LoadParameters(Report report, bool is_edit, string report_type, DataCompareViewModel viewModel)
        {

            // Separators of the stored query string: '&' between pairs and '=' between name and
            // value. Both are split with RemoveEmptyEntries, so doubled or leading separators
            // yield no empty pieces.
            string[] delimeterUrl = { "&" };
            string[] delimeterValue = { "=" };
            // Collects entries for prompts missing from the stored list, each ending in '&'. Each
            // branch appends it to its list once.
            string parameterData = string.Empty;
            // Raw prompt XML from the server. The edit pass parses it again for each pair in the
            // REST and Cognos cases.
            string prompt = string.Empty;
            // MicroStrategy keeps its rebuilt list here, and the edit pass splits this string
            // instead of outParams for that software.
            string msParameterData = string.Empty;
            // Starts as an empty collection rather than null, so when no MicroStrategy prompts are
            // fetched the lookup in the edit pass simply finds no match.
            MicroPromptModelCollection microPrompt = new MicroPromptModelCollection();


            // Runs before any of the upper-casing, splitting and parsing below.
            ConfigurationHelper.SetCultureSettings();
            BIModel bIModel = null;
            // Stored parameter string of the chosen side. Each branch merges new entries into it,
            // and the edit pass splits it.
            string outParams = string.Empty;
            // Path text whose first '--' segment names the physical file or the Cognos report.
            string reportpath = string.Empty;

            // Report CUID of the chosen side. It is passed to the Cognos and MicroStrategy prompt
            // calls.
            string datasourcecuid = string.Empty;
            // SAP_Webi is only a starting value. Both recognised report types overwrite it with
            // that side's model type.
            BIModelType model1 = BIModelType.SAP_Webi;
            try
            {
                // Both sides clear Param_Collection first, so the edit pass rebuilds it from
                // scratch instead of appending to pairs left by a previous call.
                if (report_type.ToUpper() == "SOURCE_REPORT")
                {
                    viewModel.Param_Collection.Clear();
                    // The source side reads the first BI connection together with the Source_
                    // parameters, path, CUID and model type.
                    bIModel = report.BICONN_ID_ONE;
                    outParams = report.Source_Parameters;
                    reportpath = report.Source_Path;
                    datasourcecuid = report.Source_SAP_REPORT_CUID;
                    model1 = report.Source_ModelType;

                }

                else if (report_type.ToUpper() == "TARGET_REPORT")
                {
                    viewModel.Param_Collection.Clear();
                    // The target side reads the same five values from the second connection and
                    // the Target_ fields.
                    bIModel = report.BICONN_ID_TWO;
                    outParams = report.Target_Parameters;
                    reportpath = report.Target_Path;
                    datasourcecuid = report.Target_SAP_REPORT_CUID;
                    model1 = report.Target_ModelType;
                }

                // Business Objects: the report ID is resolved from the CUID, the prompt XML is
                // fetched for the model type, and prompts missing from the stored list are added
                // for new reports.
                if (bIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    // These are stored pairs that are still URL-encoded. They are used here only
                    // to check which prompts are already present.
                    string[] parameters = outParams.Split(delimeterUrl, StringSplitOptions.RemoveEmptyEntries);


                    string reportID = string.Empty;
                    if (report_type.ToUpper() == "SOURCE_REPORT")
                    {
                        // The ID comes from the CUID. Then the path's first '--' segment is split
                        // on '_', and its second piece is appended. Example: ID '123' and path
                        // 'Sales_42--x' give file 'Sales_42', pieces 'Sales' and '42', and
                        // reportID '123_42'. A segment without '_' leaves the ID unchanged.
                        reportID = SAPBOServiceContext.Instance.GetReportID(report.BICONN_ID_ONE, report.Source_SAP_REPORT_CUID);
                        string[] delimiterphyfile = reportpath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries);
                        // If the path is empty or holds only '--' separators, the split array is
                        // empty, this index throws, and the outer catch logs it.
                        string physicalfile = delimiterphyfile[0];
                        string[] delimiterL1 = { "_" };
                        var FhysicalFile = physicalfile.Split(delimiterL1, StringSplitOptions.RemoveEmptyEntries);
                        if (FhysicalFile.Count() > 1)
                        {
                            reportID = reportID + "_" + FhysicalFile[1];
                        }
                    }
                    else if (report_type.ToUpper() == "TARGET_REPORT")
                    {
                        // The ID is built the same way as on the source side, using the second
                        // connection and the target CUID.
                        reportID = SAPBOServiceContext.Instance.GetReportID(report.BICONN_ID_TWO, report.Target_SAP_REPORT_CUID);
                        string[] delimiterphyfile = reportpath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries);
                        string physicalfile = delimiterphyfile[0];
                        string[] delimiterL1 = { "_" };
                        var FhysicalFile = physicalfile.Split(delimiterL1, StringSplitOptions.RemoveEmptyEntries);
                        if (FhysicalFile.Count() > 1)
                        {
                            reportID = reportID + "_" + FhysicalFile[1];
                        }
                    }
                    // Webi and Crystal ask GetReportPrompts and SAPBI_PDF asks
                    // GetCrystalReportPrompts. Any other model type leaves prompt empty, so
                    // nothing is added.
                    if (model1 == BIModelType.SAPBICrystal || model1 == BIModelType.SAP_Webi)
                    {
                        string rID = reportID;
                        // Webi sends only the text before the first '_', so '123_42' becomes
                        // '123'. SAPBICrystal sends the full combined ID.
                        if (model1 != BIModelType.SAPBICrystal)
                        {
                            string[] rIDA = { "_" };
                            var ridarray = reportID.Split(rIDA, StringSplitOptions.RemoveEmptyEntries);
                            // The count check covers an ID made only of underscores, or an empty
                            // one. The split then yields nothing and rID keeps the combined ID.
                            if (ridarray.Count() > 0)
                            {
                                rID = ridarray[0];
                            }
                        }
                        prompt = SAPBOServiceContext.Instance.GetReportPrompts(bIModel, rID, model1, viewModel.Settings.TimeOut);
                    }
                    else if(model1 == BIModelType.SAPBI_PDF)
                    {
                        // PDF prompts are requested with the full combined ID, including any
                        // appended file piece.
                        prompt = SAPBOServiceContext.Instance.GetCrystalReportPrompts(bIModel, reportID, viewModel.Settings.TimeOut);
                    }
                    // With empty prompt XML nothing is merged, and the join below only adds and
                    // then removes an '&'.
                    if (!string.IsNullOrEmpty(prompt))
                    {
                        SAPPromptModelCollection promptModelZ = XmlHelper.Deserialize<SAPPromptModelCollection>(prompt);
                        foreach (var item in promptModelZ)
                        {
                            // A prompt counts as present when some stored name, URL-decoded,
                            // upper-cased and trimmed, contains its decoded label. Containment
                            // lets prefixed names match, so the SDK form's 'ISSRegion' matches the
                            // label 'Region'. It also lets a short label match inside a longer
                            // name, such as 'Year' inside 'FiscalYear'.
                            bool add = false;
                            foreach (var param in parameters)
                            {
                                // sp[0] is the name part. A pair with no '=' still gives its whole
                                // text as the name.
                                string[] sp = param.Split(delimeterValue, StringSplitOptions.RemoveEmptyEntries);
                                if ((sp.Length >= 1) && HttpUtility.UrlDecode(sp[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(item.Prompt_Label_URL).ToUpper().Trim()))
                                {
                                    add = true;
                                    break;
                                }
                            }
                            // Defaults are added only for new reports. For saved reports, a prompt
                            // missing from the stored list stays missing.
                            if (!add && report.Is_New)
                            {
                                // The SAP SDK form writes Prompt_Type directly before the label
                                // with no separator. For example, type 'ISS' and label 'Region'
                                // give 'ISSRegion = <URL default>&'. The edit pass later reads and
                                // strips those three characters.
                                if ((model1 == BIModelType.SAP_Webi || model1 == BIModelType.SAPBICrystal) && bIModel.sap_bi_sdk_type.softwareType == SAPSdkType.SAPBOSdk)
                                {
                                    string prompt_default_urlvalue = item.Prompt_DefaultValues_URL;
                                    parameterData += item.Prompt_Type + item.Prompt_Label_URL + @" = " + prompt_default_urlvalue + @"&";
                                }
                                else if ((model1 == BIModelType.SAP_Webi || model1 == BIModelType.SAPBICrystal) && bIModel.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                                {
                                    string prompt_default_restvalue = item.Prompt_DefaultValues_REST;
                                    // The REST form has no type prefix, only 'label = <REST
                                    // default>&'. In edit mode that value is parsed for
                                    // (#0#)/(#1#) markers and '#_#' lists.
                                    parameterData += item.Prompt_Label_URL + @" = " + prompt_default_restvalue + @"&";
                                }
                                else if (model1==BIModelType.SAPBI_PDF)
                                {
                                    // Crystal PDF entries carry a type in both halves. The name is
                                    // CrystalPrompt_Type + '#_#' + label, and the value is
                                    // CrystalPromptValue_Type + ' #-# ' + current values. The edit
                                    // pass splits them back on '#_#' and '#-#'.
                                    string prompt_crystal_values = item.CrystalPrompt_CurrentValues;
                                    prompt_crystal_values = item.CrystalPromptValue_Type + " #-# " + prompt_crystal_values;
                                    parameterData += item.CrystalPrompt_Type + "#_#" + item.Prompt_Label + @" = " + prompt_crystal_values + @"&";
                                }
                            }
                        }
                    }
                    // Joins the stored and new pairs, then drops one trailing '&'. Example: 'a=1'
                    // plus 'b = 2&' gives 'a=1&b = 2&', then 'a=1&b = 2'. With nothing stored the
                    // result starts with '&', which the later split ignores. With nothing at all
                    // it ends up empty.
                    outParams = outParams + "&" + parameterData;
                    if (outParams.EndsWith("&")) outParams = outParams.Substring(0, outParams.Length - 1);
                }
                else if (bIModel.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    // Cognos: prompts are fetched for the report named by the path's first '--'
                    // segment, with output 'PDF' and the side's CUID. The two branches differ only
                    // in what they append for a missing prompt.
                    string[] parameters = outParams.Split(delimeterUrl, StringSplitOptions.RemoveEmptyEntries);
                    // An empty path gives no segment, so the index below throws and the outer
                    // catch logs it.
                    string[] delimiterDR = reportpath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries);
                    string defaultReport = delimiterDR[0];
                    // New view: for new reports, each missing prompt adds the display-box text its
                    // model returns, and empty text adds nothing.
                    if (!is_edit)
                    {
                        prompt = CognosServiceContext.Instance.GetReportPrompts(bIModel, defaultReport, "PDF", datasourcecuid, viewModel.Settings.TimeOut);
                        if (!string.IsNullOrEmpty(prompt))
                        {
                            CognosPromptModelCollection promptModelZ = XmlHelper.Deserialize<CognosPromptModelCollection>(prompt);
                            foreach (CognosPromptModel item in promptModelZ)
                            {
                                bool add = false;
                                foreach (var param in parameters)
                                {
                                    string[] sp = param.Split(delimeterValue, StringSplitOptions.RemoveEmptyEntries);
                                    if ((sp.Length >= 1) && HttpUtility.UrlDecode(sp[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(item.Prompt_Label).ToUpper().Trim()))
                                    {
                                        add = true;
                                        break;
                                    }
                                }
                                if (!add && report.Is_New)
                                {
                                    // hh is the prompt model's own display-box text, which is
                                    // appended as one pair.
                                    var hh = item.GetPromptDisplayBoxString();
                                    if(!string.IsNullOrEmpty(hh))
                                        parameterData = parameterData + hh + "&";
                                }
                            }
                        }
                    }
                    else
                    {
                        // Edit view: every missing prompt is appended whether or not the report is
                        // new, with all of its items marked selected.
                        prompt = CognosServiceContext.Instance.GetReportPrompts(bIModel, defaultReport, "PDF", datasourcecuid, viewModel.Settings.TimeOut);
                        string hh = string.Empty;
                        if (!string.IsNullOrEmpty(prompt))
                        {
                            CognosPromptModelCollection promptModelZ = XmlHelper.Deserialize<CognosPromptModelCollection>(prompt);
                            foreach (CognosPromptModel item in promptModelZ)
                            {
                                bool add = false;
                                foreach (var param in parameters)
                                {
                                    string[] sp = param.Split(delimeterValue, StringSplitOptions.RemoveEmptyEntries);
                                    if ((sp.Length >= 1) && HttpUtility.UrlDecode(sp[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(item.Prompt_Label).ToUpper().Trim()))
                                    {
                                        add = true;
                                        break;
                                    }
                                }
                                if (!add)
                                {
                                    // Rebuilds the item map with every key set to true and
                                    // replaces item.Prompt_Data_List with it. Because of that, the
                                    // loop below collects every key.
                                    Dictionary<string, bool> prompt_data_list = new Dictionary<string, bool>();
                                    foreach (var proplist in item.Prompt_Data_List)
                                    {
                                        prompt_data_list.Add(proplist.Key, true);
                                    }
                                    item.Prompt_Data_List = prompt_data_list;
                                    string rage_value = string.Empty;
                                    foreach (var data in item.Prompt_Data_List)
                                    {
                                        if (data.Value)
                                        {
                                            // Each key is followed by '#_#', including the last
                                            // one. Example: label 'Region' with keys 'East' and
                                            // 'West' gives 'Region = (#0#)East#_#West#_#'.
                                            rage_value = rage_value + data.Key + "#_#";
                                        }
                                    }
                                    // The '(#0#)' marker is read back in the edit pass as value
                                    // type 0.
                                    string Prompt = item.Prompt_Label + " = " + "(#0#)" + rage_value;
                                    if(!string.IsNullOrEmpty(Prompt))
                                        parameterData = parameterData + Prompt + "&";

                                }
                            }
                          }
                    }
                    // Uses the same join and trailing-'&' trim as the Business Objects branch.
                    outParams = outParams + "&" + parameterData;
                    if (outParams.EndsWith("&")) outParams = outParams.Substring(0, outParams.Length - 1);
                    // Clears the view model's busy flag through ApplicationDispatcher. In non-edit
                    // mode the flag is cleared again after the branches, and in edit mode this is
                    // the only place this method clears it.
                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => { viewModel.IsThreadInProgress = false; });
                }

                else if (bIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    string[] parameters = outParams.Split(delimeterUrl, StringSplitOptions.RemoveEmptyEntries);
                    prompt = await Task.Run(() =>
                      {
                         return SAPBOServiceContext.Instance.GetBIPUnivParameters(bIModel, reportpath, viewModel.Settings.TimeOut);
                     });
                    if (!string.IsNullOrEmpty(prompt))
                    {
                        BIP_PromptModelCollection xmlprompts = XmlHelper.Deserialize<BIP_PromptModelCollection>(prompt);
                        foreach (BIP_PromptModel item in xmlprompts)
                        {
                            bool add = false;
                            foreach (var param in parameters)
                            {
                                string[] sp = param.Split(delimeterValue, StringSplitOptions.RemoveEmptyEntries);
                                if ((sp.Length >= 1) && HttpUtility.UrlDecode(sp[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(item.Prompt_Label).ToUpper().Trim()))
                                {
                                    add = true;
                                    break;
                                }
                            }
                            if (!add && report.Is_New)
                            {
                                string prompt_default_value = item.Prompt_DefaultValue;
                                if (item.Prompt_Type == BIP_UIType.Text)
                                {
                                    parameterData = parameterData + item.Prompt_Label.ToString() + " = " + item.Prompt_Type.ToString() + "#_#" + prompt_default_value + "&";
                                }
                                else if (item.Prompt_Type == BIP_UIType.Menu)
                                {
                                    prompt_default_value = string.Join(",", item.Prompt_Values);
                                    parameterData = parameterData + item.Prompt_Label.ToString() + " = " + item.Prompt_Type.ToString() + "#_#" + prompt_default_value + "&";
                                }
                                else if (item.Prompt_Type == BIP_UIType.Date)
                                {
                                    prompt_default_value = item.Prompt_StartDate + "," + item.Prompt_EndDate;
                                    parameterData = parameterData + item.Prompt_Label.ToString() + " = " + item.Prompt_Type.ToString() + "#_#" + prompt_default_value + "&";
                                }
                                else
                                {
                                    parameterData = parameterData + item.Prompt_Label.ToString() + " = " + item.Prompt_Type.ToString() + "#_#" + prompt_default_value + "&";
                                }
                            }
                        }

                    }
                    outParams = outParams + "&" + parameterData;
                    if (outParams.EndsWith("&")) outParams = outParams.Substring(0, outParams.Length - 1);

                }
                else if (bIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {

                    // MicroStrategy with nothing stored: the parameter XML is fetched, written to
                    // the debug log, and used as the list as it stands. microPrompt stays empty.
                    if (string.IsNullOrEmpty(outParams.Trim()))
                    {
                        string error = string.Empty;
                        msParameterData = MicroStrategyServiceContext.Instance.GetMicroStrategyParametersXML(bIModel, false, datasourcecuid, ref error);
                        Logger4Net.Write(LogLevel.Debug, msParameterData);
                    }
                    else
                    {
                        // With stored parameters, the stored text is kept for the quoted-key
                        // search, and the prompt models are fetched with outParams passed in. The
                        // error text is logged at debug level even when it is empty.
                        msParameterData = outParams;
                        string error = string.Empty;
                        microPrompt = MicroStrategyServiceContext.Instance.GetMicroStrategyPromptsData(bIModel, false, datasourcecuid, ref error, true, outParams);
                        Logger4Net.Write(LogLevel.Debug, error);
                        // If the result is null or empty, parameterData stays empty, and the list
                        // becomes '&' and then, after the trim, an empty string. That empty string
                        // replaces the stored parameters.
                        if (microPrompt != null && microPrompt.Count > 0)
                        {
                            foreach (var item in microPrompt)
                            {
                                // The selection is rebuilt from nothing on each call, replacing
                                // any earlier Prompt_Data_selected.
                                item.Prompt_Data_selected = new Dictionary<string, string>();
                                foreach (var PromptData in item.Prompt_Data)
                                {
                                    // A key is taken when the stored text contains it wrapped in
                                    // double quotes, so key 'K1' needs '"K1"' somewhere in it. The
                                    // ContainsKey check skips a repeated key, so Add is not asked
                                    // to insert it twice.
                                    if (msParameterData.Contains("\"" + PromptData.Key + "\"") &&
                                        !(item.Prompt_Data_selected.ContainsKey(PromptData.Key)))
                                    {
                                        // For a constant prompt, the value is parsed from the
                                        // stored text. If parsing returns empty, the key's listed
                                        // value is used instead, as for every other prompt type.
                                        if (item.Prompt_Type == EnumWebPromptType.WebPromptTypeConstant)
                                        {
                                            var t = MicroStrategyServiceContext.Instance.ParseMSConstantPrompt(msParameterData, PromptData.Key);
                                            if (!string.IsNullOrEmpty(t))
                                            {
                                                item.Prompt_Data_selected.Add(PromptData.Key, t);
                                            }
                                            else
                                            {
                                                item.Prompt_Data_selected.Add(PromptData.Key, PromptData.Value);
                                            }
                                        }
                                        else
                                        {
                                            item.Prompt_Data_selected.Add(PromptData.Key, PromptData.Value);
                                        }
                                    }
                                }
                                try
                                {
                                    // Joins the selected values with commas and prefixes the
                                    // numeric prompt type and '#_#'. Example: type 2 with values
                                    // 'A' and 'B' gives '2#_#A,B', and with nothing selected it
                                    // gives '2#_#'. Any exception here is swallowed so the prompt
                                    // still gets its display text.
                                    item.Prompt_Selected_values = string.Empty;
                                    foreach (var selpromptdata in item.Prompt_Data_selected)
                                    {
                                        item.Prompt_Selected_values = item.Prompt_Selected_values + selpromptdata.Value + ",";
                                    }
                                    if (item.Prompt_Selected_values.EndsWith(","))
                                        item.Prompt_Selected_values = item.Prompt_Selected_values.Substring(0, item.Prompt_Selected_values.Length - 1);
                                    item.Prompt_Selected_values = (int)(item.Prompt_Type) + "#_#" + item.Prompt_Selected_values;
                                }
                                catch { }

                                // The model's display-box text is appended as this prompt's pair.
                                // In edit mode its value part is read as 'type#_#values'.
                                string displayPrompt = item.GetPromptDisplayBoxString();
                                if (!string.IsNullOrEmpty(displayPrompt))
                                {
                                    parameterData = parameterData + displayPrompt + "&";
                                }
                            }
                        }
                        // The leading '&' does no harm because the edit pass splits with
                        // RemoveEmptyEntries, and the trailing one is dropped. Example: 'P =
                        // 2#_#A&' becomes '&P = 2#_#A'.
                        msParameterData = "&" + parameterData;
                        if (msParameterData.EndsWith("&")) msParameterData = msParameterData.Substring(0, (msParameterData.Length - 1));
                    }
                    if (bIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        // The rebuilt MicroStrategy list replaces outParams in both branches.
                        outParams = msParameterData;
                    }
                }
                // Non-edit mode only clears the busy flag. Param_Collection stays empty from the
                // clear at the start.
                if (!is_edit)
                {
                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => { viewModel.IsThreadInProgress = false; });
                }
                else
                {
                    string[] queryparams = null;
                    // MicroStrategy pairs are read from msParameterData, and all other software
                    // reads outParams.
                    if (bIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        queryparams = msParameterData.Split(delimeterUrl, StringSplitOptions.RemoveEmptyEntries);
                    }
                    else
                    {
                        queryparams = outParams.Split(delimeterUrl, StringSplitOptions.RemoveEmptyEntries);
                    }


                    // Each '&' piece becomes one Parameter_Collection_Values. An exception on any
                    // piece ends the loop through the outer catch, and pairs added before it stay
                    // in Param_Collection.
                    foreach (string q in queryparams)
                    {
                        // The '=' split drops empty pieces. So 'a=b=c' keeps only 'b' as the
                        // value, and '=x' reads 'x' as the name. Both parts are URL-decoded, which
                        // also turns '+' into a space, and then trimmed.
                        string[] individualParam = q.Split(delimeterValue, StringSplitOptions.RemoveEmptyEntries);
                        Parameter_Collection_Values newNameValuePair = new Parameter_Collection_Values();
                        // model_id ties every pair to the current test case.
                        newNameValuePair.model_id = viewModel.DataCompare_Model.TestCaseId;
                        if (individualParam.Length >= 1)
                            newNameValuePair.Parameter_Name = HttpUtility.UrlDecode(individualParam[0]).Trim();
                        if (individualParam.Length >= 2)
                            newNameValuePair.Parameter_Value = HttpUtility.UrlDecode(individualParam[1]).Trim();
                        // SAP SDK with Webi or Crystal: the three-letter prefix written by the SDK
                        // default form chooses Parameter_Type. A name with none of the three
                        // prefixes leaves the type unset.
                        if (bIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS && (model1== BIModelType.SAP_Webi || model1 == BIModelType.SAPBICrystal) && bIModel.sap_bi_sdk_type.softwareType == SAPSdkType.SAPBOSdk)
                        {
                            // The prefixes map as follows: 'ISS' gives the list-of-values type,
                            // 'ISM' gives multiple-value restriction, and 'ISR' gives the IsS
                            // type. Matching is done after upper-casing.
                            if (newNameValuePair.Parameter_Name.ToUpper().StartsWith("ISS"))
                            {
                                newNameValuePair.Parameter_Type = newNameValuePair.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.ListOfValues.ToString()).FirstOrDefault();
                            }
                            else if (newNameValuePair.Parameter_Name.ToUpper().StartsWith("ISM"))
                            {
                                newNameValuePair.Parameter_Type = newNameValuePair.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.MultipleValueRestriction.ToString()).FirstOrDefault();
                            }
                            else if (newNameValuePair.Parameter_Name.ToUpper().StartsWith("ISR"))
                            {
                                newNameValuePair.Parameter_Type = newNameValuePair.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.IsS.ToString()).FirstOrDefault();
                            }
                            // The first three characters of the trimmed name are always cut, so
                            // 'ISSRegion' becomes 'Region'. A name shorter than three characters
                            // makes Substring throw, and the outer catch logs that.
                            newNameValuePair.Parameter_Name = newNameValuePair.Parameter_Name.Trim().Substring(3, newNameValuePair.Parameter_Name.Trim().Length - 3);
                        }
                        else if (bIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                        {
                            if (model1 == BIModelType.SAP_Webi || model1 == BIModelType.SAPBICrystal)
                            {
                                // REST: the prompt XML is parsed again for each pair. Every server
                                // prompt whose label the decoded name contains updates the pair,
                                // and no break follows a match, so if several labels match, the
                                // last one's data stays.
                                if (bIModel.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                                {
                                    if (!string.IsNullOrEmpty(prompt))
                                    {
                                        SAPPromptModelCollection promptModelZ = XmlHelper.Deserialize<SAPPromptModelCollection>(prompt);

                                        foreach (var PMData in promptModelZ)
                                        {
                                            if (HttpUtility.UrlDecode(newNameValuePair.Parameter_Name).ToUpper().Trim().Contains(HttpUtility.UrlDecode(PMData.Prompt_Label).ToUpper().Trim()))
                                            {

                                                // The pair's item list starts fresh for each
                                                // matching prompt, and Is_Required is copied from
                                                // it.
                                                newNameValuePair.Prompt_Data_List = new CognosPromptTypeItemCollection();
                                                newNameValuePair.Is_Required = PMData.Is_Required;
                                                string promptSelected = string.Empty;
                                                string[] delimiter = { "#_#" };
                                                sappromptitemCollection prompt_Data_List = new sappromptitemCollection();

                                                // The stored value loses its (#0#) or (#1#) marker
                                                // because the split drops empty pieces. For example,
                                                // '(#0#)East#_#West' gives 'East#_#West', which is
                                                // then split on '#_#' into the chosen IDs.
                                                if (!string.IsNullOrEmpty(newNameValuePair.Parameter_Value))
                                                {
                                                    string prompt_Value = string.Empty;
                                                    string[] dd = { "(#0#)", "(#1#)" };
                                                    var sp = newNameValuePair.Parameter_Value.Trim().Split(dd, StringSplitOptions.RemoveEmptyEntries);
                                                    if (sp.Count() > 0)
                                                    {
                                                        prompt_Value = sp[0];
                                                    }
                                                    // Splitting with None keeps empty pieces. An empty
                                                    // piece can match only an empty ID, and the
                                                    // IsNullOrEmpty check below still leaves that item
                                                    // unselected.
                                                    var Pv = prompt_Value.Split(delimiter, StringSplitOptions.None);
                                                    foreach (var item_S in PMData.Prompt_Data_List)
                                                    {
                                                        bool sel = false;
                                                        // Matching is case-insensitive on trimmed text, so a
                                                        // stored 'east ' selects the server ID 'East'.
                                                        string p = Pv.Where(it => it.ToUpper().Trim().Equals(item_S.Id.ToUpper().Trim())).FirstOrDefault();
                                                        if (!string.IsNullOrEmpty(p))
                                                        {
                                                            sel = true;
                                                        }
                                                        prompt_Data_List.Add(new sappromptitem { Id = item_S.Id, Is_selected = sel });
                                                    }
                                                    // The server model's item list is replaced with the
                                                    // selection-marked copy, and the loop below reads
                                                    // that copy.
                                                    PMData.Prompt_Data_List = prompt_Data_List;
                                                }
                                                else
                                                {
                                                    // With no stored value, every server item is listed
                                                    // as unselected.
                                                    foreach (var item_S in PMData.Prompt_Data_List)
                                                    {
                                                        bool sel = false;
                                                        prompt_Data_List.Add(new sappromptitem { Id = item_S.Id, Is_selected = sel });
                                                    }
                                                    PMData.Prompt_Data_List = prompt_Data_List;
                                                }

                                                // Selected IDs are joined with '#_#', and every item
                                                // is copied into the pair's list with its flag.
                                                // Example: IDs East and North with only East
                                                // selected give 'East#_#', which is trimmed to
                                                // 'East'.
                                                foreach (var item_S in PMData.Prompt_Data_List)
                                                {
                                                    if (item_S.Is_selected)
                                                    {
                                                        promptSelected = promptSelected + item_S.Id + "#_#";
                                                    }
                                                    newNameValuePair.Prompt_Data_List.Add(new CognosPromptTypeItem(item_S.Id, item_S.Is_selected));
                                                }
                                                if (promptSelected.EndsWith("#_#"))
                                                    promptSelected = promptSelected.ToString().Substring(0, promptSelected.ToString().Length - 3);
                                                // When the stored value differs from the rebuilt
                                                // selection, which is always so when it carries a
                                                // marker, the marker chooses value type 0 or 1.
                                                // promptSelected then becomes the unmarked stored
                                                // text. Example: '(#0#)East#_#West' against IDs East
                                                // and North sets type 0 and selection 'East#_#West',
                                                // so 'West' is kept.
                                                if (string.IsNullOrEmpty(newNameValuePair.Parameter_Value) || (newNameValuePair.Parameter_Value != promptSelected))
                                                {
                                                    string[] dd = { "(#0#)", "(#1#)" };
                                                    if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
                                                    {
                                                        newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                                    }
                                                    else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
                                                    {
                                                        newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                                    }
                                                    var sp = newNameValuePair.Parameter_Value.Trim().Split(dd, StringSplitOptions.RemoveEmptyEntries);
                                                    if (sp.Count() > 0)
                                                    {
                                                        promptSelected = sp[0];

                                                    }
                                                }
                                                // Every item gets the same Selection text, and the
                                                // first item becomes Cognos_Parameter_Value. With no
                                                // items, a new unselected item is built from the
                                                // selection text.
                                                foreach (var item in newNameValuePair.Prompt_Data_List)
                                                {
                                                    item.Selection = promptSelected;
                                                }
                                                if (newNameValuePair.Prompt_Data_List.Count > 0)
                                                {
                                                    newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
                                                    newNameValuePair.Cognos_Parameter_Value.Selection = promptSelected;
                                                }
                                                else
                                                {
                                                    newNameValuePair.Cognos_Parameter_Value = new CognosPromptTypeItem(promptSelected, false, promptSelected);
                                                    newNameValuePair.Cognos_Parameter_Value.Selection = promptSelected;
                                                }

                                            }
                                            else if (!promptModelZ.Any(r => HttpUtility.UrlDecode(newNameValuePair.Parameter_Name).ToUpper().Trim().Contains(HttpUtility.UrlDecode(r.Prompt_Label).ToUpper().Trim())))
                                            {
                                                // This branch runs once when the parameter name
                                                // contains no server prompt label. It then
                                                // shows the stored value as one selected item.
                                                string[] dd = { "(#0#)", "(#1#)" };
                                                // The marker sets the value type as in the matched
                                                // case. A value with neither marker leaves the type
                                                // unchanged.
                                                if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
                                                {
                                                    newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                                }
                                                else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
                                                {
                                                    newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                                }
                                                var sp = newNameValuePair.Parameter_Value.Trim().Split(dd, StringSplitOptions.RemoveEmptyEntries);
                                                if (sp.Count() > 0)
                                                {
                                                    // The unmarked stored text becomes a single selected
                                                    // item, and it is also used as the display text and
                                                    // the selection.
                                                    newNameValuePair.Prompt_Data_List.Add(new CognosPromptTypeItem(sp[0], true, sp[0]));
                                                    if (newNameValuePair.Prompt_Data_List.Count > 0)
                                                    {
                                                        newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
                                                        newNameValuePair.Cognos_Parameter_Value.Selection = sp[0];
                                                    }
                                                    else
                                                    {
                                                        newNameValuePair.Cognos_Parameter_Value = new CognosPromptTypeItem(sp[0], false, sp[0]);
                                                        newNameValuePair.Cognos_Parameter_Value.Selection = sp[0];
                                                    }
                                                }
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (model1 == BIModelType.SAPBI_PDF)
                            {
                                // Crystal PDF: the name holds the type and the label joined by
                                // '#_#'. Example: 'ParameterFieldDiscreteValue#_#Region' selects
                                // the discrete type and renames the pair to 'Region'.
                                string[] delimiterPram = { "#_#" };
                                string[] delimiterPramValue = { "#-#" };
                                var paramName = newNameValuePair.Parameter_Name.Split(delimiterPram, StringSplitOptions.RemoveEmptyEntries);
                                if (paramName.Length >= 1)
                                {
                                    // None of the three type names contains another, so for these
                                    // names at most one of the separate checks sets
                                    // Parameter_Crystal_Type. A name matching none leaves it
                                    // unset.
                                    if (paramName[0].ToUpper().Contains("PARAMETERFIELDRANGEVALUE"))
                                    {
                                        newNameValuePair.Parameter_Crystal_Type = newNameValuePair.Parameter_CrystalType_Collection.Where(r => r.Item == SAPPromptType.ParameterFieldRangeValue.ToString()).FirstOrDefault();
                                    }
                                    if (paramName[0].ToUpper().Contains("PARAMETERFIELDDISCRETEVALUE"))
                                    {
                                        newNameValuePair.Parameter_Crystal_Type = newNameValuePair.Parameter_CrystalType_Collection.Where(r => r.Item == SAPPromptType.ParameterFieldDiscreteValue.ToString()).FirstOrDefault();
                                    }
                                    if (paramName[0].ToUpper().Contains("PARAMETERFIELDDISCRETERANGEVALUE"))
                                    {
                                        newNameValuePair.Parameter_Crystal_Type = newNameValuePair.Parameter_CrystalType_Collection.Where(r => r.Item == SAPPromptType.ParameterFieldDiscreteRangeValue.ToString()).FirstOrDefault();
                                    }
                                    // Without a second piece, the name keeps its full text.
                                    if (paramName.Length >= 2)
                                    {
                                        newNameValuePair.Parameter_Name = paramName[1].ToString();
                                    }
                                }
                                var paramValue = newNameValuePair.Parameter_Value.Split(delimiterPramValue, StringSplitOptions.None);
                                // The attribute type starts as NA. It changes only when the value
                                // has at least two '#-#' pieces, and then the value keeps just the
                                // second piece. For example, '<type>#-#North' sets that type and
                                // leaves 'North'.
                                newNameValuePair.Parameter_Attribute_Type = newNameValuePair.Parameter_CrystalValueType_Collection.AsEnumerable().Where(r => r.Item == SAPCrystalAttributeType.NA.ToString()).FirstOrDefault();

                                if (paramValue.Length >= 2)
                                {
                                    // Enum.Parse ignores case, but it throws for text that is not
                                    // a SAPCrystalAttributeType name. This branch also reads the
                                    // second piece of the value. A type that fails to parse is
                                    // caught by the outer catch, and the rest of the list is not
                                    // built.
                                    SAPCrystalAttributeType att_type = (SAPCrystalAttributeType)Enum.Parse(typeof(SAPCrystalAttributeType), paramValue[0].ToString(), true);
                                    // The parsed enum's name is matched back against each
                                    // collection Item's text, and with no match FirstOrDefault
                                    // gives its default.
                                    newNameValuePair.Parameter_Attribute_Type = newNameValuePair.Parameter_CrystalValueType_Collection.AsEnumerable().Where(r => r.Item == att_type.ToString()).FirstOrDefault();
                                    newNameValuePair.Parameter_Value = paramValue[1].ToString();
                                }
                            }
                        }
                        else if (bIModel.BI_Type.softwareType == BISoftware.COGNOS)
                        {
                            // Cognos: the prompt XML is parsed again for each pair, and only the
                            // first prompt whose decoded label the decoded name contains is used.
                            CognosPromptModelCollection promptModelZ = XmlHelper.Deserialize<CognosPromptModelCollection>(prompt);

                            var PMData = promptModelZ.Where(r => HttpUtility.UrlDecode(newNameValuePair.Parameter_Name).ToUpper().Trim().Contains(HttpUtility.UrlDecode(r.Prompt_Label).ToUpper().Trim())).FirstOrDefault();
                            if (PMData != null)
                            {

                                newNameValuePair.Prompt_Data_List = new CognosPromptTypeItemCollection();
                                string promptSelected = string.Empty;
                                string[] delimiter = { "#_#" };
                                // pmd collects each server key with its flag, and it then replaces
                                // the prompt's item map. Add would throw if a key appeared twice.
                                Dictionary<string, bool> pmd = new Dictionary<string, bool>();
                                // This uses the same marker strip and case-insensitive trimmed
                                // matching as the REST case, but here it checks item keys.
                                if (!string.IsNullOrEmpty(newNameValuePair.Parameter_Value))
                                {
                                    string prompt_Value = string.Empty;
                                    string[] dd = { "(#0#)", "(#1#)" };
                                    var sp = newNameValuePair.Parameter_Value.Trim().Split(dd, StringSplitOptions.RemoveEmptyEntries);
                                    if (sp.Count() > 0)
                                    {
                                        prompt_Value = sp[0];
                                    }
                                    var Pv = prompt_Value.Split(delimiter, StringSplitOptions.None);
                                    foreach (var item_S in PMData.Prompt_Data_List)
                                    {
                                        bool sel = false;
                                        string p = Pv.Where(it => it.ToUpper().Trim().Equals(item_S.Key.ToUpper().Trim())).FirstOrDefault();
                                        if (!string.IsNullOrEmpty(p))
                                        {
                                            sel = true;
                                        }
                                        pmd.Add(item_S.Key, sel);
                                    }
                                    PMData.Prompt_Data_List = pmd;
                                }
                                else
                                {
                                    foreach (var item_S in PMData.Prompt_Data_List)
                                    {
                                        bool sel = false;
                                        pmd.Add(item_S.Key, sel);
                                    }
                                    PMData.Prompt_Data_List = pmd;
                                }

                                // Selected keys are joined with '#_#', and the trailing separator
                                // is trimmed. Every key is copied into the pair's list with its
                                // flag.
                                foreach (var item_S in PMData.Prompt_Data_List)
                                {
                                    if (item_S.Value)
                                    {
                                        promptSelected = promptSelected + item_S.Key + "#_#";
                                    }
                                    newNameValuePair.Prompt_Data_List.Add(new CognosPromptTypeItem(item_S.Key, item_S.Value));
                                }
                                if (promptSelected.EndsWith("#_#"))
                                    promptSelected = promptSelected.ToString().Substring(0, promptSelected.ToString().Length - 3);
                                // As in the REST case, a differing stored value sets value type 0
                                // or 1 from its marker and supplies the unmarked selection text.
                                if (string.IsNullOrEmpty(newNameValuePair.Parameter_Value) || (newNameValuePair.Parameter_Value != promptSelected))
                                {
                                    string[] dd = { "(#0#)", "(#1#)" };
                                    if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
                                    {
                                        newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                    }
                                    else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
                                    {
                                        newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                    }
                                    var sp = newNameValuePair.Parameter_Value.Trim().Split(dd, StringSplitOptions.RemoveEmptyEntries);
                                    if (sp.Count() > 0)
                                    {
                                        promptSelected = sp[0];

                                    }
                                }
                                // All items share one Selection text, and the first item, or a new
                                // unselected one when the list is empty, becomes
                                // Cognos_Parameter_Value.
                                foreach (var item in newNameValuePair.Prompt_Data_List)
                                {
                                    item.Selection = promptSelected;
                                }
                                if (newNameValuePair.Prompt_Data_List.Count > 0)
                                {
                                    newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
                                    newNameValuePair.Cognos_Parameter_Value.Selection = promptSelected;
                                }
                                else
                                {
                                    newNameValuePair.Cognos_Parameter_Value = new CognosPromptTypeItem(promptSelected, false, promptSelected);
                                    newNameValuePair.Cognos_Parameter_Value.Selection = promptSelected;
                                }

                            }
                            else
                            {
                                // With no matching prompt, the stored value's marker sets the
                                // value type, and its unmarked text becomes one selected item.
                                string[] dd = { "(#0#)", "(#1#)" };
                                if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
                                {
                                    newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
                                }
                                else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
                                {
                                    newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
                                }
                                var sp = newNameValuePair.Parameter_Value.Trim().Split(dd, StringSplitOptions.RemoveEmptyEntries);
                                if (sp.Count() > 0)
                                {
                                    newNameValuePair.Prompt_Data_List.Add(new CognosPromptTypeItem(sp[0], true, sp[0]));
                                    if (newNameValuePair.Prompt_Data_List.Count > 0)
                                    {
                                        newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
                                        newNameValuePair.Cognos_Parameter_Value.Selection = sp[0];
                                    }
                                    else
                                    {
                                        newNameValuePair.Cognos_Parameter_Value = new CognosPromptTypeItem(sp[0], false, sp[0]);
                                        newNameValuePair.Cognos_Parameter_Value.Selection = sp[0];
                                    }
                                }
                            }
                        }
                        else if (bIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                        {
                            string[] dd = { "#_#" };
                            var sp = newNameValuePair.Parameter_Value.Split(dd, StringSplitOptions.None);
                            if (sp.Count() >= 1)
                            {
                                if (sp[0].ToUpper().Contains("TEXT"))
                                {
                                    newNameValuePair.BIP_Parameter_Type = newNameValuePair.BIP_Parameter_Type_Collection.Where(r => r.Item == BIPPromptType.Text.ToString()).FirstOrDefault();
                                }
                                if (sp[0].ToUpper().Contains("DATE"))
                                {
                                    newNameValuePair.BIP_Parameter_Type = newNameValuePair.BIP_Parameter_Type_Collection.Where(r => r.Item == BIPPromptType.Date.ToString()).FirstOrDefault();
                                }
                                if (sp[0].ToUpper().Contains("MENU"))
                                {
                                    newNameValuePair.BIP_Parameter_Type = newNameValuePair.BIP_Parameter_Type_Collection.Where(r => r.Item == BIPPromptType.Menu.ToString()).FirstOrDefault();
                                }
                                if (sp.Count() >= 2)
                                {
                                    newNameValuePair.Parameter_Value = sp[1].ToString();
                                }
                            }
                        }

                        else if (bIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                        {
                            // MicroStrategy: the first prompt model whose decoded label the
                            // decoded name contains is used. microPrompt is empty when nothing was
                            // stored, so every pair then takes the else branch.
                            var PMData = microPrompt.Where(r => HttpUtility.UrlDecode(newNameValuePair.Parameter_Name).ToUpper().Trim().Contains(HttpUtility.UrlDecode(r.Prompt_Label).ToUpper().Trim())).FirstOrDefault();
                            if (PMData != null)
                            {
                                newNameValuePair.Prompt_Data_List_MS = new MSPromptTypeItemCollection();
                                // The prompt model's Id is kept as the key of the pair's
                                // MicroStrategy item list.
                                newNameValuePair.Prompt_Data_List_MS_Key = PMData.Id;
                                string prompt_Values = string.Empty;
                                string[] delimiter = { "," };

                                MSPromptTypeItemCollection prompt_Data_List_MS = new MSPromptTypeItemCollection();
                                if (!string.IsNullOrEmpty(newNameValuePair.Parameter_Value))
                                {
                                    string val_check = string.Empty;
                                    string[] dd = { "#_#" };
                                    // The stored value has the form 'type#_#values'. The first
                                    // piece is converted to an int to choose MS_Prompt_Value_Type
                                    // by Id, and the comma-separated second piece lists the chosen
                                    // keys. Example: '2#_#A,B' gives type 2 and keys A and B. A
                                    // non-numeric first piece makes Convert.ToInt32 throw, which
                                    // ends the loop through the outer catch.
                                    var spv = newNameValuePair.Parameter_Value.Trim().Split(dd, StringSplitOptions.RemoveEmptyEntries);
                                    if (spv.Count() > 0)
                                    {
                                        val_check = spv[0];
                                        newNameValuePair.Selected_MS_PromptValueType = newNameValuePair.MS_Prompt_Value_Type.Where(r => r.Id == Convert.ToInt32(val_check)).FirstOrDefault();
                                    }
                                    // With only one piece, val_check keeps the type text, and that
                                    // text is then compared against the keys.
                                    if(spv.Count() > 1)
                                    {
                                        val_check = spv[1];
                                    }
                                    var Pv = val_check.Split(delimiter, StringSplitOptions.None);
                                    foreach (var item_S in PMData.Prompt_Data_List)
                                    {
                                        bool sel = false;
                                        // Selection compares the item key after trimming and
                                        // ignoring case. Key, value and the item's Selection are
                                        // copied unchanged.
                                        string p = Pv.Where(it => it.ToUpper().Trim().Equals(item_S.Key.ToString().ToUpper().Trim())).FirstOrDefault();
                                        if (!string.IsNullOrEmpty(p))
                                        {
                                            sel = true;
                                        }
                                        prompt_Data_List_MS.Add(new MSPromptTypeItem(item_S.Key, item_S.Value, sel, item_S.Selection));
                                        
                                    }
                                    PMData.Prompt_Data_List = prompt_Data_List_MS;
                                }
                                else
                                {
                                    foreach (var item_S in PMData.Prompt_Data_List)
                                    {
                                        bool sel = false;
                                        prompt_Data_List_MS.Add(new MSPromptTypeItem(item_S.Key, item_S.Value, sel, item_S.Selection));
                                    }
                                    PMData.Prompt_Data_List = prompt_Data_List_MS;
                                }

                                foreach (var item_S in PMData.Prompt_Data_List)
                                {
                                    if (item_S.Selected)
                                    {
                                        // The joined text uses item values, while selection was
                                        // decided by keys. Where keys and values differ, this text
                                        // does not match the stored key list.
                                        prompt_Values = prompt_Values + item_S.Value + ",";
                                    }
                                    newNameValuePair.Prompt_Data_List_MS.Add(new MSPromptTypeItem(item_S.Key, item_S.Value, item_S.Selected, item_S.Selection));
                                }
                                if (prompt_Values.EndsWith(","))
                                    prompt_Values = prompt_Values.ToString().Substring(0, prompt_Values.ToString().Length - 1);
                                // A stored 'type#_#values' value usually differs from the rebuilt
                                // comma list. In that case the type is read again and the raw
                                // second piece becomes the selection text, so '2#_#A,B' gives
                                // 'A,B'.
                                if (string.IsNullOrEmpty(newNameValuePair.Parameter_Value) || (newNameValuePair.Parameter_Value != prompt_Values))
                                {
                                    string val_check = string.Empty;
                                    string[] dd = { "#_#" };
                                    var spv = newNameValuePair.Parameter_Value.Trim().Split(dd, StringSplitOptions.RemoveEmptyEntries);
                                    if (spv.Count() > 0)
                                    {
                                        val_check = spv[0];
                                        newNameValuePair.Selected_MS_PromptValueType = newNameValuePair.MS_Prompt_Value_Type.Where(r => r.Id == Convert.ToInt32(val_check)).FirstOrDefault();
                                    }
                                    if (spv.Count() > 1)
                                    {
                                        prompt_Values = spv[1];
                                    }
                                }
                                // Every item gets the same Selection, and the first item becomes
                                // MS_Parameter_Value.
                                foreach(var item in newNameValuePair.Prompt_Data_List_MS)
                                {
                                    item.Selection = prompt_Values;
                                }
                                newNameValuePair.MS_Parameter_Value = newNameValuePair.Prompt_Data_List_MS.FirstOrDefault();
                                newNameValuePair.MS_Parameter_Value.Selection = prompt_Values;
                            }
                            else
                            {
                                // With no matching prompt model, the type comes from the first
                                // '#_#' piece. If there is a second piece, it becomes the single
                                // selected item and serves as key, value and selection.
                                string[] dd = { "#_#" };
                                var spv = newNameValuePair.Parameter_Value.Trim().Split(dd, StringSplitOptions.RemoveEmptyEntries);
                                if (spv.Count() > 0)
                                {
                                    newNameValuePair.Selected_MS_PromptValueType = newNameValuePair.MS_Prompt_Value_Type.Where(r => r.Id == Convert.ToInt32(spv[0])).FirstOrDefault();
                                }
                                if (spv.Count() > 1)
                                {
                                    newNameValuePair.Prompt_Data_List_MS.Add(new MSPromptTypeItem(spv[1], spv[1], true, spv[1]));
                                    newNameValuePair.MS_Parameter_Value = newNameValuePair.Prompt_Data_List_MS.FirstOrDefault();
                                    newNameValuePair.MS_Parameter_Value.Selection = spv[1];
                                }
                            }
                        }
                        // A pair is added only after all of its parsing has succeeded, so a pair
                        // whose parsing throws never reaches Param_Collection.
                        viewModel.Param_Collection.Add(newNameValuePair);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from a server call or from parsing is logged and not rethrown.
                // Param_Collection keeps the pairs added so far.
                Logger4Net.WriteException(e);
            }
            finally
            {
                // This runs on every exit, on success or after an exception, so
                // Parameters_Collection is always reset to null when the method finishes.
                viewModel.Parameters_Collection = null;
            }
        }
        #endregion
    }
}
