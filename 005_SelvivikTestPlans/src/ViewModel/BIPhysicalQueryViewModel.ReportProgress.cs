/*
 * Handles progress events that edit a report's description or a run's disposition for this view
 * model's test plan, and checks BI sessions for the users in UserCollection. The event handler
 * keeps only events for the current plan, writes the trimmed tag text onto the matching row model,
 * saves it through DBHelper and raises a change notification for the edited collection. The
 * session check picks the service context from BIModel's software type and, for OBIEE, then
 * rebuilds user cookies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.CommonControls.Views;

using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Common.Behaviors;

using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.Views;

using Telerik.Windows;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        private async void Instance_OnReportProgress(object sender, Common.Events.CommonEventArgs e)
        {
            try
            {
                TestPlan plan = (TestPlan)e.Plan;
                // The tab must be one whose plan Id matches this view model's plan; the next check
                // also requires the same plan name.
                TabModel tab = TreeModelData.Instance.TabsData.Where(t => t.TestPlan.Id == TestPlan.Id).FirstOrDefault();
                if (plan.Id == TestPlan.Id && tab != null && tab.TestPlan.Name == TestPlan.Name)
                {
                    int model_id = e.Id;
                    // A null Tag carries no new text, so the event changes nothing.
                    if (e.Tag != null)
                    {
                        // Is_description selects the target: true edits a report row's
                        // description, false edits a run row's disposition.
                        if (e.Is_description)
                        {
                            PhysicalQueryModel model = PhyQuery_ModelCollection.Where(r => r.TestCaseId == model_id).FirstOrDefault();
                            model.Description = e.Tag.ToString().Trim();
                            // The row is flagged dirty before UpdateReports persists it.
                            model.IsDirty = true;
                            DBHelper.UpdateReports(TestPlan, BIModel, model);
                            OnPropertyChanged(() => PhyQuery_ModelCollection);
                        }
                        else
                        {
                            PhysicalQueryRunModel model = PhyQuery_RunModelCollection.Where(r => r.TestCaseId == model_id).FirstOrDefault();
                            model.Disposition = e.Tag.ToString().Trim();
                            DBHelper.UpdateTestCaseRun(model, BIModel, TestPlan);
                            OnPropertyChanged(() => PhyQuery_RunModelCollection);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and not rethrown.
                Logger4Net.WriteException(ex);
            }
        }

        private async Task<bool> CheckReportsBISession()
        {
            List<BIModel> list = UserCollection.ToList();
            bool flag = true;
            // Software types not listed here leave flag at its initial true.
            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                flag = await BIServiceContext.Instance.CheckBISession(list);
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
                flag = await SAPBOServiceContext.Instance.CheckBISession(list);
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
            {
                flag = await CognosServiceContext.Instance.CheckBISession(list);
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                flag = await TableauServiceContext.Instance.CheckBISession(list, false);
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
            {
                flag = await BIPublisherServiceContext.Instance.CheckBISession(list);
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                flag = await MicroStrategyServiceContext.Instance.CheckBISession(list);
            }
            // Cookies are rebuilt only for OBIEE, and only after its session check completes.
            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                await Cookie_Container.CreateUsersCookie(list, Settings.TimeOut, false);
            }
            return flag;
        }
    }
}
