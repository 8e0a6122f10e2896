using System.Collections.Generic;
using System.Linq;

namespace Selvivik.Entities
{
    public partial class BIModel
    {
        /// <summary>
        /// The worksheets a Tableau view or dashboard is made of: its children as loaded.
        /// </summary>
        public List<BIModel> GetSubCharts()
        {
            return Children.ToList();
        }
    }
}
