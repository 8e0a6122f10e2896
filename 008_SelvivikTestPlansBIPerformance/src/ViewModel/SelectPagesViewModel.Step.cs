using System;
using System.Threading;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.Entities;
using Selvivik.Lib;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        private DelegateCommand _saveCommand;

        /// <summary>
        /// Saves the plan's pages.
        /// </summary>
        public DelegateCommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new DelegateCommand(() => { StartSaveTestCases(); });
                }
                return _saveCommand;
            }
        }

        public void OnViewModelLoaded()
        {
            LoadStep();
        }

        public void RefreshModelLoaded()
        {
            LoadStep();
        }

        public void DisposeViewModel()
        {
            Task_Canceller.Cancel();
        }

        /// <summary>
        /// Takes the plan, its settings and its connection from the step, then loads the plan's
        /// stored pages and hands them on to the later steps.
        /// </summary>
        private async void LoadStep()
        {
            if (CurrentStep == null || CurrentStep.Parameters == null)
                return;
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            try
            {
                Test_Plan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                TestPlan_Details = Test_Plan;
                if (CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings) != null)
                    Settings.LoadSettings(CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings).ToString());
                else
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
                BIModel = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser) as BIModel;
                Task_Canceller = new CancellationTokenSource();
                await LoadSavedTestCases();
                CurrentStep.Parameters.SetParameterValue(ConstantNames.performanceModel_Collection, PerformanceModel_Collection);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
