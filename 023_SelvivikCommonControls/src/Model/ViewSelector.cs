using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.Model
{
    /// <summary>
    /// One view item of a report's view selector. Id and ViewName are the item's name in the
    /// report XML ("tableView!1"), Label is what the selector list shows.
    /// </summary>
    public class ViewSelector : ViewModelBase
    {
        private bool _is_Selected;

        public string Id { get; set; }
        public string ViewName { get; set; }
        public string Label { get; set; }
        public ViewSelectorType ViewSelector_Type { get; set; }
        public string Name { get { return ViewName; } }
        public string Caption { get { return Label; } }

        public bool Is_Selected
        {
            get { return _is_Selected; }
            set
            {
                _is_Selected = value;
                OnPropertyChanged(() => Is_Selected);
            }
        }
    }
}
