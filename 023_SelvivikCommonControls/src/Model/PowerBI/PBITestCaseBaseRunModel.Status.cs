using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBITestCaseBaseRunModel
    {
        /// <summary>The status of the page, visual or filter validation in progress; Undefined before each item is compared.</summary>
        public RunStatus Status { get; set; }
    }
}
