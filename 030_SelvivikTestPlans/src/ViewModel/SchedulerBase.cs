namespace Selvivik.TestPlans.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;

    using Selvivik.Common;
    using Selvivik.CommonControls.Model;
    using Selvivik.CommonControls.Model.Dashboard;
    using Selvivik.Data;
    using Selvivik.Entities;
    using Microsoft.PowerBI.Api;
    using Microsoft.PowerBI.Api.Models;

    /// <summary>
    /// Runs one dashboard test case of a plan's run.
    /// </summary>
    public static class SchedulerBase
    {
        /// <summary>
        /// The dashboard is read again from its BI server as its user (the plan's connection when
        /// it has none, the run settings' connection in another environment), with the cookies the
        /// run was given (a Tableau or Power BI environment through its client), and its text
        /// compared with its benchmark's as the report runs compare PDFs: equal passes, anything
        /// else (an error page too) fails with differences and a message that tells them. A server
        /// that cannot be reached throws with its error as the message, and the caller records the
        /// failure. The ALM connection and folder are the caller's, for posting the results after
        /// the run.
        /// </summary>
        public static void run_one_dashboard_test_case(DashboardsRunModel run, BIModel model, int timeOut, int almConnectionId, string almFolder)
        {
            DashboardModel dashboard = run.Model;
            BIModel user = dashboard.Settings != null && dashboard.Settings.DifferentEnvironment && dashboard.Settings.BIModel != null ? dashboard.Settings.BIModel : dashboard.BIModel ?? model;
            run.RunStatus = EStatus.Running;
            run.RunUser = user.ActualUserName;
            run.StartTime = DateTime.Now;
            try
            {
                // A Tableau view is read with the session of its client, a Power BI report page is
                // exported by its client; the other servers' dashboards with the run's cookies.
                string session = null;
                run.ResultData = user.BI_Type.softwareType == BISoftware.POWER_BI ? PowerBIDashboard(dashboard, user, timeOut)
                    : user.BI_Type.softwareType == BISoftware.TABLEAU ? TableauServiceContext.Instance.GetHTMLReportDocumentData(user, TableauDashboardUrl(dashboard, user), timeOut, user.Additional_cookie, ref session)
                    : Cookie_Container.Download11GFileBytes(dashboard.GetDashboardUrl(dashboard, user), run.Container, timeOut, user, BIModelType.Dashboard);
            }
            catch (Exception ex)
            {
                run.Message = ex.Message;
                throw;
            }
            run.EndTime = DateTime.Now;
            run.RunDuration = (run.EndTime.Value - run.StartTime.Value).TotalSeconds;
            string benchmark = DashboardText(dashboard.BenchmarkData), result = DashboardText(run.ResultData);
            bool same = benchmark != null && result != null && !CheckHtml.CheckPDFErrors(result) && string.Compare(benchmark, result, StringComparison.OrdinalIgnoreCase) == 0;
            run.Differences = same ? EStatus.No_Differences : EStatus.Differences_Found;
            run.RunStatus = same ? EStatus.Pass : EStatus.Fail;
            // The history shows the message as the case's details: why it failed, and the lines
            // only the benchmark (-) or only the result (+) holds.
            run.Message = same ? string.Empty : benchmark == null ? Text("0xBIV225") : result == null ? Text("0xBIV226") : CheckHtml.CheckPDFErrors(result) ? Text("0xBIV374")
                : Text("0xBIV227") + Environment.NewLine + string.Join(Environment.NewLine, Lines(benchmark).Except(Lines(result)).Select(l => "- " + l).Concat(Lines(result).Except(Lines(benchmark)).Select(l => "+ " + l)));
            run.run_completed = true;
        }

        /// <summary>
        /// The address the Tableau client builds for the sheet named as the dashboard's page, of the
        /// workbook named as the dashboard (the last folder of its path), among the site's views;
        /// empty when the site has none.
        /// </summary>
        private static string TableauDashboardUrl(DashboardModel dashboard, BIModel user)
        {
            string workbook = dashboard.PagePath.TrimEnd('/').Split('/').Last();
            BIModel view = TableauServiceContext.Instance.ExtractAllViews(user, 0).FirstOrDefault(v => string.Equals(v.Name, dashboard.PageName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(TableauServiceContext.Instance.GetWorkbook(user, user.SiteId, v.Workbook_id)?.Name, workbook, StringComparison.OrdinalIgnoreCase));
            return view == null ? string.Empty : TableauServiceContext.GetTableauUrl(user, BIModelType.Dashboard, view.tableau_content_url, "PDF", user.SiteId, view.sap_item_CUID, view.Workbook_id, dashboard.Parameters);
        }

        /// <summary>
        /// The page named as the dashboard's page, of the report named as the dashboard (the last
        /// folder of its path), in the first workspace of the Power BI connection that has both, as
        /// PDF; null when none has.
        /// </summary>
        private static byte[] PowerBIDashboard(DashboardModel dashboard, BIModel user, int timeOut)
        {
            string name = dashboard.PagePath.TrimEnd('/').Split('/').Last();
            using (PowerBIClient client = PowerBIServiceContext.Instance.GetPowerBiClient(user).GetAwaiter().GetResult())
                foreach (Group group in client.Groups.GetGroups().Value)
                    foreach (Report report in client.Reports.GetReportsInGroup(group.Id).Value.Where(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase)))
                    {
                        Page page = client.Reports.GetPagesInGroup(group.Id, report.Id).Value.FirstOrDefault(p => string.Equals(p.DisplayName, dashboard.PageName, StringComparison.OrdinalIgnoreCase));
                        if (page != null)
                            return PowerBIServiceContext.Instance.ExportPowerBIReport(report.Id, group.Id, "PDF", timeOut, CancellationToken.None, user, PageNames: page.Name).GetAwaiter().GetResult();
                    }
            return null;
        }

        private static string Text(string code) => GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(code).ToString();

        private static IEnumerable<string> Lines(string text) => text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0);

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
