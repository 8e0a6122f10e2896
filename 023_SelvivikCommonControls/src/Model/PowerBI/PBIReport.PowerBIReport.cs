using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIReport
    {
        /// <summary>
        /// The user of the report's connection that a saved test case names, when the case was
        /// saved on another connection than the plan's.
        /// </summary>
        public BIModel BIConnection { get; set; }
    }
}
