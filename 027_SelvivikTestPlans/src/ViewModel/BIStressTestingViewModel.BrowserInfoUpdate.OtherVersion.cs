/*
 * Lets the user pick dashboards in a dialog and adds them to the plan's stress list as one new
 * group. It optionally verifies the group, then saves each item on a worker thread. A second
 * method saves the run settings and then pushes the plan to the agents. Both methods share
 * Is_BusyModel: they set it on entry and clear it in their finally blocks. The connection check
 * has to pass before the dialog opens.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Controls;
using Selvivik.Controls.EdgeBrowser;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using System.Runtime.CompilerServices;
using Selvivik.Common.Security;
using Selvivik.TestPlans.Views;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Being async void, callers cannot await this, so every exception is caught and logged
        /// inside. A null param starts the dialog from the view model's BIModel; a StressModel
        /// param starts it from that model's own BIModel. Any other param type skips the dialog and
        /// only clears the busy indicator.
        /// </summary>
        private async void UpdateDashboardBrowserInfo(object param)
        {
            try
            {
                this.Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                // A failed connection check returns at once; the finally block still clears the
                // busy indicator.
                if (!await this.CheckConnections())
                {
                    return;
                }
                this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                // Every call replaces the previous token source with a new one.
                this.Task_Canceller = new CancellationTokenSource();
                Selvivik.CommonControls.Model.Stress.StressModel selectedModel = default;
                if (param == null || (param is Selvivik.CommonControls.Model.Stress.StressModel))
                {
                    selectedModel = (Selvivik.CommonControls.Model.Stress.StressModel)param;
                    DashboardBrowser browser = new DashboardBrowser();
                    browser.BindViewModel((param == null) ? this.BIModel : selectedModel.BIModel, param, this.TestPlan.Id);
                    bool? dialogResult = browser.ShowDialog();
                    // Nothing is added unless the dialog closes with a true result.
                    if (dialogResult.Value)
                    {
                        Selvivik.CommonControls.Model.Stress.StressModelCollection dashboards = browser.ViewModel.DashboardCollection;
                        Selvivik.CommonControls.Model.Stress.StressModelCollection temp_collection = new Selvivik.CommonControls.Model.Stress.StressModelCollection();
                        // For Qlik, the dialog's whole collection is handed to temp_collection.Add
                        // as is; other BI kinds rebuild each dashboard as a new Dashboard model.
                        if (BIModel.BI_Type.softwareType == BISoftware.QLIK)
                        {
                            temp_collection.Add(dashboards);
                            StressDataCollection.Add(temp_collection);
                        }
                        else
                        {
                            foreach (Selvivik.CommonControls.Model.Stress.StressModel dashboard in dashboards)
                            {
                                // The dashboard's BIModel is cloned, not shared, before it goes
                                // into the new model.
                                BIModel model = (BIModel)dashboard.BIModel.Clone();
                                Selvivik.CommonControls.Model.Stress.StressModel newModel = new Selvivik.CommonControls.Model.Stress.StressModel
                                {
                                    PagePath = dashboard.PagePath,
                                    Name = dashboard.Name,
                                    PageName = dashboard.PageName,
                                    Parameters = dashboard.Parameters,
                                    Model_type = BIModelType.Dashboard,
                                    tableau_content_url = dashboard.PagePath,
                                    BIModel = model
                                };
                                string[] page_path = newModel.tableau_content_url.Split(new string[] { "//", "/" }, StringSplitOptions.RemoveEmptyEntries);
                                if (page_path.Length != 0)
                                {
                                    newModel.View_id = page_path[page_path.Length - 1];
                                }
                                // The cloned BIModel is then replaced by the UserCollection entry
                                // whose biuser equals Selected_User, or by null if none matches.
                                newModel.BIModel = newModel.UserCollection.Where((BIModel user) => user.biuser == newModel.Selected_User).FirstOrDefault();
                                newModel.SelectedFormat = "Html";
                                temp_collection.Add(newModel);
                            }
                            StressDataCollection.Add(temp_collection);
                        }

                        // When auto benchmark/verify is on, the new group is verified before the
                        // UI is told about it; Verify gets a list copy of the group.
                        if (TreeModelData.Instance.AutoBenchmarkOrVerify)
                        {
                            await Verify(temp_collection.ToList(), true);
                        }
                        // The UI is refreshed and the busy indicator cleared before saving, so the
                        // saves below run while the screen is usable.
                        base.OnPropertyChanged(() => StressDataCollection);
                        this.Is_BusyModel.SetBusyIndicator(false);
                        // Saves run on a worker thread one after another, in group order, each
                        // through the item's CloneModel result.
                        await Task.Run(async delegate
                        {
                            Selvivik.CommonControls.Model.Stress.StressModel clone = default;
                            foreach (Selvivik.CommonControls.Model.Stress.StressModel tmp in temp_collection)
                            {
                                clone = tmp.CloneModel() as Selvivik.CommonControls.Model.Stress.StressModel;
                                await SaveOrUpdateModel(clone);
                            }
                        });
                        // The change is raised a second time once every save in the group has
                        // finished.
                        base.OnPropertyChanged(() => StressDataCollection);
                    }
                }
                this.Is_BusyModel.SetBusyIndicator(false);
            }
            catch (Exception ex)
            {
                // Errors are only logged; the user gets no message.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Save Run Settings and send the test plan to the agents
        /// </summary>
        private async Task SaveRunSettingsAndNotifyAgents()
        {
            try
            {
                this.Is_BusyModel.SetBusyIndicator(true, "Saving ...");
                // Run settings are saved first; the agent update starts only after that save
                // completes, and it runs synchronously inside the worker task.
                await SaveRunSettings();
                await Task.Run(async () =>
                {
                    UpdateTestPlanForAgents();
                });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.Is_BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
