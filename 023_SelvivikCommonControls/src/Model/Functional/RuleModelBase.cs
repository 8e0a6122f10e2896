using Selvivik.ArchitectedInterfaces;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using System;
using System.Linq.Expressions;

namespace Selvivik.CommonControls.Model.Functional
{
    /// <summary>
    /// Base class is the entity which defines the data elements required to display or interact with the View
    /// </summary>
    public class RuleModelBase : DataModelBase, IRule
    {
        private string _id;
        private string _name;
        private FunctionalRuleType _type = FunctionalRuleType.General;
        private RuleCondition _condition;
        private string _coditionValue = string.Empty;
        private RunStatus _runStatus;
        private IsBusyModel _isRunning;
        
        /// <summary>
        /// Interface Implementation for Id
        /// </summary>
        public string Id
        {
            // The getter never returns null: a null backing value is replaced with an empty string
            // on first read.
            get
            {
                if (string.IsNullOrEmpty(_id))
                {
                    _id = string.Empty;
                }

                return _id;
            }
            set
            {
                // Unlike the other setters, this raises no change notification, so bindings on Id
                // do not refresh when it is assigned.
                _id = value;
            }
        }

        /// <summary>
        /// Interface Implementation for Name
        /// </summary>
        public string Name
        {
            get
            {
                // A null name is normalised to an empty string, so callers such as DeepCopy can
                // pass Name to String.Copy without a null check.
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
            // Defaults to General; derived models such as ImageRuleModel overwrite it in their
            // constructor.
            get
            {
                return _type;
            }
            set { _type = value; OnPropertyChanged(() => Type); }
        }

        /// <summary>
        /// Interface Implementation for Condition
        /// </summary>
        public RuleCondition Condition
        {
            get { return _condition; }
            set { _condition = value; OnPropertyChanged(() => Condition); }
        }

        /// <summary>
        /// Interface Implementation for ConditionValue
        /// </summary>
        public string ConditionValue
        {
            get { return _coditionValue; }
            set { _coditionValue = value; OnPropertyChanged(() => ConditionValue); }
        }

        /// <summary>
        /// Interface Implementation for RunStatus
        /// </summary>
        public RunStatus RunStatus
        {
            get { return _runStatus; }
            set { _runStatus = value; OnPropertyChanged(() => RunStatus); }
        }

        /// <summary>
        /// Interface Implementation for IsRunning
        /// </summary>
        public IsBusyModel IsRunning
        {
            // Created lazily so bindings to IsRunning always see an instance, even when none was
            // assigned.
            get
            {
                if (_isRunning == null)
                {
                    _isRunning = new IsBusyModel();
                }

                return _isRunning;
            }
            set { _isRunning = value; OnPropertyChanged(() => IsRunning); }
        }

        /// <summary>
        /// Shallow copy of RuleModelBase object
        /// </summary>
        /// <returns>New RuleModelBase object</returns>
        public virtual RuleModelBase ShallowCopy()
        {
            // All fields are copied by reference, so the copy shares the IsBusyModel instance with
            // the original.
            return (RuleModelBase)this.MemberwiseClone();
        }

        /// <summary>
        /// Deep copy of RuleModelBase object
        /// </summary>
        /// <returns>New RuleModelBase object</returns>
        public virtual RuleModelBase DeepCopy()
        {
            // Only Name gets a separate string; IsRunning and every other field still point at the
            // same objects as the original.
            RuleModelBase other = (RuleModelBase)this.MemberwiseClone();
            other.Name = String.Copy(Name);
            return other;
        }

        public virtual void Evaluate(string _targetValue)
        {
            // The base rule only resets its state; derived models override this to evaluate
            // against the target value.
            RunStatus = RunStatus.NotStarted;
        }
    }
}
