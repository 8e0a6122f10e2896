namespace Selvivik.TestPlans.ViewModel
{
    using System;
    using System.Linq;

    using Selvivik.CommonControls.Model.Dashboard;
    using Selvivik.Entities;

    /// <summary>
    /// Runs one dashboard test case of a plan's run.
    /// </summary>
    public static class SchedulerBase
    {
        /// <summary>
        /// The dashboard is read again from its BI server as its user (the plan's connection when
        /// it has none), with the cookies the run was given, and compared with its benchmark: equal
        /// passes, anything else fails with differences. A server that cannot be reached throws,
        /// and the caller records the failure. The ALM connection and folder are the caller's, for
        /// posting the results after the run.
        /// </summary>
        public static void run_one_dashboard_test_case(DashboardsRunModel run, BIModel model, int timeOut, int almConnectionId, string almFolder)
        {
            DashboardModel dashboard = run.Model;
            BIModel user = dashboard.BIModel ?? model;
            run.RunStatus = EStatus.Running;
            run.RunUser = user.ActualUserName;
            run.StartTime = DateTime.Now;
            run.ResultData = Cookie_Container.Download11GFileBytes(dashboard.GetDashboardUrl(dashboard, user), run.Container, timeOut, user, BIModelType.Dashboard);
            run.EndTime = DateTime.Now;
            run.RunDuration = (run.EndTime.Value - run.StartTime.Value).TotalSeconds;
            bool same = dashboard.BenchmarkData != null && run.ResultData != null && dashboard.BenchmarkData.SequenceEqual(run.ResultData);
            run.Differences = same ? EStatus.No_Differences : EStatus.Differences_Found;
            run.RunStatus = same ? EStatus.Pass : EStatus.Fail;
            run.run_completed = true;
        }
    }
}
