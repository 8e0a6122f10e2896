using System.Windows.Controls;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// The schedule panel of a plan screen: the job name, cron expression (a one-time run is
    /// "s m h ? * ? *" on the start date), start and end of Schedule_Model, and Schedule, which runs
    /// the plan view model's StartScheduleJob.
    /// </summary>
    public partial class ScheduleJobView : UserControl
    {
        public ScheduleJobView()
        {
            InitializeComponent();
        }
    }
}
