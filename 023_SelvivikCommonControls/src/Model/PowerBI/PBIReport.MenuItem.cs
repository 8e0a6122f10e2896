/*
 * Models a menu tree node holding a header, a preview header and an observable list of child
 * nodes, next to an empty partial part of the report class.
 */
using Selvivik.Data;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
#nullable enable
using System.Dynamic;

using Newtonsoft.Json.Linq;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIReport : PBITestCaseBase
    {
    }

    public class RCMenuItem
    {
        public string Header { get; set; }
        public string PreviewHeader { get; set; }
        /// <summary>
        /// Adding or removing children raises collection change notifications, and nesting items
        /// here builds a tree.
        /// </summary>
        public ObservableCollection<RCMenuItem> Children { get; set; }
        public RCMenuItem()
        {
            // Starting with an empty collection lets callers add children to a new item right
            // away.
            Children = new ObservableCollection<RCMenuItem>();
        }
    }

}
