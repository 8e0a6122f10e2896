/*
 * Lets the user pick dashboards to add to the test plan, but only after the BI sessions for the
 * current BI software have been checked. CreateNewDashboard first awaits CheckBIConnections, then
 * opens a DashboardBrowser dialog. If the user confirms, it appends the chosen pages to
 * DashboardCollection, benchmarks them when auto-benchmarking is on, and saves them on a worker
 * thread. Both methods share BIModel and UserCollection, and the busy indicator is set and cleared
 * around every stage.
 */
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.TestPlans.Views;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Data;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Entities;
using Selvivik.Common.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {
        #region Methods
        /// <summary>
        /// Declared async void so it can run directly from a command with a parameter; every
        /// exception is caught inside because none can reach a caller.
        /// </summary>
        private async void CreateNewDashboard(object param)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                // If the session check fails, nothing else runs and the outer finally just clears
                // the busy indicator.
                var isConnected = await CheckBIConnections();

                if (isConnected)
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    // Each run replaces the shared cancellation source, so later cancellation acts
                    // on this run only.
                    Task_Canceller = new CancellationTokenSource();

                    var dashboardBrowser = new DashboardBrowser();

                    var dashboard = BIModel;

                    if (param != null && !(param is DashboardModel) && !(param is DashboardsRunModel))
                        return;

                    DashboardModel dashboardModel = null;

                    // A run model wraps a dashboard model, so both parameter kinds end up as a
                    // DashboardModel for binding.
                    if (param is DashboardsRunModel)
                    {
                        var dashboardsRunModel = (DashboardsRunModel)param;
                        dashboardModel = dashboardsRunModel.Model;
                    }
                    else
                    {
                        dashboardModel = (DashboardModel)param;
                    }

                    // With no parameter the browser opens against the view model's own BIModel;
                    // otherwise it uses the BI settings stored with the chosen dashboard.
                    dashboardBrowser.BindViewModel(param == null ? BIModel : dashboardModel.BIModel, param);
                    var isConfirmed = dashboardBrowser.ShowDialog();

                    if (isConfirmed.Value)
                    {
                        try
                        {
                            Is_BusyModel.SetBusyIndicator(true, "Loading ...");

                            var collection = dashboardBrowser.ViewModel.DashboardCollection;
                            // The browser's pages are added as one collection, and the log reports
                            // that collection's page count.
                            DashboardCollection.Add(collection);

                            Logger4Net.Write(LogLevel.Info, string.Format("Added : {0} pages.", collection.Count));

                            ConfigurationHelper.SetCultureSettings();

                            if (TreeModelData.Instance.AutoBenchmarkOrVerify)
                            {
                                // The list passed to benchmarking is a separate copy of the chosen
                                // pages, not the browser's live collection.
                                await BenchmarkSelectedModels(collection.ToList(), true);
                            }

                            // Saving runs on the thread pool so the UI stays responsive, and it
                            // works on its own copied list.
                            await Task.Run(() => SaveDashboardCollection(collection.ToList()));
                        }
                        catch (OperationCanceledException ex)
                        {
                            Logger4Net.Write(LogLevel.Info, string.Format("{0} Test Plan Execution Aborted", TestPlan.Name));
                            Logger4Net.WriteException(ex);
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                        finally
                        {
                            // Raised whether or not saving succeeded, so the view always refreshes
                            // to show the added pages.
                            OnPropertyChanged(() => DashboardCollection);
                            Is_BusyModel.SetBusyIndicator(false);
                        }

                    }
                    else
                    {
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                        });
                    }
                }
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


        public async Task<bool> CheckBIConnections()
        {
            // Starts as true, so a software type not matched below passes the check.
            bool isSucceeded = true;
            var collection = this.UserCollection.ToList();

            // Only the service context for the current BI software checks the sessions of the user
            // list.
            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                isSucceeded = await BIServiceContext.Instance.CheckBISession(collection);
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
                isSucceeded = await SAPBOServiceContext.Instance.CheckBISession(collection);
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
            {
                isSucceeded = await CognosServiceContext.Instance.CheckBISession(collection);
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                isSucceeded = await TableauServiceContext.Instance.CheckBISession(collection);
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
            {
                isSucceeded = await BIPublisherServiceContext.Instance.CheckBISession(collection);
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                isSucceeded = await MicroStrategyServiceContext.Instance.CheckBISession(collection);
            }

            // Cookie creation for OBIEE runs even when the session check returned false, and it
            // uses the configured timeout.
            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                await Cookie_Container.CreateUsersCookie(collection, Settings.TimeOut);
            }

            return isSucceeded;
        }

        #endregion
    }
}
