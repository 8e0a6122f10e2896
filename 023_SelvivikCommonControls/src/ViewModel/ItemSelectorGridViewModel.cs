/*
 * Shows a grid of selectable records whose column headers come from a list of strings, with one
 * column per header created at construction. Records passed to a constructor go into
 * DataRecordCollection, and the grid is expected to bind to ColumnCollection, DataRecordCollection
 * and MultipleSelectionEnabled. In data-compare mode, multiple selection is turned off, and the
 * checkbox command makes the rows behave like radio buttons, keeping a single record selected.
 */
using Selvivik.CommonControls.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.ViewModel
{
    public class ItemSelectorGridViewModel : ViewModelBase
    {
        private List<string> Headers;
        /// <summary>
        /// Headers must not be null, because GenerateColumns enumerates it. A null Data leaves the
        /// record collection empty.
        /// </summary>
        public ItemSelectorGridViewModel(List<string> Headers, List<DataRecord> Data)
        {
            this.Headers = Headers;
            GenerateColumns();
            if (Data != null)
            {
                DataRecordCollection.AddRange(Data);
            }
        }

        /// <summary>
        /// Caption for the grid's action button; it can be replaced through the setter at any time.
        /// </summary>
        private string _buttontext = "Add to TestPlan";
        public string Buttontext
        {
            get
            {
                return _buttontext;
            }
            set
            {
                _buttontext = value;
                OnPropertyChanged(() => Buttontext);
            }
        }
        /// <summary>
        /// IsDataCompare is set before the columns are built, and its setter also sets
        /// MultipleSelectionEnabled, so a true argument starts the grid in single-selection mode.
        /// </summary>
        public ItemSelectorGridViewModel(List<string> Headers, List<DataRecord> Data, bool isDataCompare)
        {
            this.Headers = Headers;
            this.IsDataCompare = isDataCompare;
            GenerateColumns();
            if (Data != null)
            {
                DataRecordCollection.AddRange(Data);
            }
        }


        private bool _multipleSelectionEnabled = true;
        public bool MultipleSelectionEnabled
        {
            get { return _multipleSelectionEnabled; }
            set
            {
                _multipleSelectionEnabled = value;
                OnPropertyChanged(() => MultipleSelectionEnabled);
            }
        }
        private ObservableCollection<GridViewDataColumn> _columnCollection;
        /// <summary>
        /// Created lazily, so GenerateColumns can add to it during construction without a separate
        /// initialisation step.
        /// </summary>
        public ObservableCollection<GridViewDataColumn> ColumnCollection
        {
            get
            {
                if (_columnCollection == null)
                {
                    _columnCollection = new ObservableCollection<GridViewDataColumn>();
                }
                return _columnCollection;
            }
            private set
            {
                _columnCollection = value;
                OnPropertyChanged(() => ColumnCollection);
            }
        }

        private bool _isDataCompare;
        public bool IsDataCompare
        {
            get
            {
                return _isDataCompare;
            }
            set
            {
                _isDataCompare = value;
                // Data-compare mode and multiple selection are kept opposite: true here makes
                // MultipleSelectionEnabled false, and false makes it true.
                MultipleSelectionEnabled = value ? false : true;
                OnPropertyChanged(() => IsDataCompare);
            }
        }

        private ObservableCollection<DataRecord> _dataRecordCollection;
        /// <summary>
        /// Lazily created, so the constructors' AddRange calls never meet a null collection.
        /// Assigning a new collection raises a change notification for the grid.
        /// </summary>
        public ObservableCollection<DataRecord> DataRecordCollection
        {
            get
            {
                if (_dataRecordCollection == null)
                {
                    _dataRecordCollection = new ObservableCollection<DataRecord>();
                }
                return _dataRecordCollection;
            }
            set
            {
                _dataRecordCollection = value;
                OnPropertyChanged(() => DataRecordCollection);
            }
        }

        private DelegateCommand _CheckboxCheckedCommand;
        public DelegateCommand CheckboxCheckedCommand
        {
            get
            {
                return _CheckboxCheckedCommand ?? (_CheckboxCheckedCommand = new DelegateCommand(CheckboxCheckedAction));
            }
        }

        /// <summary>
        /// Acts only in data-compare mode, and only when obj is a non-null DataRecord; any other
        /// non-null object fails the cast. It clears every record's Selected flag, then selects the
        /// first record whose ID value equals the clicked one's. For example, with IDs 1, 2, 3 and
        /// a click on 2, the flags end up false, true, false. If no record in the collection
        /// matches, none is left selected.
        /// </summary>
        private void CheckboxCheckedAction(object obj)
        {
            if (IsDataCompare)
            {
                DataRecord sel_item_record = (DataRecord)obj;
                if (sel_item_record != null)
                {
                    foreach (DataRecord rec in DataRecordCollection)
                    {
                        rec.Selected = false;
                    }
                    // Matches records on the property named "ID", compared case-insensitively by
                    // name. A clicked record with no such property is selected itself.
                    var selId = sel_item_record.Properties.Where(j => j.Name.ToUpper() == "ID").Select(j => j.Value).FirstOrDefault();
                    var rec1 = selId == null ? sel_item_record : DataRecordCollection.Where(r => r.Properties.Where(j => j.Name.ToUpper() == "ID").Select(j => j.Value).FirstOrDefault() == selId).FirstOrDefault();
                    if (rec1 != null)
                    {
                        rec1.Selected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Adds one column per header, in list order, with only the Header text set. It appends to
        /// the existing collection rather than replacing it.
        /// </summary>
        private void GenerateColumns()
        {
            foreach (string head in Headers)
            {
                ColumnCollection.Add(new GridViewDataColumn { Header = head });
            }
        }
    }
}
