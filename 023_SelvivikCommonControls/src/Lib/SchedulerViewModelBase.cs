using Selvivik.Common.Command;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Threading.Tasks;

namespace Selvivik.Lib
{
    /// <summary>
    /// Base of the test-plan view models and of the main control: the plan being worked on, its
    /// busy state, run step and ALM result, and the schedule that ties the plan to JobScheduler.
    /// The virtual members are the steps each test plan fills in; here they do nothing.
    /// </summary>
    public partial class SchedulerViewModelBase : SelvivikViewModelBase
    {
        public SchedulerViewModelBase()
        {
        }

        /// <summary>
        /// For a dialog opened on one scheduled job of the scheduler view (DeleteSchedule).
        /// </summary>
        public SchedulerViewModelBase(CustomAppointment appointment)
        {
            Appointment = appointment;
        }

        /// <summary>
        /// The application-wide tree data (repository, login, appointments).
        /// </summary>
        public TreeModelData TreeData
        {
            get { return TreeModelData.Instance; }
        }

        private TestPlan _test_Plan;
        public TestPlan Test_Plan
        {
            get { return _test_Plan; }
            set
            {
                _test_Plan = value;
                OnPropertyChanged(() => Test_Plan);
            }
        }

        private IsBusyModel _is_BusyModel;
        public IsBusyModel Is_BusyModel
        {
            get
            {
                if (_is_BusyModel == null)
                {
                    _is_BusyModel = new IsBusyModel();
                }
                return _is_BusyModel;
            }
            set
            {
                _is_BusyModel = value;
                OnPropertyChanged(() => Is_BusyModel);
            }
        }

        private ProgressBarItem _currentStep;
        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }

        private string _alm_run_Id;
        public string alm_run_Id
        {
            get { return _alm_run_Id; }
            set
            {
                _alm_run_Id = value;
                OnPropertyChanged(() => alm_run_Id);
            }
        }

        private string _alm_status;
        public string alm_status
        {
            get { return _alm_status; }
            set
            {
                _alm_status = value;
                OnPropertyChanged(() => alm_status);
            }
        }

        private string _alm_message;
        public string alm_message
        {
            get { return _alm_message; }
            set
            {
                _alm_message = value;
                OnPropertyChanged(() => alm_message);
            }
        }

        private CustomAppointment _appointment;
        /// <summary>
        /// The scheduled job this view model was opened on; null for a test plan.
        /// </summary>
        public CustomAppointment Appointment
        {
            get { return _appointment; }
            set
            {
                _appointment = value;
                OnPropertyChanged(() => Appointment);
            }
        }

        private ScheduleModel _schedule_Model;
        /// <summary>
        /// The schedule being edited for the plan: job name, cron expression, start and end.
        /// </summary>
        public ScheduleModel Schedule_Model
        {
            get
            {
                if (_schedule_Model == null)
                {
                    _schedule_Model = new ScheduleModel();
                }
                return _schedule_Model;
            }
            set
            {
                _schedule_Model = value;
                OnPropertyChanged(() => Schedule_Model);
            }
        }

        private DelegateCommand _startScheduleJob;
        /// <summary>
        /// Schedules the plan (Test_Plan, else TestPlan_Details) with Schedule_Model.
        /// </summary>
        public DelegateCommand StartScheduleJob
        {
            get
            {
                if (_startScheduleJob == null)
                {
                    _startScheduleJob = new DelegateCommand(ScheduleJob);
                }
                return _startScheduleJob;
            }
        }

        /// <summary>
        /// A failure (a job of that name already in the plan's group, no scheduler) is logged,
        /// and the schedule stays unsaved.
        /// </summary>
        private void ScheduleJob(object parameter)
        {
            TestPlan plan = Test_Plan ?? TestPlan_Details;
            if (plan == null)
            {
                return;
            }
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Scheduling " + Schedule_Model.JobName + " ...");
                JobScheduler.Instance.ScheduleJob(plan, Schedule_Model);
                LoadAppointments();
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

        /// <summary>
        /// Deletes the job of Appointment with its triggers and takes the appointment off the
        /// scheduler view. Throws when there is no appointment, so the caller can tell the user.
        /// </summary>
        public void DeleteJob()
        {
            if (Appointment == null)
            {
                throw new InvalidOperationException("No scheduled job is selected.");
            }
            JobScheduler.Instance.DeleteJob(Appointment);
            if (TreeData.AppointmentSource != null)
            {
                TreeData.AppointmentSource.Remove(Appointment);
            }
        }

        /// <summary>
        /// Shows the jobs the job store holds in the scheduler view (TreeData.AppointmentSource).
        /// </summary>
        public void LoadAppointments()
        {
            TreeData.AppointmentSource = JobScheduler.Instance.GetAppointments();
        }

        /// <summary>
        /// Puts the schedule of Appointment's job (its expression and next run) into Schedule_Model
        /// for a change.
        /// </summary>
        public void LoadSchedule()
        {
            Schedule_Model = new ScheduleModel();
            if (Appointment != null)
            {
                Schedule_Model.JobName = Appointment.JobName;
                Schedule_Model.Expression = JobScheduler.Instance.GetExpression(Appointment);
                Schedule_Model.StartDate = Appointment.Start.ToString();
            }
        }

        /// <summary>
        /// Changes the job of Appointment to Schedule_Model's expression (a one-time expression on
        /// its start date) and shows the store's jobs again. Throws when there is no appointment or
        /// the store refuses the change, so the caller can tell the user.
        /// </summary>
        public void UpdateJob()
        {
            if (Appointment == null)
            {
                throw new InvalidOperationException("No scheduled job is selected.");
            }
            JobScheduler.Instance.UpdateJob(Appointment, Schedule_Model);
            LoadAppointments();
        }

        public virtual Task LoadScheduler()
        {
            return Task.FromResult(0);
        }

        public virtual Task LoadScheduler(string report, string value)
        {
            return Task.FromResult(0);
        }

        public virtual Task LoadScheduler(string report, string user, string type)
        {
            return Task.FromResult(0);
        }

        public virtual void HandlerEvent(string eventkey, CommonEventArgs e)
        {
        }

        public virtual void Run()
        {
        }

        public virtual void DidSelectPage()
        {
        }

        public virtual Task Save(int currentRunId)
        {
            return Task.FromResult(0);
        }

        public virtual Task SaveRunSettings()
        {
            return Task.FromResult(0);
        }

        public virtual Task SaveGroups()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// The plan's save, run and properties commands and its test cases' save and load; a plan
        /// that has them overrides these, here they do nothing.
        /// </summary>
        protected virtual void InitializeSaveCommand()
        {
        }

        protected virtual void InitializeRunCommand()
        {
        }

        protected virtual void InitializePropertiesCommand()
        {
        }

        protected virtual Task SaveRecords(System.Collections.Generic.List<Selvivik.CommonControls.Model.Report.ReportModel> collection)
        {
            return Task.FromResult(0);
        }

        protected virtual Task LoadSavedRecords()
        {
            return Task.FromResult(0);
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
