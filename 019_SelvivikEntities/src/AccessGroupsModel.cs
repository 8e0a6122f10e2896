/*
 * Holds one access group's id, name and screen flags, and each setter raises a property-change
 * notification through ViewModelBase so bound views update.
 */
using Telerik.Windows.Controls;

namespace Selvivik.Entities
{
    /// <summary>
    /// A user group that a test plan or a user may be given access to.
    /// </summary>
    public class AccessGroupsModel : ViewModelBase
    {
        private int _groupId;
        private string _groupName;
        private bool _isSelected;
        /// <summary>
        /// Starts true, so a new group can be erased until a caller turns this off; the other flags
        /// start false.
        /// </summary>
        private bool _canErase = true;
        private bool _isDirty;

        public int GroupId { get { return _groupId; } set { _groupId = value; OnPropertyChanged(() => GroupId); } }

        public string GroupName { get { return _groupName; } set { _groupName = value; OnPropertyChanged(() => GroupName); } }

        public bool IsSelected { get { return _isSelected; } set { _isSelected = value; OnPropertyChanged(() => IsSelected); } }

        public bool CanErase { get { return _canErase; } set { _canErase = value; OnPropertyChanged(() => CanErase); } }

        public bool IsDirty { get { return _isDirty; } set { _isDirty = value; OnPropertyChanged(() => IsDirty); } }
    }
}
