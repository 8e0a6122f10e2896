using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Data;
using Telerik.Windows.Controls;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.Entities;
using Selvivik.Lib;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        private DelegateCommand _saveCommand;

        /// <summary>
        /// Saves the plan's pages.
        /// </summary>
        public DelegateCommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new DelegateCommand(() => { StartSaveTestCases(); });
                }
                return _saveCommand;
            }
        }

        public void OnViewModelLoaded()
        {
            EventsHandler.OnChanged += EventsHandler_OnChanged;
            LoadStep();
        }

        public void RefreshModelLoaded()
        {
            LoadStep();
        }

        public void DisposeViewModel()
        {
            EventsHandler.OnChanged -= EventsHandler_OnChanged;
            Task_Canceller.Cancel();
        }

        /// <summary>
        /// The formats a page of the plan's BI kind can be measured in, by their ids.
        /// </summary>
        public ObservableCollection<string> FormatCollection
        {
            get
            {
                if (BIModel == null)
                    return new ObservableCollection<string>();
                return new ObservableCollection<string>(TreeModelData.Instance.Export_Format_collection.Where(IsAllowedPerformanceFormat).OrderBy(GetFormatId).Select(GetFormatName).Distinct());
            }
        }

        /// <summary>
        /// A catalog item dropped on this plan's page list (from its own tree or the work area's)
        /// is added as pages.
        /// </summary>
        private void EventsHandler_OnChanged(object sender, CommonEventArgs e)
        {
            if ((e.TypeId == EventArgType.PLAN_DATA_DROPPED || e.TypeId == EventArgType.Drop) && TestPlan_Details != null
                && e.Name == TestPlan_Details.Name && e.Data is BIModel)
            {
                ApplicationDispatcher.Instance.Dispatch(() => AddPages((BIModel)e.Data));
            }
        }

        /// <summary>
        /// Adds the pages of the item to the plan's pages, which then count as unsaved.
        /// </summary>
        private async void AddPages(BIModel model)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            try
            {
                PerformanceModelCollection pages = await Task.Run(() => AddDashboardsOrReports(model));
                if (pages.Count == 0)
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    return;
                }
                Logger4Net.Write(LogLevel.Debug, string.Format("Added : {0} pages.", pages.Count));
                PerformanceModel_Collection.Add(pages);
                OnPropertyChanged(() => PerformanceModel_Collection);
                TestPlan_Details.Has_UnsavedData = true;
                CurrentStep.Parameters.SetParameterValue(ConstantNames.performanceModel_Collection, PerformanceModel_Collection);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// One page for an item without children, opened as the plan's user in the default format
        /// (else the kind's first) within the plan's SLA; a folder gives the pages of its loaded
        /// children.
        /// </summary>
        private PerformanceModelCollection AddDashboardsOrReports(BIModel model)
        {
            PerformanceModelCollection pages = new PerformanceModelCollection();
            if (model.Children != null && model.Children.Count > 0)
            {
                foreach (BIModel child in model.Children)
                    pages.Add(AddDashboardsOrReports(child));
                return pages;
            }
            ObservableCollection<string> formats = FormatCollection;
            PerformanceModel page = new PerformanceModel()
            {
                PageName = model.Name,
                PagePath = string.IsNullOrEmpty(model.tableau_content_url) ? (model.Paths ?? model.Name) : model.tableau_content_url,
                Model_type = model.ModelType,
                BIModel = BIModel ?? model,
                SAP_REPORT_CUID = model.sap_item_CUID,
                Workbook_id = model.Workbook_id,
                Project_Id = model.Project_Id,
                View_id = model.View_id,
                SiteId = model.SiteId,
                Tab_User_id = model.Tab_UserId,
                tableau_content_url = model.tableau_content_url,
                Data_ResultSet = Settings.Data_ResultSet,
                SLA_Time = Settings.SLA_TIME,
                Is_New = true,
                FormatCollection = formats,
                SelectedFormat = formats.Where(f => f.Equals(Settings.DefaultFormat, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault() ?? formats.FirstOrDefault() ?? string.Empty
            };
            pages.Add(page);
            return pages;
        }

        /// <summary>
        /// Takes the plan, its settings and its connection from the step, then loads the plan's
        /// stored pages and hands them on to the later steps.
        /// </summary>
        private async void LoadStep()
        {
            if (CurrentStep == null || CurrentStep.Parameters == null)
                return;
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            try
            {
                Test_Plan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                TestPlan_Details = Test_Plan;
                if (CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings) != null)
                    Settings.LoadSettings(CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings).ToString());
                else
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
                BIModel = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser) as BIModel;
                Task_Canceller = new CancellationTokenSource();
                await LoadSavedTestCases();
                CurrentStep.Parameters.SetParameterValue(ConstantNames.performanceModel_Collection, PerformanceModel_Collection);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
