/*
 * Defines a tree node for menus. Each item has a header, a preview header and an observable list
 * of child items of the same type, which starts out empty.
 */
using System;
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model.Stress
{
    public class STMenuItem
    {
        public String Header
        {
            get;
            set;
        }
        public String PreviewHeader
        {
            get;
            set;
        }
        public ObservableCollection<STMenuItem> Children
        {
            get;
            set;
        }
        public STMenuItem()
        {
            this.Children = new ObservableCollection<STMenuItem>();
        }
    }
}
