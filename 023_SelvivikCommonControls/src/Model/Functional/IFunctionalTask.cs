using System;
using System.Threading.Tasks;
using Selvivik.ArchitectedInterfaces;

namespace Selvivik.CommonControls.Model.Functional
{
    /// <summary>
    /// A step of a functional test case (open, switch, get): its place in the case, the object it
    /// works on, its jobs and its run.
    /// </summary>
    public interface IFunctionalTask
    {
        string Id { get; set; }
        string Name { get; set; }
        FunctionalTaskType Type { get; }
        int Rank { get; set; }
        string Previous_Task_Id { get; set; }
        int Run_Id { get; set; }
        RunStatus Status { get; set; }
        string Message { get; set; }
        string RunLog { get; }
        DateTime? StartTime { get; set; }
        DateTime? EndTime { get; set; }
        IBIObject BiObject { get; set; }
        ITestCaseModel Testcase { get; set; }

        Task Execute(ExecutionMode mode = ExecutionMode.Default);
        Task<string> Execute_Mandatory(bool LoadWS, bool setFilters = true);
        object GetSelectedJobs();
        object GetSettableJobs();
        void SetDefaultJobSelection(string settings);
    }
}
