/*
 * Fills a catalog view's ViewData with the rows for chosen test cases, limited to testcase_run_id
 * 0. The filtering column depends on the plan's BI software kind. Errors are logged instead of
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;

using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Common.Configuration;

using Selvivik.Entities;
using Selvivik.Data;
using Selvivik.CommonControls.Model.Catalog;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// tc_ids ends up inside an SQL IN (...) list after passing through SanitizeIdList; model
        /// supplies the repository that is queried.
        /// </summary>
        public static void Load_View_Sample_Data(TestPlan testPlan, BIModel model, Catalog_View Catalog, string tc_ids = null)
        {

            try
            {
                // Power BI and Tableau views key test cases by tc_id; other BI types use testcase_id.
                if (testPlan.BIModel.BI_Type.softwareType == BISoftware.POWER_BI || testPlan.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    // A null or empty id list leaves ViewData as it was instead of loading every
                    // row.
                    if (!string.IsNullOrEmpty(tc_ids))
                    {
                        // ExecuteQuery returns null when the query yields no table, so ViewData
                        // can become null here.
                        Catalog.ViewData = ExecuteQuery(model.Repository, "Select * from " + Catalog.ViewName + " where  tc_id in (" + SanitizeIdList(tc_ids) + ") and testcase_run_id=0 ");
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(tc_ids))
                    {
                        Catalog.ViewData = ExecuteQuery(model.Repository, "Select * from " + Catalog.ViewName + " where  testcase_id in (" + SanitizeIdList(tc_ids) + ") and testcase_run_id=0");
                    }
                }

            }
            catch (Exception ex)
            {
                // After a failure, ViewData keeps whatever value it had before the call.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
