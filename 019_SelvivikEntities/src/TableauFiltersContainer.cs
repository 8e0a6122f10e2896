using Telerik.Windows.Controls;
using System.Collections.ObjectModel;

namespace Selvivik.Entities
{
    /// <summary>
    /// collection of tableau filters
    /// </summary>
    public class TableauFiltersContainer : ViewModelBase
    {
        /// <summary>
        /// collection of original list of tableau filters
        /// </summary>
        private ObservableCollection<TableauFilter> _defaultFiltersCollection;
        /// <summary>
        /// Neither collection is created here; both stay null until a caller assigns them, so
        /// readers must check for null.
        /// </summary>
        public ObservableCollection<TableauFilter> DefaultFiltersCollection
        {
            get { return _defaultFiltersCollection; }
            // Plain setters raise no change notification, so a binding sees a new collection only
            // if it is read again.
            set { _defaultFiltersCollection = value; }
        }

        /// <summary>
        /// collection of filters applied in test
        /// </summary>
        private ObservableCollection<TableauFilter> _appliedFiltersCollection;
        public ObservableCollection<TableauFilter> AppliedFiltersCollection
        {
            get { return _appliedFiltersCollection; }
            set { _appliedFiltersCollection = value; }
        }
    }
}
