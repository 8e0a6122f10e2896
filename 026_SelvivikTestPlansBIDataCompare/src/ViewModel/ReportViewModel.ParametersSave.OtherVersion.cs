/*
 * When a parameters editor saves for this view model's plan, the edited PageParameters rows are
 * turned into one parameter string and stored as the source or target parameters of
 * DataCompare_Model, chosen by e.Is_target. For plans of other BI types the rows become
 * URL-encoded name=value pairs joined by '&', with Cognos and BI Publisher values carrying a type
 * marker. For MicroStrategy the rows become prompt selections, which are sent with the plan's
 * connection details to the MicroStrategy service, and the string it returns is stored. Either way
 * the model is then flagged dirty and its change is raised so bindings refresh.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Controls.EdgeBrowser.Views;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Controls;
using Telerik.Windows.Documents.Fixed;
using Telerik.Windows.Documents.Fixed.FormatProviders;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Source_Parameters and Target_Parameters are assigned only after the whole string is
        /// built. An exception logged by the catch below therefore leaves them as they were, though
        /// Cognos rows already processed keep their rewritten values.
        /// </summary>
        private void EventsHandler_OnParametersSave(object sender, CommonEventArgs e)
        {
            try
            {
                string reportid = string.Empty;
                BIModel model = null;
                // Events raised for another plan are ignored, and a null Tag, meaning no parameter
                // collection, does nothing at all.
                if (e.Plan.Id == Test_Plan.Id)
                {
                    if (e.Tag != null)
                    {
                        // Is_target picks the side: false takes the first connection and the
                        // source report id, true takes the second and the target one. reportid is
                        // read only by the MicroStrategy branch.
                        if (!e.Is_target)
                        {
                            model = DataCompare_Model.BICONN_ID_ONE;
                            BIModelType ModelType_for_sourcemodel = DataCompare_Model.Source_ModelType;
                            reportid = DataCompare_Model.Source_SAP_REPORT_CUID;
                        }
                        else
                        {
                            model = DataCompare_Model.BICONN_ID_TWO;
                            BIModelType ModelType_for_targetmodel = DataCompare_Model.Target_ModelType;
                            reportid = DataCompare_Model.Target_SAP_REPORT_CUID;
                        }
                        string param_collectionvalue = string.Empty;
                        // The branch follows the software type of the event's plan, not the type
                        // of the chosen side's connection.
                        if (e.Plan.BIModel.BI_Type.softwareType != BISoftware.MICROSTRATEGY)
                        {
                            // Tag must be an ICollectionView over an
                            // ObservableCollection<PageParameters>; anything else throws
                            // InvalidCastException, which the catch logs.
                            var coll = (ICollectionView)e.Tag;
                            var collparam_collectionvalue = (ObservableCollection<PageParameters>)coll.SourceCollection;
                            foreach (PageParameters row in collparam_collectionvalue)
                            {
                                // Business Objects rows become encoded pairs. For example, name
                                // "Sales Region" with value "North & South" appends
                                // "Sales+Region=North+%26+South&".
                                if (e.Plan.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS || e.Plan.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                {
                                    param_collectionvalue += HttpUtility.UrlEncode(row.Parameter_Name) +
                                                             "=" +
                                                             HttpUtility.UrlEncode(row.Parameter_Value) + "&";
                                }
                                else if (e.Plan.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                {
                                    var param_name = HttpUtility.UrlEncode(row.Parameter_Name.Trim());
                                    if (e.ModelType == BIModelType.WebI || e.ModelType == BIModelType.CrystalReport || e.ModelType == BIModelType.SapDashboard)
                                    {
                                        if (e.Plan.BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.SDK_Java)
                                        {
                                            if (e.ModelType == BIModelType.WebI || e.ModelType == BIModelType.CrystalReport)
                                            {
                                                param_collectionvalue += row.Parameter_Type.Item.ToString() + param_name + "=" +
                                                                  HttpUtility.UrlEncode(row.Parameter_Value) + "&";
                                            }
                                            else if (e.ModelType == BIModelType.SapDashboard)
                                            {
                                                param_collectionvalue += row.Parameter_Crystal_Type.Item.ToString() + " #_# " + param_name + "=" + row.Parameter_Attribute_Type.Item.ToString() + " #-# " + HttpUtility.UrlEncode(row.Parameter_Value) + "&";
                                            }
                                            continue;
                                        }
                                    }
                                    if (e.ModelType == BIModelType.WebI || e.ModelType == BIModelType.CrystalReport)
                                    {
                                        if (e.Plan.BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.DOTNET)
                                        {
                                            if (string.IsNullOrEmpty(row.Parameter_Value) || row.Parameter_Value != row.Cognos_Parameter_Value.Selection)
                                            {
                                                row.Parameter_Value = row.Cognos_Parameter_Value.Selection;
                                            }
                                            row.Parameter_Value = "(#" + row.Selected_Cognos_PromptValueType.Id + "#)" + HttpUtility.UrlEncode(row.Parameter_Value);
                                            param_collectionvalue += param_name + "=" + row.Parameter_Value + "&";
                                            continue;
                                        }
                                    }
                                    if (e.ModelType == BIModelType.SapDashboard)
                                    {
                                        if (e.Plan.BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.DOTNET)
                                        {
                                            param_collectionvalue += row.Parameter_Crystal_Type.Item.ToString() + " #_# " + param_name + "=" + row.Parameter_Attribute_Type.Item.ToString() + " #-# " + HttpUtility.UrlEncode(row.Parameter_Value) + "&";
                                        }
                                    }
                                }
                                else if (e.Plan.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                                {
                                    // Parameter_Value is reset to the current Cognos selection
                                    // whenever it differs, which includes a value already prefixed
                                    // by an earlier save. This keeps the prefix from being applied
                                    // twice.
                                    if (string.IsNullOrEmpty(row.Parameter_Value) || row.Parameter_Value != row.Cognos_Parameter_Value.Selection)
                                    {
                                        row.Parameter_Value = row.Cognos_Parameter_Value.Selection;
                                    }
                                    // The row's own Parameter_Value is overwritten with the
                                    // prefixed, encoded form. For example, Selection "2020" with
                                    // prompt type Id 1 becomes "(#1#)2020", and name "Year"
                                    // appends "Year=(#1#)2020&".
                                    row.Parameter_Value = "(#" + row.Selected_Cognos_PromptValueType.Id + "#)" + HttpUtility.UrlEncode(row.Parameter_Value);
                                    param_collectionvalue += HttpUtility.UrlEncode(row.Parameter_Name) + "=" + row.Parameter_Value + "&";
                                }
                                else if (e.Plan.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                {
                                    param_collectionvalue += HttpUtility.UrlEncode(row.Parameter_Name) +
                                                             "=" +
                                                             HttpUtility.UrlEncode(row.Parameter_Value) + "&";
                                }
                                else if (e.Plan.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                                {
                                    // The BI Publisher name is trimmed before encoding, and the
                                    // parameter type sits between '=' and the "#_#" marker. For
                                    // example, " Region " appends "Region=<type>#_#North&".
                                    var param_name = HttpUtility.UrlEncode(row.Parameter_Name.Trim());
                                    param_collectionvalue += param_name + "=" + row.BIP_Parameter_Type.Item.ToString() + "#_#" + HttpUtility.UrlEncode(row.Parameter_Value) + "&";
                                }
                                else if (e.Plan.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                                {
                                    param_collectionvalue = e.Tag.ToString();
                                }
                            }
                        }
                        else
                        {
                            // The MicroStrategy request carries the plan's server, port, project,
                            // credentials and the chosen side's report id, and is sent as a report
                            // rather than a document.
                            var coll = (ICollectionView)e.Tag;
                            var collparam_collectionvalue = (ObservableCollection<PageParameters>)coll.SourceCollection;
                            MicroPrompts MicroPrompts = new MicroPrompts();
                            MicroPrompts.servername = e.Plan.BIModel.Bi_namespace;
                            MicroPrompts.serverport = e.Plan.BIModel.Port.ToString();
                            MicroPrompts.projectname = e.Plan.BIModel.Project_Id;
                            MicroPrompts.username = e.Plan.BIModel.UserName;
                            MicroPrompts.password = e.Plan.BIModel.Password;
                            // The authentication type is sent as the enum's numeric value in text
                            // form.
                            MicroPrompts.authtype = ((int)e.Plan.BIModel.Selected_MSAuthType.authType).ToString();
                            MicroPrompts.isdocument = false;
                            MicroPrompts.reportid = reportid;
                            MicroPrompts.isreport = true;
                            // Each prompt key maps to its selected elements, keyed by element key
                            // with the element value.
                            Dictionary<string, Dictionary<string, string>> promptelementslist_selected = new Dictionary<string, Dictionary<string, string>>();
                            foreach (PageParameters row in collparam_collectionvalue)
                            {
                                if (e.Plan.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                                {
                                    var name1 = row.Prompt_Data_List_MS_Key;
                                    Dictionary<string, string> dynamic = new Dictionary<string, string>();
                                    MicroPrompts.prompttypelist.Add(name1, ((EnumWebPromptType)row.Selected_MS_PromptValueType.Id).ToString());
                                    // The selection is split on commas with empty pieces dropped,
                                    // so "A, B,," yields "A" and " B", which are trimmed when
                                    // compared below.
                                    string[] rowvalue = row.MS_Parameter_Value.Selection.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                    foreach (string row_value in rowvalue)
                                    {
                                        // For a constant prompt the typed value itself is stored
                                        // under the prompt's key, because there is no element list
                                        // to look it up in.
                                        if (((EnumWebPromptType)row.Selected_MS_PromptValueType.Id).ToString() == EnumWebPromptType.WebPromptTypeConstant.ToString())
                                        {
                                            dynamic.Add(name1, row_value.Trim());
                                        }
                                        else
                                        {
                                            // Other prompt values are matched by trimmed text
                                            // against the prompt's element list, and the first
                                            // match is taken. Values with no match are skipped,
                                            // and an element selected twice is stored once.
                                            var valueView = row.Prompt_Data_List_MS.Where(r => r.Value.Trim() == row_value.Trim()).FirstOrDefault();
                                            if (valueView != null)
                                            {
                                                if (!dynamic.ContainsKey(valueView.Key))
                                                {
                                                    dynamic.Add(valueView.Key, valueView.Value);
                                                }
                                            }
                                        }
                                    }
                                    // A second row with the same prompt key throws
                                    // ArgumentException here, which the catch logs, so nothing is
                                    // stored.
                                    promptelementslist_selected.Add(name1, dynamic);
                                }
                            }
                            MicroPrompts.promptelementslist_selected = promptelementslist_selected;
                            string Output = string.Empty;
                            // The service fills Output through ref, and Output is only logged. The
                            // returned string becomes the stored parameters.
                            param_collectionvalue = MicroStrategyServiceContext.Instance.SetMicroStrategyParametersXML(model, MicroPrompts, ref Output);
                            Logger4Net.Write(LogLevel.Debug, Output);
                        }
                        // Surrounding spaces and the single trailing '&' are removed, so
                        // "A=1&B=2&" becomes "A=1&B=2". An empty collection stores an empty
                        // string, and EndsWith guarantees Substring has at least one character to
                        // drop.
                        param_collectionvalue = param_collectionvalue.Trim();
                        if (param_collectionvalue.EndsWith("&"))
                        {
                            param_collectionvalue = param_collectionvalue.Substring(0, param_collectionvalue.Length - 1);
                        }

                        // When the chosen side has no connection, nothing is stored, yet the model
                        // is still marked dirty and its change raised.
                        if (model != null)
                        {
                            if (!e.Is_target)
                            {
                                DataCompare_Model.Source_Parameters = param_collectionvalue;
                            }
                            else
                            {
                                DataCompare_Model.Target_Parameters = param_collectionvalue;
                            }
                        }
                        // SaveTestCases clears this flag again after updating an existing test
                        // case.
                        DataCompare_Model.IsDirty = true;
                        this.OnPropertyChanged(() => DataCompare_Model);
                        Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV344").ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the user gets no message and the event source sees
                // no failure.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
