using System;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBITestCaseBaseRunModel
    {
        private bool _isSelected;
        private bool _isEnabled;
        private bool _isExpanded;
        private RunStatus _taskStatus;

        /// <summary>The Power BI plan's current run: one at a time, set when the run starts.</summary>
        public static PBIRunDetails PBIRun_Details { get; set; }
        /// <summary>The workspaces of the stress run under way.</summary>
        public static PBITestCaseRunModelCollection WSModelCollection { get; set; } = new PBITestCaseRunModelCollection();

        /// <summary>The stored test case (TC_ID) this run row belongs to.</summary>
        public int TestCaseId { get; set; }
        public int Id { get; set; }
        public string Description { get; set; }
        public string Parent_Name { get; set; }
        /// <summary>Tc_RunId of the visual run an interaction run belongs to.</summary>
        public string Parent_Run_Id { get; set; }
        public string RunUser { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged(() => IsSelected); }
        }
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; OnPropertyChanged(() => IsEnabled); }
        }
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; OnPropertyChanged(() => IsExpanded); }
        }
        /// <summary>Where the report's run stands while the workspace's reports run in parallel.</summary>
        public RunStatus TaskStatus
        {
            get { return _taskStatus; }
            set { _taskStatus = value; OnPropertyChanged(() => TaskStatus); }
        }
        /// <summary>The kind of report the run row stands for, set when the report's run starts.</summary>
        public ReportType Report_Type { get; set; }
        public bool run_completed { get; set; }
        public bool IsCopilotPrompt { get; set; }

        public double BenchmarkLoadTime { get; set; }
        /// <summary>Seconds from StartTime to EndTime; 0 until both are set.</summary>
        public double RunDuration
        {
            get { return StartTime.HasValue && EndTime.HasValue ? (EndTime.Value - StartTime.Value).TotalSeconds : 0; }
        }

        public string Visual_Title { get; set; }
        public string Visual_Type { get; set; }
        public string Run_Data_Count { get; set; }
        public PBIResultDataType Data_ResultSet { get; set; }

        public int Mapping_ConnectionId { get; set; }
        public BIModel Mapping_Connection { get; set; }
        public string Mapping_Name { get; set; }
        public string Mapping_WorkspaceName { get; set; }

        /// <summary>A shallow copy: the copy shares Model, Parent and Children with this run.</summary>
        public PBITestCaseBaseRunModel Clone()
        {
            return (PBITestCaseBaseRunModel)MemberwiseClone();
        }

        /// <summary>
        /// Writes the bytes to a new PDF file under the Report folder and returns its path; an
        /// empty string when the write fails.
        /// </summary>
        public string CreatePdfFile(byte[] data)
        {
            return Selvivik.TestPlans.BIDataCompare.DataCompareLib.Instance.CreatePdfFile(data);
        }
    }
}
