/*
 * Declares the stored state of an upgrade run as properties. Most setters store the value and
 * raise a change notification so bound views refresh, while the plain auto-properties (ids, plan,
 * settings, queries) do not notify. Each of the six comparison kinds holds a status, a row count
 * and the rows as XML, which ExecuteDifferenceQueries fills from the matching query string. Source
 * and target table names are never returned as null.
 */
using System;
using Selvivik.Data;
using Selvivik.Entities;
using static Selvivik.Common.DelegateFactory;

namespace Selvivik.CommonControls.Model.Upgrade
{
    /// <summary>
    /// The state of one upgrade run: its pre- and post-upgrade runs, the outcome, and the counts,
    /// data and queries of the data comparison.
    /// </summary>
    public partial class UpgradeRunModel : SelvivikViewModelBase, IDisposable
    {
        /// <summary>
        /// Backing fields of the notifying properties below; writing one of them directly skips the
        /// change notification.
        /// </summary>
        RunModel _preRunModel;
        RunModel _postRunModel;
        EStatus _status;
        bool _isExpanded;
        EStatus _differences;
        string _message;
        string _runUser;
        string _src_table_name;
        string _trg_table_name;
        EStatus _ONLY_IN_SRC_STATUS;
        int _ONLY_IN_SRC_Count;
        string _ONLY_IN_SRC_Data;
        EStatus _ONLY_IN_TGT_STATUS;
        int _ONLY_IN_TGT_Count;
        string _ONLY_IN_TGT_Data;
        EStatus _KEY_DATA_DIFF_STATUS;
        int _KEY_DATA_DIFF_Count;
        string _KEY_DATA_DIFF_Data;
        EStatus _MATCHED_VAL_STATUS;
        int _MATCHED_VAL_Count;
        string _MATCHED_VAL_Data;
        EStatus _DUPLICATE_SOURCE_STATUS;
        int _DUPLICATE_SOURCE_CNT;
        string _DUPLICATE_SOURCE_DATA;
        EStatus _DUPLICATE_TARGET_STATUS;
        int _DUPLICATE_TARGET_CNT;
        string _DUPLICATE_TARGET_DATA;
        /// <summary>
        /// This is a public field, not a property, so setting it raises no notification.
        /// </summary>
        public PostMessageDelegate BrowserPoolDelegate;

        /// <summary>
        /// Id starts the result file names built by SetFileNames and CreateFileName: Id 12 with
        /// test case 7 gives 12_7_Pre and 12_7_Post.
        /// </summary>
        public int Id { get; set; }
        public int TestPlanRunId { get; set; }
        public int Parent_RunId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// This plan is passed to ExecuteQuery when the difference queries run.
        /// </summary>
        public TestPlan Test_Plan { get; set; }
        /// <summary>
        /// Read when the browser steps are built. CompareRowsCount caps the rows, and a value of 0
        /// or less falls back to the MaxRowsCount setting. CompareFilters asks for the default
        /// filters.
        /// </summary>
        public UpgradeSettings Settings { get; set; }
        /// <summary>
        /// Starts as an empty collection, so it is not null unless something sets it to null.
        /// </summary>
        public UpgradeRunModelCollection Children { get; set; } = new UpgradeRunModelCollection();
        public CompareResults ComparedResults { get; set; }
        public string DifferencesData { get; set; }
        public string Disposition { get; set; }
        public byte[] FiltersDifferences { get; set; }
        public bool HasFiltersErrors { get; set; }
        /// <summary>
        /// The six comparison queries, which ExecuteDifferenceQueries runs in this order; a null or
        /// blank one yields zero rows and so a Pass status.
        /// </summary>
        public string Only_In_Src_Query { get; set; }
        public string Only_In_Target_Query { get; set; }
        public string Data_Diff_Query { get; set; }
        public string Matched_Data_Query { get; set; }
        public string DuplicateQuerySource { get; set; }
        public string DuplicateQueryTarget { get; set; }

        /// <summary>
        /// SetFileNames skips a side whose run is null or whose run's Data is null.
        /// </summary>
        public RunModel PreRunModel { get { return _preRunModel; } set { _preRunModel = value; OnPropertyChanged(() => PreRunModel); } }
        public RunModel PostRunModel { get { return _postRunModel; } set { _postRunModel = value; OnPropertyChanged(() => PostRunModel); } }
        public EStatus Status { get { return _status; } set { _status = value; OnPropertyChanged(() => Status); } }
        public EStatus Differences { get { return _differences; } set { _differences = value; OnPropertyChanged(() => Differences); } }
        public string Message { get { return _message; } set { _message = value; OnPropertyChanged(() => Message); } }
        /// <summary>
        /// The getter turns a null name into an empty string and keeps it, without raising a
        /// notification.
        /// </summary>
        public string Source_Table_Name { get { return _src_table_name ?? (_src_table_name = string.Empty); } set { _src_table_name = value; OnPropertyChanged(() => Source_Table_Name); } }
        public string Target_Table_Name { get { return _trg_table_name ?? (_trg_table_name = string.Empty); } set { _trg_table_name = value; OnPropertyChanged(() => Target_Table_Name); } }
        /// <summary>
        /// ExecuteDifferenceQueries sets this to Fail when the only-in-source query returns one or
        /// more rows, and to Pass otherwise; the count and the XML beside it come from the same
        /// table.
        /// </summary>
        public EStatus ONLY_IN_SRC_STATUS { get { return _ONLY_IN_SRC_STATUS; } set { _ONLY_IN_SRC_STATUS = value; OnPropertyChanged(() => ONLY_IN_SRC_STATUS); } }
        public int ONLY_IN_SRC_Count { get { return _ONLY_IN_SRC_Count; } set { _ONLY_IN_SRC_Count = value; OnPropertyChanged(() => ONLY_IN_SRC_Count); } }
        public string ONLY_IN_SRC_Data { get { return _ONLY_IN_SRC_Data; } set { _ONLY_IN_SRC_Data = value; OnPropertyChanged(() => ONLY_IN_SRC_Data); } }
        public EStatus ONLY_IN_TGT_STATUS { get { return _ONLY_IN_TGT_STATUS; } set { _ONLY_IN_TGT_STATUS = value; OnPropertyChanged(() => ONLY_IN_TGT_STATUS); } }
        public int ONLY_IN_TGT_Count { get { return _ONLY_IN_TGT_Count; } set { _ONLY_IN_TGT_Count = value; OnPropertyChanged(() => ONLY_IN_TGT_Count); } }
        public string ONLY_IN_TGT_Data { get { return _ONLY_IN_TGT_Data; } set { _ONLY_IN_TGT_Data = value; OnPropertyChanged(() => ONLY_IN_TGT_Data); } }
        public EStatus KEY_DATA_DIFF_STATUS { get { return _KEY_DATA_DIFF_STATUS; } set { _KEY_DATA_DIFF_STATUS = value; OnPropertyChanged(() => KEY_DATA_DIFF_STATUS); } }
        public int KEY_DATA_DIFF_Count { get { return _KEY_DATA_DIFF_Count; } set { _KEY_DATA_DIFF_Count = value; OnPropertyChanged(() => KEY_DATA_DIFF_Count); } }
        public string KEY_DATA_DIFF_Data { get { return _KEY_DATA_DIFF_Data; } set { _KEY_DATA_DIFF_Data = value; OnPropertyChanged(() => KEY_DATA_DIFF_Data); } }
        /// <summary>
        /// ExecuteDifferenceQueries sets this to Pass whatever the matched row count is, since
        /// matched rows are not a difference.
        /// </summary>
        public EStatus MATCHED_VAL_STATUS { get { return _MATCHED_VAL_STATUS; } set { _MATCHED_VAL_STATUS = value; OnPropertyChanged(() => MATCHED_VAL_STATUS); } }
        public int MATCHED_VAL_Count { get { return _MATCHED_VAL_Count; } set { _MATCHED_VAL_Count = value; OnPropertyChanged(() => MATCHED_VAL_Count); } }
        public string MATCHED_VAL_Data { get { return _MATCHED_VAL_Data; } set { _MATCHED_VAL_Data = value; OnPropertyChanged(() => MATCHED_VAL_Data); } }
        /// <summary>
        /// The duplicate statuses follow the same rule as the only-in statuses: any returned row
        /// gives Fail, and no rows gives Pass.
        /// </summary>
        public EStatus DUPLICATE_SOURCE_STATUS { get { return _DUPLICATE_SOURCE_STATUS; } set { _DUPLICATE_SOURCE_STATUS = value; OnPropertyChanged(() => DUPLICATE_SOURCE_STATUS); } }
        public int DUPLICATE_SOURCE_CNT { get { return _DUPLICATE_SOURCE_CNT; } set { _DUPLICATE_SOURCE_CNT = value; OnPropertyChanged(() => DUPLICATE_SOURCE_CNT); } }
        public string DUPLICATE_SOURCE_DATA { get { return _DUPLICATE_SOURCE_DATA; } set { _DUPLICATE_SOURCE_DATA = value; OnPropertyChanged(() => DUPLICATE_SOURCE_DATA); } }
        public EStatus DUPLICATE_TARGET_STATUS { get { return _DUPLICATE_TARGET_STATUS; } set { _DUPLICATE_TARGET_STATUS = value; OnPropertyChanged(() => DUPLICATE_TARGET_STATUS); } }
        public int DUPLICATE_TARGET_CNT { get { return _DUPLICATE_TARGET_CNT; } set { _DUPLICATE_TARGET_CNT = value; OnPropertyChanged(() => DUPLICATE_TARGET_CNT); } }
        public string DUPLICATE_TARGET_DATA { get { return _DUPLICATE_TARGET_DATA; } set { _DUPLICATE_TARGET_DATA = value; OnPropertyChanged(() => DUPLICATE_TARGET_DATA); } }
        public bool IsExpanded { get { return _isExpanded; } set { _isExpanded = value; OnPropertyChanged(() => IsExpanded); } }
    }
}
