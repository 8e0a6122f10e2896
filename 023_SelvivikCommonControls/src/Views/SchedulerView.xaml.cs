using System;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common.Logging;
using Selvivik.Lib;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// The Scheduler screen: the scheduled test-plan jobs the job store holds
    /// (TreeModelData.AppointmentSource, loaded when the screen opens); the selected one's schedule
    /// is changed with Change Schedule, and its job removed with Delete Schedule.
    /// </summary>
    public partial class SchedulerView : UserControl
    {
        private readonly SchedulerViewModelBase viewModel = new SchedulerViewModelBase();

        public SchedulerView()
        {
            InitializeComponent();
            DataContext = viewModel;
            Loaded += (s, e) => Try(viewModel.LoadAppointments);
        }

        private void Schedules_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Try(viewModel.LoadSchedule);
        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
            Try(viewModel.UpdateJob);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            Try(viewModel.DeleteJob);
        }

        /// <summary>
        /// A failure of the job store (no job selected, an expression it refuses) is logged and told.
        /// </summary>
        private static void Try(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                RadWindow.Alert(new DialogParameters { Content = ex.Message, Header = "Alert", Owner = Application.Current.MainWindow });
            }
        }
    }
}
