/*
 * Holds one node of a menu tree: a header, a preview header and child nodes of the same type.
 */
using System;
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model.Catalog
{
    public class CTMenuItem
    {
        public String Header { get; set; }
        public String PreviewHeader { get; set; }
        public ObservableCollection<CTMenuItem> Children { get; set; }


        public CTMenuItem()
        {
            // Starting with an empty collection lets callers add children without a null check.
            Children = new ObservableCollection<CTMenuItem>();
        }
    }
}
