using System.Collections.Generic;
using System.Xml.Serialization;

namespace Selvivik.Entities
{
    public partial class TestPlan
    {
        /// <summary>The project (folder) the plan belongs to; audit entries of the plan are filed under it.</summary>
        public string Project { get; set; }

        /// <summary>The id of the plan's current run in the repository.</summary>
        public int RUNID { get; set; }

        /// <summary>The status of the plan's last run, by name.</summary>
        public string Status { get; set; }

        /// <summary>The items of the plan's last run, kept with the plan when it is saved.</summary>
        [XmlIgnore]
        public object TestPlanRunDetails { get; set; }

        /// <summary>The plan's execution flows (INITIAL and the following ones) with the actions each takes.</summary>
        [XmlIgnore]
        public List<ExecutionFlow> ExecutionFlowList { get; set; } = new List<ExecutionFlow>();
    }

    /// <summary>One execution flow of a plan: its type and the actions it takes.</summary>
    public class ExecutionFlow
    {
        public string Type { get; set; }

        public ExecutionFlowActions Actions { get; set; } = new ExecutionFlowActions();
    }

    public class ExecutionFlowActions
    {
        public AlmActions Alm_Actions { get; set; } = new AlmActions();
    }

    /// <summary>What a flow posts to ALM: whether it does, from the scheduler too, and the test set.</summary>
    public class AlmActions
    {
        public bool IsAlmFlag { get; set; }

        public bool IsAlmScheduler { get; set; }

        public string AlmTestSet { get; set; }
    }
}
