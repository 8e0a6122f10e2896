using Newtonsoft.Json;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Entities;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.ViewModel
{
    /// <summary>
    /// The Power BI filters screen: the filters of a test case (or of one run, for the diff view),
    /// the values of the selected basic filter and the conditions of the selected advanced filter,
    /// which the grids edit; SaveAction writes the filters back into the test case.
    /// </summary>
    public class PBIFilterViewModel : ViewModelBase, IViewModel
    {
        private ObservableCollection<PowerBIFilter> _filtersCollection;
        private PowerBIFilter _selectedFilter;
        private ObservableCollection<StringWrapper> _selectedFilterValues = new ObservableCollection<StringWrapper>();
        private ObservableCollection<conditions> _selectedConditions = new ObservableCollection<conditions>();
        private PBITestCaseBase _testCase;
        private bool _readOnly;
        private bool _tableListChanged;
        // The filters as they stood when they were handed over (or last saved).
        private string _savedFilters;

        public PBIFilterViewModel() : this(new Collection<PowerBIFilter>())
        {
        }

        public PBIFilterViewModel(Collection<PowerBIFilter> filters)
        {
            FiltersCollection = new ObservableCollection<PowerBIFilter>(filters ?? new Collection<PowerBIFilter>());
            _savedFilters = JsonConvert.SerializeObject(FiltersCollection);
        }

        /// <summary>The diff view: the filters of each kind, shown together.</summary>
        public PBIFilterViewModel(ObservableCollection<PowerBIFilter> basicFilters, ObservableCollection<PowerBIFilter> advancedFilters, ObservableCollection<PowerBIFilter> topNFilters, ObservableCollection<PowerBIFilter> relativeDateFilters, ObservableCollection<PowerBIFilter> relativeTimeFilters)
            : this(new Collection<PowerBIFilter>(new[] { basicFilters, advancedFilters, topNFilters, relativeDateFilters, relativeTimeFilters }
                .Where(c => c != null).SelectMany(c => c).ToList()))
        {
        }

        public ObservableCollection<PowerBIFilter> FiltersCollection
        {
            get { return _filtersCollection; }
            set
            {
                _filtersCollection = value;
                OnPropertyChanged(() => FiltersCollection);
            }
        }

        /// <summary>The filter whose values (basic) or conditions (advanced) the grids edit.</summary>
        public PowerBIFilter SelectedFilter
        {
            get { return _selectedFilter; }
            set
            {
                _selectedFilter = value;
                SelectedFilterValues = new ObservableCollection<StringWrapper>(value == null ? Enumerable.Empty<StringWrapper>()
                    : value.values.Select(v => new StringWrapper() { Text = v }));
                AdvancedFilter advanced = value as AdvancedFilter;
                SelectedConditions = advanced == null || string.IsNullOrEmpty(advanced.conditionString) ? new ObservableCollection<conditions>()
                    : JsonConvert.DeserializeObject<ObservableCollection<conditions>>("[" + advanced.conditionString + "]");
                OnPropertyChanged(() => SelectedFilter);
            }
        }

        public ObservableCollection<StringWrapper> SelectedFilterValues
        {
            get { return _selectedFilterValues; }
            set
            {
                _selectedFilterValues = value;
                OnPropertyChanged(() => SelectedFilterValues);
            }
        }

        public ObservableCollection<conditions> SelectedConditions
        {
            get { return _selectedConditions; }
            set
            {
                _selectedConditions = value;
                OnPropertyChanged(() => SelectedConditions);
            }
        }

        public PBITestCaseBase TestCase
        {
            get { return _testCase; }
            set
            {
                if (_testCase != null && _testCase.FilterTableList != null)
                    _testCase.FilterTableList.CollectionChanged -= FilterTableList_CollectionChanged;
                _testCase = value;
                _tableListChanged = false;
                if (_testCase != null && _testCase.FilterTableList != null)
                    _testCase.FilterTableList.CollectionChanged += FilterTableList_CollectionChanged;
                OnPropertyChanged(() => TestCase);
            }
        }

        public TestPlan Testplan { get; set; }

        public BIModel BIConnection { get; set; }

        public ProgressBarItem CurrentStep_Mapping { get; set; }

        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                _readOnly = value;
                OnPropertyChanged(() => ReadOnly);
            }
        }

        /// <summary>Whether the filters differ from those handed over or last saved.</summary>
        public bool IsFilterDataChanged
        {
            get { return JsonConvert.SerializeObject(FiltersCollection) != _savedFilters; }
        }

        /// <summary>Whether the test case's filter table list has changed since it was set.</summary>
        public bool IsTableListChanged
        {
            get { return _tableListChanged; }
        }

        private void FilterTableList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _tableListChanged = true;
        }

        /// <summary>Selects or clears every filter of the given kind.</summary>
        public void CheckAllFilters(bool isChecked, PowerBIFilterType filterType)
        {
            foreach (PowerBIFilter filter in FiltersCollection.Where(f => f.filterType == filterType))
                filter.Selected = isChecked;
        }

        /// <summary>
        /// An edited value ("Edit") replaces the previous one in the selected filter's values; a
        /// new one ("New" or "Insert") is added to them.
        /// </summary>
        public void AddorEditValueMethod(StringWrapper newValue, string operation, StringWrapper oldValue)
        {
            if (ReadOnly || SelectedFilter == null || newValue == null)
                return;
            int index = operation == "Edit" && oldValue != null ? SelectedFilter.values.IndexOf(oldValue.Text) : -1;
            if (index >= 0)
                SelectedFilter.values[index] = newValue.Text;
            else if (operation != "Edit")
                SelectedFilter.values.Add(newValue.Text);
        }

        /// <summary>
        /// Puts an edited or new condition in the selected advanced filter's conditions and writes
        /// them into its conditionString.
        /// </summary>
        public void AddorEditConditionMethod(conditions newCondition, string operation, conditions oldCondition)
        {
            AdvancedFilter filter = SelectedFilter as AdvancedFilter;
            if (ReadOnly || filter == null || newCondition == null)
                return;
            int index = oldCondition != null ? SelectedConditions.IndexOf(oldCondition) : -1;
            if (operation == "Edit" && index >= 0)
                SelectedConditions[index] = newCondition;
            else if (!SelectedConditions.Contains(newCondition))
                SelectedConditions.Add(newCondition);
            filter.conditionString = string.Join(",", SelectedConditions.Select(c => "{\"operator\": \"" + c.Operator + "\", \"value\": "
                + (c.value != null && c.value.IsNumber() ? c.value : JsonConvert.ToString(c.value ?? string.Empty)) + "}"));
        }

        /// <summary>Writes the filters into the test case; they then count as unchanged.</summary>
        public void SaveAction()
        {
            if (ReadOnly)
                return;
            string filters = JsonConvert.SerializeObject(FiltersCollection);
            if (TestCase != null)
            {
                TestCase.FilterDataEdited = TestCase.FilterDataEdited || filters != _savedFilters;
                TestCase.FiltersData = Encoding.UTF8.GetBytes(filters);
            }
            _savedFilters = filters;
        }

        public void OnViewModelLoaded()
        {
        }

        public void RefreshModelLoaded()
        {
        }

        public void DisposeViewModel()
        {
            TestCase = null;
        }
    }
}
