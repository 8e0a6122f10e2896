using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.Model.PowerBI
{
    /// <summary>
    /// A bookmark of a Power BI report, offered for selection in a test case.
    /// </summary>
    public class Bookmark_Powerbi : ViewModelBase
    {
        private bool _is_Selected;

        public string Bookmark_Id { get; set; }
        public string Bookmark_DisplayName { get; set; }

        public bool Is_Selected
        {
            get { return _is_Selected; }
            set { _is_Selected = value; OnPropertyChanged(() => Is_Selected); }
        }
    }
}
