/*
 * Backs a test plan summary page: it holds the plan being shown, a run flag, a busy indicator and
 * a navigation tree. Setting CurrentStep decides whether navigation is shown from the plan's Id.
 * Turning navigation back on rebuilds the tree under Root. OnViewModelLoaded then reads the plan
 * and the run flag from the step's parameters, with the busy indicator and busy cursor event
 * bracketing the work.
 */
using Selvivik.CommonControls.Model;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    class SummaryPageViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Starts as a fresh plan and is replaced by OnViewModelLoaded with the plan stored in the
        /// current step's parameters; the setter raises no change notification.
        /// </summary>
        TestPlan _testPlan = new TestPlan();
        public TestPlan TestPlan
        {
            get { return _testPlan; }
            set { _testPlan = value; }
        }
        bool _isRun = false;
        public bool IsRun
        {
            get { return _isRun; }
            set
            {
                _isRun = value;
                OnPropertyChanged(() => IsRun);
            }
        }

        IsBusyModel _busyModel;

        /// <summary>
        /// Created on first read, so callers never get null.
        /// </summary>
        internal IsBusyModel BusyModel
        {
            get
            {
                if (_busyModel == null)
                {
                    _busyModel = new IsBusyModel();
                }
                return _busyModel;
            }
            set
            {
                _busyModel = value;
                OnPropertyChanged(() => BusyModel);
            }
        }

        bool _showNavigationButtons = true;

        /// <summary>
        /// Only a change from false to true, with a plan Id above zero, rebuilds the explorer tree.
        /// Because the field starts true, the first true assignment loads nothing.
        /// </summary>
        public bool ShowNavigationButtons
        {
            get { return _showNavigationButtons; }
            set
            {
                if (!_showNavigationButtons)
                {
                    if (value && TestPlan.Id > 0)
                    {
                        LoadExplorerItems();
                    }
                }
                _showNavigationButtons = value;
                OnPropertyChanged(() => ShowNavigationButtons);
            }
        }

        #region Explorer Items
        private string[] mandatoryExplorerItems = new string[] { "Properties", "Run", "Run History" };
        private ExplorerItem _root;
        public ExplorerItem Root
        {
            get { return _root; }
            set
            {
                _root = value;
                OnPropertyChanged(() => Root);
            }
        }

        /// <summary>
        /// With Id 0 or less, Root becomes a bare Home node with no children; otherwise Home gets
        /// Properties, Run and Run History in that order.
        /// </summary>
        private void LoadExplorerItems()
        {
            var rootChildren = new ObservableCollection<ExplorerItem>();

            if (TestPlan.Id > 0)
            {
                ExplorerItem item1 = new ExplorerItem() { Header = "Properties", PreviewHeader = "Properties" };
                ExplorerItem item2 = new ExplorerItem() { Header = "Run", PreviewHeader = "Run" };
                ExplorerItem item3 = new ExplorerItem() { Header = "Run History", PreviewHeader = "Run History" };
                rootChildren.Add(item1);
                rootChildren.Add(item2);
                rootChildren.Add(item3);
            }
            Root = new ExplorerItem() { Header = "Home", PreviewHeader = "Home", Children = rootChildren };
        }
        #endregion
        public void DisposeViewModel()
        {
        }

        ProgressBarItem _currentStep = null;
        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            // Navigation visibility follows the plan Id when the step is set. For example, Id 0
            // hides it; a later step set while Id is 5 shows it again and rebuilds Root.
            set
            {
                if (_currentStep != null && _currentStep.Text == value.Text)
                {
                    _currentStep = null;
                }
                _currentStep = value;
                ShowNavigationButtons = TestPlan.Id == 0 ? false : true;
                OnPropertyChanged(() => CurrentStep);
            }
        }

        /// <summary>
        /// Marks the page busy, loads plan and run state from CurrentStep's parameters, and logs
        /// any exception instead of rethrowing it.
        /// </summary>
        public void OnViewModelLoaded()
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Loading test plan...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });
                // This early return still runs the finally block, so the busy state is cleared.
                if (CurrentStep == null || CurrentStep.Parameters == null) return;
                TestPlan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                if (TestPlan != null)
                {
                    // Copies the plan's settings into the shared Settings parameter.
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, TestPlan.Settings);
                }
                bool isRun = false;
                // TryParse leaves isRun false when the stored text is not a boolean.
                bool.TryParse(CurrentStep.Parameters.GetParameterValue("IsRun").ToString(), out isRun);
                IsRun = isRun;
                CurrentStep.IsSaved = !TestPlan.IsNew;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
                // The end event carries the plan read from the parameters, which may be a
                // different object from the one sent in the start event.
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
            }
        }

        public void RefreshModelLoaded()
        {
        }
    }
}
