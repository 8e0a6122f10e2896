/*
 * A bindable licence choice: each setter stores its value and raises a change event for that
 * property only, so a bound list sees edits to Id, kind, display name or selection.
 */
using Telerik.Windows.Controls;

namespace Selvivik.Entities
{
    /// <summary>
    /// One BI software kind the licence offers, with its display name, its position in the list
    /// and whether it is chosen.
    /// </summary>
    public class BISoftwareType : ViewModelBase
    {
        private int _id;
        /// <summary>
        /// An instance made without arguments starts as OBIEE, with Id 0, an empty display name and
        /// not selected.
        /// </summary>
        private BISoftware _softwareType = BISoftware.OBIEE;
        private string _softwareTypeDescription = string.Empty;
        private bool _isSelected;

        public BISoftwareType()
        {
        }

        /// <summary>
        /// The constructor writes the fields directly, so building an item raises no change events;
        /// they come only from later property sets.
        /// </summary>
        public BISoftwareType(int id, BISoftware type, string description, bool isSelected)
        {
            _id = id;
            _softwareType = type;
            _softwareTypeDescription = description;
            _isSelected = isSelected;
        }

        public int Id { get { return _id; } set { _id = value; OnPropertyChanged(() => Id); } }

        public BISoftware softwareType { get { return _softwareType; } set { _softwareType = value; OnPropertyChanged(() => softwareType); } }

        public string softwareType_description { get { return _softwareTypeDescription; } set { _softwareTypeDescription = value; OnPropertyChanged(() => softwareType_description); } }

        public bool IsSelected { get { return _isSelected; } set { _isSelected = value; OnPropertyChanged(() => IsSelected); } }
    }
}
