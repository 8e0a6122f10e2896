/*
 * Handles the plan's verify and parameter-editing commands and keeps its parameter lists in step
 * with the selected tab. VerifyCommand and EditParameters build their command on first read and
 * reuse it afterwards, and the parameter dialog is shown modally while the busy indicator is on. A
 * parameter refresh for this plan copies prompt data from the selected tab's BI items into that
 * tab's parameter rows, choosing what to copy by each item's page type, then rebuilds the
 * parameter views. Adding dashboards loads them through the plan's prompt helper, reloads
 * parameters and run history, raises change notices for the bound properties and trims the BI
 * model's parameters against the common parameter templates.
 */
using Selvivik.CommonControls.Model.Stress;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Lib;
using Selvivik.Lib.PromptSelection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;
using PageParameters = Selvivik.Entities.PageParameters;
using Selvivik.Data;
using System.Windows.Media;
using Selvivik.Common.Helper;
using Telerik.Windows.Controls;
using Selvivik.Common.Behaviors;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Media.TextFormatting;
using Telerik.Charting;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls.GridView;
using System.Web;
using System.Data;
using Selvivik.CommonControls.Views.Stress;
using Telerik.Windows.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        public Selvivik.Common.Command.DelegateCommand VerifyCommand
        {
            get
            {
                if (_VerifyCommand == null)
                {
                    _VerifyCommand = new Selvivik.Common.Command.DelegateCommand(VerifyAction);
                }
                return _VerifyCommand;
            }
        }

        private async void VerifyAction()
        {
            // Stress plans verify the monitor collection and wait for it to finish; any other plan
            // type calls VerifyStress without awaiting a result.
            if (TestPlan.Test_Type.Type == StressTestingType.Stress)
                await Base_Service_Helper.Instance.Base_Service_Instance.VerifyLoad(MonitorCollection);
            else
                Base_Service_Helper.Instance.Base_Service_Instance.VerifyStress();
        }

        public DelegateCommand<Object> EditParameters
        {
            get
            {
                if (_EditParameters == null)
                {
                    _EditParameters = new DelegateCommand<object>(EditParametersAction);
                }
                return _EditParameters;
            }
        }

        private async void EditParametersAction(object item)
        {
            // Only a Button source is handled, because its DataContext carries the PageParameters
            // row to edit; a null or other item does nothing and never turns the busy indicator
            // on.
            if (item != null && item is System.Windows.Controls.Button)

            {
                try
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading list of values...");
                    System.Windows.Controls.Button btn = item as System.Windows.Controls.Button;
                    PageParameters param = btn.DataContext as PageParameters;
                    if (param != null)
                    {
                        var promptselection = new PromptSelectionViewModel(this.TestPlan.BIModel, TestPlan, param, ConfigSharedData.Instance.ConfigSettings, eApplication.QualityStudio);
                        // The prompt view-model must finish Initalize, which loads the list of
                        // values, before the window is built from it.
                        await promptselection.Initalize();
                        var window = PromptSelectionHelper.GetPromptWindow(promptselection);
                        var result = window.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                finally
                {
                    // The busy indicator is cleared whether the dialog loaded, was closed or
                    // threw.
                    Is_BusyModel.SetBusyIndicator(false);
                }
            }
        }

        private async void EventsHandler_OnRefreshParameters(object sender, CommonEventArgs e)
        {
            try
            {
                // e.Plan is cast directly, so a plan of another type throws here and the catch
                // logs it.
                TestPlan model = (TestPlan)e.Plan;
                TabModel SelectTabModel = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                // Every open plan receives this event; only the plan whose Id matches and whose
                // tab is selected (compared by plan name) acts on it.
                if (model.Id == TestPlan.Id)
                {
                    if (SelectTabModel != null && SelectTabModel.TestPlan.Name == TestPlan.Name)
                    {
                    int row = SelectTabModel.SelectedRow;
                    Collection<BIModel_TreeModel> itemcollection = SelectTabModel.BIItems;
                    var CommonParameters = SelectTabModel.CommonParameters;
                    SelectTabModel.BIModel.Has_UnsavedData = true;

                    // The tab's rows are rebuilt from the BI section of its BI model with the
                    // common parameters, and each row is then matched by name to one of the tab's
                    // BI items.
                    SelectTabModel.Parameters_Collection = TestPlan.GetParametersBISection(SelectTabModel.BIModel, Common_parameter);
                        foreach (var r in SelectTabModel.Parameters_Collection)
                        {
                            SelectTabModel.BIModel.Has_UnsavedData = true;


                            // A row with no BI item of the same name keeps the values
                            // GetParametersBISection gave it.
                            var item = itemcollection.FirstOrDefault(m =>  m.ItemName == r.Parameter_Name);
                            if (item != null)
                            {
                                OnPropertyChanged("RefreshParameterlist");
                                // Any '#' in PagePath is removed before the switch, so '#webi' and
                                // 'webi' both take the webi case; a null path or an unlisted type
                                // copies nothing. For example, 'ms' stores the item's list in the
                                // MS fields, keyed by the item's PageName.
                                var pagetype = item.PagePath != null ? item.PagePath.Replace("#", "") : item.PagePath;
                            switch (pagetype)
                            {
                                case "webi":
                                    r.Prompt_Data_List = item.Parameter_List;
                                    r.Selected_Cognos_PromptValueType = item.PromptValueType;
                                    r.Cognos_Parameter_Value = item.Cognos_Parameter_Value;
                                    break;
                                case "crystal":
                                    r.Parameter_Width = item.Crystal_Parameter_Width;
                                    break;
                                case "bip":
                                    r.Prompt_Data_List = item.Parameter_List;
                                    break;
                                case "ms":
                                    r.Prompt_Data_List_MS = item.Parameter_List;
                                    r.Prompt_Data_List_MS_Key = item.PageName;
                                    r.Selected_MS_PromptValueType = item.PromptValueType;
                                    r.MS_Parameter_Value = item.Cognos_Parameter_Value;
                                    break;
                                case "micro-strategy":
                                    r.Prompt_Data_List = item.Parameter_List;
                                    r.Selected_Cognos_PromptValueType = item.PromptValueType;
                                    r.Cognos_Parameter_Value = item.Cognos_Parameter_Value;
                                    break;
                            }
                        }
                        }
                        OnPropertyChanged("RefreshParameterlist");
                        // After all rows are updated, the view-model's parameter views and the
                        // plan's BI model parameter collection are rebuilt from the tab's rows.
                        LineChartModelDataCollection = new ObservableCollection<LineChartModel>(SelectTabModel.Parameters_Collection);
                        Parameters_Collection = new QueryableCollectionView(LineChartModelDataCollection);
                        ((SelectTabModel.TestPlan.BIModel)).Parameter_Collection = new ObservableCollection<PageParameters>(SelectTabModel.Parameters_Collection);
                }
            }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        private async void AddDashboardsToPage(BIModel model)
        {
            // The plan is marked as having unsaved data before anything is loaded.
            TestPlan.Has_UnsavedData = true;
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            // For a WebService connection, ModelBI is notified before the dashboards load and
            // again, together with its request fields, after they load.
            if(model.Mapping == "WebService")
            {
                OnPropertyChanged("ModelBI");
            }
            // Dashboards come from AddPageAfterVerify on the plan's prompt helper. Parameters are
            // then read for the view-model's BIModel rather than for the model argument.
            StressDataCollection = await AddDashboardsToPage_search(model);
            Parameters_Collection = TestPlan.GetParametersBISection(BIModel, Common_parameter);
            // A new, empty run-result collection replaces the previous one.
            BIRunResultCollection = new StressRunModelCollection();
            if (BIModel.Mapping == "WebService")
            {
                // Run history is reloaded on both branches; only the WebService branch adds its
                // extra property notices.
                RunHistoryData = TestPlan.GetStressRunHistory();
                OnPropertyChanged(() => ModelBI);
                OnPropertyChanged("UrlAddress");
                OnPropertyChanged("RunHistory");
                OnPropertyChanged("Request");
                OnPropertyChanged("GetAction");
                OnPropertyChanged("Method");
                OnPropertyChanged("URLType");
                OnPropertyChanged("Header");
                OnPropertyChanged("BIModelHeader");
                OnPropertyChanged("StressHistoryData");
                OnPropertyChanged("BIModeCollection");
                OnPropertyChanged("CustomPageName");
            }
            else
            {
                RunHistoryData = TestPlan.GetStressRunHistory();
            }
        OnPropertyChanged(() => SelectedRunHistory);
            OnPropertyChanged(() => RunHistoryData);
            OnPropertyChanged(() => BIModel);
            OnPropertyChanged(() => StressDataCollection);
            OnPropertyChanged(()=>Parameters_Collection);
            // This runs only when common parameter templates exist. Each BI parameter that no
            // template names is removed, and each parameter that a template does name removes that
            // template instead. For example, templates {A,B} and parameters {A,C} leave parameters
            // {A} and templates {B}.
            var commonparameterlist = CommonParameterTemplates.Instance.Common_Parameters_Collection.Select(m => m.Name).ToList();
            if (commonparameterlist.Count > 0)
            {
                // The names are copied into a list first, so removing items from
                // Parameter_Collection inside the loop does not alter what is being enumerated.
                var parameterarray = BIModel.Parameter_Collection.Select(m=>m.Parameter_Name).ToList();
                foreach (var r in parameterarray)
                {
                    if (!commonparameterlist.Contains(r))
                    {
                        BIModel.Parameter_Collection.Remove(BIModel.Parameter_Collection.Where(m => m.Parameter_Name == r).FirstOrDefault());
                    }
                    else
                    {
                        CommonParameterTemplates.Instance.Common_Parameters_Collection.Remove(CommonParameterTemplates.Instance.Common_Parameters_Collection.Where(m => m.Name == r).FirstOrDefault());
                    }
                }
               
            }
            Is_BusyModel.SetBusyIndicator(false);
        }

        private async Task<StressModelCollection> AddDashboardsToPage_search(BIModel model)
        {
            return await TestPlan.BIPropmt.AddPageAfterVerify(model);
        }




        /// <summary>
        /// Sets the prompt value type Id to 1 on every parameter whose upper-cased name equals
        /// obj's text, so obj must be upper-case to match anything. The view's source must be an
        /// ObservableCollection&lt;PageParameters&gt;, or the cast throws.
        /// </summary>
        private void AddAdditionalParameterAction(object obj)
        {
            var Parameters_Collection_list = Parameters_Collection;
            var Param_Collection = (ObservableCollection<PageParameters>)Parameters_Collection_list.SourceCollection;
            foreach (var item in Param_Collection)
            {
                if (item.Parameter_Name.ToUpper() == obj.ToString())
                {
                    item.Selected_Cognos_PromptValueType.Id = 1;
                }
            }
        }
        private async Task CreateParameterCollection(StressModel model)
        {
            // Only a model with an Operation is handled. Its PagePath, upper-cased, selects the
            // loader. WEBI reads report visualizations or column data depending on the operation
            // type, BIP and CRYSTAL read filtered data for data validation, and any other path
            // loads nothing.
            if (model.Operation != null)
            {
                BIModel modelData;
                modelData = this.BIModel;
                GridViewDataControl gridView = null;
                List<PageParameters> Param_Collection = new List<PageParameters>();
                List<Derived_Property> derivedCollection = new List<Derived_Property>();
                switch (model.PagePath.ToUpper())
                {
                    case "WEBI":
                        if(model.Operation.Type== StressOperationType.Webi_Visualization)
                        {
                            // model.Parameters is trimmed before every loader call, so a null
                            // Parameters throws here.
                            derivedCollection = await GlobalSharedData.Instance.TreeModelBaseItem.BIP_GetReportVisualizations(modelData, model.Parameters.Trim());
                        }
                        else if (model.Operation.Type == StressOperationType.DataValidation)
                        {
                            gridView = await GlobalSharedData.Instance.TreeModelBaseItem.Search_GetWebiColumnData(modelData, model.Parameters.Trim(), model.Search_parameters);
                        }
                        break;
                    case "BIP":
                    case "CRYSTAL":
                        if (model.Operation.Type == StressOperationType.DataValidation)
                        {
                            gridView = await GlobalSharedData.Instance.TreeModelBaseItem.Search_GetDataByFilter(modelData, model.Parameters.Trim(), model.Search_parameters);
                        }
                        break;
                }
            }

        }
    }
}
