using System.ComponentModel;
using System.Collections.ObjectModel;

namespace Rules
{
    //This class is used to store the costum rules in the table data screen rules sheet
    public class CustomRuleData : INotifyPropertyChanged
    {
        #region fields

        private string _ruleName;
        private string _PickListId;
        private string _xml;
        private string _ruleSqlQuery;
        private string _ruleFileLocation;
        private bool _isSqlQuery;
        private bool _IsPickListQuery;
        /// <summary>
        /// Starts as an empty string rather than null, as does _Exist_NoExist, so these two read as
        /// empty until set; the other string fields start null.
        /// </summary>
        private string _msgType = "";
        private string _Exist_NoExist = "";
        #endregion

        #region properties

        /// <summary>
        /// Get/Set the rule name for custom rule
        /// </summary>
        public string RuleName
        {
            get { return _ruleName; }
            set
            {
                _ruleName = value;
                // Raised on every assignment, as in every notifying setter here, even when the new
                // value equals the old one.
                OnPropertyChanged("RuleName");
            }
        }

        /// <summary>
        /// Get/Set the pick list id for rule
        /// </summary>
        public string PickListId
        {
            get { return _PickListId; }
            set
            {
                _PickListId = value;
                OnPropertyChanged("PickListId");
            }
        }


        /// <summary>
        /// Get/Set the rule XML or pick list items
        /// </summary>
        public string Xml
        {
            get { return _xml; }
            set
            {
                _xml = value;
                OnPropertyChanged("Xml");
            }
        }

        /// <summary>
        /// Get/Set the error message or warning
        /// </summary>
        public string MsgType
        {
            get { return _msgType; }
            // Unlike most properties here, this setter raises no PropertyChanged, so a bound view
            // does not refresh when code assigns it; the same holds for Exist_NoExist.
            set { _msgType = value; }
        }

        /// <summary>
        /// Get/Set the rule is exists or not exists
        /// </summary>
        public string Exist_NoExist
        {
            get { return _Exist_NoExist; }
            set { _Exist_NoExist = value; }
        }

        /// <summary>
        /// Get/Set the rule id
        /// </summary>
        public int RuleId { get; set; }

        /// <summary>
        /// Get/Set the sql query
        /// </summary>
        public string RuleSqlQuery
        {
            get { return _ruleSqlQuery; }
            set
            {
                _ruleSqlQuery = value;
                OnPropertyChanged("RuleSqlQuery");
            }
        }

        /// <summary>
        /// Get/Set the rule file location
        /// </summary>
        public string RuleFileLocation
        {
            get { return _ruleFileLocation; }
            set
            {
                _ruleFileLocation = value;
                OnPropertyChanged("RuleFileLocation");
            }
        }

        /// <summary>
        ///Get/Set that element is sql query or not
        /// </summary>
        public bool IsSqlQuery
        {
            get { return _isSqlQuery; }
            set
            {
                // Nothing here keeps this and IsPickListQuery exclusive; both may be true at once.
                _isSqlQuery = value;
                OnPropertyChanged("IsSqlQuery");
            }
        }

        /// <summary>
        ///Get/Set that element is pick list query or not
        /// </summary>
        public bool IsPickListQuery
        {
            get { return _IsPickListQuery; }
            set
            {
                _IsPickListQuery = value;
                OnPropertyChanged("IsPickListQuery");
            }
        }
        #endregion

        #region Events

        //PropertyChanged event is notified whenever the value of a property changes
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raise the PropertyChange event
        /// </summary>
        /// <param name="property">The name of the property that should raise a change notification</param>
        protected void OnPropertyChanged(string property)
        {
            // The event is null while nothing has subscribed, so raising it without this check
            // would throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion
    }

    /// <summary>
    /// Reports rules being added, removed or replaced; edits to a rule's own properties arrive only
    /// through that rule's PropertyChanged.
    /// </summary>
    public class CustomRuleDataCollection : ObservableCollection<CustomRuleData>
    {
    }
}
