/*
 * Holds the page runs of every user for one stress test case. When Aggregate is called with the
 * plan settings, it turns them into one RunInformation entry per chosen group, keyed by this run's
 * index. GetValue computes each figure from DashboardModelCollection: an average, a minimum or
 * maximum, a count, or a text tally built by CountText. With no runs it returns empty text, an
 * empty collection or 0 instead. Each Aggregate call appends to RunCollection without clearing it,
 * so entries from an earlier call stay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.CommonControls.Model.PowerBI
{
    /// <summary>
    /// The result of one test case in one run of a Power BI stress plan: the page runs of every
    /// user (DashboardModelCollection) and, after Aggregate, one figure per selected group.
    /// </summary>
    public class PBITestRunResult : SelvivikViewModelBase
    {
        private string _disposition;
        private PBITestCaseBaseRunModel _dashboardModel;
        private List<PBITestCaseBaseRunModel> _dashboardModelCollection;
        private RunInformationCollection _runCollection = new RunInformationCollection();

        public string TcId { get; set; }
        public int RunId { get; set; }
        public int Run_Id { get; set; }
        /// <summary>
        /// Becomes both the text Key and the RunIndex of every entry that Aggregate adds.
        /// </summary>
        public eRun RunIndex { get; set; }
        public bool IsMissingItem { get; set; }
        public bool IsSelvivikLicenseUsed { get; set; }
        public RunResponseCountCollection LstRunResponseCount { get; set; } = new RunResponseCountCollection();

        public string Disposition
        {
            // Never returns null: the first read stores and returns an empty string.
            get { return _disposition ?? (_disposition = string.Empty); }
            set { _disposition = value; OnPropertyChanged(() => Disposition); }
        }
        public PBITestCaseBaseRunModel DashboardModel
        {
            get { return _dashboardModel; }
            set { _dashboardModel = value; OnPropertyChanged(() => DashboardModel); }
        }
        public List<PBITestCaseBaseRunModel> DashboardModelCollection
        {
            // Created empty on first read, so GetValue can always take Count.
            get { return _dashboardModelCollection ?? (_dashboardModelCollection = new List<PBITestCaseBaseRunModel>()); }
            set { _dashboardModelCollection = value; OnPropertyChanged(() => DashboardModelCollection); }
        }
        public RunInformationCollection RunCollection
        {
            get { return _runCollection; }
            set { _runCollection = value; OnPropertyChanged(() => RunCollection); }
        }

        /// <summary>
        /// Adds one entry to RunCollection for every group the settings select (the run count
        /// always), keyed by this run's index.
        /// </summary>
        public void Aggregate(PBISettings settings)
        {
            foreach (Group group in settings.GroupCollection)
            {
                // RunCount is added even when the user has not selected it. Every other group is
                // added only when selected.
                if (group.IsSelected || group.GroupType == eGroup.RunCount)
                {
                    // The value is stored as text, and a null (an unhandled group type) becomes an
                    // empty string. Only WebResponseDetails also keeps the collection object in
                    // Tag, so its entries stay reachable; the other groups keep only text.
                    object value = GetValue(group.GroupType);
                    RunCollection.Add(new RunInformation()
                    {
                        GroupType = group.GroupType,
                        GroupId = group.Id,
                        GroupName = group.Name,
                        Key = RunIndex.ToString(),
                        RunIndex = RunIndex,
                        Value = value == null ? string.Empty : value.ToString(),
                        Tag = group.GroupType == eGroup.WebResponseDetails ? value : null
                    });
                }
            }
        }

        private object GetValue(eGroup groupType)
        {
            List<PBITestCaseBaseRunModel> runs = DashboardModelCollection;
            // The empty case must come first: Enumerable.Average, Min and Max throw on an empty
            // sequence. Text groups get "", details get an empty collection, and every other group
            // gets 0.
            if (runs.Count == 0)
            {
                if (groupType == eGroup.Message || groupType == eGroup.WebResponseCodes)
                    return string.Empty;
                if (groupType == eGroup.WebResponseDetails)
                    return new WebResponseModelCollection();
                return 0;
            }
            switch (groupType)
            {
                case eGroup.AverageRuntime:
                    // Unfinished runs (0) are included here. For example, 2.0, 4.0 and 0 average
                    // to 2.0.
                    return Math.Round(runs.Average(d => d.TotalTime), 2);
                case eGroup.MinimumRuntime:
                    // Runs that never finished (0 s) do not count as the fastest, unless all are 0.
                    var finished = runs.Where(d => d.TotalTime != 0.0).Select(d => d.TotalTime).ToList();
                    // For example, times 0, 3.2 and 5.1 give 3.2. If every run is 0, the result is
                    // 0.
                    return Math.Round(finished.Count > 0 ? finished.Min() : 0, 2);
                case eGroup.MaximumRuntime:
                    return Math.Round(runs.Max(d => d.TotalTime), 2);
                case eGroup.RunCount:
                case eGroup.TotalRuns:
                    // Both group types report the number of user runs.
                    return runs.Count;
                case eGroup.NumberOfFailures:
                    // Both Failed and Error count as failures.
                    return runs.Count(d => d.RunStatus == RunStatus.Failed || d.RunStatus == RunStatus.Error);
                case eGroup.TotalTimeouts:
                    // An SLA failure is a run slower than the time-out it was given.
                    return runs.Count(d => d.TimeOut > 0 && d.TotalTime > d.TimeOut);
                case eGroup.LoginTimeOuts:
                    return runs.Count(d => d.Login_Status == RunStatus.Failed);
                case eGroup.Message:
                    // Each non-empty message counts once. For example, "A", "A", "B" gives
                    // "A(2),B(1)".
                    return CountText(runs.Where(d => !string.IsNullOrEmpty(d.Message)).Select(d => new KeyValuePair<string, int>(d.Message, 1)));
                case eGroup.WebResponseCodes:
                    // Merges every run's code-to-count dictionary, skipping runs that have none.
                    return CountText(runs.Where(d => d.ResponseCode != null).SelectMany(d => d.ResponseCode));
                case eGroup.WebResponseDetails:
                    var collection = new WebResponseModelCollection();
                    // Gathers each run's non-null response collection into one new collection.
                    collection.AddRange(runs.Where(d => d.WebResponseModelCollection != null).Select(d => d.WebResponseModelCollection));
                    return collection;
                default:
                    // Group types not handled above give null, which Aggregate stores as an empty
                    // Value.
                    return null;
            }
        }

        /// <summary>"text(count)" per distinct text, joined by commas, e.g. "200(3),500(1)".</summary>
        private static string CountText(IEnumerable<KeyValuePair<string, int>> items)
        {
            var counts = new Dictionary<string, int>();
            foreach (var item in items)
            {
                // Adds the item's count to the running total for its text, starting from 0 the
                // first time the text is seen.
                counts[item.Key] = (counts.ContainsKey(item.Key) ? counts[item.Key] : 0) + item.Value;
            }
            return string.Join(",", counts.Select(s => s.Key + '(' + s.Value + ')'));
        }
    }
}
