using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Selvivik.Data;
using Selvivik.Lib;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// The Scheduler screen: the scheduled test-plan jobs (TreeModelData.AppointmentSource, kept by
    /// the job scheduler); Delete Schedule removes the selected one's job.
    /// </summary>
    public partial class SchedulerView : UserControl
    {
        public SchedulerView()
        {
            InitializeComponent();
            schedulesGrid.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("AppointmentSource") { Source = TreeModelData.Instance });
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            CustomAppointment appointment = schedulesGrid.SelectedItem as CustomAppointment;
            if (appointment != null)
                new SchedulerViewModelBase(appointment).DeleteJob();
        }
    }
}
