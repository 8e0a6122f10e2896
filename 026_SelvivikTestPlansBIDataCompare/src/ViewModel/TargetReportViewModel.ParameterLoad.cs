/*
 * Loads the prompt parameters of one side of a report comparison into the view model passed as
 * fpo. The report's connection, stored parameter string, path, report id and model type are read
 * for the source or target side. Prompt definitions are then fetched from the connection's BI
 * service (BusinessObjects, Cognos, BI Publisher or MicroStrategy) and merged into the "&"-joined
 * "name = value" string. Outside edit mode the merged string is written back to the report through
 * the dispatcher. In edit mode each entry is parsed into a Parameter_Collection_Values and added
 * to fpo.Param_Collection, which is cleared at the start; fpo.Parameters_Collection is always set
 * to null at the end.
 */
using Selvivik.Common;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Telerik.Windows.Controls;
using Selvivik.Common.Logging;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Common.Behaviors;
using TaskPlanComparison = Selvivik.TestPlans.BIDataCompare.ViewModel.TargetReportViewModel;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Being async void, callers cannot await this method; it only yields at the BI Publisher
        /// fetch. Any exception, including ones raised after that await, is caught and logged by
        /// the outer catch. report_type is compared upper-cased, so "source_report" and
        /// "SOURCE_REPORT" both select the source side.
        /// </summary>
        async void Get_Params(dynamic report, string report_type, bool is_edit,TaskPlanComparison fpo)
        {
            Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
            string prompt_data = string.Empty;
			try
			{
                string message = string.Empty;
				string[] report_names = null;
				string[] arrAMPValue = { "&" };
				string[] delimiter = { "=" };

				string paramstring = string.Empty, report_id = string.Empty;
				MicroPromptModelCollection micro_prompt_collection = new MicroPromptModelCollection();

				dynamic model = null;
                string parameters = string.Empty;
                string reportpath = string.Empty;
                
                string Copy_Report_CUID = string.Empty;

                // Only a starting value; both side branches overwrite it with the report's own
                // model type.
                Selvivik.Entities.BIModelType SAP_ModelType = Selvivik.Entities.BIModelType.WebI;
                // The source side reads the first connection and the Source_* members, and the
                // target side reads the second connection and the Target_* members. Each side
                // clears fpo.Param_Collection first, so edit mode rebuilds the list from scratch.
                if (report_type.ToUpper() == "SOURCE_REPORT")
                {
                    fpo.Param_Collection.Clear();
                    model = report.BICONN_ID_ONE;
                    parameters = report.Source_Parameters;
                    reportpath = report.Source_Path;
                    Copy_Report_CUID = report.Source_SAP_REPORT_CUID;
                    SAP_ModelType = report.Source_ModelType;

                }
                else if (report_type.ToUpper() == "TARGET_REPORT")
                {
                    fpo.Param_Collection.Clear();
                    model = report.BICONN_ID_TWO;
                    parameters = report.Target_Parameters;
                    reportpath = report.Target_Path;
                    Copy_Report_CUID = report.Target_SAP_REPORT_CUID;
                    SAP_ModelType = report.Target_ModelType;
                }
                // The dynamic connection's software type picks the platform branch. Each branch
                // leaves the final string in parameters, except MicroStrategy, where paramstring
                // is also used later by edit mode.
                if (model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    // Each "&" piece of the stored string is one "name=value" entry. These pieces
                    // are used only to test whether a fetched prompt is already present.
                    report_names = parameters.Split(arrAMPValue, StringSplitOptions.RemoveEmptyEntries);
                    paramstring = string.Empty;
                    if (report_type.ToUpper() == "SOURCE_REPORT")
                    {
                        // The report id gains a suffix taken from the path. The text before "--"
                        // is split on "_" and its second piece is appended. For example, a path
                        // "Sales_Q1--x" gives "Sales_Q1", then ["Sales","Q1"], so the id becomes
                        // id + "_Q1". A path with no "_" leaves the id unchanged.
                        report_id =  SAPBOServiceContext.Instance.GetReportID(report.BICONN_ID_ONE, report.Source_SAP_REPORT_CUID);
                        string PathWOExtension = reportpath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];

                        string[] separator = { "_" };
                        string[] strPathSplit = PathWOExtension.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                        if (strPathSplit.Count() > 1)
                        {
                            report_id = report_id + "_" + strPathSplit[1];
                        }
                    }
                    else if (report_type.ToUpper() == "TARGET_REPORT")
                    {
                        report_id = SAPBOServiceContext.Instance.GetReportID(report.BICONN_ID_TWO, report.Target_SAP_REPORT_CUID);
                        string PathWOExtension = reportpath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];

                        string[] separator = { "_" };
                        string[] strPathSplit = PathWOExtension.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                        if (strPathSplit.Count() > 1)
                        {
                            report_id = report_id + "_" + strPathSplit[1];
                        }
                    }
                    // DESKTOPI keeps the suffixed id. WebI cuts it back to the text before the
                    // first "_", so "id_Q1" becomes "id" again. Crystal reports use the suffixed
                    // id with their own prompt call.
                    if (SAP_ModelType == BIModelType.WebI || SAP_ModelType==BIModelType.DESKTOPI)
                    {
                        string report_id_new = report_id;
                        if (SAP_ModelType == BIModelType.DESKTOPI)
                        {
                            report_id_new = report_id;
                        }
                        else
                        {
                            string[] report_name_mod_arr = { "_" };
                            string[] report_name_mod = report_id.Split(report_name_mod_arr, StringSplitOptions.RemoveEmptyEntries);
                            if (report_name_mod.Count() > 0)
                            {
                                report_id_new = report_name_mod[0];
                            }
                        }
                        prompt_data = SAPBOServiceContext.Instance.GetReportPrompts(model, report_id_new, SAP_ModelType, fpo.Settings.TimeOut);
                    }
                    else if (SAP_ModelType == BIModelType.CrystalReport)
                    {
                        prompt_data = SAPBOServiceContext.Instance.GetCrystalReportPrompts(model, report_id, fpo.Settings.TimeOut);
                    }
                    if (!string.IsNullOrEmpty(prompt_data))
                    {
                        SAPPromptModelCollection collection = XmlHelper.Deserialize<SAPPromptModelCollection>(prompt_data);
                        // A fetched prompt counts as already present when the URL-decoded,
                        // upper-cased, trimmed name of any stored entry contains its decoded
                        // label. For example, a stored name "Country%20Code" decodes to "COUNTRY
                        // CODE", which contains the label "Country". Because this is a substring
                        // test, a short label can match a longer name.
                        foreach (SAPPromptModel result_item in collection)
                        {
                            bool contains_flag = false;
                            foreach (string list_item in report_names)
                            {
                                var param = list_item.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
                                if (param.Length >= 1)
                                    if (HttpUtility.UrlDecode(param[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(result_item.Prompt_Label_URL).ToUpper().Trim()))
                                    {
                                        contains_flag = true;
                                        break;
                                    }
                            }
                            // Missing prompts are appended only for new reports, in a format per
                            // SDK and model type. Java SDK entries glue the prompt type directly
                            // onto the label, and edit mode later strips it as a three-letter
                            // prefix. REST entries carry the REST default values. Crystal entries
                            // take the form "type#_#label = valueType #-# current".
                            if (!contains_flag && report.Is_New)
                            {
                                if (SAP_ModelType == BIModelType.WebI || SAP_ModelType == BIModelType.DESKTOPI)
                                    if (model.sap_bi_sdk_type.softwareType == SAPSdkType.SDK_Java)
                                    {
                                        string def_val = result_item.Prompt_DefaultValues_URL;
                                        paramstring = paramstring + result_item.Prompt_Type + result_item.Prompt_Label_URL + " = " + def_val + "&";
                                    }
                                if (SAP_ModelType == BIModelType.WebI || SAP_ModelType == BIModelType.DESKTOPI)
                                    if (model.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                                    {
                                        string def_val = result_item.Prompt_DefaultValues_REST;
                                        paramstring = paramstring + result_item.Prompt_Label_URL + " = " + def_val + "&";
                                    }
                                if (SAP_ModelType == BIModelType.CrystalReport)
                                {
                                    string def_val = result_item.CrystalPrompt_CurrentValues;
                                    def_val = result_item.CrystalPromptValue_Type + " #-# " + def_val;
                                    paramstring = paramstring + result_item.CrystalPrompt_Type + "#_#" + result_item.Prompt_Label + " = " + def_val + "&";
                                }
                            }
                        }
                    }
                    // The pieces are joined and one trailing "&" is removed. For example, "a=1"
                    // plus "b = 2&" gives "a=1&b = 2". An empty stored string leaves a leading
                    // "&", which later splits ignore because they drop empty entries.
                    parameters = parameters + "&" + paramstring;
                    if (parameters.EndsWith("&"))
                        parameters = parameters.Substring(0, parameters.Length - 1);
                }
                else if (model.BI_Type.softwareType == BISoftware.COGNOS)
                {
					// The path is cut at the first "--" before it is passed to the Cognos prompt
					// call.
					report_names = parameters.Split(arrAMPValue, StringSplitOptions.RemoveEmptyEntries);
					string path = reportpath;
					string path1 = path.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
					// Outside edit mode, missing prompts are added only for new reports, using
					// each prompt's display string.
					if (!is_edit)
					{
						prompt_data = CognosServiceContext.Instance.GetReportPrompts(model, path1, "PDF", Copy_Report_CUID, fpo.Settings.TimeOut);
						if (!string.IsNullOrEmpty(prompt_data))
						{
							CognosPromptModelCollection prompt_collection_cog = XmlHelper.Deserialize<CognosPromptModelCollection>(prompt_data);
							foreach (CognosPromptModel result_item in prompt_collection_cog)
							{
								bool contains_flag = false;
								foreach (string list_item in report_names)
								{
									var param = list_item.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
									if (param.Length >= 1)
										if (HttpUtility.UrlDecode(param[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(result_item.Prompt_Label).ToUpper().Trim()))
										{
											contains_flag = true;
											break;
										}
								}
								if (!contains_flag && report.Is_New)
								{
									string resultstring = result_item.GetPromptDisplayBoxString();
									if (!string.IsNullOrEmpty(resultstring))
									{
										paramstring = paramstring + resultstring + "&";
									}
								}
							}
						}
					}
					else
					{
						// In edit mode every missing prompt is added, whether or not the report is
						// new. All of its options are marked selected and written as "label =
						// (#0#)key1#_#key2#_#".
						prompt_data = CognosServiceContext.Instance.GetReportPrompts(model, path1, "PDF", Copy_Report_CUID, fpo.Settings.TimeOut);
						if (!string.IsNullOrEmpty(prompt_data))
						{
							CognosPromptModelCollection prompt_collection_cog = XmlHelper.Deserialize<CognosPromptModelCollection>(prompt_data);
							foreach (CognosPromptModel result_item in prompt_collection_cog)
							{
								bool contains_flag = false;
								foreach (string list_item in report_names)
								{
									var param = list_item.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
									if (param.Length >= 1)
										if (HttpUtility.UrlDecode(param[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(result_item.Prompt_Label).ToUpper().Trim()))
										{
											contains_flag = true;
											break;
										}
								}
								if (!contains_flag)
								{
									Dictionary<string, bool> dic = new Dictionary<string, bool>();
									foreach (var list in result_item.Prompt_Data_List)
									{
										dic.Add(list.Key, true);
									}
									result_item.Prompt_Data_List = dic;
									string constructString = string.Empty;
									foreach (var list_item in result_item.Prompt_Data_List)
									{
										if (list_item.Value)
											constructString = constructString + list_item.Key + "#_#";
									}
									string singleValue = result_item.Prompt_Label + " = (#0#)" + constructString;
									if (!string.IsNullOrEmpty(singleValue))
									{
										paramstring = paramstring + singleValue + "&";
									}
								}
							}
						}
					}
					parameters = parameters + "&" + paramstring;
					if (parameters.EndsWith("&"))
					{
						parameters = parameters.Substring(0, parameters.Length - 1);
					}
					ApplicationDispatcher.Instance.Dispatch(new Action(() => { }));
				}
                else if (model.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                {
					report_names = parameters.Split(arrAMPValue, StringSplitOptions.RemoveEmptyEntries);
					// This is the one fetch run on a worker thread and awaited; the rest of the
					// method continues after it completes.
					prompt_data = await Task.Run(() => { return BIPublisherServiceContext.Instance.GetReportPrompts(model, reportpath, fpo.Settings.TimeOut); });
					if (!string.IsNullOrEmpty(prompt_data))
					{
						BIP_PromptModelCollection prompt_collection = XmlHelper.Deserialize<BIP_PromptModelCollection>(prompt_data);
						foreach (BIP_PromptModel result_item in prompt_collection)
						{
							bool contains_flag = false;
							foreach (string list_item in report_names)
							{
								var param = list_item.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
								if (param.Length >= 1)
									if (HttpUtility.UrlDecode(param[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(result_item.Prompt_Label).ToUpper().Trim()))
									{
										contains_flag = true;
										break;
									}
							}
							// BI Publisher entries take the form "label = Type#_#values". Menu
							// values are all options joined by ",", DateTime values are
							// "start,end", and every other type uses the default value. Edit mode
							// reads the type back from the text before "#_#".
							if (!contains_flag && report.Is_New)
							{
								string values = result_item.Prompt_DefaultValue;
								if (result_item.Prompt_Type == BIP_UIType.Text)
								{
									paramstring = paramstring + result_item.Prompt_Label + " = " + result_item.Prompt_Type + "#_#" + values + "&";
								}
								else if (result_item.Prompt_Type == BIP_UIType.Menu)
								{
									values = string.Join(",", result_item.Prompt_Values);
									paramstring = paramstring + result_item.Prompt_Label + " = " + result_item.Prompt_Type + "#_#" + values + "&";
								}
								else if (result_item.Prompt_Type == BIP_UIType.DateTime)
								{
									values = result_item.Prompt_StartDate + "," + result_item.Prompt_EndDate;
									paramstring = paramstring + result_item.Prompt_Label + " = " + result_item.Prompt_Type + "#_#" + values + "&";
								}
								else
								{
									paramstring = paramstring + result_item.Prompt_Label + " = " + result_item.Prompt_Type + "#_#" + values + "&";
								}
							}
						}
					}

					parameters = parameters + "&" + paramstring;

					if (parameters.EndsWith("&"))
					{
						parameters = parameters.Substring(0, parameters.Length - 1);
					}
				}
                else if (model.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {

					// With no stored parameters, the service's parameter XML becomes the whole
					// parameter string.
					if (string.IsNullOrEmpty(parameters.Trim()))
					{
						message = string.Empty;
						paramstring = MicroStrategyServiceContext.Instance.GetMicroStrategyParametersXML(model, false, Copy_Report_CUID, ref message);
						Logger4Net.Write(LogLevel.Debug, paramstring);
					}
					else
					{
						// With stored parameters, prompts are fetched and evaluated against them.
						// The string is then rebuilt from each prompt's display string, so it
						// replaces the stored one rather than extending it.
						paramstring = parameters;
						string prompt_display = string.Empty;
						string validation_message = string.Empty;
						micro_prompt_collection = MicroStrategyServiceContext.Instance.GetMicroStrategyPromptsData(model, false, Copy_Report_CUID, ref validation_message, true, parameters);                        
						Logger4Net.Write(LogLevel.Debug, validation_message);
						if (micro_prompt_collection != null && micro_prompt_collection.Count > 0)
						{
							foreach (var item in micro_prompt_collection)
							{
								item.Prompt_Data_selected = new Dictionary<string, string>();
								foreach (var item_data in item.Prompt_Data)
								{
									// An option counts as chosen when its key appears in double
									// quotes in the stored string. ContainsKey prevents adding the
									// same key twice. For a constant prompt, the parsed constant
									// value is used when one is found, and the option value
									// otherwise.
									if (paramstring.Contains("\"" + item_data.Key + "\"") && !item.Prompt_Data_selected.ContainsKey(item_data.Key))
									{
										if (item.Prompt_Type == EnumWebPromptType.WebPromptTypeConstant)
										{
											string val = MicroStrategyServiceContext.Instance.ParseMSConstantPrompt(paramstring, item_data.Key);
											if (!string.IsNullOrEmpty(val))
											{
												item.Prompt_Data_selected.Add(item_data.Key, val);
											}
											else
											{
												item.Prompt_Data_selected.Add(item_data.Key, item_data.Value);
											}
										}
										else
										{
											item.Prompt_Data_selected.Add(item_data.Key, item_data.Value);
										}
									}
								}
								// Errors while building the value text are swallowed, so the
								// prompt still contributes its display string. For example, if the
								// prompt type's integer is 2 and the chosen values are A and B,
								// the result is "2#_#A,B".
								try
								{
									item.Prompt_Selected_values = string.Empty;
									foreach (var item_data in item.Prompt_Data_selected)
									{
										item.Prompt_Selected_values = item.Prompt_Selected_values + item_data.Value + ",";
									}
									if (item.Prompt_Selected_values.EndsWith(","))
									{
										item.Prompt_Selected_values = item.Prompt_Selected_values.Substring(0, item.Prompt_Selected_values.Length - 1);
									}

									item.Prompt_Selected_values = ((int)item.Prompt_Type + "#_#" + item.Prompt_Selected_values);
								}
								catch { }
								string displayString = item.GetPromptDisplayBoxString();
								if (!string.IsNullOrEmpty(displayString))
								{
									prompt_display = prompt_display + displayString + "&";
								}
							}
						}
						// The display strings are joined with "&" behind a leading "&", and one
						// trailing "&" is removed.
						paramstring = "&" + prompt_display;
						if (paramstring.EndsWith("&"))
						{
							paramstring = paramstring.Substring(0, paramstring.Length - 1);
						}
					}
                    // Inside the MicroStrategy branch this check always holds, so parameters and
                    // paramstring end up with the same text.
                    if (model.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        parameters = paramstring;
                    }
                }

                // Outside edit mode the merged string is stored back on the report; the collection
                // was cleared at the top and stays empty.
                if (!is_edit)
					ApplicationDispatcher.Instance.Dispatch(new Action(() => { if (report_type.ToUpper() == "SOURCE_REPORT") report.Source_Parameters = parameters; else if (report_type.ToUpper() == "TARGET_REPORT") report.Target_Parameters = parameters; }));
				else
				{
					// Edit mode parses every "&" entry, whether or not it matched a prompt, into a
					// Parameter_Collection_Values item for the parameter grid.
					string[] params_name = null;
					if (model.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
					{
						params_name = paramstring.Split(arrAMPValue, StringSplitOptions.RemoveEmptyEntries);
					}
					else
					{
						params_name = parameters.Split(arrAMPValue, StringSplitOptions.RemoveEmptyEntries);
					}

					foreach (string name in params_name)
					{

						CognosPromptModelCollection cog_result_collection = null;

						// Only the first two "=" pieces are read, so any text after a second "="
						// is dropped. The Trim calls remove the spaces that the builders above put
						// around " = ".
						string[] name_value_pair_array = name.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
						Parameter_Collection_Values new_name_value_pair = new Parameter_Collection_Values();
						// Every entry is tagged with the comparison's test case id.
						new_name_value_pair.model_id = fpo.DataCompare_Model.TestCaseId;

						if (name_value_pair_array.Length >= 1)
							new_name_value_pair.Parameter_Name = HttpUtility.UrlDecode(name_value_pair_array[0]).Trim();
						if (name_value_pair_array.Length >= 2)
							new_name_value_pair.Parameter_Value = HttpUtility.UrlDecode(name_value_pair_array[1]).Trim();

						if (model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
						{
							if (SAP_ModelType == BIModelType.WebI || SAP_ModelType == BIModelType.DESKTOPI)
							{
								if (model.sap_bi_sdk_type.softwareType == SAPSdkType.SDK_Java)
								{
									// Java SDK names begin with the prompt type written by the
									// builder, and the prefix picks the matching type entry. The
									// first three characters are then cut off the name, so
									// "IsSCountry" becomes "Country".
									if (new_name_value_pair.Parameter_Name.ToUpper().StartsWith("ISS"))
									{
										new_name_value_pair.Parameter_Type = new_name_value_pair.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.IsS.ToString()).FirstOrDefault();
									}
									else if (new_name_value_pair.Parameter_Name.ToUpper().StartsWith("ISM"))
									{
										new_name_value_pair.Parameter_Type = new_name_value_pair.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.IsM.ToString()).FirstOrDefault();
									}

									else if (new_name_value_pair.Parameter_Name.ToUpper().StartsWith("ISR"))
									{
										new_name_value_pair.Parameter_Type = new_name_value_pair.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.IsR.ToString()).FirstOrDefault();
									}
									new_name_value_pair.Parameter_Name = new_name_value_pair.Parameter_Name.Trim().Substring(3, new_name_value_pair.Parameter_Name.Trim().Length - 3);
								}
								else if (model.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
								{
									// The REST prompts are parsed again from the text fetched
									// above. Each prompt whose label is contained in the name
									// rebuilds the entry's option list, so if several prompts
									// match, the last one wins.
									if (!string.IsNullOrEmpty(prompt_data))
									{
										SAPPromptModelCollection collection = XmlHelper.Deserialize<SAPPromptModelCollection>(prompt_data);
										foreach (SAPPromptModel result_item in collection)
										{
											if (HttpUtility.UrlDecode(new_name_value_pair.Parameter_Name).ToUpper().Trim().Contains(HttpUtility.UrlDecode(result_item.Prompt_Label).ToUpper().Trim()))
											{
												new_name_value_pair.Prompt_Data_List = new CognosPromptTypeItemCollection();
												new_name_value_pair.Is_Required = result_item.Is_Required;
												string selected_values = string.Empty;

												string[] separator = { "#_#" };
												sappromptitemCollection item_collection1 = new sappromptitemCollection();
												// The value's "(#0#)" or "(#1#)" marker is removed,
												// and the rest is split on "#_#". An option counts
												// as selected when any piece contains its id. For
												// example, "(#0#)US#_#CA" gives pieces US and CA,
												// which select options US and CA but not MX.
												if (!string.IsNullOrEmpty(new_name_value_pair.Parameter_Value))
												{
													string temp_string = string.Empty;
													string[] separator_PC = { "(#0#)", "(#1#)" };
													var pc_array = new_name_value_pair.Parameter_Value.Trim().Split(separator_PC, StringSplitOptions.RemoveEmptyEntries);

													if (pc_array.Count() > 0)
														temp_string = pc_array[0];
													var pc_array_values = temp_string.Split(separator, StringSplitOptions.None);
													foreach (var item_S in result_item.Prompt_Data_List)
													{
														bool is_selected = false;
														string result1 = pc_array_values.Where(r => r.Contains(item_S.Id)).FirstOrDefault();
														if (!string.IsNullOrEmpty(result1))
														{
															is_selected = true;
														}
														item_collection1.Add(new sappromptitem() { Id = item_S.Id, Is_selected = is_selected });
													}
													result_item.Prompt_Data_List = item_collection1;
												}
												else
												{
													foreach (var item_S in result_item.Prompt_Data_List)
													{
														bool is_selected = false;
														item_collection1.Add(new sappromptitem() { Id = item_S.Id, Is_selected = is_selected });
													}
													result_item.Prompt_Data_List = item_collection1;
												}
												foreach (var item_S in result_item.Prompt_Data_List)
												{
													if (item_S.Is_selected)
													{
														selected_values = selected_values + item_S.Id + "#_#";
														
													}

													new_name_value_pair.Prompt_Data_List.Add(new CognosPromptTypeItem(item_S.Id, item_S.Is_selected));
												}

												if (selected_values.EndsWith("#_#"))
												{
													selected_values = selected_values.ToString().Substring(0, selected_values.ToString().Length - 3);
												}

												// A value that still carries its marker never equals
												// the joined ids. In that case the marker picks the
												// value type (Id 0 or 1), and the selection text
												// becomes the value with the marker removed.
												if (string.IsNullOrEmpty(new_name_value_pair.Parameter_Value) || new_name_value_pair.Parameter_Value != selected_values)
												{
													string[] separator_PC = { "(#0#)", "(#1#)" };
													var pc_array = new_name_value_pair.Parameter_Value.Trim().Split(separator_PC, StringSplitOptions.RemoveEmptyEntries);
													if (new_name_value_pair.Parameter_Value.Trim().StartsWith("(#0#)"))
													{
														new_name_value_pair.Selected_Cognos_PromptValueType = new_name_value_pair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
													}
													else if (new_name_value_pair.Parameter_Value.Trim().StartsWith("(#1#)"))
													{
														new_name_value_pair.Selected_Cognos_PromptValueType = new_name_value_pair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
													}
													if (pc_array.Count() > 0)
														selected_values = pc_array[0];
												}

												// Every option item, and the item shown as the
												// current value, carries the same selection text. A
												// prompt without options gets a synthetic item made
												// from that text.
												foreach (CognosPromptTypeItem item in new_name_value_pair.Prompt_Data_List)
												{
													item.Selection = selected_values;
												}

												if (new_name_value_pair.Prompt_Data_List.Count > 0)
												{
													new_name_value_pair.Cognos_Parameter_Value = new_name_value_pair.Prompt_Data_List.FirstOrDefault();
													new_name_value_pair.Cognos_Parameter_Value.Selection = selected_values;
												}
												else
												{
													new_name_value_pair.Cognos_Parameter_Value = new CognosPromptTypeItem(selected_values, false, selected_values);
													new_name_value_pair.Cognos_Parameter_Value.Selection = selected_values;
												}
											}
											else if (!collection.Any(r => HttpUtility.UrlDecode(new_name_value_pair.Parameter_Name).ToUpper().Trim().Contains(HttpUtility.UrlDecode(r.Prompt_Label).ToUpper().Trim())))
											{
												// When no prompt's label is contained in the name,
												// a single selected item is added once, built from
												// the text after the marker. The "if" after the Add
												// is therefore always true.
												string[] separator_PC = { "(#0#)", "(#1#)" };
												var pc_array = new_name_value_pair.Parameter_Value.Trim().Split(separator_PC, StringSplitOptions.RemoveEmptyEntries);
												if (new_name_value_pair.Parameter_Value.Trim().StartsWith("(#0#)"))
												{
													new_name_value_pair.Selected_Cognos_PromptValueType = new_name_value_pair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
												}
												else if (new_name_value_pair.Parameter_Value.Trim().StartsWith("(#1#)"))
												{
													new_name_value_pair.Selected_Cognos_PromptValueType = new_name_value_pair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
												}

												if (pc_array.Count() > 0)
												{
													new_name_value_pair.Prompt_Data_List.Add(new CognosPromptTypeItem(pc_array[0], true, pc_array[0]));

													if (new_name_value_pair.Prompt_Data_List.Count > 0)
													{
														new_name_value_pair.Cognos_Parameter_Value = new_name_value_pair.Prompt_Data_List.FirstOrDefault();
														new_name_value_pair.Cognos_Parameter_Value.Selection = pc_array[0];
													}
													else
													{
														new_name_value_pair.Cognos_Parameter_Value = new CognosPromptTypeItem(pc_array[0], false, pc_array[0]);
														new_name_value_pair.Cognos_Parameter_Value.Selection = pc_array[0];
													}
												}
												break;
											}
										}
									}
								}
							}
							// Crystal entries are handled after the WebI/DESKTOPI step. The name
							// is split on "#_#" into a type part and the real name. Exactly one of
							// the three type names below can match, because none of them is
							// contained in another.
							if (model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS && SAP_ModelType == BIModelType.CrystalReport)
							{
								string[] separator_value = { "#_#" };
								string[] separator = { "#-#" };

								var nameParts = new_name_value_pair.Parameter_Name.Split(separator_value, StringSplitOptions.RemoveEmptyEntries);

								if (nameParts.Length >= 1)
								{
									if (nameParts[0].ToUpper().Contains("PARAMETERFIELDRANGEVALUE"))
										new_name_value_pair.Parameter_Crystal_Type = new_name_value_pair.Parameter_CrystalType_Collection.Where(r => r.Item == SAPPromptType.ParameterFieldRangeValue.ToString()).FirstOrDefault();
									if (nameParts[0].ToUpper().Contains("PARAMETERFIELDDISCRETEVALUE"))
										new_name_value_pair.Parameter_Crystal_Type = new_name_value_pair.Parameter_CrystalType_Collection.Where(r => r.Item == SAPPromptType.ParameterFieldDiscreteValue.ToString()).FirstOrDefault();
									if (nameParts[0].ToUpper().Contains("PARAMETERFIELDDISCRETERANGEVALUE"))
										new_name_value_pair.Parameter_Crystal_Type = new_name_value_pair.Parameter_CrystalType_Collection.Where(r => r.Item == SAPPromptType.ParameterFieldDiscreteRangeValue.ToString()).FirstOrDefault();
									if (nameParts.Length >= 2)
										new_name_value_pair.Parameter_Name = nameParts[1].ToString();
								}

								// The value is split on "#-#" into the attribute type and the
								// value. If the attribute text is not a name in the enum,
								// Enum.Parse throws; the outer catch then ends the loop, and the
								// entries added so far are kept.
								var valueParts = new_name_value_pair.Parameter_Value.Split(separator, StringSplitOptions.RemoveEmptyEntries);

								new_name_value_pair.Parameter_Attribute_Type = new_name_value_pair.Parameter_CrystalValueType_Collection.AsEnumerable().Where(r => r.Item == SAPCrystalAttributeType.ParameterAttributeValue.ToString()).FirstOrDefault();
								if (valueParts.Length >= 1)
								{
									// The Crystal default format puts spaces around "#-#", so
									// valueParts[0] may keep a trailing space before Enum.Parse.
									var att_type = (SAPCrystalAttributeType)Enum.Parse(typeof(SAPCrystalAttributeType), valueParts[0].ToString(), true);
									new_name_value_pair.Parameter_Attribute_Type = new_name_value_pair.Parameter_CrystalValueType_Collection.AsEnumerable().Where(r => r.Item == att_type.ToString()).FirstOrDefault();
									if (valueParts.Length >= 2)
										new_name_value_pair.Parameter_Value = valueParts[1].ToString();
								}

							}
						}
						else if (model.BI_Type.softwareType == BISoftware.COGNOS)
						{
							// In edit mode prompt_data always comes from the Cognos fetch above.
							// If that fetch returned nothing, no prompt matches.
							cog_result_collection = string.IsNullOrEmpty(prompt_data) ? new CognosPromptModelCollection() : XmlHelper.Deserialize<CognosPromptModelCollection>(prompt_data);
							// The first prompt whose decoded label is contained in the raw entry
							// name is used.
							CognosPromptModel cog_item_new = cog_result_collection.Where(r => HttpUtility.UrlDecode(name_value_pair_array[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(r.Prompt_Label).ToUpper().Trim())).FirstOrDefault();
							if (cog_item_new != null)
							{
								new_name_value_pair.Prompt_Data_List = new CognosPromptTypeItemCollection();
								string selected_values = string.Empty;

								string[] separator = { "#_#" };
								Dictionary<string, bool> item_collection = new Dictionary<string, bool>();
								// This works as in the REST case, but matches on option keys and
								// stores the result as key-to-selected pairs. A piece that merely
								// contains a key also selects it.
								if (!string.IsNullOrEmpty(new_name_value_pair.Parameter_Value))
								{
									string temp_string = string.Empty;
									string[] separator_PC = { "(#0#)", "(#1#)" };
									var pc_array = new_name_value_pair.Parameter_Value.Trim().Split(separator_PC, StringSplitOptions.RemoveEmptyEntries);

									if (pc_array.Count() > 0)
										temp_string = pc_array[0];
									var pc_array_values = temp_string.Split(separator, StringSplitOptions.None);
									foreach (var item_S in cog_item_new.Prompt_Data_List)
									{
										bool is_selected = false;
										string result1 = pc_array_values.Where(r => r.Contains(item_S.Key)).FirstOrDefault();
										if (!string.IsNullOrEmpty(result1))
										{
											is_selected = true;
										}
										item_collection.Add(item_S.Key, is_selected);
									}
									cog_item_new.Prompt_Data_List = item_collection;
								}
								else
								{
									foreach (var item_S in cog_item_new.Prompt_Data_List)
									{
										bool is_selected = false;
										item_collection.Add(item_S.Key, is_selected);
									}
									cog_item_new.Prompt_Data_List = item_collection;
								}
								foreach (var item_S in cog_item_new.Prompt_Data_List)
								{
									if (item_S.Value)
									{
										selected_values = selected_values + item_S.Key + "#_#";
									}

									new_name_value_pair.Prompt_Data_List.Add(new CognosPromptTypeItem(item_S.Key, item_S.Value));
								}

								if (selected_values.EndsWith("#_#"))
								{
									selected_values = selected_values.ToString().Substring(0, selected_values.ToString().Length - 3);
								}

								// Here too, a value with a marker differs from the joined keys. So
								// the marker sets the value type, and the marker-free text becomes
								// the selection.
								if (string.IsNullOrEmpty(new_name_value_pair.Parameter_Value) || new_name_value_pair.Parameter_Value != selected_values)
								{
									string[] separator_PC = { "(#0#)", "(#1#)" };
									var pc_array = new_name_value_pair.Parameter_Value.Trim().Split(separator_PC, StringSplitOptions.RemoveEmptyEntries);
									if (new_name_value_pair.Parameter_Value.Trim().StartsWith("(#0#)"))
									{
										new_name_value_pair.Selected_Cognos_PromptValueType = new_name_value_pair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
									}
									else if (new_name_value_pair.Parameter_Value.Trim().StartsWith("(#1#)"))
									{
										new_name_value_pair.Selected_Cognos_PromptValueType = new_name_value_pair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
									}
									if (pc_array.Count() > 0)
										selected_values = pc_array[0];
								}

								foreach (CognosPromptTypeItem item in new_name_value_pair.Prompt_Data_List)
								{
									item.Selection = selected_values;
								}

								if (new_name_value_pair.Prompt_Data_List.Count > 0)
								{
									new_name_value_pair.Cognos_Parameter_Value = new_name_value_pair.Prompt_Data_List.FirstOrDefault();
									new_name_value_pair.Cognos_Parameter_Value.Selection = selected_values;
								}
								else
								{
									new_name_value_pair.Cognos_Parameter_Value = new CognosPromptTypeItem(selected_values, false, selected_values);
									new_name_value_pair.Cognos_Parameter_Value.Selection = selected_values;
								}
							}
							else
							{
								// For a name with no matching prompt, the entry is built only from
								// the value. The marker gives the value type, and the rest becomes
								// one selected item.
								string[] separator_PC = { "(#0#)", "(#1#)" };
								var pc_array = new_name_value_pair.Parameter_Value.Trim().Split(separator_PC, StringSplitOptions.RemoveEmptyEntries);
								if (new_name_value_pair.Parameter_Value.Trim().StartsWith("(#0#)"))
								{
									new_name_value_pair.Selected_Cognos_PromptValueType = new_name_value_pair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
								}
								else if (new_name_value_pair.Parameter_Value.Trim().StartsWith("(#1#)"))
								{
									new_name_value_pair.Selected_Cognos_PromptValueType = new_name_value_pair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
								}

								if (pc_array.Count() > 0)
								{
									new_name_value_pair.Prompt_Data_List.Add(new CognosPromptTypeItem(pc_array[0], true, pc_array[0]));

									if (new_name_value_pair.Prompt_Data_List.Count > 0)
									{
										new_name_value_pair.Cognos_Parameter_Value = new_name_value_pair.Prompt_Data_List.FirstOrDefault();
										new_name_value_pair.Cognos_Parameter_Value.Selection = pc_array[0];
									}
									else
									{
										new_name_value_pair.Cognos_Parameter_Value = new CognosPromptTypeItem(pc_array[0], false, pc_array[0]);
										new_name_value_pair.Cognos_Parameter_Value.Selection = pc_array[0];
									}
								}
							}
						}
						else if (model.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
						{
							string[] seq_separator = { "#_#" };
							// The text before "#_#" names the type. "DateTime" contains "DATE", so
							// it maps to Date. The text after "#_#" replaces the value, and an
							// empty tail leaves it empty.
							var seq_array = new_name_value_pair.Parameter_Value.Split(seq_separator, StringSplitOptions.None);

							if (seq_array.Count() >= 1)
							{
								if (seq_array[0].ToUpper().Contains("TEXT"))
								{
									new_name_value_pair.BIP_Parameter_Type = new_name_value_pair.BIP_Parameter_Type_Collection.Where(r => r.Item == BIPPromptType.Text.ToString()).FirstOrDefault();
								}
								if (seq_array[0].ToUpper().Contains("DATE"))
								{
									new_name_value_pair.BIP_Parameter_Type = new_name_value_pair.BIP_Parameter_Type_Collection.Where(r => r.Item == BIPPromptType.Date.ToString()).FirstOrDefault();
								}
								if (seq_array[0].ToUpper().Contains("MENU"))
								{
									new_name_value_pair.BIP_Parameter_Type = new_name_value_pair.BIP_Parameter_Type_Collection.Where(r => r.Item == BIPPromptType.Menu.ToString()).FirstOrDefault();
								}
								if (seq_array.Count() >= 2)
								{
									new_name_value_pair.Parameter_Value = seq_array[1].ToString();
								}
							}
						}
						else if (model.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
						{
							// MicroStrategy entries are matched on the prompt id instead of the
							// label.
							MicroPromptModel microprompt_item_new = micro_prompt_collection.Where(r => HttpUtility.UrlDecode(name_value_pair_array[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(r.Id).ToUpper().Trim())).FirstOrDefault();
							if (microprompt_item_new != null)
							{
								new_name_value_pair.Prompt_Data_List_MS = new MSPromptTypeItemCollection();
                                new_name_value_pair.Prompt_Data_List_MS_Key = microprompt_item_new.Id;
                                string selected_values = string.Empty;

								string[] separator = { "," };
								MSPromptTypeItemCollection item_collection = new MSPromptTypeItemCollection();
								if (!string.IsNullOrEmpty(new_name_value_pair.Parameter_Value))
								{
									string val_check = string.Empty;

									string[] separator_PC = { "#_#" };
									// The value has the form "type#_#v1,v2". Convert.ToInt16 reads
									// the type number, and a non-numeric type throws to the outer
									// catch. An option counts as selected when any comma piece
									// contains its key. For example, "2#_#A,B" selects the value
									// type with Id 2 and the options A and B.
									var pc_array = new_name_value_pair.Parameter_Value.Trim().Split(separator_PC, StringSplitOptions.RemoveEmptyEntries);

									if (pc_array.Count() > 0)
                                    {
										val_check = pc_array[0];
                                        new_name_value_pair.Selected_MS_PromptValueType = new_name_value_pair.MS_Prompt_Value_Type.Where(r => r.Id == Convert.ToInt16(val_check)).FirstOrDefault();
									}

									if (pc_array.Count() > 1)
									{
										val_check = pc_array[1];
									}

									var pc_array_values = val_check.Split(separator, StringSplitOptions.None);
									foreach (var item_S in microprompt_item_new.Prompt_Data_List)
									{
										bool is_selected = false;
										string result1 = pc_array_values.Where(r => r.Contains(item_S.Key)).FirstOrDefault();
										if (!string.IsNullOrEmpty(result1))
										{
											is_selected = true;
										}
										item_collection.Add(new MSPromptTypeItem(item_S.Key,item_S.Value, is_selected,item_S.Selection));
									}
									microprompt_item_new.Prompt_Data_List = item_collection;
								}
								else
								{
									foreach (var item_S in microprompt_item_new.Prompt_Data_List)
									{
										bool is_selected = false;
										item_collection.Add(new MSPromptTypeItem(item_S.Key, item_S.Value, is_selected, item_S.Selection));
									}
									microprompt_item_new.Prompt_Data_List = item_collection;
								}
								// The selected options' values, not their keys, are joined with
								// commas for the comparison below.
								foreach (var item_S in microprompt_item_new.Prompt_Data_List)
								{
									if (item_S.Selected)
									{
										selected_values = selected_values + item_S.Value + ",";
									}

									new_name_value_pair.Prompt_Data_List_MS.Add(new MSPromptTypeItem(item_S.Key, item_S.Value, item_S.Selected, item_S.Selection));
								}

								if (selected_values.EndsWith(","))
								{
									selected_values = selected_values.ToString().Substring(0, selected_values.ToString().Length - 1);
								}

								// A value with a type prefix never equals the joined values, so
								// the text after "#_#" becomes the selection. For example,
								// "2#_#A,B" gives "A,B".
								if (string.IsNullOrEmpty(new_name_value_pair.Parameter_Value) || new_name_value_pair.Parameter_Value != selected_values)
								{
									string[] separator_PC = { "#_#" };
									var pc_array = new_name_value_pair.Parameter_Value.Trim().Split(separator_PC, StringSplitOptions.RemoveEmptyEntries);
									if (pc_array.Count() > 0)
                                    {
                                        string val_check = pc_array[0];

                                        new_name_value_pair.Selected_MS_PromptValueType = new_name_value_pair.MS_Prompt_Value_Type.Where(r => r.Id == Convert.ToInt16(val_check)).FirstOrDefault();
									}

									if (pc_array.Count() > 1)
									{
										selected_values = pc_array[1];
									}
								}

								foreach (MSPromptTypeItem item in new_name_value_pair.Prompt_Data_List_MS)
								{
									item.Selection = selected_values;
								}

								// When the prompt has no options, FirstOrDefault is null, and
								// the getter gives an empty item that takes the selection.
								new_name_value_pair.MS_Parameter_Value = new_name_value_pair.Prompt_Data_List_MS.FirstOrDefault();
								new_name_value_pair.MS_Parameter_Value.Selection = selected_values;
							}
							else
							{
								// For an id with no matching prompt, the type number gives the
								// value type, and the text after "#_#" becomes one selected item.
								string[] separator_PC = { "#_#" };
								var pc_array = new_name_value_pair.Parameter_Value.Trim().Split(separator_PC, StringSplitOptions.RemoveEmptyEntries);

								if (pc_array.Count() > 0)
								{
									string val_check = pc_array[0];
                                    new_name_value_pair.Selected_MS_PromptValueType = new_name_value_pair.MS_Prompt_Value_Type.Where(r => r.Id == Convert.ToInt16(val_check)).FirstOrDefault();
								}

								if (pc_array.Count() > 1)
								{
									new_name_value_pair.Prompt_Data_List_MS.Add(new MSPromptTypeItem(pc_array[1],pc_array[1], true, pc_array[1]));
							 	    new_name_value_pair.MS_Parameter_Value = new_name_value_pair.Prompt_Data_List_MS.FirstOrDefault();
									new_name_value_pair.MS_Parameter_Value.Selection = pc_array[1];
								}
							}
                        }                        
						// Entries are added one at a time, so an exception part-way through leaves
						// the earlier ones in the collection.
						fpo.Param_Collection.Add(new_name_value_pair);
					}
				}
			}
			catch (Exception ex)
			{
                Logger4Net.WriteException(ex);
            }
			finally {
				// This runs on every exit, including after a logged exception.
				fpo.Parameters_Collection = null;
			}
        }
    }
}
