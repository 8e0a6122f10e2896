using System.Collections.Generic;

namespace Korzh.EasyQuery.CustomWpfControls
{
    /// <summary>
    /// One node of the data-model tree offered for dragging onto the query panels: an entity or an
    /// attribute (Data), under its parent node, with the nodes below it.
    /// </summary>
    public class CheckedEntity
    {
        public CheckedEntity(CheckedEntity parent, object data)
        {
            Parent = parent;
            Data = data;
        }

        public CheckedEntity Parent { get; }

        public object Data { get; }

        public IList<CheckedEntity> Children { get; } = new List<CheckedEntity>();
    }
}
