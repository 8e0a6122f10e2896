/*
 * Bindable table holding a name, an ID, a column collection and a selected column; each getter
 * fills a missing backing field with a default before returning it.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Selvivik.Entities;

public class DataSetTables : SelvivikViewModelBase
{
    private string _Name;

    private string _ID;

    private DataSetTableColumns _SelectedColumn;

    private ObservableCollection<DataSetTableColumns> _Columns;

    public string Name
    {
        get
        {
            if (string.IsNullOrEmpty(_Name))
            {
                _Name = string.Empty;
            }
            return _Name;
        }
        set
        {
            _Name = value;
            OnPropertyChanged(() => Name);
        }
    }

    public string ID
    {
        get
        {
            // Only null becomes "0"; an empty string assigned through the setter is returned
            // unchanged.
            if (_ID == null)
            {
                _ID = "0";
            }
            return _ID;
        }
        set
        {
            _ID = value;
            OnPropertyChanged(() => ID);
        }
    }

    public DataSetTableColumns SelectedColumn
    {
        get
        {
            // A null selection, including the null set from an empty collection, reads back as a
            // new blank column that is not a member of Columns.
            if (_SelectedColumn == null)
            {
                _SelectedColumn = new DataSetTableColumns();
            }
            return _SelectedColumn;
        }
        set
        {
            _SelectedColumn = value;
            OnPropertyChanged(() => SelectedColumn);
        }
    }

    public ObservableCollection<DataSetTableColumns> Columns
    {
        get
        {
            if (_Columns == null)
            {
                _Columns = new ObservableCollection<DataSetTableColumns>();
            }
            return _Columns;
        }
        set
        {
            _Columns = value;
            try
            {
                // Runs before the Columns notification, so listeners see SelectedColumn change
                // first. If the value is null, FirstOrDefault throws, the empty catch swallows it
                // and the old selection stays; a later read of Columns then returns a new empty
                // collection.
                SelectedColumn = _Columns.FirstOrDefault();
            }
            catch
            {
            }
            OnPropertyChanged(() => Columns);
        }
    }
}
