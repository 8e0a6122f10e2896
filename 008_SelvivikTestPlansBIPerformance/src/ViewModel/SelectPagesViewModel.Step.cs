/*
 * Drives the page-selection step of a performance plan. It takes the plan, its settings and its
 * connection from the step's parameters and loads the stored pages. It adds pages when a catalog
 * item is dropped on the plan, and builds page models for Business Objects reports and Tableau
 * views. OnViewModelLoaded subscribes to the shared change event and loads the step.
 * DisposeViewModel unsubscribes and cancels the token source that LoadStep creates. After each
 * load or drop, the page collection is written back into the step parameters, so later steps read
 * the current list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.ArchitectedInterfaces;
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
                    // The command is built on first read and then reused, so every binding shares
                    // one instance.
                    _saveCommand = new DelegateCommand(() => { StartSaveTestCases(); });
                }
                return _saveCommand;
            }
        }

        public void OnViewModelLoaded()
        {
            // OnChanged is a static event, so the subscription keeps this view model reachable
            // until DisposeViewModel removes it.
            EventsHandler.OnChanged += EventsHandler_OnChanged;
            LoadStep();
        }

        public void RefreshModelLoaded()
        {
            // A refresh reloads the step without subscribing again, so the drop handler is never
            // attached twice.
            LoadStep();
        }

        public void DisposeViewModel()
        {
            EventsHandler.OnChanged -= EventsHandler_OnChanged;
            // This stops work tied to the token source that the latest LoadStep created.
            Task_Canceller.Cancel();
        }

        /// <summary>
        /// The formats of the plan connection's BI kind, by their ids.
        /// </summary>
        public ObservableCollection<string> FormatCollection
        {
            get
            {
                // With no connection chosen, there is nothing to match formats against, so an
                // empty list is returned.
                if (BIModel == null)
                    return new ObservableCollection<string>();
                // Keeps the export formats of the same connection kind, orders them by ValReturn,
                // projects them with ExportVal and removes duplicates; every read builds a new
                // collection.
                return new ObservableCollection<string>(TreeModelData.Instance.Export_Format_collection.Where(Export_IsSame_Connection_As_PerformanceConn).OrderBy(ValReturn).Select(ExportVal).Distinct());
            }
        }

        /// <summary>
        /// A catalog item dropped on this plan's page list (from its own tree or the work area's)
        /// is added as pages.
        /// </summary>
        private void EventsHandler_OnChanged(object sender, CommonEventArgs e)
        {
            // Plans are matched by name: a drop or plan-data drop counts only when it names this
            // plan and carries a BIModel.
            if ((e.TypeId == EventArgType.PLAN_DATA_DROPPED || e.TypeId == EventArgType.Drop) && TestPlan_Details != null
                && e.Name == TestPlan_Details.Name && e.Data is BIModel)
            {
                // The work goes through the application dispatcher because AddPages changes bound
                // collections and may show a dialog.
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
                PerformanceModelCollection pages = await FillGridAsync(model);
                // When the item yields no pages, an alert with message 0xBIV027 is shown and
                // nothing is added; the finally block still clears the busy state.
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
                // The whole page collection is added to the plan's collection in one call.
                PerformanceModel_Collection.Add(pages);
                OnPropertyChanged(() => PerformanceModel_Collection);
                TestPlan_Details.Has_UnsavedData = true;
                // The step parameters are updated so that later steps see the newly added pages.
                CurrentStep.Parameters.SetParameterValue(ConstantNames.performanceModel_Collection, PerformanceModel_Collection);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                // This runs on success, on the empty case and after a logged exception alike, so
                // the busy indicator and cursor are always released.
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs() { Data = TestPlan_Details, IsBusy = false });
            }
        }

        /// <summary>
        /// A page for a report of a Business Objects publication: the publication page's path,
        /// user, format, SLA and parameters, the report's name and id.
        /// </summary>
        private void DashboarPageToPerf(BIModel publication, PerformanceModel publicationPage, BIModel report, ref PerformanceModelCollection pages)
        {
            pages.Add(new PerformanceModel()
            {
                PageName = report.Name,
                PagePath = publicationPage.PagePath,
                SAP_REPORT_CUID = string.IsNullOrEmpty(report.sap_item_CUID) ? publication.sap_item_CUID : report.sap_item_CUID,
                Model_type = report.ModelType,
                BIModel = publicationPage.BIModel,
                SelectedFormat = publicationPage.SelectedFormat,
                Parameters = publicationPage.Parameters,
                SLA_Time = publicationPage.SLA_Time
            });
        }

        /// <summary>
        /// A page for a view of a Tableau workbook, as a Tableau view is added on its own: its
        /// content address and ids, the first user of the connection, the default format.
        /// </summary>
        private void TableauInfoDisplay(BIModel workbook, BIModel view, ResultDataType resultSet, ref PerformanceModelCollection pages)
        {
            PerformanceModel page = new PerformanceModel()
            {
                PageName = view.Name,
                PagePath = view.tableau_content_url,
                tableau_content_url = view.tableau_content_url,
                Model_type = view.ModelType,
                BIModel = view,
                Workbook_id = string.IsNullOrEmpty(view.Workbook_id) ? workbook.Workbook_id : view.Workbook_id,
                Project_Id = string.IsNullOrEmpty(view.Project_Id) ? workbook.Project_Id : view.Project_Id,
                View_id = view.View_id,
                SiteId = view.SiteId,
                Tab_User_id = view.Tab_UserId,
                Worksheet_Id = view.Worksheet_Id,
                BITab_runtype = BITableauRunType.View,
                Data_ResultSet = resultSet,
                SLA_Time = Settings.SLA_TIME
            };
            // The view is used as the page's BI model only when the page's UserCollection has no
            // entry of the same software kind.
            page.BIModel = page.UserCollection.Where(m => m.BI_Type.softwareType == view.BI_Type.softwareType).FirstOrDefault() ?? view;
            // The default format is matched ignoring case; if the connection does not offer it,
            // the format stays null.
            page.SelectedFormat = FormatCollection.Where(r => r.Equals(Settings.DefaultFormat, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            page.setParameters();
            pages.Add(page);
        }

        /// <summary>
        /// Takes the plan, its settings and its connection from the step, then loads the plan's
        /// stored pages and hands them on to the later steps.
        /// </summary>
        private async void LoadStep()
        {
            // Without a step or its parameters there is nothing to load, and the busy indicator is
            // never set.
            if (CurrentStep == null || CurrentStep.Parameters == null)
                return;
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            try
            {
                Test_Plan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                TestPlan_Details = Test_Plan;
                // Settings that are already stored in the step are loaded from their string form;
                // otherwise this step's settings are stored, so every later step shares one
                // object.
                if (CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings) != null)
                    Settings.LoadSettings(CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings).ToString());
                else
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
                BIModel = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser) as BIModel;
                // Each load gets a new token source, which DisposeViewModel later cancels.
                Task_Canceller = new CancellationTokenSource();
                await LoadSavedTestCases();
                // This is written only after the saved pages have loaded; a failure skips it and
                // is logged below.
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
