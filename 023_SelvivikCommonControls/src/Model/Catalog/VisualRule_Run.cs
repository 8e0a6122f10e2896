/*
 * Holds the state of one rule run as a bindable object: ids linking it to a rule, test case, test
 * case run, tp run and view, plus its counts, status, display colours, query text and result data.
 * Every setter stores the value and then calls the inherited OnPropertyChanged. No setter checks
 * whether the value actually changed, so assigning the same value still notifies. Several getters
 * replace a null backing field with a default on first read without notifying, so those properties
 * never return null. Nothing here derives one property from another; callers set each one.
 */
using System.Data;
using System.Drawing;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.Catalog
{
    public class VisualRule_Run : SelvivikViewModelBase
    {
        /// <summary>
        /// The three counts are independent fields that start at zero. Nothing in this class ties
        /// Good plus Bad to Total.
        /// </summary>
        private int _Total_Count = 0;
        private string _Table_Name;
        private int _Good_Records_Count = 0;
        private int _Bad_Records_Count = 0;
        /// <summary>
        /// Until Run_Status is assigned, this holds the EStatus value whose underlying number is
        /// zero.
        /// </summary>
        private EStatus _Run_Status;
        private string _Status_Foreground;
        /// <summary>
        /// A System.Drawing brush. The class stores the reference and never disposes it, so whoever
        /// creates the brush remains responsible for it.
        /// </summary>
        private Brush _Rule_Run_Status_Foreground;
        private int _Rule_Id = 0;
        private int _tp_Run_Id = 0;
        private string _Testcase_Name;
        private int _tc_Id = 0;
        private int _tc_run_Id = 0;
        private int _Rule_Run_Id = 0;
        private string _Rule_Name;
        private string _Column_Name;
        private string _report_Name;
        private string _View_Name;
        private int _View_Id = 0;
        private string _RunViewName;
        private string _Query;
        private string _TotalQuery;
        /// <summary>
        /// Starts null; the ResultData getter replaces it with an empty table the first time it is
        /// read.
        /// </summary>
        private DataTable _ResultData = null;
        private string _Bad_Records_Data;
        private string _Records_Data;
        private string _Good_Records_Data;
        private string _Rule_Desc;
        /// <summary>
        /// A flag kept apart from _Bad_Records_Count; setting one never changes the other.
        /// </summary>
        private bool _bad_records = false;

        public int Total_Count
        {
            get
            {
                return _Total_Count;
            }

            set
            {
                _Total_Count = value;
                this.OnPropertyChanged(() => this.Total_Count);
            }
        }
        public int Good_Records_Count
        {
            get
            {
                return _Good_Records_Count;
            }

            set
            {
                _Good_Records_Count = value;
                this.OnPropertyChanged(() => this.Good_Records_Count);
            }
        }
        public int Bad_Records_Count
        {
            get
            {
                return _Bad_Records_Count;
            }

            set
            {
                _Bad_Records_Count = value;
                this.OnPropertyChanged(() => this.Bad_Records_Count);
            }
        }
        public EStatus Run_Status
        {
            get
            {
                return _Run_Status;
            }

            set
            {
                _Run_Status = value;
                this.OnPropertyChanged(() => this.Run_Status);
            }
        }
        /// <summary>
        /// Holds a colour as text, while Rule_Run_Status_Foreground holds a Brush. The two are set
        /// separately and neither updates the other.
        /// </summary>
        public string Status_Foreground
        {
            get
            {
                return _Status_Foreground;
            }

            set
            {
                _Status_Foreground = value;
                this.OnPropertyChanged(() => this.Status_Foreground);
            }
        }
        public Brush Rule_Run_Status_Foreground
        {
            get
            {
                return _Rule_Run_Status_Foreground;
            }

            set
            {
                _Rule_Run_Status_Foreground = value;
                this.OnPropertyChanged(() => this.Rule_Run_Status_Foreground);
            }
        }
        public int Rule_Id
        {
            get
            {
                return _Rule_Id;
            }

            set
            {
                _Rule_Id = value;
                this.OnPropertyChanged(() => this.Rule_Id);
            }
        }
        public int tp_Run_Id
        {
            get
            {
                return _tp_Run_Id;
            }

            set
            {
                _tp_Run_Id = value;
                this.OnPropertyChanged(() => this.tp_Run_Id);
            }
        }
        public string Testcase_Name
        {
            get
            {
                return _Testcase_Name;
            }

            set
            {
                _Testcase_Name = value;
                this.OnPropertyChanged(() => this.Testcase_Name);
            }
        }
        public int tc_Id
        {
            get
            {
                return _tc_Id;
            }

            set
            {
                _tc_Id = value;
                this.OnPropertyChanged(() => this.tc_Id);
            }
        }
        public int tc_run_Id
        {
            get
            {
                return _tc_run_Id;
            }

            set
            {
                _tc_run_Id = value;
                this.OnPropertyChanged(() => this.tc_run_Id);
            }
        }
        public int Rule_Run_Id
        {
            get
            {
                return _Rule_Run_Id;
            }

            set
            {
                _Rule_Run_Id = value;
                this.OnPropertyChanged(() => this.Rule_Run_Id);
            }
        }
        public string Rule_Name
        {
            get
            {
                return _Rule_Name;
            }

            set
            {
                _Rule_Name = value;
                this.OnPropertyChanged(() => this.Rule_Name);
            }
        }
        public string Column_Name
        {
            get
            {
                return _Column_Name;
            }

            set
            {
                _Column_Name = value;
                this.OnPropertyChanged(() => this.Column_Name);
            }
        }
        public string Report_Name
        {
            get
            {
                return _report_Name;
            }

            set
            {
                _report_Name = value;
                this.OnPropertyChanged(() => this.Report_Name);
            }
        }
        public string View_Name
        {
            get
            {
                return _View_Name;
            }

            set
            {
                _View_Name = value;
                this.OnPropertyChanged(() => this.View_Name);
            }
        }
        public int View_Id
        {
            get
            {
                return _View_Id;
            }

            set
            {
                _View_Id = value;
                this.OnPropertyChanged(() => this.View_Id);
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
                this.OnPropertyChanged(() => this.RunViewName);
            }
        }
        /// <summary>
        /// If the field is null, whether never set or after assigning null, the getter stores
        /// string.Empty and returns it. That write raises no notification, but a null assignment
        /// has already notified through the setter, so the next read by a bound view gets "".
        /// </summary>
        public string Query
        {
            get
            {
                if (_Query == null)
                {
                    _Query = string.Empty;
                }
                return _Query;
            }

            set
            {
                _Query = value;
                this.OnPropertyChanged(() => this.Query);
            }
        }
        /// <summary>
        /// Same null-to-empty rule as Query, applied to the total query text.
        /// </summary>
        public string TotalQuery
        {
            get
            {
                if (_TotalQuery == null)
                {
                    _TotalQuery = string.Empty;
                }
                return _TotalQuery;
            }

            set
            {
                _TotalQuery = value;
                this.OnPropertyChanged(() => this.TotalQuery);
            }
        }
        /// <summary>
        /// On first read, or after ResultData was set to null, the getter creates and keeps a new
        /// table named TabData with no columns or rows. Earlier data is not restored, and creating
        /// the table raises no notification.
        /// </summary>
        public DataTable ResultData
        {
            get
            {
                if (_ResultData == null)
                {
                    _ResultData = new DataTable("TabData");
                }
                return _ResultData;
            }

            set
            {
                _ResultData = value;
                this.OnPropertyChanged(() => this.ResultData);
            }
        }
        /// <summary>
        /// Same null-to-empty rule as Query. This text is kept separately from Bad_Records_Count
        /// and bad_records.
        /// </summary>
        public string Bad_Records_Data
        {
            get
            {
                if (_Bad_Records_Data == null)
                {
                    _Bad_Records_Data = string.Empty;
                }
                return _Bad_Records_Data;
            }

            set
            {
                _Bad_Records_Data = value;
                this.OnPropertyChanged(() => this.Bad_Records_Data);
            }
        }
        /// <summary>
        /// Same null-to-empty rule as Query.
        /// </summary>
        public string Records_Data
        {
            get
            {
                if (_Records_Data == null)
                {
                    _Records_Data = string.Empty;
                }
                return _Records_Data;
            }

            set
            {
                _Records_Data = value;
                this.OnPropertyChanged(() => this.Records_Data);
            }
        }
        /// <summary>
        /// Same null-to-empty rule as Query. Nothing checks this text against Good_Records_Count.
        /// </summary>
        public string Good_Records_Data
        {
            get
            {
                if (_Good_Records_Data == null)
                {
                    _Good_Records_Data = string.Empty;
                }
                return _Good_Records_Data;
            }

            set
            {
                _Good_Records_Data = value;
                this.OnPropertyChanged(() => this.Good_Records_Data);
            }
        }
        public string Rule_Desc
        {
            get
            {
                // IsNullOrEmpty has the same effect here as the null checks in the other getters:
                // null becomes string.Empty and "" stays "". So Rule_Desc never returns null.
                if (string.IsNullOrEmpty(_Rule_Desc))
                {
                    _Rule_Desc = string.Empty;
                }
                return _Rule_Desc;
            }

            set
            {
                _Rule_Desc = value;
                this.OnPropertyChanged(() => this.Rule_Desc);
            }
        }
        /// <summary>
        /// Same null-to-empty rule as Query. Unlike View_Name or Rule_Name, Table_Name never
        /// returns null.
        /// </summary>
        public string Table_Name
        {
            get
            {
                if (_Table_Name == null)
                {
                    _Table_Name = string.Empty;
                }
                return _Table_Name;
            }

            set
            {
                _Table_Name = value;
                this.OnPropertyChanged(() => this.Table_Name);
            }
        }
        /// <summary>
        /// Set independently of Bad_Records_Count. A count of, say, 5 bad records leaves this false
        /// unless a caller sets it.
        /// </summary>
        public bool bad_records
        {
            get
            {
                return _bad_records;
            }
            set
            {
                _bad_records = value;
                this.OnPropertyChanged(() => this.bad_records);
            }
        }

        /// <summary>
        /// Leaves every id and count at zero and every lazily defaulted member unset until it is
        /// first read.
        /// </summary>
        public VisualRule_Run() : base()
        {
        }
    }
}
