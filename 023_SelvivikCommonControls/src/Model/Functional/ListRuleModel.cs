using Selvivik.ArchitectedInterfaces;
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace Selvivik.CommonControls.Model.Functional
{
    /// <summary>
    /// Base class is the entity which defines the data elements required to display or interact with the View
    /// </summary>
    public class ListRuleModel : DataModelBase, IRule
    {
        private string _id;
        private string _name;
        /// <summary>
        /// The type defaults to List, since this model does not derive from RuleModelBase.
        /// </summary>
        private FunctionalRuleType _type = FunctionalRuleType.List;
        private ListRuleCondition _condition;
        private ObservableCollection<string> _ruleResult;
        private RunStatus _runStatus;

        /// <summary>
        /// Interface Implementation for Id
        /// </summary>
        public string Id
        {
            get
            {
                // A new 32-character hex GUID is created on first read when no Id is set,
                // and kept so later reads give the same Id.
                if (string.IsNullOrEmpty(_id))
                {
                    _id = Guid.NewGuid().ToString().Replace("-", string.Empty);
                }
                return _id;
            }
            // The assigned value is stored, announced and returned by the getter.
            set { _id = value; OnPropertyChanged(() => Id); }
        }

        /// <summary>
        /// Interface Implementation for Name
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(_name))
                {
                    _name = string.Empty;
                }
                return _name;
            }
            set { _name = value; OnPropertyChanged(() => Name); }
        }

        /// <summary>
        /// Interface Implementation for Type
        /// </summary>
        public FunctionalRuleType Type
        {
            get
            {
                return _type;
            }
            set { _type = value; OnPropertyChanged(() => Type); }
        }

        /// <summary>
        /// Interface Implementation for Condition
        /// </summary>
        public ListRuleCondition Condition
        {
            get { return _condition; }
            set { _condition = value; OnPropertyChanged(() => Condition); }
        }

        /// <summary>
        /// Interface Implementation for RuleResult
        /// </summary>
        public ObservableCollection<string> RuleResult
        {
            get
            {
                // Created lazily so views can bind to and add results without checking for null.
                if (_ruleResult == null)
                {
                    _ruleResult = new ObservableCollection<string>();
                }
                return _ruleResult;
            }
            // Replacing the collection raises a change notification, so bindings move to the new
            // instance instead of holding on to the old one.
            set { _ruleResult = value; OnPropertyChanged(() => RuleResult); }
        }

        /// <summary>
        /// Interface Implementation for RunStatus
        /// </summary>
        public RunStatus RunStatus
        {
            get { return _runStatus; }
            set { _runStatus = value; OnPropertyChanged(() => RunStatus); }
        }
    }
}
