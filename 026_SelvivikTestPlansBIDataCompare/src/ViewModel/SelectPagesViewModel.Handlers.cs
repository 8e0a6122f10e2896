using System;
using System.Linq;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.Data;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class SelectPagesViewModel
    {
        /// <summary>
        /// The toolbar's test-case commands carry the plan in Plan; only this plan's view model acts.
        /// </summary>
        private bool IsToolbarEventForThisPlan(CommonEventArgs e)
        {
            return e.Plan is TestPlan plan && TestPlan_Details != null && plan.Id == TestPlan_Details.Id && plan.Name == TestPlan_Details.Name;
        }

        /// <summary>Add: a new data test case opens on its first step.</summary>
        private void EventsHandler_OnAddTestCase(object sender, CommonEventArgs e)
        {
            if (IsToolbarEventForThisPlan(e))
            {
                ApplicationDispatcher.Instance.Dispatch(() => OpenMapping("DATA"));
            }
        }

        /// <summary>Remove: the selected pages are deleted.</summary>
        private void EventsHandler_OnRemoveTestCase(object sender, CommonEventArgs e)
        {
            if (IsToolbarEventForThisPlan(e))
            {
                ApplicationDispatcher.Instance.Dispatch(RunRemovePages);
            }
        }

        /// <summary>Import: pages are added from a text file of report URLs.</summary>
        private void EventsHandler_OnImportTestCase(object sender, CommonEventArgs e)
        {
            if (IsToolbarEventForThisPlan(e))
            {
                ApplicationDispatcher.Instance.Dispatch(SelectPages_UploadList);
            }
        }

        /// <summary>Export: the pages' URLs are written to a text file.</summary>
        private void EventsHandler_OnExportTestCase(object sender, CommonEventArgs e)
        {
            if (IsToolbarEventForThisPlan(e))
            {
                ApplicationDispatcher.Instance.Dispatch(RunExportPageUrls);
            }
        }

        /// <summary>
        /// A duplicated test case is stored as a new test case of the plan and listed.
        /// </summary>
        private void Duplicate_TestCaseAction(DataCompareModel model)
        {
            model.TestCaseId = 0;
            DBHelper.SavePages(TestPlan_Details, model);
            DataCompareModel_Collection.Add(model);
        }

        /// <summary>
        /// A page's description edited in the text viewer is stored with the page.
        /// </summary>
        private void EventsHandler_OnDescriptionSave(object sender, CommonEventArgs e)
        {
            var model = IsToolbarEventForThisPlan(e) && e.Is_description && e.Tag != null ? DataCompareModel_Collection.FirstOrDefault(r => r.TestCaseId == e.Id) : null;
            if (model != null)
            {
                model.Description = e.Tag.ToString().Trim();
                try
                {
                    DBHelper.UpdatePages(TestPlan_Details, model);
                }
                catch (Exception ex)
                {
                    // A failed description save is logged, as in the other version of this handler,
                    // so the other plans' handlers of this shared event still run.
                    Logger4Net.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Refresh re-reads the plan's pages from the repository.
        /// </summary>
        private async void RefreshBenchmark()
        {
            await LoadSavedTestCases();
        }

        /// <summary>
        /// The work schemas of the plan's ETL connection, which the Run step receives.
        /// </summary>
        private async void LoadETLConnectionData()
        {
            try
            {
                EtlWorkschemaCollection = await new EtlValidatorClientDataManager().GetWorkschemasList(DBModel as ETLDBModel);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
