using System.Linq;
using Newtonsoft.Json;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIPage
    {
        /// <summary>Whether the page's own result is checked: the page is chosen.</summary>
        [JsonIgnore]
        public bool Check_Page_Result
        {
            get { return IsSelected; }
        }

        /// <summary>Whether the results of the page's visuals are checked: one of them is chosen.</summary>
        [JsonIgnore]
        public bool Check_Visual_Result
        {
            get { return Children.Any(v => v.IsSelected); }
        }
    }
}
