using Telerik.Windows.Controls.ScheduleView;

namespace Selvivik.Data
{
    /// <summary>
    /// A scheduled test-plan run shown in the schedule view; JobName and JobGroup name its job in the
    /// job scheduler (the job's key), so deleting or changing the appointment finds the job.
    /// </summary>
    public class CustomAppointment : Appointment
    {
        public string JobName { get; set; }

        public string JobGroup { get; set; }
    }
}
