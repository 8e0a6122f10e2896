/*
 * Loads the run test cases of one data-compare history entry into a BI model by passing both
 * straight to the shared run-history model instance.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Controls.EdgeBrowser;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Controls.Browser;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Entities.EtlEntities;

namespace  Selvivik.TestPlans.BIDataCompare.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Adds no checks of its own, so callers get the history model's own handling of null
        /// arguments and failures.
        /// </summary>
        public static void LoadRunTestCases(BIModel model, DataCompareHistoryModel runHistory)
        {
            Selvivik.CommonControls.RunHistory.HistoryModel.Instance.LoadDataCompareRunTestCases(model, runHistory);
        }
    }
}
