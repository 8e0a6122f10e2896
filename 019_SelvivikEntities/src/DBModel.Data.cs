using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Selvivik.Entities
{
    public partial class DBModel
    {
        /// <summary>
        /// The node's context menu (a MenuItemCollection) in the connection tree; held as an
        /// object so that loading a DB model needs no WPF.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public object ContextMenuCollection { get; set; }

        /// <summary>
        /// Whether the node shows in the connection tree (a Visibility); held as an object for the
        /// same reason.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public object ShowInTree { get; set; }
    }
}
