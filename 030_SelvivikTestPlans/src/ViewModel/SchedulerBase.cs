namespace Selvivik.TestPlans.ViewModel
{
    using System;
    using System.Text;

    using Selvivik.CommonControls.Model;
    using Selvivik.CommonControls.Model.Dashboard;
    using Selvivik.Data;
    using Selvivik.Entities;

    /// <summary>
    /// Runs one dashboard test case of a plan's run.
    /// </summary>
    public static class SchedulerBase
    {
        /// <summary>
        /// The dashboard is read again from its BI server as its user (the plan's connection when
        /// it has none, the run settings' connection in another environment), with the cookies the
        /// run was given, and its text compared with its benchmark's as the report runs compare
        /// PDFs: equal passes, anything else (an error page too) fails with differences. A server
        /// that cannot be reached throws, and the caller records the failure. The ALM connection
        /// and folder are the caller's, for posting the results after the run.
        /// </summary>
        public static void run_one_dashboard_test_case(DashboardsRunModel run, BIModel model, int timeOut, int almConnectionId, string almFolder)
        {
            DashboardModel dashboard = run.Model;
            BIModel user = dashboard.Settings != null && dashboard.Settings.DifferentEnvironment && dashboard.Settings.BIModel != null ? dashboard.Settings.BIModel : dashboard.BIModel ?? model;
            run.RunStatus = EStatus.Running;
            run.RunUser = user.ActualUserName;
            run.StartTime = DateTime.Now;
            run.ResultData = Cookie_Container.Download11GFileBytes(dashboard.GetDashboardUrl(dashboard, user), run.Container, timeOut, user, BIModelType.Dashboard);
            run.EndTime = DateTime.Now;
            run.RunDuration = (run.EndTime.Value - run.StartTime.Value).TotalSeconds;
            string benchmark = DashboardText(dashboard.BenchmarkData), result = DashboardText(run.ResultData);
            bool same = benchmark != null && result != null && !CheckHtml.CheckPDFErrors(result) && string.Compare(benchmark, result, StringComparison.OrdinalIgnoreCase) == 0;
            run.Differences = same ? EStatus.No_Differences : EStatus.Differences_Found;
            run.RunStatus = same ? EStatus.Pass : EStatus.Fail;
            run.run_completed = true;
        }

        /// <summary>
        /// The text of a dashboard's PDF (the data as text when it holds none, e.g. an error page),
        /// without the dates and times the settings name; null when there is no data.
        /// </summary>
        private static string DashboardText(byte[] data)
        {
            if (data == null || data.Length == 0)
                return null;
            string text = PDFText.GetTextFromPDF(data);
            return PDFDateParser.ParsePDFDocumentData(string.IsNullOrEmpty(text) ? Encoding.UTF8.GetString(data) : text).Trim();
        }
    }
}
