/*
 * Builds the editable parameter list for one report model. It runs in two phases that share local
 * state. The first phase asks the model's BI server (SAP BusinessObjects, Cognos or MicroStrategy)
 * for the report's prompts, mostly on a background task, and merges them with the model's
 * "&"-separated name=value string. For new models it appends prompts that are missing, and for
 * Cognos it replaces the string outright. The second phase splits the result into entries and
 * turns each into a Parameter_Collection_Values added to Param_Collection. While doing so it
 * reuses the server XML in ret_string, or micro_prompts_1 for MicroStrategy, to mark which listed
 * values each entry selects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;

using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;

using Selvivik.ArchitectedInterfaces;
using System.Web;

namespace Selvivik.TestPlans.ViewModel
{
	public partial class BIUpgradeViewModel : SchedulerViewModelBase
	{
		/// <summary>
		/// Being async void, the method returns to its caller at the first await and fills
		/// Param_Collection afterwards. Any exception is logged by the catch below rather than
		/// reaching the caller.
		/// </summary>
		public async void get_prompts(Selvivik.CommonControls.Model.Upgrade.UpgradeCompareModel model, bool is_displayBox, bool check_for_displayBox)
		{
			// Cleared before anything else. A null model therefore leaves the collection empty,
			// and items added before an exception stay in it.
			Param_Collection.Clear();
			try
			{
				if (model != null)
				{
					// The stored entries, used in the first phase only to test whether a server
					// prompt is already present. Empty pieces are dropped, so "A=1&&B=2" gives
					// "A=1" and "B=2".
					string[] params1 = model.Parameters.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
					string temp_prompt_display_box = string.Empty;
					string ret_string = string.Empty;
					string xml_data = string.Empty;
					string inputParameter = string.Empty;
					MicroPromptModelCollection micro_prompts_1 = new MicroPromptModelCollection();
					if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
					{
						// Looks up the report id on the server from the model's CUID. The XLSX,
						// PDF and Webi checks below all start from it.
						string id_report = SAPBOServiceContext.Instance.GetReportID(model.ConnectionOneModel, model.sap_Report_CUID);

						// Takes the part of ReportPath before the first "--" and splits it on "_".
						// For example, "X_7--Y" gives "X" and "7", and the "7" is added to the id.
						string[] parts = (model.ReportPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries))[0].Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
						if (parts.Count() > 1)
						{
							// An id "123" becomes "123_7" in the example above.
							id_report = id_report + "_" + parts[1];
						}
						if ((model.ModelType == BIModelType.SAPBI_PDF) || (model.ModelType == BIModelType.SAPBI_XLSX))
						{
							string temp_docid = id_report;
							// XLSX reports strip that suffix again, so "123_7" goes back to "123",
							// while PDF reports keep "123_7".
							if (model.ModelType == BIModelType.SAPBI_XLSX)
							{
								temp_docid = id_report;
								string[] parts_temp = id_report.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
								if (parts_temp.Count() > 0)
								{
									temp_docid = parts_temp[0];
								}
							}
							// Runs on the thread pool so the awaiting caller is not blocked. An
							// empty result means there are no prompts to merge.
							ret_string = (await Task.Run(() => SAPBOServiceContext.Instance.CheckDocHaveParams(model.ConnectionOneModel, temp_docid)));
						}
						else if (model.ModelType == BIModelType.AnalyticsSDK_WEBI)
						{
							// Same background call for Webi documents, which have their own prompt
							// check on the server.
							Func<string> func = () => SAPBOServiceContext.Instance.Check_Webi_Doc_hasPrompts(model.ConnectionOneModel, id_report);
							ret_string = (await Task.Run(func));
						}

						// With no prompt XML, Parameters keeps its stored entries and only the
						// trailing "&" handling below applies.
						if (!string.IsNullOrEmpty(ret_string))
						{
							SAPPromptModelCollection prompts1 = XmlHelper.Deserialize<SAPPromptModelCollection>(ret_string);

							foreach (SAPPromptModel prompt4 in prompts1)
							{
								bool prompt_found = false;
								foreach (string param1 in params1)
								{
									// The name is the text before the first "=". Because empty
									// pieces are dropped, "=x" yields "x" as the name, and an
									// entry with no "=" is tested whole.
									string[] split_parms_new = param1.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
									// A prompt counts as present when the decoded, upper-cased,
									// trimmed name contains the label. The test is containment,
									// not equality, so a label "DATE" is found in a stored name
									// "START DATE".
									if ((split_parms_new.Length >= 1)
										&& (HttpUtility.UrlDecode(split_parms_new[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(prompt4.Prompt_Label_URL).ToUpper().Trim())))
									{
										prompt_found = true;
										break;
									}
								}


								// Only new models get missing prompts appended. For stored models
								// the server list is used later only to mark selections.
								if ((prompt_found == false) && model.Is_New == true)
								{
									if ((model.ModelType == BIModelType.SAPBI_XLSX || model.ModelType == BIModelType.SAPBI_PDF)
											&& (model.ConnectionOneModel.sap_bi_sdk_type.softwareType == SAPSdkType.SBOP_WebServices))
									{
										string prompt_value = prompt4.Prompt_DefaultValues_URL;

										// For Web Services the prompt type is written straight
										// before the label. The second phase reads the first three
										// characters of the name as a type prefix and then strips
										// them.
										temp_prompt_display_box = temp_prompt_display_box
																+ prompt4.Prompt_Type
																+ prompt4.Prompt_Label_URL
																+ " = "
																+ prompt_value
																+ "&";
									}
									else if ((model.ModelType == BIModelType.SAPBI_XLSX || model.ModelType == BIModelType.SAPBI_PDF)
											&& (model.ConnectionOneModel.sap_bi_sdk_type.softwareType == SAPSdkType.REST))
									{
										// REST entries carry only the label and the REST default
										// value. Their type and value list are recovered in the
										// second phase by matching the label against ret_string
										// again.
										string prompt_value = prompt4.Prompt_DefaultValues_REST;

										temp_prompt_display_box = temp_prompt_display_box
																+ prompt4.Prompt_Label_URL
																+ " = "
																+ prompt_value
																+ "&";
									}
									else if (model.ModelType == BIModelType.AnalyticsSDK_WEBI)
									{
										string tempvalue = prompt4.CrystalPrompt_CurrentValues;
										// The value becomes "<value type> #-# <current values>".
										// The second phase splits on "#-#" to get the attribute
										// type and the value back.
										tempvalue = prompt4.CrystalPromptValue_Type + " #-# " + tempvalue;

										// The name becomes "<Crystal type>#_#<label>". The second
										// phase splits on "#_#" to pick the Crystal type and
										// restore the label.
										temp_prompt_display_box = temp_prompt_display_box
																+ prompt4.CrystalPrompt_Type.ToString()
																+ "#_#"
																+ prompt4.Prompt_Label
																+ " = "
																+ tempvalue
																+ "&";
									}
								}
							}
						}

						// Joins the stored entries and the new ones, then drops one trailing "&".
						// For example, "A=1" with "B = 2&" added becomes "A=1&B = 2". With nothing
						// added, "A=1&" goes back to "A=1".
						model.Parameters = model.Parameters + "&" + temp_prompt_display_box;

						if (model.Parameters.EndsWith("&"))
						{
							model.Parameters = model.Parameters.Substring(0, model.Parameters.Length - 1);
						}
					}
					else if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.COGNOS)
					{
						model.Parameters.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);

						// The Cognos document id is the part of ReportPath before the first "--",
						// without the "_" handling used for BusinessObjects.
						string doc_id = model.ReportPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];

						Func<string> func = () => CognosServiceContext.Instance.GetParams_ASync(model.ConnectionOneModel, doc_id);
						// Fetches the Cognos prompt XML in the background. The same string is
						// deserialized again per entry in the second phase.
						ret_string = (await Task.Run(func));

						xml_data = string.Empty;
						if (!string.IsNullOrEmpty(ret_string))
						{
							CognosPromptModelCollection prompts1 = XmlHelper.Deserialize<CognosPromptModelCollection>(ret_string);

							// Rebuilds each prompt's dictionary with every listed value set to
							// true, so every listed value is selected in the string built next.
							foreach (CognosPromptModel prompt in prompts1)
							{
								Dictionary<string, bool> temp_list = new Dictionary<string, bool>();

								foreach (KeyValuePair<string, bool> item_s in prompt.Prompt_Data_List)
								{
									temp_list.Add(item_s.Key, true);
								}
								prompt.Prompt_Data_List = temp_list;
							}

							foreach (CognosPromptModel prompt in prompts1)
							{
								string prompt_value = string.Empty;
								foreach (KeyValuePair<string, bool> item_s in prompt.Prompt_Data_List)
								{
									if (item_s.Value == true)
									{
										// Each selected value is followed by "#_#", including the
										// last one. The second phase splits on "#_#", so the
										// trailing marker only adds an empty piece, which never
										// matches a listed value.
										prompt_value = prompt_value + item_s.Key + "#_#";
									}
								}

								// The "(#0#)" marker goes in front of the values. The second phase
								// reads it back into Selected_Cognos_PromptValueType and removes
								// it before matching.
								string temp_xml_data = prompt.Prompt_Label + " = (#0#)" + prompt_value;

								if (!string.IsNullOrEmpty(temp_xml_data))
								{
									xml_data = xml_data + temp_xml_data + "&";
								}
							}
							// With a non-empty response the server list replaces the stored
							// parameters entirely, so earlier Cognos values are not kept.
							model.Parameters = xml_data;

						}

						// The Cognos branch adds nothing to temp_prompt_display_box, so this step
						// only removes the "&" just appended. The "&" left by the loop stays, and
						// the empty entry it creates is dropped by the later split.
						model.Parameters = model.Parameters + "&" + temp_prompt_display_box;

						if (model.Parameters.EndsWith("&"))
						{
							model.Parameters = model.Parameters.Substring(0, model.Parameters.Length - 1);
						}
					}
					else if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
					{
						Func<string> func = () => Get_BIP_Prompts(model);
						ret_string = (await Task.Run(func));

						if (!string.IsNullOrEmpty(ret_string))
						{
							BIP_PromptModelCollection prompts1 = XmlHelper.Deserialize<BIP_PromptModelCollection>(ret_string);

							foreach (BIP_PromptModel prompt in prompts1)
							{
								bool prompt_found = false;
								foreach (string param1 in params1)
								{
									string[] split_parms_new = param1.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
									if ((split_parms_new.Length >= 1)
										&& (HttpUtility.UrlDecode(split_parms_new[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(prompt.Prompt_Label).ToUpper().Trim())))
									{
										prompt_found = true;
										break;
									}
								}

								if ((prompt_found == false) && model.Is_New == true)
								{
									string prompt_value = prompt.Prompt_DefaultValue;
									if (prompt.Prompt_Type == BIP_UIType.Menu)
									{
										prompt_value = string.Join(",", prompt.Prompt_Values);
									}
									else if (prompt.Prompt_Type == BIP_UIType.Date)
									{
										prompt_value = prompt.Prompt_StartDate + "," + prompt.Prompt_EndDate;
									}

									temp_prompt_display_box = temp_prompt_display_box
															+ prompt.Prompt_Label.ToString()
															+ " = "
															+ prompt.Prompt_Type.ToString()
															+ "#_#"
															+ prompt_value
															+ "&";
								}
							}
						}

						model.Parameters = model.Parameters + "&" + temp_prompt_display_box;

						if (model.Parameters.EndsWith("&"))
						{
							model.Parameters = model.Parameters.Substring(0, model.Parameters.Length - 1);
						}
					}
					else if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
					{
						// MicroStrategy works from the raw stored string. Its merged result goes
						// into inputParameter, and model.Parameters is left unchanged.
						inputParameter = model.Parameters;
						string ret_string1 = string.Empty;
						// Unlike the other servers, this call runs on the calling thread. The ref
						// argument receives text that is only written to the debug log.
						micro_prompts_1 = MicroStrategyServiceContext.Instance.GetMicroStrategyPromptsData(model.ConnectionOneModel, false, model.sap_Report_CUID, ref ret_string1, true, inputParameter);
						Logger4Net.Write(LogLevel.Debug, ret_string1);
						// A null or empty list leaves temp_prompt_display_box empty.
						// inputParameter then becomes "&", is trimmed to "", and no items are
						// added.
						if (micro_prompts_1 != null && micro_prompts_1.Count > 0)
						{
							foreach (MicroPromptModel prompt1 in micro_prompts_1)
							{
								// Rebuilt fresh for each prompt, so selections come only from the
								// current input string.
								prompt1.Prompt_Data_selected = new Dictionary<string, string>();
								foreach (KeyValuePair<string, string> item_s in prompt1.Prompt_Data)
								{
									// A listed value is selected when its key appears in double
									// quotes somewhere in the raw input. Key K is picked when the
									// input contains "K" with its quotes.
									if (inputParameter.Contains("\"" + item_s.Key + "\""))
									{
										// A key seen twice is added once, because Dictionary.Add
										// would throw on the duplicate.
										if (prompt1.Prompt_Data_selected.ContainsKey(item_s.Key) == false)
										{
											if (prompt1.Prompt_Type == EnumWebPromptType.Constant_List)
											{
												// For constant-list prompts the value is parsed out
												// of the input, falling back to the listed value
												// when the parse gives nothing.
												String value_d = MicroStrategyServiceContext.Instance.ParseMSConstantPrompt(inputParameter, item_s.Key);
												if (String.IsNullOrEmpty(value_d) == false)
												{
													prompt1.Prompt_Data_selected.Add(item_s.Key, value_d);
												}
												else
												{
													prompt1.Prompt_Data_selected.Add(item_s.Key, item_s.Value);
												}
											}
											else
											{
												prompt1.Prompt_Data_selected.Add(item_s.Key, item_s.Value);
											}
										}
									}
								}

								try
								{
									// Builds "<numeric type>#_#v1,v2". For example, type 3 with
									// values A and B gives "3#_#A,B", and no selected values gives
									// "3#_#". Any error here is swallowed, and the loop goes on
									// with the display string.
									prompt1.Prompt_Selected_values = string.Empty;
									foreach (KeyValuePair<string, string> item_s in prompt1.Prompt_Data_selected)
									{
										prompt1.Prompt_Selected_values = prompt1.Prompt_Selected_values + item_s.Value + ",";
									}
									if (prompt1.Prompt_Selected_values.EndsWith(","))
									{
										prompt1.Prompt_Selected_values = prompt1.Prompt_Selected_values.Substring(0, prompt1.Prompt_Selected_values.Length - 1);
									}
									prompt1.Prompt_Selected_values = ((int)prompt1.Prompt_Type).ToString() + "#_#" + prompt1.Prompt_Selected_values;
								}
								catch
								{ }

								string tt = prompt1.GetPromptDisplayBoxString();

								// Prompts whose display string is empty produce no entry.
								if (string.IsNullOrEmpty(tt) == false)
								{
									temp_prompt_display_box = temp_prompt_display_box + tt + "&";
								}
							}
						}

						// The leading "&" is dropped by the split below, and one trailing "&" is
						// removed here.
						inputParameter = "&" + temp_prompt_display_box;

						if (inputParameter.EndsWith("&"))
						{
							inputParameter = inputParameter.Substring(0, inputParameter.Length - 1);
						}
					}

					string[] params2 = new string[2];
					if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
					{
						params2 = inputParameter.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
					}
					else
					{
						params2 = model.Parameters.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
					}

					foreach (string param in params2)
					{
						// One item is created per entry, whether or not the entry has an "=".
						Parameter_Collection_Values newNameValuePair = new Parameter_Collection_Values();

						// Splits on every "=", dropping empty pieces. "A=" gives only a name, and
						// "A=b=c" gives name "A" and value "b", losing "c".
						string[] nv = param.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
						newNameValuePair.model_id = model.TestCaseId;
						if (nv.Length >= 1)
						{
							// UrlDecode also turns "+" into a space.
							newNameValuePair.Parameter_Name = HttpUtility.UrlDecode(nv[0]);
						}
						if (nv.Length >= 2)
						{
							newNameValuePair.Parameter_Value = HttpUtility.UrlDecode(nv[1]);
						}

						if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
						{
							if ((model.ModelType == BIModelType.SAPBI_PDF)
								|| (model.ModelType == BIModelType.SAPBI_XLSX))
							{
								if (model.ConnectionOneModel.sap_bi_sdk_type.softwareType == SAPSdkType.SBOP_WebServices)
								{
									// The first three letters of the name pick the prompt type.
									// When none of the three prefixes matches, Parameter_Type
									// keeps its value from construction.
									if (newNameValuePair.Parameter_Name.ToUpper().StartsWith("ISS"))
									{
										newNameValuePair.Parameter_Type = newNameValuePair.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.STRINGBOX.ToString()).FirstOrDefault();
									}
									else if (newNameValuePair.Parameter_Name.ToUpper().StartsWith("ISM"))
									{
										newNameValuePair.Parameter_Type = newNameValuePair.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.MENU.ToString()).FirstOrDefault();
									}
									else if (newNameValuePair.Parameter_Name.ToUpper().StartsWith("ISR"))
									{
										newNameValuePair.Parameter_Type = newNameValuePair.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.DATEBOX.ToString()).FirstOrDefault();
									}
									// Drops the first three characters of the trimmed name whether
									// or not a prefix matched, so "ISMRegion" becomes "Region".
									newNameValuePair.Parameter_Name = newNameValuePair.Parameter_Name.Trim().Substring(3, newNameValuePair.Parameter_Name.Trim().Length - 3);
								}
								else if (model.ConnectionOneModel.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
								{
									if (!string.IsNullOrEmpty(ret_string))
									{
										// Reuses the REST prompt XML fetched in the first phase.
										// An empty response leaves the item with only its name and
										// value.
										SAPPromptModelCollection prompts1 = XmlHelper.Deserialize<SAPPromptModelCollection>(ret_string);
										foreach (SAPPromptModel prompt in prompts1)
										{
											// Same containment test as the first phase. If several
											// labels match, each later match rebuilds the lists,
											// and the last matching prompt decides the result.
											if (HttpUtility.UrlDecode(newNameValuePair.Parameter_Name).ToUpper().Trim().Contains(HttpUtility.UrlDecode(prompt.Prompt_Label).ToUpper().Trim()))
											{
												newNameValuePair.Prompt_Data_List = new CognosPromptTypeItemCollection();
												newNameValuePair.Is_Required = prompt.Is_Required;

												string prompt_value = string.Empty;
												string[] params_xml = new string[1];
												params_xml[0] = "#_#";
												sappromptitemCollection temp = new sappromptitemCollection();
												if (!string.IsNullOrEmpty(newNameValuePair.Parameter_Value))
												{
													string ret_value = string.Empty;
													string[] params_l = new string[2];
													params_l[0] = "(#0#)";
													params_l[1] = "(#1#)";
													// Removes the "(#0#)" or "(#1#)" marker and keeps
													// the first remaining piece. For example,
													// "(#0#)a#_#b" gives "a#_#b" and then the values "a"
													// and "b".
													string[] parts_s = newNameValuePair.Parameter_Value.Trim().Split(params_l, StringSplitOptions.RemoveEmptyEntries);
													if (parts_s.Count() > 0)
													{
														ret_value = parts_s[0];
													}
													string[] params_xml_values = ret_value.Split(params_xml, StringSplitOptions.None);

													foreach (sappromptitem item_s in prompt.Prompt_Data_List)
													{
														bool is_selected = false;
														// Each listed id is selected when it equals one of
														// those values, ignoring case.
														string check_if_exist = params_xml_values.Where((r) => StringComparer.OrdinalIgnoreCase.Equals(r, item_s.Id)).FirstOrDefault();

														if (!string.IsNullOrEmpty(check_if_exist))
														{
															is_selected = true;
														}

														temp.Add(new sappromptitem { Id = item_s.Id, Is_selected = is_selected });
													}
													// The prompt's own list is replaced, so the loop
													// below reads the rebuilt selection flags.
													prompt.Prompt_Data_List = temp;
												}
												else
												{
													// An empty stored value leaves every listed id
													// unselected.
													foreach (sappromptitem item_s in prompt.Prompt_Data_List)
													{
														bool is_selected = false;
														temp.Add(new sappromptitem { Id = item_s.Id, Is_selected = is_selected });
													}
													prompt.Prompt_Data_List = temp;
												}

												foreach (sappromptitem item_s in prompt.Prompt_Data_List)
												{
													if (item_s.Is_selected == true)
													{
														// Joins the selected ids with "#_#". The trailing
														// separator is cut just below, so "a#_#b#_#" becomes
														// "a#_#b".
														prompt_value = prompt_value + item_s.Id + "#_#";
													}
													newNameValuePair.Prompt_Data_List.Add(new CognosPromptTypeItem(item_s.Id, item_s.Is_selected));
												}

												if (prompt_value.EndsWith("#_#") == true)
												{
													prompt_value = prompt_value.ToString().Substring(0, prompt_value.ToString().Length - 3);
												}

												// A stored value that starts with a marker differs
												// from the rebuilt list, so this block sets the
												// value type from the marker. prompt_value then
												// becomes the stored text after the marker, e.g.
												// "(#1#)a#_#b" gives type 1 and "a#_#b".
												if ((string.IsNullOrEmpty(newNameValuePair.Parameter_Value)
														|| newNameValuePair.Parameter_Value != prompt_value)
														)
												{
													string[] params_xml_s = new string[2];
													params_xml_s[0] = "(#0#)";
													params_xml_s[1] = "(#1#)";

													if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
													{
														newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
													}
													else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
													{
														newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
													}

													string[] parts_s = newNameValuePair.Parameter_Value.Trim().Split(params_xml_s, StringSplitOptions.RemoveEmptyEntries);
													if (parts_s.Count() > 0)
													{
														prompt_value = parts_s[0];
													}
												}

												// Every item shares one selection string.
												foreach (var item_s in newNameValuePair.Prompt_Data_List)
												{
													item_s.Selection = prompt_value;
												}

												if (newNameValuePair.Prompt_Data_List.Count > 0)
												{
													// The first listed item carries the selection. When
													// the prompt lists no values, a new item holding the
													// text itself is used instead.
													newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
													newNameValuePair.Cognos_Parameter_Value.Selection = prompt_value;
												}
												else
												{
													newNameValuePair.Cognos_Parameter_Value = new CognosPromptTypeItem(prompt_value, false, prompt_value);
													newNameValuePair.Cognos_Parameter_Value.Selection = prompt_value;
												}
											}
											else if (prompt == prompts1.Last()
												&& !prompts1.Any(p => HttpUtility.UrlDecode(newNameValuePair.Parameter_Name).ToUpper().Trim().Contains(HttpUtility.UrlDecode(p.Prompt_Label).ToUpper().Trim())))
											{
												// Runs once, at the last prompt, when no prompt label matched.
												string[] params_xml_s = new string[2];
												params_xml_s[0] = "(#0#)";
												params_xml_s[1] = "(#1#)";

												if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
												{
													newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
												}
												else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
												{
													newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
												}


												// With no matching label, the text after the marker
												// becomes the only item and is marked selected, so
												// "(#0#)x" yields one item "x" with type 0.
												string[] parts_s = newNameValuePair.Parameter_Value.Trim().Split(params_xml_s, StringSplitOptions.RemoveEmptyEntries);
												if (parts_s.Count() > 0)
												{
													newNameValuePair.Prompt_Data_List.Add(new CognosPromptTypeItem(parts_s[0], true, parts_s[0]));

													if (newNameValuePair.Prompt_Data_List.Count > 0)
													{
														newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
														newNameValuePair.Cognos_Parameter_Value.Selection = parts_s[0];
													}
													else
													{
														newNameValuePair.Cognos_Parameter_Value = new CognosPromptTypeItem(parts_s[0], false, parts_s[0]);
														newNameValuePair.Cognos_Parameter_Value.Selection = parts_s[0];
													}
												}
											}
										}
									}
								}
							}
						}
						if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
						{
							// Webi entries were written in the first phase as "<Crystal
							// type>#_#<label> = <attribute> #-# <values>".
							if (model.ModelType == BIModelType.AnalyticsSDK_WEBI)
							{
								string[] params_xml = new string[1];
								params_xml[0] = "#_#";
								string[] params_xml1 = new string[1];
								params_xml1[0] = "#-#";
								// "<type>#_#<label>" splits into the type and the label. A name
								// without "#_#" stays whole and is tested as the type.
								string[] parms_values = newNameValuePair.Parameter_Name.Split(params_xml, StringSplitOptions.RemoveEmptyEntries);
								if (parms_values.Length >= 1)
								{
									// None of the three type names contains another, so at most
									// one of these separate tests matches.
									if (parms_values[0].ToUpper().Contains("PARAMETERFIELDRANGEVALUE"))
									{
										newNameValuePair.Parameter_Crystal_Type = newNameValuePair.Parameter_CrystalType_Collection.Where(r => r.Item == SAPPromptType.BOX.ToString()).FirstOrDefault();
									}
									if (parms_values[0].ToUpper().Contains("PARAMETERFIELDDISCRETEVALUE"))
									{
										newNameValuePair.Parameter_Crystal_Type = newNameValuePair.Parameter_CrystalType_Collection.Where(r => r.Item == SAPPromptType.LIST.ToString()).FirstOrDefault();
									}
									if (parms_values[0].ToUpper().Contains("PARAMETERFIELDDISCRETERANGEVALUE"))
									{
										newNameValuePair.Parameter_Crystal_Type = newNameValuePair.Parameter_CrystalType_Collection.Where(r => r.Item == SAPPromptType.BETWEEN.ToString()).FirstOrDefault();
									}

									if (parms_values.Length >= 2)
									{
										// The label replaces the combined name. When there is only
										// one piece, the name is kept as it was.
										newNameValuePair.Parameter_Name = parms_values[1].ToString();
									}
								}

								string[] parms_values_value = newNameValuePair.Parameter_Value.Split(params_xml1, StringSplitOptions.RemoveEmptyEntries);
								// LOV is the default attribute type for values that have no "#-#"
								// part.
								newNameValuePair.Parameter_Attribute_Type = newNameValuePair.Parameter_CrystalValueType_Collection.AsEnumerable().Where(r => r.Item == SAPCrystalAttributeType.LOV.ToString()).FirstOrDefault();
								if (parms_values_value.Length >= 1)
								{
									// Enum.Parse ignores case here. An attribute name that is not
									// in SAPCrystalAttributeType throws, and the outer catch then
									// ends the whole loop with only the earlier items kept.
									SAPCrystalAttributeType att_type = (SAPCrystalAttributeType)Enum.Parse(typeof(SAPCrystalAttributeType),
																						parms_values_value[0].ToString(), true);
									newNameValuePair.Parameter_Attribute_Type = newNameValuePair
																	.Parameter_CrystalValueType_Collection
																	.AsEnumerable()
																	.Where(r => r.Item == att_type.ToString()).FirstOrDefault();
									// The value part after "#-#" becomes the value. When there is
									// none, the value is left empty.
									newNameValuePair.Parameter_Value = parms_values_value.Length >= 2 ? parms_values_value[1].ToString() : string.Empty;
								}
							}
						}
						else if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.COGNOS)
						{
							// Deserializes the same Cognos XML as the first phase, once for each
							// entry.
							CognosPromptModelCollection prompts1 = XmlHelper.Deserialize<CognosPromptModelCollection>(ret_string);

							// The first prompt whose label is contained in the decoded name is
							// used.
							CognosPromptModel prompt = prompts1.Where(r => HttpUtility.UrlDecode(newNameValuePair.Parameter_Name).ToUpper().Trim().Contains(HttpUtility.UrlDecode(r.Prompt_Label).ToUpper().Trim())).FirstOrDefault();
							if (prompt != null)
							{
								newNameValuePair.Prompt_Data_List = new CognosPromptTypeItemCollection();
								string prompt_value = string.Empty;
								string[] params_xml = new string[1];
								params_xml[0] = "#_#";
								Dictionary<string, bool> temp_list = new Dictionary<string, bool>();
								if (!string.IsNullOrEmpty(newNameValuePair.Parameter_Value))
								{
									string ret_value = string.Empty;
									string[] params_l = new string[2];
									params_l[0] = "(#0#)";
									params_l[1] = "(#1#)";
									// Strips the marker and splits the rest on "#_#". For example,
									// "(#0#)a#_#b#_#" gives "a", "b" and an empty piece, which
									// matches no key.
									string[] parts_s = newNameValuePair.Parameter_Value.Trim().Split(params_l, StringSplitOptions.RemoveEmptyEntries);
									if (parts_s.Count() > 0)
									{
										ret_value = parts_s[0];
									}
									string[] params_xml_values = ret_value.Split(params_xml, StringSplitOptions.None);

									foreach (KeyValuePair<string, bool> item_s in prompt.Prompt_Data_List)
									{
										bool is_selected = false;
										// A listed key is selected when it equals one of those
										// values, ignoring case.
										string check_if_exist = params_xml_values.Where((r) => StringComparer.OrdinalIgnoreCase.Equals(r, item_s.Key)).FirstOrDefault();

										if (!string.IsNullOrEmpty(check_if_exist))
										{
											is_selected = true;
										}

										temp_list.Add(item_s.Key, is_selected);
									}
									// Replaces the prompt's dictionary so that the loop below sees
									// the new flags.
									prompt.Prompt_Data_List = temp_list;
								}
								else
								{
									foreach (KeyValuePair<string, bool> item_s in prompt.Prompt_Data_List)
									{
										bool is_selected = false;
										temp_list.Add(item_s.Key, is_selected);
									}
									prompt.Prompt_Data_List = temp_list;
								}

								foreach (KeyValuePair<string, bool> item_s in prompt.Prompt_Data_List)
								{
									if (item_s.Value == true)
									{
										// Joins the selected keys with "#_#"; the trailing
										// separator is cut below.
										prompt_value = prompt_value + item_s.Key + "#_#";
									}
									newNameValuePair.Prompt_Data_List.Add(new CognosPromptTypeItem(item_s.Key, item_s.Value));
								}

								if (prompt_value.EndsWith("#_#") == true)
								{
									prompt_value = prompt_value.ToString().Substring(0, prompt_value.ToString().Length - 3);
								}

								// As in the REST case, a marked value sets the value type, and
								// prompt_value becomes the text after the marker.
								if ((string.IsNullOrEmpty(newNameValuePair.Parameter_Value)
										|| newNameValuePair.Parameter_Value != prompt_value)
										)
								{
									string[] params_xml_s = new string[2];
									params_xml_s[0] = "(#0#)";
									params_xml_s[1] = "(#1#)";

									if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
									{
										newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
									}
									else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
									{
										newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
									}

									string[] parts_s = newNameValuePair.Parameter_Value.Trim().Split(params_xml_s, StringSplitOptions.RemoveEmptyEntries);
									if (parts_s.Count() > 0)
									{
										prompt_value = parts_s[0];
									}
								}

								// All items share the one selection string.
								foreach (var item_s in newNameValuePair.Prompt_Data_List)
								{
									item_s.Selection = prompt_value;
								}

								if (newNameValuePair.Prompt_Data_List.Count > 0)
								{
									// The first item carries the selection, or a new item holding
									// the text when the prompt lists no values.
									newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
									newNameValuePair.Cognos_Parameter_Value.Selection = prompt_value;
								}
								else
								{
									newNameValuePair.Cognos_Parameter_Value = new CognosPromptTypeItem(prompt_value, false, prompt_value);
									newNameValuePair.Cognos_Parameter_Value.Selection = prompt_value;
								}
							}
							else
							{
								string[] params_xml_s = new string[2];
								params_xml_s[0] = "(#0#)";
								params_xml_s[1] = "(#1#)";

								if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#0#)"))
								{
									newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 0).FirstOrDefault();
								}
								else if (newNameValuePair.Parameter_Value.Trim().StartsWith("(#1#)"))
								{
									newNameValuePair.Selected_Cognos_PromptValueType = newNameValuePair.Cognos_Prompt_Value_Type.Where(r => r.Id == 1).FirstOrDefault();
								}


								// With no matching label, the unmarked text becomes the single
								// selected item.
								string[] parts_s = newNameValuePair.Parameter_Value.Trim().Split(params_xml_s, StringSplitOptions.RemoveEmptyEntries);
								if (parts_s.Count() > 0)
								{
									newNameValuePair.Prompt_Data_List.Add(new CognosPromptTypeItem(parts_s[0], true, parts_s[0]));

									if (newNameValuePair.Prompt_Data_List.Count > 0)
									{
										newNameValuePair.Cognos_Parameter_Value = newNameValuePair.Prompt_Data_List.FirstOrDefault();
										newNameValuePair.Cognos_Parameter_Value.Selection = parts_s[0];
									}
									else
									{
										newNameValuePair.Cognos_Parameter_Value = new CognosPromptTypeItem(parts_s[0], false, parts_s[0]);
										newNameValuePair.Cognos_Parameter_Value.Selection = parts_s[0];
									}
								}
							}

						}
						else if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
						{
							string[] params_xml_values = newNameValuePair.Parameter_Value.Split(new string[] { "#_#" }, StringSplitOptions.None);

							if (params_xml_values.Length >= 1)
							{
								if (params_xml_values[0].ToUpper().Contains("TEXT"))
								{
									newNameValuePair.BIP_Parameter_Type = newNameValuePair.BIP_Parameter_Type_Collection.Where(r => r.Item == BIPPromptType.Text.ToString()).FirstOrDefault();
								}
								if (params_xml_values[0].ToUpper().Contains("DATE"))
								{
									newNameValuePair.BIP_Parameter_Type = newNameValuePair.BIP_Parameter_Type_Collection.Where(r => r.Item == BIPPromptType.Date.ToString()).FirstOrDefault();
								}
								if (params_xml_values[0].ToUpper().Contains("MENU"))
								{
									newNameValuePair.BIP_Parameter_Type = newNameValuePair.BIP_Parameter_Type_Collection.Where(r => r.Item == BIPPromptType.Menu.ToString()).FirstOrDefault();
								}

								if (params_xml_values.Length >= 2)
								{
									newNameValuePair.Parameter_Value = params_xml_values[1].ToString();
								}
							}
						}
						else if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
						{
							// Finds the server prompt whose Id equals the item's
							// Parameter_Display_MS. The parsing here does not set that value.
							MicroPromptModel prompt = micro_prompts_1.Where(r => r.Id == newNameValuePair.Parameter_Display_MS).FirstOrDefault();
							if (prompt != null)
							{
								newNameValuePair.Prompt_Data_List_MS = new MSPromptTypeItemCollection();
								newNameValuePair.Prompt_Data_List_MS_Key = prompt.Id;

								string prompt_value = string.Empty;
								string[] params_xml = new string[1];
								params_xml[0] = ",";
								MSPromptTypeItemCollection temp = new MSPromptTypeItemCollection();
								if (!string.IsNullOrEmpty(newNameValuePair.Parameter_Value))
								{
									string val_check = string.Empty;
									string[] params_l = new string[1];
									params_l[0] = "#_#";

									// Stored values look like "3#_#A,B": the number before "#_#"
									// is the value type and the rest is a comma list.
									string[] parts_s = newNameValuePair.Parameter_Value.Trim().Split(params_l, StringSplitOptions.RemoveEmptyEntries);

									if (parts_s.Count() > 0)
									{
										val_check = parts_s[0];
										// This compares the type number before "#_#" with the
										// type id, so "3#_#A" looks for id 3.
										newNameValuePair.Selected_MS_PromptValueType = newNameValuePair.MS_Prompt_Value_Type.Where(r => ((int)r.Id).ToString() == val_check.Trim()).FirstOrDefault();
									}

									if (parts_s.Count() > 1)
									{
										// The comma list is "A,B" in the example, and it splits
										// into "A" and "B".
										val_check = parts_s[1];
									}
									string[] params_xml_values = val_check.Split(params_xml, StringSplitOptions.None);

									foreach (MSPromptTypeItem item_s in prompt.Prompt_Data_List)
									{
										bool is_selected = false;
										// A listed value is selected when its key equals one of
										// the list entries, ignoring case.
										string check_if_exist = params_xml_values.Where((r) => StringComparer.OrdinalIgnoreCase.Equals(r, item_s.Key)).FirstOrDefault();

										if (!string.IsNullOrEmpty(check_if_exist))
										{
											is_selected = true;
										}

										temp.Add(new MSPromptTypeItem(item_s.Key, item_s.Value, is_selected, item_s.Selection));
									}
									// The prompt's list is replaced by copies that carry the new
									// selection flags.
									prompt.Prompt_Data_List = temp;
								}
								else
								{
									foreach (MSPromptTypeItem item_s in prompt.Prompt_Data_List)
									{
										bool is_selected = false;
										temp.Add(new MSPromptTypeItem(item_s.Key, item_s.Value, is_selected, item_s.Selection));
									}
									prompt.Prompt_Data_List = temp;
								}

								foreach (MSPromptTypeItem item_s in prompt.Prompt_Data_List)
								{
									if (item_s.Selected == true)
									{
										// Joins the display values, not the keys, of the selected
										// items. Keys K1 and K2 with values "North" and "South"
										// give "North,South".
										prompt_value = prompt_value + item_s.Value + ",";
									}
									newNameValuePair.Prompt_Data_List_MS.Add(new MSPromptTypeItem(item_s.Key, item_s.Value, item_s.Selected, item_s.Selection));
								}

								if (prompt_value.EndsWith(",") == true)
								{
									prompt_value = prompt_value.ToString().Substring(0, prompt_value.ToString().Length - 1);
								}

								// The stored value keeps its "3#_#" prefix, so it differs from the
								// joined display values. prompt_value then becomes the stored text
								// after "#_#", such as "A,B".
								if ((string.IsNullOrEmpty(newNameValuePair.Parameter_Value)
										|| newNameValuePair.Parameter_Value != prompt_value)
										)
								{
									string[] params_xml_s = new string[1];
									params_xml_s[0] = "#_#";
									string[] parts_s = newNameValuePair.Parameter_Value.Trim().Split(params_xml_s, StringSplitOptions.RemoveEmptyEntries);

									if (parts_s.Count() > 0)
									{
										string val_check = parts_s[0];
										newNameValuePair.Selected_MS_PromptValueType = newNameValuePair.MS_Prompt_Value_Type.Where(r => ((int)r.Id).ToString() == val_check.Trim()).FirstOrDefault();
									}

									if (parts_s.Count() > 1)
									{
										prompt_value = parts_s[1];
									}

								}

								// Every copied item shares the one selection string.
								foreach (MSPromptTypeItem item_s in newNameValuePair.Prompt_Data_List_MS)
								{
									item_s.Selection = prompt_value;
								}

								// The first item carries the shared selection. If the server
								// listed no values this is null, and the getter then gives an
								// empty item that takes the selection.
								newNameValuePair.MS_Parameter_Value = newNameValuePair.Prompt_Data_List_MS.FirstOrDefault();
								newNameValuePair.MS_Parameter_Value.Selection = prompt_value;
							}
							else
							{
								string[] params_xml_s = new string[1];
								params_xml_s[0] = "#_#";

								string[] parts_s = newNameValuePair.Parameter_Value.Trim().Split(params_xml_s, StringSplitOptions.RemoveEmptyEntries);

								// With no matching prompt, only the type number and the raw text
								// after "#_#" are kept.
								if (parts_s.Count() > 0)
								{
									string val_check = parts_s[0];
									newNameValuePair.Selected_MS_PromptValueType = newNameValuePair.MS_Prompt_Value_Type.Where(r => ((int)r.Id).ToString() == val_check.Trim()).FirstOrDefault();
								}


								if (parts_s.Count() > 1)
								{
									// The whole comma text becomes one selected item, with key and
									// value the same. For example, "3#_#A,B" gives one item "A,B".
									newNameValuePair.Prompt_Data_List_MS.Add(new MSPromptTypeItem(parts_s[1], parts_s[1], true, parts_s[1]));

									newNameValuePair.MS_Parameter_Value = newNameValuePair.Prompt_Data_List_MS.FirstOrDefault();
									newNameValuePair.MS_Parameter_Value.Selection = parts_s[1];
								}
							}

						}

						// Items are added in entry order. An exception in any step ends the loop
						// and keeps the items already added.
						Param_Collection.Add(newNameValuePair);
					}
				}
			}
			catch (Exception exc)
			{
				// Errors are logged and not rethrown; because the method is async void, nothing
				// else would observe them.
				Logger4Net.WriteException(exc);
			}
			finally
			{
				// Runs on every exit, including after a logged exception or a null model.
				Parameters_Collection = null;
			}
		}

	}
}
