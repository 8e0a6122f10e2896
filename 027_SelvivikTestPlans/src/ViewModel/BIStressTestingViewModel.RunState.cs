using Selvivik.CommonControls.Model.Stress;
using Selvivik.Data;
using System.Windows;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : Selvivik.Lib.SchedulerViewModelBase
    {
        /// <summary>
        /// Puts the plan back in its idle state after a run, however it ended: timers and the
        /// stopwatch stopped, Run enabled, Stop disabled, the busy indicator cleared and the
        /// results downloadable.
        /// </summary>
        private void ResetExecutionState()
        {
            timer.Stop();
            refreshtimer.Stop();
            _stopWatch.Stop();
            IsStopEnable = false;
            IsRunEnable = true;
            dataSaving = false;
            Is_BusyModel.SetBusyIndicator(false);
            DownloadVisibility = Visibility.Visible;
            TestPlansData.Instance.IsStressRunning = false;
        }

        /// <summary>
        /// After dashboards were added: the loading indicator the dashboard search set is cleared
        /// and the grid is told of the new rows.
        /// </summary>
        private void RefreshAfterAdd()
        {
            Is_BusyModel.SetBusyIndicator(false);
            OnPropertyChanged(() => StressDataCollection);
        }

        /// <summary>
        /// After the dashboards of a connection were loaded: the loading indicator is cleared.
        /// </summary>
        private void RefreshAfterLoad()
        {
            Is_BusyModel.SetBusyIndicator(false);
        }
    }
}
