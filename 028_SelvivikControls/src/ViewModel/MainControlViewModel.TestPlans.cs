using System.Collections.Generic;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.Controls.ViewModel
{
    public partial class MainControlViewModel
    {
        private bool _busyCursor;
        /// <summary>
        /// Set while a test plan action (a delete) runs, for the test plans page to show it busy.
        /// </summary>
        public bool BusyCursor
        {
            get { return _busyCursor; }
            set
            {
                _busyCursor = value;
                OnPropertyChanged(() => BusyCursor);
            }
        }

        /// <summary>
        /// After the plans were reloaded: the test plans page shows the tree data's collection again,
        /// not a copy set before.
        /// </summary>
        private void RefreshTestPlansGridCollection()
        {
            _testPlanCollection = null;
            OnPropertyChanged(() => TestPlanCollection);
        }

        /// <summary>
        /// Removes each plan from its repository; a plan that fails is logged there and the rest go on.
        /// </summary>
        private void Delete_Testplans(List<TestPlan> testPlans)
        {
            foreach (TestPlan testPlan in testPlans)
                DBManager.RemoveTestPlan(testPlan);
        }

        private TabModel _currentTab;
        /// <summary>
        /// The tab the main screen shows.
        /// </summary>
        public TabModel CurrentTab
        {
            get { return _currentTab; }
            set
            {
                _currentTab = value;
                OnPropertyChanged(() => CurrentTab);
            }
        }

        private Selvivik.Common.Browser _selectedBrowser;
        /// <summary>
        /// The browser the BI models are browsed with.
        /// </summary>
        public Selvivik.Common.Browser SelectedBrowser
        {
            get { return _selectedBrowser; }
            set
            {
                _selectedBrowser = value;
                OnPropertyChanged(() => SelectedBrowser);
            }
        }
    }
}
