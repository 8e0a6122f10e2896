using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Selvivik.Entities
{
    /// <summary>
    /// A filter of a Tableau worksheet with its values; Status and StatusMessage hold the outcome
    /// of applying it in a test run.
    /// </summary>
    public class TableauFilter : PageObject
    {
        private ObservableCollection<IFilterValue> _filterValues;
        private Selvivik.ArchitectedInterfaces.RunStatus _status;
        private string _statusMessage;
        private string _type;
        private string _fieldName;
        private bool _multiValue;
        private bool _isEnabled = true;

        public ObservableCollection<IFilterValue> FilterValues
        {
            get
            {
                if (_filterValues == null)
                    _filterValues = new ObservableCollection<IFilterValue>();
                return _filterValues;
            }
            set { _filterValues = value; OnPropertyChanged(() => FilterValues); }
        }

        public Selvivik.ArchitectedInterfaces.RunStatus Status { get { return _status; } set { _status = value; OnPropertyChanged(() => Status); } }

        public string StatusMessage { get { return _statusMessage; } set { _statusMessage = value; OnPropertyChanged(() => StatusMessage); } }

        public int Order_Number { get; set; }

        public string Type { get { return _type; } set { _type = value; OnPropertyChanged(() => Type); } }

        public string FieldName { get { return _fieldName; } set { _fieldName = value; OnPropertyChanged(() => FieldName); } }

        public bool MultiValue { get { return _multiValue; } set { _multiValue = value; OnPropertyChanged(() => MultiValue); } }

        public bool IsEnabled { get { return _isEnabled; } set { _isEnabled = value; OnPropertyChanged(() => IsEnabled); } }

        /// <summary>
        /// The selected values as a view's address takes them, comma separated: a categorical
        /// value as the worksheet shows it, a hierarchical one by its value. Range and relative
        /// date values have no such form and are left out.
        /// </summary>
        public string GetValues()
        {
            IEnumerable<string> values = FilterValues.Where(v => v != null && v.Selected).Select(v =>
                v is CategoricalFilterValue ? ((CategoricalFilterValue)v).formattedValue :
                v is HierarchicalFilterValue ? ((HierarchicalFilterValue)v).Value : null);
            return string.Join(",", values.Where(v => !string.IsNullOrEmpty(v)));
        }
    }
}
