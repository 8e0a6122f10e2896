/*
 * Holds a single bindable flag, GetFilters. It starts true, and every assignment to it raises a
 * change notification.
 */
using Selvivik.Common;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.Model
{
    public class TableauSettings : ViewModelBase
    {
        private bool _filters = true;

        public bool GetFilters
        {
            get
            {
                return _filters;
            }
            set
            {
                _filters = value;
                OnPropertyChanged(() => GetFilters);
            }
        }
    }
}
