using Selvivik.Entities;
using System;
using Selvivik.TestPlans.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Lib;
using Selvivik.Common;
using Selvivik.CommonControls.Model.Report;
using EStatus = Selvivik.CommonControls.Model.Report.EStatus;
using Telerik.Windows.Controls;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        private ReportModelCollection LoadReportCollection()
        {
            // Reports are read for the current test plan and BI model, so both must be set before
            // this is called.
            ReportModelCollection reports = DBHelper.LoadReports(TestPlan, BIModel);
            return reports;
        }
    }
}
