/*
 * Marks the chosen pages as selected, but only after the BI sessions of their users are confirmed
 * live. The session check is routed by the connection's BI software kind. Throughout, a busy
 * indicator is shown and the plan's busy-cursor event is raised. When the check passes, OBIEE
 * users get cookies, culture settings are applied and ParallelReports is raised to at least one.
 * For pages not coming from the browser, drill-down lookups then start on a background thread for
 * portal-checked pages of the current model type.
 */
namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    using Selvivik.CommonControls.Model.Performance;
    using Selvivik.Entities;
    using Selvivik.Lib;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;

    using Selvivik.Common;
    using Selvivik.Common.Data;
    using Selvivik.Common.Events;
    using Selvivik.Common.Logging;
    using Selvivik.Data;

    using BusinessObjects.DSWS.Session;
    using Selvivik.Common.Configuration;

    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Being async void, this returns to its caller at the first await, and the caller gets no
        /// task to wait on.
        /// </summary>
        public async void SelectPages(List<PerformanceModel> selectedModels, bool frombrowser)
        {
            this.Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
            var td = this.TestPlan_Details;
            var args = new CommonEventArgs();
            args.Data = this.TestPlan_Details;
            args.IsBusy = true;
            EventsHandler.RaiseOnBusyCursorChanged(td, args);

            // The session check works on the user list derived from the selected pages, not on the
            // pages themselves.
            var _bimodels = GetDistinctBIUsers(selectedModels);
            // b starts true, so a BI kind with no branch below, such as Power BI, skips the
            // session check and carries on.
            var b = true;
            if (this.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                b = await BIServiceContext.Instance.CheckBISession(_bimodels);
            }
            else if (this.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
                b = await SAPBOServiceContext.Instance.CheckBISession(_bimodels);
            }
            else if (this.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
            {
                b = await CognosServiceContext.Instance.CheckBISession(_bimodels);
            }
            else if (this.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                b = await TableauServiceContext.Instance.CheckBISession(_bimodels, false);
            }
            else if (this.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
            {
                b = await BIPublisherServiceContext.Instance.CheckBISession(_bimodels);
            }
            else if (this.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                b = await MicroStrategyServiceContext.Instance.CheckBISession(_bimodels);
            }
            // The rest of the method runs only when the session check succeeded.
            if(b)
            { 
            if (this.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                // Only OBIEE connections get per-user cookies, built with the timeout from the
                // plan settings.
                await Selvivik.Entities.Cookie_Container.CreateUsersCookie(_bimodels, this.Settings.TimeOut, false);
            }

            ConfigurationHelper.SetCultureSettings();
            // A zero or negative value, e.g. 0 or -2, becomes 1, so at least one report is allowed
            // at a time.
            if (this.Settings.ParallelReports <= 0)
            {
                this.Settings.ParallelReports = 1;
            }

            this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            var t = this.TestPlan_Details;
            var args1 = new CommonEventArgs();
            args1.Data = this.TestPlan_Details;
            args1.IsBusy = true;
            EventsHandler.RaiseOnBusyCursorChanged(t, args1);

            selectedModels.ForEach(model =>
            {
                model.IsSelected = true;
                model.IsPageChecked = true;
            });

            // Pages from the browser are also marked not deleted and portal-checked, and only a
            // change notification follows.
            if (frombrowser)
            {
                selectedModels.ForEach(r =>
                {
                    r.IsDeleted = false;
                    r.IsPortalChecked = true;
                });

                OnPropertyChanged(() => this.PerformanceModel_Collection);
            }
            else
            {
                OnPropertyChanged(() => this.PerformanceModel_Collection);

                await Task.Run(() =>
                {
                    // ToList takes a snapshot, so the loop does not enumerate the bound collection
                    // directly while it is read from a worker thread.
                    foreach (var context in PerformanceModel_Collection.ToList())
                    {
                        // Only pages of this view model's ModelType that are portal-checked get
                        // drill-down reports.
                        if (context.Model_type == this.ModelType && context.IsPortalChecked)
                        {
                            int drilldown = 0;
                            var model = context.BIModel;
                            List<Task<PerformanceModelCollection>> asyncTasks = new List<Task<PerformanceModelCollection>>();
                            // Each lookup starts at drill-down depth 0 as a task of its own.
                            var task = Task.Run(async () =>
                            {
                                return await this.GetDrillDownReports(model, context, drilldown);
                            });
                            asyncTasks.Add(task);
                        }
                    }
                });
            }
        }
        }
    }
}
