/*
 * Holds one catalog rule as a bindable model: identifiers tying it to a view and a column, display
 * names, the rule's query text, a run status and a DataTable for its results. Every property keeps
 * a private backing field, and its setter reports the change through OnPropertyChanged from
 * SelvivikViewModelBase. Clone produces a copy of the rule's definition that Catalog_View.Clone
 * uses when it copies its rule list. Run-time state (status, result table, visibility and the
 * owning view) is left out of that copy.
 */
namespace Selvivik.CommonControls.Model.Catalog
{
    using Selvivik.Entities;
    using Newtonsoft.Json;
    using System.Data;
    using System.Windows;

    /// <summary>
    /// Carries no logic beyond storage. ResultData and RuleQuery are the only getters that replace
    /// a missing value instead of returning it unchanged.
    /// </summary>
    public class Catalog_Rule : SelvivikViewModelBase
    {
        private int _RuleId;
        private EStatus _Rule_RunStatus;
        private int _tp_runid;
        private Catalog_View _C_View;
        private bool _IsSelected;
        private int _ViewId;
        private int _ColumnId;
        private string _Column_Name;
        private string _View_Name;
        private string _View_DisplayName;
        private string _RunViewName;
        private bool _Is_User_Created;
        private string _RuleName;
        private string _RuleDesc;
        private DataTable _ResultData;
        private Visibility _ResultDataVisibility;
        private string _RuleQuery;
        private string _TotalQuery;
        /// <summary>
        /// Starts false explicitly. Clone carries it over, so a copied rule keeps its flag.
        /// </summary>
        private bool _bad_dataflag = false;
        /// <summary>
        /// Copies identifiers, names, queries, the selection and the flag into a new rule through
        /// an object initializer, so each copied setter raises its change notification on the new
        /// object. C_View, Rule_RunStatus, ResultData and ResultDataVisibility are not copied. The
        /// clone therefore has no owning view, a default status, a fresh empty result table on
        /// first read, and the default visibility. The result is typed as object, so callers cast
        /// it back to Catalog_Rule.
        /// </summary>
        public object Clone()
        {
            // RuleDesc is assigned twice here, first directly to the backing field and later
            // through the property. The value ends up the same either way.
            return  new Catalog_Rule { _RuleDesc = this.RuleDesc, RuleId = this.RuleId, tp_runid = this.tp_runid
            , IsSelected = this.IsSelected, ViewId = this.ViewId, ColumnId = this.ColumnId, Column_Name = this.Column_Name
            , View_Name = this.View_Name, Is_User_Created = this.Is_User_Created
            , View_DisplayName = this.View_DisplayName, RunViewName = this.RunViewName, RuleName = this.RuleName
            , RuleDesc = this.RuleDesc, RuleQuery = this.RuleQuery, TotalQuery = this.TotalQuery, bad_dataflag = this.bad_dataflag };
        }

        public int RuleId
        {
            get
            {
                return _RuleId;
            }
            set
            {
                _RuleId = value;
                // Every setter in this class stores the value and then calls OnPropertyChanged
                // with an expression naming the property. There is no equality check, so assigning
                // an unchanged value still reports a change.
                this.OnPropertyChanged(() => this.RuleId);
            }
        }

        public EStatus Rule_RunStatus
        {
            get
            {
                return _Rule_RunStatus;
            }
            set
            {
                _Rule_RunStatus = value;
                this.OnPropertyChanged(() => this.Rule_RunStatus);
            }
        }

        public int tp_runid
        {
            get
            {
                return _tp_runid;
            }
            set
            {
                _tp_runid = value;
                this.OnPropertyChanged(() => this.tp_runid);
            }
        }
        /// <summary>
        /// Newtonsoft skips this property, so serializing a rule does not write out its owning
        /// view. This also prevents a view that serializes its rules from looping back through
        /// them.
        /// </summary>
        [JsonIgnore]
        public Catalog_View C_View
        {
            get
            {
                return _C_View;
            }
            set
            {
                _C_View = value;
                this.OnPropertyChanged(() => this.C_View);
            }
        }

        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                _IsSelected = value;
                this.OnPropertyChanged(() => this.IsSelected);
            }
        }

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

        public int ColumnId
        {
            get
            {
                return _ColumnId;
            }
            set
            {
                _ColumnId = value;
                this.OnPropertyChanged(() => this.ColumnId);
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

        public string View_DisplayName
        {
            get
            {
                return _View_DisplayName;
            }
            set
            {
                _View_DisplayName = value;
                this.OnPropertyChanged(() => this.View_DisplayName);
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

        public bool Is_User_Created
        {
            get
            {
                return _Is_User_Created;
            }
            set
            {
                _Is_User_Created = value;
                this.OnPropertyChanged(() => Is_User_Created);
            }
        }

        public string RuleName
        {
            get
            {
                return _RuleName;
            }
            set
            {
                _RuleName = value;
                this.OnPropertyChanged(() => RuleName);
            }
        }

        public string RuleDesc
        {
            get
            {
                return _RuleDesc;
            }
            set
            {
                _RuleDesc = value;
                this.OnPropertyChanged(() => RuleDesc);
            }
        }

        /// <summary>
        /// Never returns null. The first read creates an empty table named "TabData" without
        /// raising a notification, and assigning null makes the next read create a new one.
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
        /// Without an assignment this is Visibility.Visible, the enum's zero value.
        /// </summary>
        public Visibility ResultDataVisibility
        {
            get
            {
                return _ResultDataVisibility;
            }
            set
            {
                _ResultDataVisibility = value;
                this.OnPropertyChanged(() => ResultDataVisibility);
            }
        }

        /// <summary>
        /// Null is turned into an empty string on read and stored back, so consumers can
        /// concatenate or test length without a null check.
        /// </summary>
        public string RuleQuery
        {
            get
            {
                if (string.IsNullOrEmpty(_RuleQuery))
                {
                    _RuleQuery = string.Empty;
                }
                return _RuleQuery;
            }
            set
            {
                _RuleQuery = value;
                this.OnPropertyChanged(() => RuleQuery);
            }
        }

        /// <summary>
        /// Unlike RuleQuery, this getter returns the field as it is, so it can be null until it is
        /// set.
        /// </summary>
        public string TotalQuery
        {
            get
            {
                return _TotalQuery;
            }
            set
            {
                _TotalQuery = value;
                this.OnPropertyChanged(() => TotalQuery);
            }
        }
        public bool bad_dataflag
        {
            get
            {
                return _bad_dataflag;
            }
            set
            {
                _bad_dataflag = value;
                this.OnPropertyChanged(() => bad_dataflag);
            }
        }
    }
}
