#region Using Directives

using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Collections.ObjectModel;
using System.Linq;
#endregion

namespace Selvivik.TestSuites.ViewModel
{
  

    public class TSViewModel : SchedulerViewModelBase, IViewModel
    {
        #region Properties
        private ParametersCollection _TSPrameters;

        public ParametersCollection TSPrameters
        {
            get { if (_TSPrameters == null) _TSPrameters = new ParametersCollection(); return _TSPrameters; }
            set { _TSPrameters = value; OnPropertyChanged(() => TSPrameters); }
        }

        /// <summary>
        /// Uses the children of the first tree root, or an empty collection when the tree is empty,
        /// so BIModel can end up null.
        /// </summary>
        public BIModelCollection BICollection { get { if (TreeModelData.Instance.Collection.Count > 0) return TreeModelData.Instance.Collection.FirstOrDefault().Children; else return new BIModelCollection(); } }

        private TestSuite _Test_suite;

        public TestSuite Test_Suite
        {
            get { if (_Test_suite == null) {
                   
                        _Test_suite =new TestSuite();
                    _Test_suite.BIModel = BIModel;
                    
                } return _Test_suite; }
            set { _Test_suite = value; OnPropertyChanged(() => Test_Suite); }
        }

        private BIModel _bIModel;
        public BIModel BIModel
        {
            get
            {
                if (_bIModel == null)
                {
                    _bIModel = BICollection.FirstOrDefault();
                    // Setting the suite's model inside this getter can re-enter Test_Suite, whose
                    // lazy creation reads BIModel. By then _bIModel is already set, so the
                    // recursion stops.
                    Test_Suite.BIModel = _bIModel;
                }
                return _bIModel;
            }
            set
            {
                _bIModel = value;
                OnPropertyChanged(() => BIModel);
                Test_Suite.BIModel = value;
                if (value != null)
                    Logger4Net.Write(LogLevel.Info, value.Name + " selected.");

            }
        }

        #endregion
        #region Views


        private ObservableCollection<ProgressBarItem> _TSSteps;

        public ObservableCollection<ProgressBarItem> TSSteps
        {
            get
            {
                if (_TSSteps == null)
                {
                    _TSSteps = new ObservableCollection<ProgressBarItem>();

                    // Progress grows by 20 per step, up to 100 on Results. Text must match the
                    // NavigateToName values sent in navigation requests.
                    _TSSteps.Add(new ProgressBarItem() { Id = 1, Text = "Start", Progress = 20, TPType = TPType.TestSuite }
                );

                    _TSSteps.Add(new ProgressBarItem() { Id = 2, Text = "MetaDataContent", Progress = 40, TPType = TPType.TestSuite }
                );
                    
                    _TSSteps.Add(new ProgressBarItem() { Id = 3, Text = "MetaDataRules", Progress = 60, TPType = TPType.TestSuite }
                );

                    _TSSteps.Add(new ProgressBarItem() { Id = 4, Text = "MetaDataTests", Progress = 80, TPType = TPType.TestSuite }
                    );
                    _TSSteps.Add(new ProgressBarItem() { Id = 5, Text = "Results", Progress = 100, TPType = TPType.TestSuite }
                    );
                }


                return _TSSteps;
            }

        }



        private ProgressBarItem _currentStep;

        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set { _currentStep = value; OnPropertyChanged(() => CurrentStep); }
        }

        #endregion

        #region Constructor

        public TSViewModel()

        {
            CurrentStep = TSSteps.FirstOrDefault();

            // Each wizard instance gets its own run key: a GUID without hyphens, so 32 hex
            // characters. Navigation requests are filtered on it.
            TSPrameters.SetParameterValue(ConstantNames.UniqeKey, Guid.NewGuid().ToString().Replace("-", string.Empty));

            // The handler below is attached only afterwards, so the first step has to receive the
            // parameters here.
            OnCurrentStepChanged();
            PropertyChanged += HostViewModel_PropertyChanged;
            EventAggManager.Subscribe<ProgressBarItem>(CurrentStepChangeRequest, ApplicationEventAggregator.Instance.EventAggregator);

        }


        #endregion

        #region Event Handler
        void HostViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("CurrentStep", StringComparison.InvariantCultureIgnoreCase))
            {
                OnCurrentStepChanged();
            }
        }

        private void OnCurrentStepChanged()
        {
            if (CurrentStep != null)
            {
                CurrentStep.Parameters = TSPrameters;
            }
        }

        public void CurrentStepChangeRequest(ProgressBarItem item)
        {

            if (item.TPType == TPType.TestSuite && item.Parameters!=null)
            {
                var currentRunKey = TSPrameters.GetParameterStringValue(ConstantNames.UniqeKey);


                // Requests carrying another run's key are ignored, so several open wizards sharing
                // the event aggregator only react to their own run. If the key is missing,
                // GetParameterStringValue must still return a non-null string or this throws.
                if (!currentRunKey.Equals(item.Parameters.GetParameterStringValue(ConstantNames.UniqeKey),StringComparison.InvariantCultureIgnoreCase))
                    return;

                // The incoming parameters replace the shared set before the step changes, so the
                // PropertyChanged handler hands the new set to the target step.
                TSPrameters = item.Parameters;

                    // Navigation matches on the step's display text, case-insensitively. An
                    // unknown name updates the parameters but leaves the current step unchanged.
                    var currentStep = TSSteps.Where(s => s.Text.Equals(item.NavigateToName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();

                if (currentStep != null)
                    CurrentStep = currentStep;
            }
        }

        #endregion

        #region Dispose Method

        public void DisposeViewModel()
        {
            base.Dispose();
        }

        #endregion

        public void OnViewModelLoaded()
        {
            // Assumes CurrentStep is not null, which holds because the step list always has five
            // items.
            CurrentStep.Parameters = TSPrameters;
        }

        public void RefreshModelLoaded()
        {
           
        }
    }
}
