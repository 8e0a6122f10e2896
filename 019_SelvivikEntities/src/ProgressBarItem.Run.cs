using System;
using System.Collections.Generic;

namespace Selvivik.Entities
{
    /// <summary>The state of a step's run.</summary>
    public enum Status
    {
        Not_Started,
        Running,
        Submitted,
        Completed
    }

    /// <summary>One message a step logged while it ran.</summary>
    public class StepLogEntry
    {
        public string Message { get; set; }

        public string Level { get; set; }

        public DateTime Timestamp { get; set; }
    }

    public partial class ProgressBarItem
    {
        private Status _status = Status.Not_Started;

        /// <summary>The step's id and the number of its run, as the run's log rows record them.</summary>
        public string Step_ID { get; set; }

        public int StepRun { get; set; }

        public Status Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged(() => Status);
            }
        }

        /// <summary>How many of the step's test cases were started and completed in its run.</summary>
        public int TestCasesStarted { get; set; }

        public int TestCasesCompleted { get; set; }

        /// <summary>The messages the step logged in its run.</summary>
        public List<StepLogEntry> LogList { get; } = new List<StepLogEntry>();
    }
}
