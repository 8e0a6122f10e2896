using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System.Linq;

namespace Selvivik.TestSuites.ViewModel
{
    /// <summary>
    /// Step of the test suite wizard where rules are dragged between the available rules and the suite.
    /// </summary>
    public class MetadataRulesViewModel : SchedulerViewModelBase, IViewModel
    {
        private RuleItemCollection _rules_Collection;

        /// <summary>
        /// The rules available to add to the suite.
        /// </summary>
        public RuleItemCollection Rules_Collection
        {
            get { if (_rules_Collection == null) _rules_Collection = new RuleItemCollection(); return _rules_Collection; }
            set { _rules_Collection = value; OnPropertyChanged(() => Rules_Collection); }
        }

        private TestSuite _test_Suite;

        /// <summary>
        /// The suite being edited; its Ts_Rules_Collection holds the rules it runs.
        /// </summary>
        public TestSuite Test_Suite
        {
            get { if (_test_Suite == null) _test_Suite = new TestSuite(); return _test_Suite; }
            set { _test_Suite = value; OnPropertyChanged(() => Test_Suite); }
        }

        private ProgressBarItem _currentStep;

        /// <summary>
        /// The wizard step this view shows; the host sets it with the run's shared parameters.
        /// </summary>
        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set { _currentStep = value; OnPropertyChanged(() => CurrentStep); }
        }

        /// <summary>
        /// Shows the suite's rules and, to add, the repository's rules that the suite does not hold
        /// (compared by name, as the drag and drop does).
        /// </summary>
        public void OnViewModelLoaded()
        {
            TestSuite suite = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestSuite;
            if (suite == null)
                return;
            Test_Suite = suite;
            RuleItemCollection rules = DBManager.LoadAllRules(TreeModelData.Instance.SelectedRepository);
            Rules_Collection = new RuleItemCollection(rules.Where(r => !suite.Ts_Rules_Collection.Any(s => s.Name.Trim().ToUpper() == r.Name.Trim().ToUpper())));
        }

        public void RefreshModelLoaded()
        {
            OnViewModelLoaded();
        }

        public void DisposeViewModel()
        {
            base.Dispose();
        }
    }
}
