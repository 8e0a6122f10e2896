/*
 * Models the outcome of running one data rule, for binding. It holds record counts, status text
 * and colours, the rule's id, name, description and query, the returned data and table name, and a
 * bad-records flag. Every setter stores its value and then passes a lambda naming the property to
 * OnPropertyChanged from DataModelBase. Query, Result_Data and Table_Name turn a null backing
 * value into an empty string when read. VisualDataRulesRunCollection is an observable list of
 * these results, and its constructors and bulk Add append the given objects one at a time.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model
{
    public class Visual_Rule_Run : DataModelBase
    {
        public Visual_Rule_Run()
            : base()
        {

        }

        /// <summary>
        /// The three counts are independent and nothing here ties them together. For example,
        /// setting Total_Count to 10 leaves Good_Records_Count and Bad_Records_Count unchanged.
        /// </summary>
        private int _Total_Count;
        public int Total_Count
        {
            get
            {
                return _Total_Count;
            }
            set
            {
                _Total_Count = value;
                OnPropertyChanged(() => Total_Count);
            }
        }

        private int _Good_Records_Count;
        public int Good_Records_Count
        {
            get
            {
                return _Good_Records_Count;
            }
            set
            {
                _Good_Records_Count = value;
                OnPropertyChanged(() => Good_Records_Count);
            }
        }

        private int _Bad_Records_Count;
        public int Bad_Records_Count
        {
            get
            {
                return _Bad_Records_Count;
            }
            set
            {
                _Bad_Records_Count = value;
                OnPropertyChanged(() => Bad_Records_Count);
            }
        }

        private string _Run_Status;
        public string Run_Status
        {
            get
            {
                return _Run_Status;
            }
            set
            {
                _Run_Status = value;
                OnPropertyChanged(() => Run_Status);
            }
        }

        private string _Run_Error_Message;
        public string Run_Error_Message
        {
            get
            {
                return _Run_Error_Message;
            }
            set
            {
                _Run_Error_Message = value;
                OnPropertyChanged(() => Run_Error_Message);
            }
        }

        /// <summary>
        /// The status colour is held twice: as a string here and as a System.Drawing.Brush below.
        /// Setting one does not update the other.
        /// </summary>
        private string _Status_Foreground;
        public string Status_Foreground
        {
            get
            {
                return _Status_Foreground;
            }
            set
            {
                _Status_Foreground = value;
                OnPropertyChanged(() => Status_Foreground);
            }
        }

        private System.Drawing.Brush _Rule_Run_Status_Foreground;
        public System.Drawing.Brush Rule_Run_Status_Foreground
        {
            get
            {
                return _Rule_Run_Status_Foreground;
            }
            set
            {
                _Rule_Run_Status_Foreground = value;
                OnPropertyChanged(() => Rule_Run_Status_Foreground);
            }
        }

        private int _Rule_Id;
        public int Rule_Id
        {
            get { return _Rule_Id; }
            set
            {
                _Rule_Id = value;
                OnPropertyChanged(() => Rule_Id);
            }
        }

        private string _Rule_Name;
        public string Rule_Name
        {
            get { return _Rule_Name; }
            set
            {
                _Rule_Name = value;
                OnPropertyChanged(() => Rule_Name);
            }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged(() => Description);
            }
        }

        /// <summary>
        /// As with Result_Data and Table_Name, a null value becomes an empty string on first read
        /// and stays stored. No change notification is raised for that swap.
        /// </summary>
        private string _Query;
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
                OnPropertyChanged(() => Query);
            }
        }

        /// <summary>
        /// Holds the run's returned data as one string. It reads as empty until a value is set.
        /// </summary>
        private string _Result_Data;
        public string Result_Data
        {
            get
            {
                if (_Result_Data == null)
                {
                    _Result_Data = string.Empty;
                }
                return _Result_Data;
            }
            set
            {
                _Result_Data = value;
                OnPropertyChanged(() => Result_Data);
            }
        }

        private string _Table_Name;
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
                OnPropertyChanged(() => Table_Name);
            }
        }

        /// <summary>
        /// Unlike the rule model, there is no good_records companion here. This flag defaults to
        /// false.
        /// </summary>
        private bool _bad_records;
        public bool bad_records
        {
            get
            {
                return _bad_records;
            }
            set
            {
                _bad_records = value;
                OnPropertyChanged(() => bad_records);
            }
        }
    }
    public class VisualDataRulesRunCollection : ObservableCollection<Visual_Rule_Run>
    {
        public VisualDataRulesRunCollection()
            : base()
        {

        }

        /// <summary>
        /// Wraps a single run result so it can be bound as a one-item list.
        /// </summary>
        public VisualDataRulesRunCollection(Visual_Rule_Run model)
        {
            this.Add(model);
        }

        public VisualDataRulesRunCollection(IEnumerable<Visual_Rule_Run> collection)
        {
            foreach (var obj in collection)
            {
                this.Add(obj);
            }
        }

        /// <summary>
        /// Copies the items of another run collection into a new one. The result objects themselves
        /// are shared, so editing one shows in both lists.
        /// </summary>
        public VisualDataRulesRunCollection(VisualDataRulesRunCollection collection)
        {
            foreach (var obj in collection)
            {
                this.Add(obj);
            }
        }

        /// <summary>
        /// Appends every item of the given collection in order, raising one collection-change
        /// notification per item.
        /// </summary>
        public void Add(VisualDataRulesRunCollection collection)
        {
            foreach (var obj in collection)
            {
                this.Add(obj);
            }
        }
    }
}
