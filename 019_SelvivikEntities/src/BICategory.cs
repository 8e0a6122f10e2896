using System.Collections.Generic;

namespace Selvivik.Entities
{
    /// <summary>
    /// One entry of a report's web catalog tree on the BI server: the report's own entry or an
    /// item directly under it.
    /// </summary>
    public class BICategory
    {
        /// <summary>The item's catalog path.</summary>
        public string path { get; set; }

        /// <summary>The item's caption in the catalog.</summary>
        public string name { get; set; }

        /// <summary>The catalog path of the folder or entry the item was listed under.</summary>
        public string parentPath { get; set; }

        /// <summary>The item's catalog XML as the server returned it; empty when it has none.</summary>
        public string catalogObject { get; set; }

        /// <summary>The catalog paths of the items directly under this one.</summary>
        public List<string> childItems { get; set; } = new List<string>();
    }
}
