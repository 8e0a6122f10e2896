/*
 * Keeps a data-compare test plan's test cases and step navigation in step with application-wide
 * events. The constructor subscribes to the static EventsHandler events and the event aggregator,
 * and each handler first checks that the event concerns this view model's own plan, by Id and
 * sometimes Name or the selected tab. Saved prompt parameters are turned into one parameter string
 * per BI software and stored as the matching test case's source or target parameters. Toolbar
 * commands are passed on to the open test case's step, and run/stop flags and step parameters are
 * tracked for binding. UnInitializeData detaches the EventsHandler handlers that InitializeData
 * attaches.
 */
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Controls;
using Selvivik.Controls.EdgeBrowser;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans;
using Selvivik.TestPlans.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Windows;
using System.Windows.Input;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class SelectPagesViewModel : SelvivikViewModelBase, IViewModel
    {
        private int _columnCount = 2;
        private int _columnCount_PDF = 3;
        private bool _is_PageControl = true;
        /// <summary>
        /// The BI and DB models start as empty instances rather than null.
        /// </summary>
        private BIModel _bIModel_One = new BIModel();
        private BIModel _bIModel_Two = new BIModel();
        private DBModel _dbModel = new DBModel();
        private bool _isRunEnable = true;
        /// <summary>
        /// Starts empty.
        /// </summary>
        private ObservableCollection<string> _formatCollection = new ObservableCollection<string>();

        /// <summary>
        /// MEF composes the view model through this parameterless constructor. Subscription happens
        /// here, so every instance hears the events of every open plan; that is why each handler
        /// filters on the plan's Id.
        /// </summary>
        [ImportingConstructor]
        public SelectPagesViewModel()
        {
            InitializeData();
        }
        #region Event Handling

        /// <summary>
        /// Turns the prompt pages in e.Tag into one parameter string and stores it on the test case
        /// whose TestCaseId equals e.Id, as Source_Parameters or Target_Parameters depending on
        /// e.Is_target. Any failure, including casts of e.Plan or e.Tag, is caught and logged, and
        /// nothing is stored.
        /// </summary>
        void EventsHandler_OnParametersSave(object sender, CommonEventArgs e)
        {
            try
            {
                // Only the view model whose plan raised the save acts on it.
                if (((TestPlan)e.Plan).Id == TestPlan_Details.Id)
                {
                    int model_id = e.Id;
                    if (e.Tag != null)
                    {
                        // The model can be null when no test case has this id; the string is still
                        // built, but it is stored only when a model is found.
                        var model = DataCompareModel_Collection.Where(r => r.TestCaseId == model_id).FirstOrDefault();
                        var Parameters = string.Empty;

                        BIModel biModel = new BIModel();

                        // Source uses a clone of the plan's BIModel, target a clone of BIModelTwo.
                        // The clone's software type picks between the query-string path and the
                        // MicroStrategy XML path.
                        if (!e.Is_target)
                        {
                            biModel = (BIModel)((TestPlan)e.Plan).BIModel.Clone();

                        }
                        else
                        {
                            biModel = (BIModel)((TestPlan)e.Plan).BIModelTwo.Clone();
                        }
                        if (biModel.BI_Type.softwareType != BISoftware.MICROSTRATEGY)
                        {
                            var parameters = e.Tag as ICollectionView;
                            var pages = (ObservableCollection<PageParameters>)parameters.SourceCollection;

                            foreach (PageParameters page in pages)
                            {
                                // The per-page branches below read the software and SDK types from
                                // the plan's BIModel, whichever side is being saved.
                                if (((TestPlan)e.Plan).BIModel.BI_Type.softwareType == BISoftware.TABLEAU ||
                                    ((TestPlan)e.Plan).BIModel.BI_Type.softwareType == BISoftware.POWER_BI)
                                {
                                    // Name and value are URL-encoded, so a space becomes '+'. For
                                    // example, Region "North East" and Year 2020 give
                                    // "Region=North+East&Year=2020&", and the final '&' is removed
                                    // further down.
                                    Parameters += HttpUtility.UrlEncode(page.Parameter_Name) + "=" + HttpUtility.UrlEncode(page.Parameter_Value) + "&";
                                }
                                else if (((TestPlan)e.Plan).BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                {
                                    var value_ParameterName = HttpUtility.UrlEncode(page.Parameter_Name.Trim());
                                    // SAP models over the REST SDK are handled first and skip the
                                    // SAPBOSdk checks through continue.
                                    if ((BIModelType)e.ModelType == BIModelType.SAPBI || (BIModelType)e.ModelType == BIModelType.SAP_Crystalreport || (BIModelType)e.ModelType == BIModelType.SAPBW)
                                    {
                                        if (((TestPlan)e.Plan).BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                                        {
                                            if ((BIModelType)e.ModelType == BIModelType.SAPBI || (BIModelType)e.ModelType == BIModelType.SAPBW)
                                            {
                                                // The parameter type's item text goes directly in
                                                // front of the encoded name, with no separator.
                                                Parameters += page.Parameter_Type.Item.ToString() + value_ParameterName + "=" + HttpUtility.UrlEncode(page.Parameter_Value) + "&";
                                            }
                                            else if ((BIModelType)e.ModelType == BIModelType.SAP_Crystalreport)
                                            {
                                                // Crystal reports pack four parts: the crystal type,
                                                // then " #_# ", then the name, '=', the attribute
                                                // type, " #-# " and the encoded value.
                                                Parameters += page.Parameter_Crystal_Type.Item.ToString() + " #_# " + value_ParameterName + "=" + page.Parameter_Attribute_Type.Item.ToString() + " #-# " + HttpUtility.UrlEncode(page.Parameter_Value) + "&";

                                            }
                                            continue;
                                        }
                                    }

                                    if ((BIModelType)e.ModelType == BIModelType.SAPBI || (BIModelType)e.ModelType == BIModelType.SAPBW)
                                    {
                                        if (((TestPlan)e.Plan).BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.SAPBOSdk)
                                        {
                                            // After this check Parameter_Value equals the prompt's
                                            // Selection. The prefixed value written back below
                                            // never equals Selection, so a repeated save starts
                                            // from Selection again and does not stack prefixes.
                                            if (string.IsNullOrEmpty(page.Parameter_Value) ||
                                            page.Parameter_Value != page.Cognos_Parameter_Value.Selection)
                                            {
                                                page.Parameter_Value = page.Cognos_Parameter_Value.Selection;
                                            }
                                            // The prompt value type's Id is wrapped as "(#Id#)"
                                            // before the encoded value and written back onto the
                                            // page; for example, Id 2 and selection "A B" give
                                            // "(#2#)A+B".
                                            page.Parameter_Value = "(#" + page.Selected_Cognos_PromptValueType.Id + "#)" + HttpUtility.UrlEncode(page.Parameter_Value);
                                            Parameters += value_ParameterName + "=" + page.Parameter_Value + "&";
                                            continue;
                                        }
                                    }
                                    if ((BIModelType)e.ModelType == BIModelType.SAP_Crystalreport)
                                    {
                                        if (((TestPlan)e.Plan).BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.SAPBOSdk)
                                        {
                                            // Same four-part Crystal format as the REST case.
                                            Parameters += page.Parameter_Crystal_Type.Item.ToString() + " #_# " + value_ParameterName + "=" + page.Parameter_Attribute_Type.Item.ToString() + " #-# " + HttpUtility.UrlEncode(page.Parameter_Value) + "&";
                                        }
                                    }

                                }
                                else if (((TestPlan)e.Plan).BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                                {
                                    // Same reset-then-prefix rule as the SAP SDK branch, so the
                                    // page keeps the "(#Id#)value" form after saving.
                                    if (string.IsNullOrEmpty(page.Parameter_Value) ||
                                        page.Parameter_Value != page.Cognos_Parameter_Value.Selection)
                                    {
                                        page.Parameter_Value = page.Cognos_Parameter_Value.Selection;
                                    }
                                    page.Parameter_Value = "(#" + page.Selected_Cognos_PromptValueType.Id + "#)" + HttpUtility.UrlEncode(page.Parameter_Value);
                                    Parameters += HttpUtility.UrlEncode(page.Parameter_Name) + "=" + page.Parameter_Value + "&";
                                }
                                else if (((TestPlan)e.Plan).BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                                {
                                    var name = HttpUtility.UrlEncode(page.Parameter_Name.Trim());
                                    // BI Publisher puts the parameter type before "#_#" and the
                                    // encoded value, all on the right of '='.
                                    Parameters += name + "=" + page.BIP_Parameter_Type.Item.ToString() + "#_#" + HttpUtility.UrlEncode(page.Parameter_Value) + "&";

                                }
                                else if (((TestPlan)e.Plan).BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                                {
                                    Parameters = e.Tag.ToString();
                                }
                            }
                        }
                        else
                        {
                            var parameters = e.Tag as ICollectionView;
                            var pages = (ObservableCollection<PageParameters>)parameters.SourceCollection;
                            // MicroStrategy parameters are not joined by hand: a MicroPrompts
                            // request carrying the plan's connection details and the selected
                            // prompt elements is handed to MicroStrategyServiceContext, which
                            // returns the parameter string.
                            var newObj = new Selvivik.Data.MicroPrompts();
                            newObj.servername = ((TestPlan)e.Plan).BIModel.Bi_namespace;
                            newObj.serverport = ((TestPlan)e.Plan).BIModel.Port.ToString();
                            newObj.projectname = ((TestPlan)e.Plan).BIModel.Project_Id;
                            newObj.username = ((TestPlan)e.Plan).BIModel.UserName;
                            newObj.password = ((TestPlan)e.Plan).BIModel.Password;
                            newObj.authtype = ((int)((TestPlan)e.Plan).BIModel.Selected_MSAuthType.authType).ToString();
                            // isDocument is set to false here, so the else branch runs: the test
                            // case's report CUID goes into reportid and isreport is true.
                            var isDocument = false;
                            if (isDocument)
                            {
                                newObj.isdocument = true;
                                if (!e.Is_target)
                                {
                                    newObj.documentid = model.Source_SAP_REPORT_CUID;
                                }
                                else
                                {
                                    newObj.documentid = model.Target_SAP_REPORT_CUID;
                                }
                                newObj.isreport = false;
                            }
                            else
                            {
                                newObj.isdocument = false;
                                if (!e.Is_target)
                                {
                                    newObj.reportid = model.Source_SAP_REPORT_CUID;
                                }
                                else
                                {
                                    newObj.reportid = model.Target_SAP_REPORT_CUID;
                                }
                                newObj.isreport = true;
                            }
                            // Maps each prompt key (Prompt_Data_List_MS_Key) to the chosen element
                            // key/value pairs; Dictionary.Add throws if two pages share a prompt
                            // key, and the outer catch logs it.
                            Dictionary<string, Dictionary<string, string>> dicEp_List_Selected = new Dictionary<string, Dictionary<string, string>>();
                            foreach (PageParameters page in pages)
                            {
                                if (((TestPlan)e.Plan).BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                                {
                                    var prompt_Type = page.Prompt_Data_List_MS_Key;
                                    Dictionary<string, string> ep_list_Selected = new Dictionary<string, string>();
                                    newObj.prompttypelist.Add(prompt_Type, ((EnumWebPromptType)page.Selected_MS_PromptValueType.Id).ToString());
                                    // Selections are comma separated and empty entries are
                                    // dropped, so "East, West,," gives "East" and " West"; each is
                                    // trimmed before use.
                                    string[] parameterValue = page.MS_Parameter_Value.Selection.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                    foreach (var value in parameterValue)
                                    {
                                        if (((EnumWebPromptType)page.Selected_MS_PromptValueType.Id).ToString() == EnumWebPromptType.EnumWebPrompt_Value.ToString())
                                        {
                                            ep_list_Selected.Add(prompt_Type, value.Trim());
                                        }
                                        else
                                        {
                                            // Element prompts look up the element whose trimmed
                                            // Value matches the trimmed selection; unmatched
                                            // selections are skipped, and a key already present is
                                            // not added twice.
                                            var msType = page.Prompt_Data_List_MS.Where(r => r.Value.Trim() == value.Trim()).FirstOrDefault();
                                            if (msType != null)
                                            {
                                                if (!ep_list_Selected.ContainsKey(msType.Key))
                                                {
                                                    ep_list_Selected.Add(msType.Key, msType.Value);
                                                }
                                            }
                                        }
                                    }
                                    dicEp_List_Selected.Add(prompt_Type, ep_list_Selected);
                                }
                            }
                            newObj.promptelementslist_selected = dicEp_List_Selected;
                            var strTemp = string.Empty;
                            // Whatever the service writes to strTemp through ref is only logged at
                            // debug level.
                            Parameters = MicroStrategyServiceContext.Instance.SetMicroStrategyParametersXML(biModel, newObj, ref strTemp);
                            Logger4Net.Write(LogLevel.Debug, strTemp);

                        }

                        // Only one trailing '&' is removed after trimming, so "a=1&b=2&" becomes
                        // "a=1&b=2".
                        Parameters = Parameters.Trim();
                        if (Parameters.EndsWith("&"))
                        {
                            Parameters = Parameters.Substring(0, Parameters.Length - 1);
                        }
                        if (model != null)
                        {
                            if (!e.Is_target)
                            {
                                model.Source_Parameters = Parameters;
                            }
                            else
                            {
                                model.Target_Parameters = Parameters;
                            }
                            // Marking the test case dirty shows it has unsaved changes.
                            model.IsDirty = true;
                        }
                        // The collection change is raised even when no model matched.
                        OnPropertyChanged(() => DataCompareModel_Collection);
                        // Logs a message looked up by its code from the shared message collection.
                        Logger4Net.Write(LogLevel.Debug, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV344").ToString());

                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Listens to this view model's own notifications; the property name is matched without
        /// regard to case.
        /// </summary>
        void HostViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("CurrentStep_Mapping", StringComparison.InvariantCultureIgnoreCase))
            {
                OnCurrentStepChanged();
            }
        }
        /// <summary>
        /// Whenever the mapping step changes, it takes over the current step's parameters; nothing
        /// happens while either step is null.
        /// </summary>
        void OnCurrentStepChanged()
        {
            if (CurrentStep_Mapping != null && CurrentStep != null)
            {
                CurrentStep_Mapping.Parameters = CurrentStep.Parameters;

            }
        }

        /// <summary>
        /// Receives ProgressBarItem navigation requests from the event aggregator; only
        /// data-compare items that carry parameters are considered.
        /// </summary>
        public void CurrentStepChangeRequest(ProgressBarItem item)
        {
            if (item.TPType == TPType.DataCompare)
            {
                if (item.Parameters != null)
                {
                    // A request whose UniqeKey parameter differs from the current step's belongs
                    // to another open test case and is ignored.
                    var uniqekey = CurrentStep.Parameters.GetParameterStringValue(ConstantNames.UniqeKey);
                    if (!uniqekey.Equals(item.Parameters.GetParameterStringValue(ConstantNames.UniqeKey), StringComparison.InvariantCultureIgnoreCase))
                    {
                        return;
                    }
                    if (CurrentStep_Mapping != null && item.TPType.Equals(TPType.DataCompare))
                    {
                        CurrentStep_Mapping.Parameters = item.Parameters;
                        // The format is upper-cased before comparing, so "data" and "Data" both
                        // pick the data step lists; every other format uses the PDF step list.
                        if (dc_model.DefaultFormat.ToUpper() == "DATA")
                        {
                            // The target step is found by its text equal to NavigateToName,
                            // ignoring case. The data steps are searched first and carry over
                            // Is_ReopenTc; the validation steps are searched next. If neither list
                            // matches, the mapping step stays as it was.
                            ProgressBarItem csm = TestPlanSteps_Mapping.Where(s => s.Text.Equals(item.NavigateToName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                            if (csm != null)
                            {
                                csm.Is_ReopenTc = item.Is_ReopenTc;
                                CurrentStep_Mapping = csm;
                            }
                            else
                            {
                                ProgressBarItem validetyCsm = ValidationsSteps_Mapping.Where(s => s.Text.Equals(item.NavigateToName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                                if (validetyCsm != null)
                                {
                                    CurrentStep_Mapping = validetyCsm;
                                }
                            }
                        }
                        else
                        {
                            ProgressBarItem csm = TestPlanSteps_Mapping_PDF.Where(s => s.Text.Equals(item.NavigateToName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                            if (csm != null)
                            {
                                CurrentStep_Mapping = csm;
                            }
                        }

                    }
                    // The current step receives the request's parameters last, after the mapping
                    // step has been chosen.
                    if (CurrentStep != null)
                    {
                        CurrentStep.Parameters = item.Parameters;
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Raises a change notification so bound controls follow the stop state set by the
        /// enable-stop event.
        /// </summary>
        public bool IsStopEnable
        {
            get
            {
                return _isStopEnable;
            }
            set
            {
                _isStopEnable = value;
                OnPropertyChanged(() => IsStopEnable);
            }
        }
        /// <summary>
        /// Starts true and changes through the enable-run event; raises a change notification for
        /// bindings.
        /// </summary>
        public bool IsRunEnable
        {
            get
            {
                return _isRunEnable;
            }
            set
            {
                _isRunEnable = value;
                OnPropertyChanged(() => IsRunEnable);
            }
        }
        /// <summary>
        /// Attaches every static EventsHandler handler, syncs the mapping step once, then listens
        /// to its own PropertyChanged and subscribes to aggregator navigation requests.
        /// </summary>
        private void InitializeData()
        {
            EventsHandler.OnChanged += new EventHandler<CommonEventArgs>(EventsHandler_OnChanged);
            EventsHandler.OnParametersSave += new EventHandler<CommonEventArgs>(EventsHandler_OnParametersSave);
            EventsHandler.OnTPClosed += new EventHandler<CommonEventArgs>(EventsHandler_OnTPClosed);
            EventsHandler.OnReplaceGridTextChanged += new EventHandler<CommonEventArgs>(EventsHandler_OnReplaceGridTextChanged);
            EventsHandler.OnDuplicateTestCaseEvent += new EventHandler<CommonEventArgs>(EventsHandler_DuplicateTestCaseEvent);
            EventsHandler.OnRefreshParameters += new EventHandler<CommonEventArgs>(EventsHandler_OnRefreshParameters);
            EventsHandler.OnDCTCSave += new EventHandler<CommonEventArgs>(EventsHandler_OnDCTCSave);          
            EventsHandler.OnNavigateTCCommand += new EventHandler<CommonEventArgs>(EventsHandler_OnNavigateTCCommand);
            // Runs before the PropertyChanged handler is attached, so the initial sync is done
            // directly.
            OnCurrentStepChanged();
            this.PropertyChanged += new PropertyChangedEventHandler(HostViewModel_PropertyChanged);
            Selvivik.Common.Events.EventAggManager.Subscribe<ProgressBarItem>(CurrentStepChangeRequest,
                ApplicationEventAggregator.Instance.EventAggregator);


            EventsHandler.OnMenuSelectionChanged += new EventHandler<CommonEventArgs>(EventsHandler_OnMenuSelectionChanged);

            EventsHandler.OnAddTestCase += new EventHandler<CommonEventArgs>(EventsHandler_OnAddTestCase);
            EventsHandler.OnRemoveTestCase += new EventHandler<CommonEventArgs>(EventsHandler_OnRemoveTestCase);
            EventsHandler.OnImportTestCase += new EventHandler<CommonEventArgs>(EventsHandler_OnImportTestCase);
            EventsHandler.OnExportTestCase += new EventHandler<CommonEventArgs>(EventsHandler_OnExportTestCase);
            EventsHandler.OnDCTestCaseEnableRun += new EventHandler<CommonEventArgs>(EventsHandler_OnDCTestCaseEnableRun);
            EventsHandler.OnDCTestCaseEnableStop += new EventHandler<CommonEventArgs>(EventsHandler_OnDCTestCaseEnableStop);
        }
        /// <summary>
        /// A test-case step saves its test case: the step raises it with its plan as sender and the
        /// test case in Data; only the view model of that plan stores it (inserted or updated).
        /// </summary>
        public async void EventsHandler_OnDCTCSave(object sender, CommonEventArgs e)
        {
            // The sender must be this plan, matched by both Id and Name, and Data must be a
            // DataCompareModel; any other event is ignored.
            if (sender is TestPlan plan && plan.Id == TestPlan_Details.Id && plan.Name == TestPlan_Details.Name && e.Data is DataCompareModel model)
            {
                // async void, so a failed save is logged here; the plan stays marked unsaved.
                try
                {
                    await Save(model);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Collects one message per missing required field, each with a leading space; an empty
        /// string means all are present. For example, a File_To_File plan lacking Source_Name and
        /// Target_Path gives " Please Enter Source Name Please Enter Target Path".
        /// </summary>
        private string Validate_Details(DataCompareModel dC_model)
        {
            var result = "";
            if (string.IsNullOrEmpty(dc_model.Source_Name))
            {
                result += " Please Enter Source Name";
            }
            if (string.IsNullOrEmpty(dc_model.Source_Path))
            {
                result += " Please Enter Source Path";
            }

            // File_To_File compares need a target name and path; every other compare type needs a
            // target query instead.
            if (TestPlan_Details.Compare_Type == DataCompareTypes.File_To_File)
            {
                if (string.IsNullOrEmpty(dc_model.Target_Name))
                {
                    result += " Please Enter Target Name";
                }
                if (string.IsNullOrEmpty(dc_model.Target_Path))
                {
                    result += " Please Enter Target Path";
                }
            }
            else
            {
                if (string.IsNullOrEmpty(dc_model.Target_Query))
                {
                    result += " Please Enter Target Query";
                }
            }
            return result;
        }

        /// <summary>
        /// Refreshed prompts are stored as a parameter save is.
        /// </summary>
        private void EventsHandler_OnRefreshParameters(object sender, CommonEventArgs e)
        {
            EventsHandler_OnParametersSave(sender, e);
        }

        /// <summary>
        /// Turns a toolbar command in e.Tag into the matching test-case step event, then publishes
        /// the page state for the toolbar.
        /// </summary>
        private void EventsHandler_OnNavigateTCCommand(object sender, CommonEventArgs e)
        {
            try
            {
                if (e.Data != null && e.Data is TestPlan)
                {
                    var testplan = (TestPlan)e.Data;
                    TabModel selectedTabModel = null;

                    // Besides the Id check, the selected tab's plan name must match, so only the
                    // visible plan's view model handles the command.
                    selectedTabModel = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                    if (testplan.Id == TestPlan_Details.Id && selectedTabModel != null && selectedTabModel.TestPlan.Name == TestPlan_Details.Name)
                    {
                        // A null Tag throws on ToString and is caught by the handler; an unknown
                        // word raises no step event, but the page state below is still published.
                        if (!string.IsNullOrEmpty(e.Tag.ToString()))
                        {
                            var str = e.Tag.ToString();
                            if (str.ToUpper() == "BACK")
                            {
                                // Back and Next share the navigate event and differ only in the
                                // tag text.
                                RaiseTestCaseStepEvent(EventsHandler.RaiseOnDCTestCaseNavigate, "Back");
                            }
                            else if (str.ToUpper() == "BUILDQUERY")
                            {
                                // Query building is requested for the target side.
                                RaiseTestCaseStepEvent(EventsHandler.RaiseOnDCQueryBuilderClick, "target");
                            }
                            else if (str.ToUpper() == "REMAP")
                            {
                                RaiseTestCaseStepEvent(EventsHandler.RaiseOnDCTestCaseMapColumnsClick, "0");
                            }
                            else if (str.ToUpper() == "RUN")
                            {
                                RaiseTestCaseStepEvent(EventsHandler.RaiseOnDCTestCaseRunClick, "RUN");
                            }
                            else if (str.ToUpper() == "STOP")
                            {
                                RaiseTestCaseStepEvent(EventsHandler.RaiseOnDCTestCaseStopClick, "STOP");
                            }
                            else if (str.ToUpper() == "SAVE")
                            {
                                RaiseTestCaseStepEvent(EventsHandler.RaiseOnDCTestCaseSave, "SAVE");
                            }
                            else if (str.ToUpper() == "CLOSE")
                            {
                                RaiseTestCaseStepEvent(EventsHandler.RaiseOnDCTestCaseClose, "CLOSE");
                            }
                            else if (str.ToUpper() == "NEXT")
                            {
                                RaiseTestCaseStepEvent(EventsHandler.RaiseOnDCTestCaseNavigate, "Next");
                            }
                        }


                        // The id of the mapping step is sent as the scroll position; it is 0 when
                        // no mapping step is set.
                        var currentStepId = 0;
                        if (CurrentStep_Mapping != null)
                        {
                            currentStepId = CurrentStep_Mapping.Id;
                        }
                        EventsHandler.RaiseOnPageControlChanged(TestPlan_Details, new CommonEventArgs() { Data = TestPlan_Details, page_control = Is_PageControl, mapping_control = Is_Mapping, Scrolled_item = currentStepId, IsRunEnable = IsRunEnable, IsStopEnable = IsStopEnable, Format = dc_model.DefaultFormat, Plan = dc_model });
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// A toolbar command reaches the open test case's step through the step's own event: the
        /// step acts when the id is its own, the plan (Data) and test case (Plan) are its own.
        /// </summary>
        private void RaiseTestCaseStepEvent(Action<object, CommonEventArgs> raise, string tag)
        {
            // Sends Id 0 when there is no mapping step, and an empty ModelType when there is no
            // open test case.
            raise(TestPlan_Details, new CommonEventArgs { Id = CurrentStep_Mapping != null ? CurrentStep_Mapping.Id : 0, Data = TestPlan_Details, Plan = dc_model, Tag = tag, ModelType = dc_model != null ? dc_model.DefaultFormat : string.Empty });
        }

        /// <summary>
        /// Sets IsStopEnable from the Tag text for this plan only, matched by Id and Name.
        /// bool.TryParse ignores case, so "true" and "True" enable it, while any text it cannot
        /// parse leaves false and disables it.
        /// </summary>
        private void EventsHandler_OnDCTestCaseEnableStop(object sender, CommonEventArgs e)
        {
            try
            {
                var testPlan = (TestPlan)e.Data;
                if (testPlan.Id == TestPlan_Details.Id && testPlan.Name == TestPlan_Details.Name)
                {
                    var isStopEnable = false;
                    Boolean.TryParse(e.Tag.ToString(), out isStopEnable);
                    IsStopEnable = isStopEnable;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Same rule as the stop flag: only this plan's event counts, and Tag text that does not
        /// parse as a bool disables Run.
        /// </summary>
        private void EventsHandler_OnDCTestCaseEnableRun(object sender, CommonEventArgs e)
        {
            try
            {
                var testPlan = (TestPlan)e.Data;
                if (testPlan.Id == TestPlan_Details.Id && testPlan.Name == TestPlan_Details.Name)
                {
                    var isRunEnable = false;
                    Boolean.TryParse(e.Tag.ToString(), out isRunEnable);
                    IsRunEnable = isRunEnable;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Each `-=` uses a new delegate instance; it still removes the handler attached earlier
        /// because delegates compare equal by target and method.
        /// </summary>
        private void UnInitializeData()
        {
            EventsHandler.OnChanged -= new EventHandler<CommonEventArgs>(EventsHandler_OnChanged);
            EventsHandler.OnParametersSave -= new EventHandler<CommonEventArgs>(EventsHandler_OnParametersSave);
            EventsHandler.OnTPClosed -= new EventHandler<CommonEventArgs>(EventsHandler_OnTPClosed);
            EventsHandler.OnReplaceGridTextChanged -= new EventHandler<CommonEventArgs>(EventsHandler_OnReplaceGridTextChanged);
            EventsHandler.OnDCTCSave -= new EventHandler<CommonEventArgs>(EventsHandler_OnDCTCSave);
            EventsHandler.OnRefreshParameters -= new EventHandler<CommonEventArgs>(EventsHandler_OnRefreshParameters);
            EventsHandler.OnMenuSelectionChanged -= new EventHandler<CommonEventArgs>(EventsHandler_OnMenuSelectionChanged);
            EventsHandler.OnAddTestCase -= new EventHandler<CommonEventArgs>(EventsHandler_OnAddTestCase);
            EventsHandler.OnRemoveTestCase -= new EventHandler<CommonEventArgs>(EventsHandler_OnRemoveTestCase);
            EventsHandler.OnImportTestCase -= new EventHandler<CommonEventArgs>(EventsHandler_OnImportTestCase);
            EventsHandler.OnExportTestCase -= new EventHandler<CommonEventArgs>(EventsHandler_OnExportTestCase);
            EventsHandler.OnDCTestCaseEnableRun -= new EventHandler<CommonEventArgs>(EventsHandler_OnDCTestCaseEnableRun);
            EventsHandler.OnDCTestCaseEnableStop -= new EventHandler<CommonEventArgs>(EventsHandler_OnDCTestCaseEnableStop);
            EventsHandler.OnDuplicateTestCaseEvent -= new EventHandler<CommonEventArgs>(EventsHandler_DuplicateTestCaseEvent);
            EventsHandler.OnNavigateTCCommand -= new EventHandler<CommonEventArgs>(EventsHandler_OnNavigateTCCommand);
        }
    }
}
