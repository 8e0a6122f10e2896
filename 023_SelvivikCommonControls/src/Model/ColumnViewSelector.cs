using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.Model
{
    /// <summary>
    /// One column selector of a report view, with the selectors nested under it. Is_Selected is
    /// what the selector grid binds to; Is_Selected_Old keeps the choice made before an edit.
    /// </summary>
    public class ColumnViewSelector : ViewModelBase
    {
        private bool _is_Selected;
        private ColumnViewSelectorCollection _child_Collection;

        public string Id { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
        public string Caption { get; set; }
        public string Column_name { get; set; }
        public string ColumnViewName { get; set; }
        public string Parent_Label { get; set; }
        public string url_string { get; set; }
        public int position { get; set; }
        public bool Is_Selected_Old { get; set; }

        public bool Is_Selected
        {
            get { return _is_Selected; }
            set
            {
                _is_Selected = value;
                OnPropertyChanged(() => Is_Selected);
            }
        }

        public ColumnViewSelectorCollection Child_Collection
        {
            get
            {
                if (_child_Collection == null)
                    _child_Collection = new ColumnViewSelectorCollection();
                return _child_Collection;
            }
            set
            {
                _child_Collection = value;
                OnPropertyChanged(() => Child_Collection);
            }
        }
    }
}
