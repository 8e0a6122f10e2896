/*
 * Adds reports to a test plan and handles saving and navigation from the plan editor. AddReports
 * checks connections and shows a report browser. It then expands each chosen report into physical
 * queries on background tasks and lists them in a selector grid. After that it adds the selected
 * set, optionally auto-benchmarks it, saves it and refreshes the list. Save_Click writes the
 * serialized settings onto the test plan before acting on a Close, Next or Back command, while
 * Save and SaveTestPlanGroups persist the plan, its settings and its group mapping.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using System;
using Selvivik.Lib;
using System.Collections.ObjectModel;
using System.Data;
using Selvivik.Data;
using Selvivik.CommonControls.Model;
using Selvivik.TestPlans.Views;
using Selvivik.Entities;
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.Common.Configuration;
using System.Threading.Tasks;
using Selvivik.Common.Behaviors;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.Windows;
using Selvivik.Common;
using Selvivik.Common.BIValidation.API.Model;
using Selvivik.CommonControls.Views;
using System.Data.OleDb;
using Selvivik.CommonControls.Model.PhysicalQuery;

#endregion // Using Directives

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        #region Add Reports

        /// <summary>
        /// Runs as async void from a command, so failures are caught and logged here rather than
        /// thrown to the caller. The finally block clears the busy indicator on every exit,
        /// including the early returns inside the try.
        /// </summary>
        private async void AddReports(object param)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                // Stops before any dialog is shown when CheckConnections reports false.
                bool isConnected = await CheckConnections();
                if (!isConnected)
                    return;

                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                // Only null, a PhysicalQueryModel or a PhysicalQueryRunModel is accepted. A null
                // parameter means a fresh add that uses this view model's own BIModel, while a
                // model parameter supplies its own BIModel.
                if (param != null && !(param is PhysicalQueryModel) && !(param is PhysicalQueryRunModel))
                    return;

                ReportsBrowser browser = new ReportsBrowser();
                PhysicalQueryModel model;
                // A run model is reduced to its PreRunModel so the rest of the method works with a
                // single model type.
                if (param is PhysicalQueryRunModel)
                    model = ((PhysicalQueryRunModel)param).PreRunModel;
                else
                    model = (PhysicalQueryModel)param;

                browser.BindViewModel(param != null ? model.BIModel : this.BIModel, param, this.TestPlan.Id);
                bool? result = browser.ShowDialog();
                // Cancelling the browser, or closing it without a view model, ends the method with
                // nothing added.
                if (!result.Value || browser.ViewModel == null)
                    return;

                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                ConfigurationHelper.SetCultureSettings();
                // rP_Collection starts empty and is handed to the selector's Closed handler. The
                // add, benchmark and save steps below all use this same instance once ShowDialog
                // returns.
                PhysicalQueryModelCollection rP_Collection = new PhysicalQueryModelCollection();
                PhysicalQueryModelCollection modelCollection = new PhysicalQueryModelCollection();

                foreach (PhysicalQueryModel _model in browser.ViewModel.Collection)
                {
                    // Each chosen report is expanded into its physical queries on a thread-pool
                    // task, one report at a time, and every result is merged into modelCollection.
                    PhysicalQueryModelCollection queries = await Task.Run(() => GetPhysicalQueries(_model));
                    modelCollection.Add(queries);
                }

                List<DataRecord> records = new List<DataRecord>();
                List<string> columns = new List<string>();
                columns.Add("Id");
                columns.Add("Page");
                columns.Add("Dashboard");
                columns.Add("Parameters");

                // Id is a one-based running number, so three queries show as rows 1, 2 and 3.
                // SourceModel keeps the query behind each grid row so a selection can be mapped
                // back to it.
                int index = 0;
                foreach (PhysicalQueryModel query in modelCollection)
                {
                    index++;
                    DataRecord record = new DataRecord(new List<Property>
                    {
                        new Property("Id", index),
                        new Property("Page", query.Name),
                        new Property("Dashboard", query.Dashboard),
                        new Property("Parameters", query.Parameters)
                    }.ToArray());
                    record.SourceModel = query;
                    records.Add(record);
                }

                // When no report yields any query, the 0xBIV027 message is shown and logged on the
                // UI dispatcher, and the method returns before the selector, adding or saving.
                if (records != null && records.Count == 0)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = System.Windows.TextWrapping.Wrap,
                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString(),
                            },
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString());
                    });
                    return;
                }

                ItemSelectorGridView selector = new ItemSelectorGridView(columns, records)
                {
                    Owner = System.Windows.Application.Current.MainWindow
                };
                selector.Closed += (sender, e) => OnReportSelectorClosed(e, selector, modelCollection, rP_Collection);
                selector.ShowDialog();

                ApplicationDispatcher.Instance.Dispatch(new Action(() => AddSelectedReports(rP_Collection)));

                // Auto-benchmarking runs only when the shared tree setting asks for it, and it is
                // awaited before the save starts.
                if (TreeModelData.Instance.AutoBenchmarkOrVerify)
                    await Task.Run(() => AutoBenchmarkReports(rP_Collection));

                await Task.Run(() => SaveReportsAsync(rP_Collection));

                // The list refresh is dispatched only after the awaited save task has returned.
                ApplicationDispatcher.Instance.Dispatch(new Action(RefreshReportList));
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        #endregion Add Reports

        #region RunTest

        /// <summary>
        /// Saves through Savecommand, then awaits the settings save. Group mapping is written only
        /// on the progress step with Id 1 and only on a non-server instance.
        /// </summary>
        private async void Save()
        {
            Savecommand(null);
            await SaveTestPlanSettings();
            if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
                await SaveTestPlanGroups();            
        }

        #endregion RunTest

        #region Navigation Button Click Events

        private async void Save_Click(object item)
        {
            Action action = null;
            try
            {
                // A client that is already busy only shows the loading-in-progress alert and
                // returns without touching the busy state. Server instances skip this check.
                if (Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = System.Windows.TextWrapping.Wrap,
                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(BIValidationConstants.MESSAGE_LOADING_INPROGRESS).ToString(),
                            },
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                    });
                    return;
                }

                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");

                try
                {
                    ConfigurationHelper.SetCultureSettings();
                    // A new plan always gets fresh default settings, replacing anything held in
                    // Settings before.
                    if (this.TestPlan.IsNew)
                    {
                        this.Settings = new PhysicalQuerySettings();
                    }

                    // New Power BI and Tableau plans are limited to one parallel report, while
                    // existing plans keep their stored value.
                    if (this.TestPlan.BIModel.BI_Type.softwareType == BISoftware.POWER_BI
                        || this.TestPlan.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        if (this.TestPlan.IsNew)
                            this.Settings.ParallelReports = 1;
                    }

                    // Settings are serialized onto the test plan after these adjustments and
                    // before any navigation, so Next and Back work with the current values.
                    this.TestPlan.Settings = this.Settings.ToString();
                    string stringItem = item as string;
                    if (stringItem != null)
                    {
                        switch (stringItem)
                        {
                            // Close needs nothing beyond the settings stored above. Next is
                            // awaited here, while Back is only queued on the dispatcher.
                            case "Close":
                                break;
                            case "Next":
                                await ProcessNextClick();
                                break;
                            case "Back":
                                action = new Action(ViewTestPlanSettings);
                                ApplicationDispatcher.Instance.Dispatch(action);
                                break;
                            default:
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                }
                finally
                {
                    // The busy indicator stays on while IsStillLoadingData is set.
                    if (!Is_BusyModel.IsStillLoadingData)
                        Is_BusyModel.SetBusyIndicator(false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions outside the inner try, such as those from the busy check or from
                // setting the indicator, are shown as an alert and logged only on clients. The
                // indicator is cleared either way.
                if (!GlobalSharedData.Instance.IsServer)
                {
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = ex.Message.ToString() },
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                    }));
                }
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
        #endregion

        #region Private Save Methods

        /// <summary>
        /// Replaces the plan's group mapping: existing rows are deleted first, then only the groups
        /// currently marked IsSelected are saved, so unselected groups end up unmapped. It contains
        /// no await, so it runs synchronously despite its Task signature, and its errors are only
        /// logged.
        /// </summary>
        private async Task SaveTestPlanGroups()
        {
            if (!GlobalSharedData.Instance.IsServer)
            {
                try
                {
                    // Deletion must come before the save so that old and new mappings are not both
                    // kept.
                    DBManager.DeleteTPGroupMapping(this.TestPlan); //Delete Existing Mapping
                    var selectedGroups = this.GroupsCollection.Where(g => g.IsSelected).ToList();
                    DBManager.SaveTPGroupMapping(this.TestPlan, selectedGroups);
                }
                catch (Exception ex)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                }
            }
        }
        #endregion Private Save Methods
    }
}
