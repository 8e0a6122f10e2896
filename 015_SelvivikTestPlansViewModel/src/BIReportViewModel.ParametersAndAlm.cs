/*
 * Takes the parameter values a user saves for a report in the open test plan and turns them into
 * one parameter string for the matching ReportModel. For most BI software types the string is
 * built directly from the parameter rows as name=value pairs joined with '&'. For MSMS_Reports it
 * fills a MicroPrompts object and gets the string from MicroStrategyServiceContext instead. The
 * same partial class also exposes the ALM connection list and selection, which read from and write
 * to the TestPlan, and a browse command that fills the plan's ALM run details from a dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using Selvivik.Entities;
using Selvivik.Data;
using Selvivik.Common.Command;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common.Logging;
using Selvivik.Common.Helper;
using Selvivik.Common;
using System.Windows.Controls;
using Selvivik.Common.Events;
using System.IO.Compression;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using System.Collections.ObjectModel;
using Selvivik.CommonControls.Views;
using Selvivik.CommonControls.Model.Report;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Selvivik.CommonControls;
using Selvivik.Common.Data;
using Selvivik.CommonControls.Model;
using System.Data;
using J = Newtonsoft.Json.JsonPropertyAttribute;
using Selvivik.Common.Behaviors;
using Microsoft.Win32;
using Telerik.Windows.Data;
using Selvivik.CommonControls.ViewModel;
using System.ComponentModel;
using System.Web;

namespace Selvivik.TestPlans.ViewModel
{
    using Task = System.Threading.Tasks.Task;

    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Reacts to a parameters-save event only when the event's plan has this view model's plan
        /// Id and the selected tab shows a plan with the same name, so events meant for other open
        /// plans are ignored. Any exception is logged by the catch below and the save is dropped.
        /// </summary>
        private void EventsHandler_OnParametersSave(object sender, CommonEventArgs e)
        {
            try
            {
                // The cast uses 'as', so a payload that is not a TestPlan gives null here, and the
                // Id access below then throws into the catch.
                TestPlan plan = e.Plan as TestPlan;
                // The tab currently selected in the shared tab list; with no selected tab this is
                // null and the check below fails.
                TabModel tab = TreeModelData.Instance.TabsData.Where(r => r.IsSelected == true).FirstOrDefault();
                if (plan.Id == this.TestPlan.Id && tab != null && tab.TestPlan.Name == this.TestPlan.Name)
                {
                    // e.Id is matched against ReportModel.TestCaseId to find the report whose
                    // parameters are being saved.
                    int model_id = e.Id;
                    // e.Tag carries the view over the parameter rows; without it there is nothing
                    // to save.
                    if (e.Tag != null)
                    {
                        // Can be null; the string is still built, but it is stored only when a
                        // model was found.
                        ReportModel model = ReportModelCollection.Where(r => r.TestCaseId == model_id).FirstOrDefault();
                        string Parameters = string.Empty;
                        // MSMS_Reports goes to the else branch, which asks the service for the
                        // string; every other type joins the rows into name=value& text here.
                        if (((TestPlan)e.Plan).BIModel.BI_Type.softwareType != BISoftware.MSMS_Reports)
                        {
                            var source = e.Tag as ICollectionView;
                            // Rows are read from the view's underlying collection, so they keep
                            // their stored order whatever sorting or filtering the view applies.
                            ObservableCollection<Selvivik.Entities.PageParameters> Page_Parameters = source.SourceCollection as ObservableCollection<Selvivik.Entities.PageParameters>;
                            foreach (var parameters in Page_Parameters)
                            {
                                // Name and value are both URL-encoded, so a name "Region" with
                                // value "North East" adds "Region=North+East&".
                                if (((TestPlan)e.Plan).BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.BUSINESS_OBJECTS || ((TestPlan)e.Plan).BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.MSPRS_Reports)
                                {
                                    Parameters += HttpUtility.UrlEncode(parameters.Parameter_Name) + "=" + HttpUtility.UrlEncode(parameters.Parameter_Value) + "&";
                                }
                                else if (((TestPlan)e.Plan).BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.BUSINESS_OBJECTS)
                                {
                                    String Name = HttpUtility.UrlEncode(parameters.Parameter_Name.Trim());
                                    if (((BIModelType)e.ModelType == BIModelType.Run || (BIModelType)e.ModelType == BIModelType.CRFromLegacy_Run || (BIModelType)e.ModelType == BIModelType.Benchmark) && (((TestPlan)e.Plan).BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.JavaAddIn))
                                    {
                                        if ((BIModelType)e.ModelType == BIModelType.Run || (BIModelType)e.ModelType == BIModelType.CRFromLegacy_Run)
                                        { 
                                            Parameters += parameters.Parameter_Type.Item.ToString() + Name + "=" + HttpUtility.UrlEncode(parameters.Parameter_Value) + "&"; 
                                        }
                                        else if ((BIModelType)e.ModelType == BIModelType.Benchmark)
                                        {
                                            Parameters += parameters.Parameter_Crystal_Type.Item.ToString() + " #_# " + Name + "=" + parameters.Parameter_Attribute_Type.Item.ToString() + " #-# " + HttpUtility.UrlEncode(parameters.Parameter_Value).ToString() + "&";
                                        } 
                                    }else if(((BIModelType)e.ModelType == BIModelType.Run || (BIModelType)e.ModelType == BIModelType.CRFromLegacy_Run || (BIModelType)e.ModelType == BIModelType.Benchmark) && (((TestPlan)e.Plan).BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.DOTNET) ) 
                                    {
                                        if ((BIModelType)e.ModelType == BIModelType.Run || (BIModelType)e.ModelType == BIModelType.CRFromLegacy_Run)
                                        {
                                            if (string.IsNullOrEmpty(parameters.Parameter_Value) || parameters.Parameter_Value != parameters.Cognos_Parameter_Value.Selection)
                                                parameters.Parameter_Value = parameters.Cognos_Parameter_Value.Selection;
                                            parameters.Parameter_Value = "(#" + parameters.Selected_Cognos_PromptValueType.Id + "#)" + HttpUtility.UrlEncode(parameters.Parameter_Value);
                                            Parameters += Name + "=" + parameters.Parameter_Value + "&";
                                        }
                                        else if((BIModelType)e.ModelType == BIModelType.Benchmark)
                                        {
                                            Parameters += parameters.Parameter_Crystal_Type.Item.ToString() + " #_# " + Name + "=" + parameters.Parameter_Attribute_Type.Item.ToString() + " #-# " + HttpUtility.UrlEncode(parameters.Parameter_Value).ToString() + "&";
                                        }
                                        
                                    }

                                }
                                else if (((TestPlan)e.Plan).BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.COGNOS)
                                {
                                    // The prompt selection takes precedence: an empty value, or
                                    // one that differs from the selection, is replaced by the
                                    // selection.
                                    if (string.IsNullOrEmpty(parameters.Parameter_Value) || parameters.Parameter_Value != parameters.Cognos_Parameter_Value.Selection)
                                        parameters.Parameter_Value = parameters.Cognos_Parameter_Value.Selection;

                                    // This rewrites the row's own Parameter_Value. For example, a
                                    // prompt value type Id of 2 and a selection of "A B" become
                                    // "(#2#)A+B".
                                    parameters.Parameter_Value = "(#" + parameters.Selected_Cognos_PromptValueType.Id + "#)" + HttpUtility.UrlEncode(parameters.Parameter_Value);

                                    Parameters += HttpUtility.UrlEncode(parameters.Parameter_Name) + "=" + parameters.Parameter_Value + "&";
                                }
                                else if (((TestPlan)e.Plan).BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.MSPRS_Reports)
                                {
                                    Parameters += HttpUtility.UrlEncode(parameters.Parameter_Name) + "=" + HttpUtility.UrlEncode(parameters.Parameter_Value) + "&";
                                }
                                else if (((TestPlan)e.Plan).BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.WebPageBI)
                                {
                                    // The name is trimmed before it is encoded. The value is sent
                                    // as the parameter type item, then "#_#", then the encoded
                                    // value, for example "Id=<type>#_#42&".
                                    String Name = HttpUtility.UrlEncode(parameters.Parameter_Name.Trim());
                                    Parameters += Name +
                                        "=" + parameters.BIP_Parameter_Type.Item.ToString()+ "#_#" + HttpUtility.UrlEncode(parameters.Parameter_Value) + "&";
                                }
                                else if (((TestPlan)e.Plan).BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.MSMS_Reports)
                                {
                                    Parameters = e.Tag.ToString();
                                }
                            }
                        }
                        else
                        {
                            // Server, port, project, credentials and auth type come from the
                            // plan's BIModel, so the service can resolve the prompts against that
                            // server.
                            var source = e.Tag as ICollectionView;
                            ObservableCollection<Selvivik.Entities.PageParameters> Page_Parameters = source.SourceCollection as ObservableCollection<Selvivik.Entities.PageParameters>;
                            var prompts = new MicroPrompts();
                            prompts.servername = ((TestPlan)e.Plan).BIModel.Bi_namespace;
                            // Appending "" converts the port to a string.
                            prompts.serverport = ((TestPlan)e.Plan).BIModel.Port + "";
                            prompts.projectname = ((TestPlan)e.Plan).BIModel.Project_Id;
                            prompts.username = ((TestPlan)e.Plan).BIModel.UserName;
                            prompts.password = ((TestPlan)e.Plan).BIModel.Password;
                            // The auth type enum is sent as its numeric value in text, not as its
                            // name.
                            prompts.authtype = (((int)((TestPlan)e.Plan).BIModel.Selected_MSAuthType.authType)).ToString();
                            Boolean isdocument = false;
                            if (isdocument)
                            {
                                prompts.isdocument = true;
                                prompts.documentid = model.sap_Report_CUID;
                                prompts.isreport = false;
                            }
                            else
                            {
                                prompts.isdocument = false;
                                prompts.reportid = model.sap_Report_CUID;
                                prompts.isreport = true;
                            }
                            // Maps each prompt key to the elements chosen for it, stored as
                            // element key to element value.
                            Dictionary<string, Dictionary<string, string>> promptelementslist_selected = new Dictionary<string, Dictionary<string, string>>();
                            foreach (var parameter in Page_Parameters)
                            {
                                string dd = parameter.Selected_MS_PromptValueType.Id + "#_#" + parameter.MS_Parameter_Value.Selection;
                                if (((TestPlan)e.Plan).BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.MSMS_Reports)
                                {
                                    // This key is used in both prompttypelist and the element map.
                                    // Dictionary.Add throws ArgumentException if two rows share a
                                    // key, and that exception ends the save in the outer catch.
                                    string key = parameter.Prompt_Data_List_MS_Key;
                                    Dictionary<string, string> promptelements = new Dictionary<string, string>();
                                    prompts.prompttypelist.Add(key, ((Selvivik.Entities.EnumWebPromptType)parameter.Selected_MS_PromptValueType.Id).ToString());
                                    // The selection is split on commas and empty pieces are
                                    // dropped, so "a, b,,c" yields "a", " b" and "c". Each piece
                                    // is trimmed before it is used.
                                    String[] value_items = parameter.MS_Parameter_Value.Selection.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                    foreach (String value_item in value_items)
                                    {
                                        // The check compares enum names. A STRING prompt stores
                                        // the typed text under the prompt's own key instead of
                                        // looking it up in the element list.
                                        if (((Selvivik.Entities.EnumWebPromptType)parameter.Selected_MS_PromptValueType.Id).ToString() == ((Selvivik.Entities.EnumWebPromptType)EnumWebPromptType.STRING).ToString())
                                        {
                                            promptelements.Add(key, value_item.Trim());
                                        }
                                        else
                                        {
                                            // Other prompt types look up the list item whose
                                            // trimmed Value equals the piece. Pieces with no match
                                            // are skipped, and the ContainsKey check keeps a value
                                            // repeated in the selection, as in "X,X", from being
                                            // added twice.
                                            MSPromptTypeItem selected = parameter.Prompt_Data_List_MS.Where(r => r.Value.Trim() == value_item.Trim()).FirstOrDefault();
                                            if (selected != null)
                                            {
                                                if (!promptelements.ContainsKey(selected.Key))
                                                {
                                                    promptelements.Add(selected.Key, selected.Value);
                                                }
                                            }
                                        }
                                    }
                                    promptelementslist_selected.Add(key, promptelements);
                                }
                            }
                            prompts.promptelementslist_selected = promptelementslist_selected;
                            string requestdetails = string.Empty;
                            // The service returns the parameter string and fills requestdetails
                            // through ref; that text is written to the debug log.
                            Parameters = MicroStrategyServiceContext.Instance.SetMicroStrategyParametersXML(model.BIModel, prompts, ref requestdetails);
                            Logger4Net.Write(LogLevel.Debug, requestdetails);
                        }
                        // Trims the string and removes one trailing '&', so "a=1&b=2&" becomes
                        // "a=1&b=2". An empty string stays empty.
                        Parameters = Parameters.Trim();
                        if (Parameters.EndsWith("&"))
                        {
                            Parameters = Parameters.Substring(0, Parameters.Length - 1);
                        }
                        if (model != null)
                        {
                            // The new string replaces the model's parameters, and IsDirty marks
                            // the model as changed.
                            model.Parameters = Parameters;
                            model.IsDirty = true;
                        }

                        // The change notification for ReportModelCollection goes through
                        // ApplicationDispatcher, so bindings refresh on the dispatcher's thread.
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            OnPropertyChanged(() => ReportModelCollection);
                        });
                        // Writes a debug message looked up by its code in the shared message
                        // collection.
                        Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV344").ToString());
                    }

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Holds the hosted browser view and raises a change notification whenever it is replaced.
        /// </summary>
        public UserControl BrowserControl
        {
            get
            {
                return _browserControl;
            }
            set
            {
                _browserControl = value;
                OnPropertyChanged(() => BrowserControl);
            }
        }

        /// <summary>
        /// Passes the command parameter to SelectStep as a string; a parameter that is not a string
        /// arrives as null.
        /// </summary>
        private void TestPlanStepAction(object item)
        {
            var selecting = SelectStep(item as string);
        }

        #region Check Parameter Changes


        #endregion








        #region ALM Connection Parameters
        /// <summary>
        /// Every read also sets SelectedALMConnection: the first shared connection when the plan's
        /// ALM_Con_Id is 0, otherwise the one with that Id, or null if none matches. With no shared
        /// connections it returns a new empty collection and leaves the selection as it was.
        /// </summary>
        public AlmConnectionModelCollection ALM_Connections
        {
            get
            {
                if (TreeModelData.Instance.AlmConnectionCollection.Count > 0)
                {
                    // The setter writes a non-null selection back to the plan, so with connection
                    // Ids 5 and 7 and ALM_Con_Id 0, one read sets ALM_Con_Id to 5.
                    if (TestPlan.ALM_Con_Id == 0)
                        SelectedALMConnection = TreeModelData.Instance.AlmConnectionCollection.FirstOrDefault();
                    else
                        SelectedALMConnection = TreeModelData.Instance.AlmConnectionCollection.Where(p => p.Id == TestPlan.ALM_Con_Id).FirstOrDefault();
                    return TreeModelData.Instance.AlmConnectionCollection;
                }
                return new AlmConnectionModelCollection();
            }
        }

        /// <summary>
        /// Reading ALM_Connections here also runs its selection step. The result is Visible when at
        /// least one connection exists and Collapsed otherwise.
        /// </summary>
        public Visibility AlmConnection_Visibility
        {
            get
            {
                if (ALM_Connections != null && ALM_Connections.Count() > 0)
                {
                    _almConnection_Visibilty = Visibility.Visible;
                }
                else
                {
                    _almConnection_Visibilty = Visibility.Collapsed;
                }
                return _almConnection_Visibilty;
            }
        }

        /// <summary>
        /// A non-null value copies its Id into TestPlan.ALM_Con_Id; null clears the selection but
        /// leaves the plan's Id unchanged.
        /// </summary>
        public ALMConnectionModel SelectedALMConnection
        {
            get
            {
                return _SelectedALMConnection;
            }
            set
            {
                _SelectedALMConnection = value;
                if (value != null)
                    TestPlan.ALM_Con_Id = _SelectedALMConnection.Id;
                OnPropertyChanged(() => SelectedALMConnection);
            }
        }

        /// <summary>
        /// Created on first read and reused on later reads.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand BrowseCommand
        {
            get
            {
                if (_browseCommand == null)
                    _browseCommand = new Selvivik.Common.Command.DelegateCommand(BrowseCommandAction);
                return _browseCommand;
            }
        }

        /// <summary>
        /// Shows the busy indicator, then opens the ALM dialog for the selected connection, if any,
        /// as a modal window centered on the main window. The finally block clears the indicator
        /// whether the dialog succeeds or fails.
        /// </summary>
        private void BrowseCommandAction()
        {

            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                if (SelectedALMConnection != null)
                {
                    AlmConnectionDialog dialog = new AlmConnectionDialog(SelectedALMConnection);
                    dialog.Owner = Application.Current.MainWindow;
                    dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                    // The plan's run info, connection Id and test plan path are updated only when
                    // the dialog returns true.
                    if ((bool)dialog.ShowDialog())
                    {
                        TestPlan.ALM_Run_Info = dialog.SelectedTestcaseRun.ToString();
                        TestPlan.ALM_Con_Id = SelectedALMConnection.Id;
                        TestPlan.ALM_Test_Plan_Path = dialog.Full_TestCase_Path;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and the user sees a modal alert with the message stored
                // under this code.
                Logger4Net.WriteException(ex);
                RadWindow.Alert(new DialogParameters
                {
                    Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV401").ToString() },
                    Header = "ERROR",
                    Owner = Application.Current.MainWindow
                });
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }





        /// <summary>
        /// The getter depends only on the selected run history: Visible when it has an ALM message,
        /// Collapsed otherwise. The setter's stored value is never read back and serves only to
        /// raise the change notification so bindings read the getter again.
        /// </summary>
        public Visibility ALMVisibilty
        {
            get
            {
                if (SelectedRunHistory == null || string.IsNullOrEmpty(SelectedRunHistory.ALM_Message))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
            set
            {
                _ALMVisibilty = value;
                OnPropertyChanged(() => ALMVisibilty);
            }
        }

        #endregion

        #region Run Statistics Screen

        #endregion

        #region  ReportsView
        #endregion
    }
}
