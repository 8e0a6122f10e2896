using Selvivik.CommonControls.Model.DataCompare;

namespace Selvivik.Entities
{
    public partial class DBModel
    {
        /// <summary>What the connection serves when chosen for a data-compare stage.</summary>
        public DBType dbtype { get; set; }
    }
}
