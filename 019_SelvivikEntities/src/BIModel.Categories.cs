using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Selvivik.Entities
{
    public partial class BIModel
    {
        /// <summary>The catalog entries last loaded for a report, each with the paths of its sub-items.</summary>
        [JsonIgnore]
        [XmlIgnore]
        public List<BICategory> Category_Collection { get; set; } = new List<BICategory>();

        /// <summary>The report's own entry among Category_Collection, set by GetRootCategory.</summary>
        [JsonIgnore]
        [XmlIgnore]
        public BICategory RootCategory { get; set; }

        /// <summary>
        /// Sets RootCategory to the first loaded entry that lies under no other loaded entry, or to
        /// null when nothing is loaded.
        /// </summary>
        public BICategory GetRootCategory()
        {
            List<BICategory> categories = Category_Collection ?? new List<BICategory>();
            RootCategory = categories.FirstOrDefault(c => !categories.Any(p => p.path == c.parentPath));
            return RootCategory;
        }
    }
}
