/*
 * Holds the state of the rule test-plan wizard: the fixed list of steps, the current step, and a
 * parameter collection that each step receives as it becomes current. The view model's own
 * PropertyChanged event feeds back into it, so every change of CurrentStep copies the parameters
 * onto the new step. Navigation requests arrive through the application event aggregator. Each
 * instance stamps its parameters with its own unique key and ignores requests carrying another
 * key, so several instances can listen at once.
 */
using Selvivik.Entities;
using Selvivik.Common.Events;
using Selvivik.Lib;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;

namespace Selvivik.TestPlans.Rules.ViewModel
{
    public class BIRuleViewModel : SchedulerViewModelBase, IViewModel
    {
        private ParametersCollection _RulesTestingPrameters;
        private ObservableCollection<ProgressBarItem> _testPlanSteps;
        private ProgressBarItem _currentStep;
        public ParametersCollection RulesTestingPrameters
        {
            get
            {
                if (this._RulesTestingPrameters == null)
                {
                    this._RulesTestingPrameters = new ParametersCollection();
                }
                return _RulesTestingPrameters;
            }
            set
            {
                this._RulesTestingPrameters = value;
                OnPropertyChanged(() => this.RulesTestingPrameters);
            }
        }
        private RuleItem _ruleitem = new RuleItem();
        [ImportingConstructor]
        public BIRuleViewModel()
        {
            // CurrentStep is set to the Start step before the handler below is attached, so that
            // change notification does not reach OnCurrentStepChanged. The explicit call
            // afterwards gives the first step its parameters.
            this.CurrentStep = TestPlanSteps.FirstOrDefault();
            // The key is a new GUID with its hyphens removed (32 hex characters instead of 36),
            // and CurrentStepChangeRequest uses it to recognize requests meant for this instance.
            this.RulesTestingPrameters.SetParameterValue(ConstantNames.UniqeKey, Guid.NewGuid().ToString().Replace("-", string.Empty));
            OnCurrentStepChanged();
            PropertyChanged += HostViewModel_PropertyChanged;
            EventAggManager.Subscribe<ProgressBarItem>(CurrentStepChangeRequest, ApplicationEventAggregator.Instance.EventAggregator);
        }

        private void HostViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("CurrentStep", StringComparison.InvariantCultureIgnoreCase))
            {
                OnCurrentStepChanged();
            }
        }
        public RuleItem Rule_Item 
        {
            get
            {
                return this._ruleitem;
            }
            set
            {
                this._ruleitem = value;
                // The rule item is also stored in the parameter collection under
                // ConstantNames.RuleItem, so the steps that receive the parameters can reach it.
                this.RulesTestingPrameters.SetParameterValue(ConstantNames.RuleItem, this._ruleitem);
                OnPropertyChanged(() => this.Rule_Item);
            }
        }

        public ObservableCollection<ProgressBarItem> TestPlanSteps
        {
            get
            {
                if (this._testPlanSteps == null)
                {
                    this._testPlanSteps = new ObservableCollection<ProgressBarItem>();
                    // These step texts match the view names that CurrentStepBehavior upper-cases
                    // to "START" and "RULE", and a request's NavigateToName is matched against
                    // them.
                    this._testPlanSteps.Add(new ProgressBarItem() { Id=1,Text = "Start", Progress = 25, TPType= TPType.Rules });
                    this._testPlanSteps.Add(new ProgressBarItem() { Id=2,Text = "Rule", Progress = 100, TPType = TPType.Rules });
                }
                return _testPlanSteps;
            }
        }

        public ProgressBarItem CurrentStep
        {
            get
            {
                return _currentStep;
            }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => this.CurrentStep);
            }
        }

        private void OnCurrentStepChanged()
        {
            if (this.CurrentStep != null)
            {
                this.CurrentStep.Parameters = this.RulesTestingPrameters;
            }
        }

        /// <summary>
        /// Handling the navigation from nested viewmodels
        /// </summary>
        /// <param name="item"></param>
        public void CurrentStepChangeRequest(ProgressBarItem item)
        {
            // A request must be for rules, carry parameters and carry this instance's key,
            // compared case-insensitively; otherwise it is ignored. Once accepted, the incoming
            // parameters replace this collection even if NavigateToName names no step, in which
            // case the current step stays as it is. A step change raises PropertyChanged, which
            // hands the new parameters to the new step.
            if (item.TPType == TPType.Rules && item.Parameters != null)
            {
                string uniqeKey = this.RulesTestingPrameters.GetParameterStringValue(ConstantNames.UniqeKey);
                if (!uniqeKey.Equals(item.Parameters.GetParameterStringValue(ConstantNames.UniqeKey), StringComparison.InvariantCultureIgnoreCase))
                {
                    //event is not for current view model
                    return;
                }

                this.RulesTestingPrameters = item.Parameters;

                var toBeCurrentItem = TestPlanSteps.Where(s => s.Text.Equals(item.NavigateToName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                if (toBeCurrentItem != null)
                {
                    this.CurrentStep = toBeCurrentItem;
                }
            }
        }

        public void DisposeViewModel()
        {
            Dispose();
        }

        public void OnViewModelLoaded()
        {
            // Re-attaches the current parameters to the current step. The constructor sets
            // CurrentStep, so it is non-null unless a caller assigns null.
            this.CurrentStep.Parameters = this.RulesTestingPrameters;
        }

        public void RefreshModelLoaded()
        {

        }
    }
}
