/*
 * Holds one catalog view and everything gathered for it: its identity and names, selection and
 * comparison options, per-column settings, its list of Catalog_Rule objects, and run results. The
 * run results include benchmark and result tables, row counts, query strings, source and target
 * table names, and three status values. Run-time members are marked JsonIgnore, so Newtonsoft
 * serialization keeps only the view's definition: identity, names, options, load status, platform,
 * column settings and rules. Clone copies a narrower definition and deep-copies the settings and
 * rules. Most table, string and collection getters create or substitute an empty value on first
 * read, so bindings never see null there.
 */
namespace Selvivik.CommonControls.Model.Catalog
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
    using System.Data;
    using Selvivik.ArchitectedInterfaces;


    /// <summary>
    /// The view owns its rule list. Rules hold a C_View reference, but nothing in this class sets
    /// it.
    /// </summary>
    public class Catalog_View: SelvivikViewModelBase
    {
        /// <summary>
        /// Views start selected and with all three comparison options switched on; Clone copies
        /// whatever values are current at the time.
        /// </summary>
        private bool _is_selected = true;

        private DataTable _benchmark_data;
        private DataTable _result_data;
        private int _benchmark_Cnt;
        private int _result_Cnt;

        private int _Only_In_Src_Cnt;
        private int _Only_In_Target_Cnt;
        private int _Data_Diff_Cnt;

        private String _benchmark_Query;
        private String _Result_Query;
        private String _Only_In_Src_Query;
        private String _Only_In_Target_Query;
        [JsonIgnore]
        private string _source_tableName;
        [JsonIgnore]
        private string _target_tableName;
        [JsonIgnore]
        private String _Data_Diff_Query;
        private DataTable _only_In_Src_Data;
        private DataTable _only_In_Tgt_Data;
        private DataTable _diff_Data;
        private bool _OnlyinBenchmark = true;
        private bool _OnlyinRun = true;
        private bool _JoinBased_Differences = true;
        private int _Result_Data_Count;
        private DataTable _Result_Datatable;
        /// <summary>
        /// These three use RunStatus, while Load_Status uses EStatus from Selvivik.Entities. The
        /// two enums are separate types and are not interchangeable.
        /// </summary>
        private RunStatus _Status;
        private RunStatus _Regression_Status;

        private RunStatus _RuleStatus;
        private int _ViewId;
        private VisualRule_RunCollection _Catalog_Views_Runs;
        private string _ViewName;
        private EStatus _Load_Status;
        private string _RunViewName;
        private string _displayName;
        private BISoftware _biplatform;
        private DataTable _ViewData;
        /// <summary>
        /// This is the only collection created when the object is constructed rather than on first
        /// read. The setter still accepts null, and the getter then returns null.
        /// </summary>
        private RunSettingsCollection _View_Column_Settings = new RunSettingsCollection();
        private List<Catalog_Rule> _CatalogRules;
        /// <summary>
        /// Builds a new view from the definition only. It copies the id, names, column settings,
        /// selection, the three comparison options and a cloned rule list. Load_Status, biplatform,
        /// every data table, count, query, table name and status keep their defaults on the copy,
        /// and any lazily created members are rebuilt empty when first read.
        /// </summary>
        public object Clone()
        {
            Catalog_View CatalogView = new Catalog_View();
            CatalogView.ViewId = ViewId;
            CatalogView.ViewName = ViewName;
            CatalogView.DisplayName = DisplayName;
            CatalogView.RunViewName = RunViewName;
            // A serialize-then-deserialize round trip gives the clone its own settings collection,
            // so editing one view's settings cannot change the other's. Only what Newtonsoft
            // serializes for RunSettingsCollection survives the copy.
            CatalogView.View_Column_Settings = JsonConvert.DeserializeObject<RunSettingsCollection>(JsonConvert.SerializeObject(View_Column_Settings));
            CatalogView.Is_Selected = Is_Selected;
            CatalogView.OnlyinBenchmark = OnlyinBenchmark;
            CatalogView.OnlyinRun = OnlyinRun;
            CatalogView.JoinBased_Differences = JoinBased_Differences;
            // A fresh list is assigned before copying, so the clone never shares the source list.
            // Each rule is copied through Catalog_Rule.Clone, which leaves C_View unset, so the
            // copied rules do not point at either view.
            CatalogView.CatalogRules = new List<Catalog_Rule>();
            foreach (Catalog_Rule catalog_Rule in this.CatalogRules)
            {
                CatalogView.CatalogRules.Add((Catalog_Rule)catalog_Rule.Clone());
            }
            return CatalogView;
        }

        /// <summary>
        /// All run-time DataTables are lazily created empty on first read, without a change
        /// notification, and are excluded from JSON. Assigning null makes the next read create a
        /// new empty table.
        /// </summary>
        [JsonIgnore]
        public System.Data.DataTable Benchmark_Data {
            get
            {
                if(_benchmark_data == null)
                {
                    _benchmark_data = new System.Data.DataTable();
                }
                return _benchmark_data;
            }
            set
            {
                _benchmark_data = value;
                this.OnPropertyChanged(() => this.Benchmark_Data);
            }
        }

        [JsonIgnore]
        public System.Data.DataTable Result_Data
        {
            get
            {
                if (_result_data == null)
                {
                    _result_data = new System.Data.DataTable();
                }
                return _result_data;
            }
            set
            {
                _result_data = value;
                this.OnPropertyChanged(() => this.Result_Data);
            }
        }
        /// <summary>
        /// Counts are plain ints, 0 until set, and are not serialized or cloned.
        /// </summary>
        [JsonIgnore]
        public int Benchmark_Cnt
        {
            get
            {
                return _benchmark_Cnt;
            }
            set
            {
                _benchmark_Cnt = value;
                this.OnPropertyChanged(() => this.Benchmark_Cnt);
            }
        }
        [JsonIgnore]
        public int Result_Cnt
        {
            get
            {
                return _result_Cnt;
            }
            set
            {
                _result_Cnt = value;
                this.OnPropertyChanged(() => this.Result_Cnt);
            }
        }
        [JsonIgnore]
        public int Only_In_Src_Cnt
        {
            get
            {
                return _Only_In_Src_Cnt;
            }
            set
            {
                _Only_In_Src_Cnt = value;
                this.OnPropertyChanged(() => this.Only_In_Src_Cnt);
            }
        }
        [JsonIgnore]
        public int Only_In_Target_Cnt
        {
            get
            {
                return _Only_In_Target_Cnt;
            }
            set
            {
                _Only_In_Target_Cnt = value;
                this.OnPropertyChanged(() => this.Only_In_Target_Cnt);
            }
        }
        [JsonIgnore]
        public int Data_Diff_Cnt
        {
            get
            {
                return _Data_Diff_Cnt;
            }
            set
            {
                _Data_Diff_Cnt = value;
                this.OnPropertyChanged(() => this.Data_Diff_Cnt);
            }
        }

        /// <summary>
        /// This and the other query and table-name getters below turn null into an empty string and
        /// store it back, so they never return null.
        /// </summary>
        [JsonIgnore]
        public String Benchmark_Query
        {
            get
            {
                if(string.IsNullOrEmpty(_benchmark_Query))
                {
                    _benchmark_Query = string.Empty;
                }
                return _benchmark_Query;
            }
            set
            {
                _benchmark_Query = value;
                this.OnPropertyChanged(() => this.Benchmark_Query);
            }
        }
        [JsonIgnore]
        public String Result_Query
        {
            get
            {
                if (string.IsNullOrEmpty(_Result_Query))
                {
                    _Result_Query = string.Empty;
                }
                return _Result_Query;
            }
            set
            {
                _Result_Query = value;
                this.OnPropertyChanged(() => this.Result_Query);
            }
        }
        [JsonIgnore]
        public String Only_In_Src_Query
        {
            get
            {
                if (string.IsNullOrEmpty(_Only_In_Src_Query))
                {
                    _Only_In_Src_Query = string.Empty;
                }
                return _Only_In_Src_Query;
            }
            set
            {
                _Only_In_Src_Query = value;
                this.OnPropertyChanged(() => this.Only_In_Src_Query);
            }
        }
        [JsonIgnore]
        public String Only_In_Target_Query
        {
            get
            {
                if (string.IsNullOrEmpty(_Only_In_Target_Query))
                {
                    _Only_In_Target_Query = string.Empty;
                }
                return _Only_In_Target_Query;
            }
            set
            {
                _Only_In_Target_Query = value;
                this.OnPropertyChanged(() => this.Only_In_Target_Query);
            }
        }
        /// <summary>
        /// The JsonIgnore on the backing fields below sits on private fields. The public properties
        /// carry their own JsonIgnore as well.
        /// </summary>
        [JsonIgnore]
        public string Source_tableName
        {
            get
            {
                if(string.IsNullOrEmpty(_source_tableName))
                {
                    _source_tableName = string.Empty;
                }
                return _source_tableName;
            }
            set
            {
                _source_tableName = value;
                this.OnPropertyChanged(() => this.Source_tableName);
            }
        }
        [JsonIgnore]
        public string Target_tableName
        {
            get
            {
                if (string.IsNullOrEmpty(_target_tableName))
                {
                    _target_tableName = string.Empty;
                }
                return _target_tableName;
            }
            set
            {
                _target_tableName = value;
                this.OnPropertyChanged(() => this.Target_tableName);
            }
        }
        [JsonIgnore]
        public String Data_Diff_Query
        {
            get
            {
                if (string.IsNullOrEmpty(_Data_Diff_Query))
                {
                    _Data_Diff_Query = string.Empty;
                }
                return _Data_Diff_Query;
            }
            set
            {
                _Data_Diff_Query = value;
                this.OnPropertyChanged(() => this.Data_Diff_Query);
            }
        }
        /// <summary>
        /// Same lazy pattern as Benchmark_Data. A table read before any assignment stays the same
        /// instance until it is replaced through the setter.
        /// </summary>
        [JsonIgnore]
        public System.Data.DataTable only_In_Src_Data
        {
            get
            {
                if (_only_In_Src_Data == null)
                {
                    _only_In_Src_Data = new System.Data.DataTable();
                }
                return _only_In_Src_Data;
            }
            set
            {
                _only_In_Src_Data = value;
                this.OnPropertyChanged(() => this.only_In_Src_Data);
            }
        }
        [JsonIgnore]
        public System.Data.DataTable only_In_Tgt_Data
        {
            get
            {
                if (_only_In_Tgt_Data == null)
                {
                    _only_In_Tgt_Data = new System.Data.DataTable();
                }
                return _only_In_Tgt_Data;
            }

            set
            {
                _only_In_Tgt_Data = value;
                this.OnPropertyChanged(() => this.only_In_Tgt_Data);
            }
        }
        [JsonIgnore]
        public System.Data.DataTable diff_Data
        {
            get
            {
                if (_diff_Data == null)
                {
                    _diff_Data = new System.Data.DataTable();
                }
                return _diff_Data;
            }

            set
            {
                _diff_Data = value;
                this.OnPropertyChanged(() => this.diff_Data);
            }
        }
        [JsonIgnore]
        public int Result_Data_Count
        {
            get
            {
                return _Result_Data_Count;
            }
            set
            {
                _Result_Data_Count = value;
                this.OnPropertyChanged(() => this.Result_Data_Count);
            }
        }

        /// <summary>
        /// Kept separately from Result_Data and Result_Data_Count; nothing in this class keeps the
        /// table and the count in step.
        /// </summary>
        [JsonIgnore]
        public System.Data.DataTable Result_Datatable
        {
            get
            {
                if (_Result_Datatable == null)
                {
                    _Result_Datatable = new System.Data.DataTable();
                }
                return _Result_Datatable;
            }

            set
            {
                _Result_Datatable = value;
                this.OnPropertyChanged(() => this.Result_Datatable);
            }
        }

        /// <summary>
        /// Status, Regression_Status and RuleStatus are run-time values, so they are not
        /// serialized, and a clone starts with each at the RunStatus default.
        /// </summary>
        [JsonIgnore]
        public RunStatus Status
        {
            get
            {
                return _Status;
            }
            set
            {
                _Status = value;
                this.OnPropertyChanged(() => this.Status);
            }
        }
        [JsonIgnore]
        public RunStatus Regression_Status
        {
            get
            {
                return _Regression_Status;
            }
            set
            {
                _Regression_Status = value;
                this.OnPropertyChanged(() => this.Regression_Status);
            }
        }
        [JsonIgnore]
        public RunStatus RuleStatus
        {
            get
            {
                return _RuleStatus;
            }
            set
            {
                _RuleStatus = value;
                this.OnPropertyChanged(() => this.RuleStatus);
            }
        }

         /// <summary>
         /// Serialized and cloned, so a saved or copied view keeps its selection state.
         /// </summary>
         public bool Is_Selected
        {
            get
            {
                return _is_selected;
            }
            set
            {
                _is_selected = value;
                this.OnPropertyChanged(() => this.Is_Selected);
            }
        }
        /// <summary>
        /// OnlyinBenchmark, OnlyinRun and JoinBased_Differences are independent flags; no code here
        /// requires at least one of them to be true.
        /// </summary>
        public bool OnlyinBenchmark
        {
            get
            {
                return _OnlyinBenchmark;
            }
            set
            {
                _OnlyinBenchmark = value;
                this.OnPropertyChanged(() => OnlyinBenchmark);
            }
        }
        public bool OnlyinRun
        {
            get
            {
                return _OnlyinRun;
            }
            set
            {
                _OnlyinRun = value;
                this.OnPropertyChanged(() => OnlyinRun);
            }
        }

        public bool JoinBased_Differences
        {
            get
            {
                return _JoinBased_Differences;
            }
            set
            {
                _JoinBased_Differences = value;
                this.OnPropertyChanged(() => JoinBased_Differences);
            }
        }

         /// <summary>
         /// Serialized and cloned; Catalog_Rule and Catalog_View_Columns carry a ViewId of their
         /// own, and this class does not check that they match.
         /// </summary>
         public int ViewId
        {
            get
            {
                return _ViewId;
            }
            set
            {
                _ViewId = value;
                this.OnPropertyChanged(() => this.ViewId);
            }
        }
        /// <summary>
        /// Created empty on first read and excluded from JSON and from Clone, so every copy starts
        /// with no runs.
        /// </summary>
        [JsonIgnore]
        public VisualRule_RunCollection Catalog_Views_Runs
        {
            get
            {
                if(_Catalog_Views_Runs == null)
                {
                    _Catalog_Views_Runs = new VisualRule_RunCollection();
                }
                return _Catalog_Views_Runs;
            }
            set
            {
                _Catalog_Views_Runs = value;
                this.OnPropertyChanged(() => Catalog_Views_Runs);
            }
        }

        public string ViewName
        {
            get
            {
                return _ViewName;
            }
            set
            {
                _ViewName = value;
                this.OnPropertyChanged(() => ViewName);
            }
        }

        /// <summary>
        /// Serialized but not copied by Clone, so a cloned view starts at the EStatus default.
        /// </summary>
        public EStatus Load_Status
        {
            get
            {
                return _Load_Status;
            }
            set
            {
                _Load_Status = value;
                this.OnPropertyChanged(() => Load_Status);
            }
        }

        public string RunViewName
        {
            get
            {
                return _RunViewName;
            }
            set
            {
                _RunViewName = value;
                this.OnPropertyChanged(() => RunViewName);
            }
        }

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
                OnPropertyChanged(() => DisplayName);
            }

        }
        /// <summary>
        /// Serialized but not copied by Clone; a cloned view has no platform until one is assigned.
        /// </summary>
        public BISoftware biplatform
        {
            get
            {
                return _biplatform;
            }
            set
            {
                _biplatform = value;
                OnPropertyChanged(() => biplatform);
            }
        }
        /// <summary>
        /// On first read an empty table is created and named with ViewName at that moment. Renaming
        /// the view later does not rename an existing table.
        /// </summary>
        [JsonIgnore]
        public DataTable ViewData
        {
            get
            {
                if (_ViewData == null)
                {
                    _ViewData = new DataTable(this.ViewName);
                }
                return _ViewData;
            }
            set
            {
                _ViewData = value;
                OnPropertyChanged(() => ViewData);
            }
        }
        /// <summary>
        /// Serialized with the view. Clone deep-copies it, while the setter just stores the
        /// reference it is given.
        /// </summary>
        public RunSettingsCollection View_Column_Settings
        {
            get
            {
                return _View_Column_Settings;
            }
            set
            {
                _View_Column_Settings = value;
                OnPropertyChanged(() => View_Column_Settings);
            }
        }
        /// <summary>
        /// Never returns null after a null assignment, because the getter replaces null with an
        /// empty list. Adding to the list directly does not raise a change notification; only
        /// replacing it through the setter does.
        /// </summary>
        public List<Catalog_Rule> CatalogRules
        {
            get
            {
                if(_CatalogRules == null)
                {
                    _CatalogRules = new List<Catalog_Rule>();
                }
                return _CatalogRules;
            }
            set
            {
                _CatalogRules = value;
                OnPropertyChanged(()=> CatalogRules);
            }
        }

    }
}
