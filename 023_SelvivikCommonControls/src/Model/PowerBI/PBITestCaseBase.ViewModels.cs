using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public abstract partial class PBITestCaseBase
    {
        /// <summary>The tree item that was dropped to make this node (a report, or the visual a report and page were made for).</summary>
        public BIModel DraggedBIModel { get; set; }
    }
}
