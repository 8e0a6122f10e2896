/*
 * Holds the stored state of a report run and exposes part of it as bindable properties, most of
 * which raise a change notice on each set. ExecuteDifferenceQueries fills the comparison fields
 * together, one status, count and XML text per kind, from the queries held here. PostMessage is
 * how a run hands over its browser, which is kept here and passed on to the report's browser pool.
 */
using System;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Common.Events;
using static Selvivik.Common.DelegateFactory;

namespace Selvivik.CommonControls.Model.Report
{
    /// <summary>
    /// The stored state behind the report run's properties: the comparison counts, data and
    /// queries, the run duration and the final status of the test case.
    /// </summary>
    public partial class ReportRunModel : SelvivikViewModelBase
    {
        string _src_table_name;
        bool _isExpanded;
        string _trg_table_name;
        /// <summary>
        /// Each comparison kind keeps a status, a row count and the rows as XML text, all written
        /// together from one query result.
        /// </summary>
        EStatus _ONLY_IN_SRC_STATUS;
        int _ONLY_IN_SRC_Count;
        string _ONLY_IN_SRC_Data;
        EStatus _ONLY_IN_TGT_STATUS;
        int _ONLY_IN_TGT_Count;
        string _ONLY_IN_TGT_Data;
        int _DATA_DIFF_Count;
        EStatus _KEY_DATA_DIFF_STATUS;
        int _KEY_DATA_DIFF_Count;
        string _KEY_DATA_DIFF_Data;
        EStatus _MATCHED_VAL_STATUS;
        int _MATCHED_VAL_Count;
        string _MATCHED_VAL_Count_Data;
        EStatus _DUPLICATE_SOURCE_STATUS;
        int _DUPLICATE_SOURCE_CNT;
        string _DUPLICATE_SOURCE_DATA;
        EStatus _DUPLICATE_TARGET_STATUS;
        int _DUPLICATE_TARGET_CNT;
        string _DUPLICATE_TARGET_DATA;
        /// <summary>
        /// SQL text for each comparison kind; a blank query yields an empty table, so its count is
        /// 0 and, except for the matched kind, which always passes, its status is Pass.
        /// </summary>
        string _Only_In_Src_Query;
        string _Only_In_Target_Query;
        string _Data_Diff_Query;
        string _Matched_Data_Query;
        string _duplicateQuerySource;
        string _duplicateQueryTarget;
        string _uniqueId;
        double _runDuration;
        EStatus _final_runStatus;
        string _progressMessage;
        object _browserControl;
        public PostMessageDelegate PostCallBack;

        public double RunDuration { get { return _runDuration; } set { _runDuration = value; OnPropertyChanged(() => RunDuration); } }
        public EStatus final_runStatus { get { return _final_runStatus; } set { _final_runStatus = value; OnPropertyChanged(() => final_runStatus); } }
        public string ProgressMessage { get { return _progressMessage; } set { _progressMessage = value; OnPropertyChanged(() => ProgressMessage); } }
        /// <summary>
        /// Unlike its neighbours, this setter raises no change notice, so a bound view does not
        /// refresh when the value changes.
        /// </summary>
        public string targetdataString { get { return _targetdataString; } set { _targetdataString = value; } }
        public CompareResults CsvCompareResults { get; set; }
        public string RunUser { get; set; }
        public bool DefaultFiltersHasErrors { get; set; }
        public bool AppliedFiltersHasErrors { get; set; }
        public object BrowserControl { get { return _browserControl; } set { _browserControl = value; OnPropertyChanged(() => BrowserControl); } }
        public bool IsExpanded { get { return _isExpanded; } set { _isExpanded = value; OnPropertyChanged(() => IsExpanded); } }

        /// <summary>
        /// Keeps the browser a run reports and hands it to the report's browser pool under this
        /// run's UniqueId, as the report model does for its own runs.
        /// </summary>
        public void PostMessage(CustomDelegateArgs args)
        {
            // Only a request named browser (in any letter case) that carries data is taken; every
            // other message is ignored.
            if (args != null && args.Type == CustomEventArgType.Request && args.Data != null && args.Name.Equals("browser", StringComparison.InvariantCultureIgnoreCase))
            {
                // The browser is kept even when the report has no pool delegate, so the run still
                // holds it.
                BrowserControl = args.Data;
                if (Model != null && Model.BrowserPoolDelegate != null)
                    Model.BrowserPoolDelegate(new CustomDelegateArgs() { Name = Model.Name, Data = BrowserControl, Message = UniqueId, Action = "Add", Type = CustomEventArgType.Request, Id = Model.TestCaseId, PlanId = Test_Plan != null ? Test_Plan.Id : 0 });
            }
        }
    }
}
