using Selvivik.Entities;

namespace Selvivik.CommonControls.Model
{
    public partial class ViewsMappingModel
    {
        /// <summary>
        /// The connection the target view is run under; null means the plan's second connection.
        /// </summary>
        public BIModel TargetConnection { get; set; }
    }
}
