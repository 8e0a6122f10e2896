/*
 * Exposes three bindable strings for a dataset column. Each getter replaces a null backing value
 * with an empty string and stores it, so readers never see null. Each setter stores the value as
 * given, null included, and then raises a change notification that names the property through a
 * lambda.
 */
namespace Selvivik.Entities;

public class DataSetTableColumns : SelvivikViewModelBase
{
    private string _TableID;

    private string _ExplicitName;

    private string _ExplicitDataType;

    public string TableID
    {
        get
        {
            // The replacement happens inside the getter, so turning null into empty raises no
            // notification.
            if (string.IsNullOrEmpty(_TableID))
            {
                _TableID = string.Empty;
            }
            return _TableID;
        }
        set
        {
            _TableID = value;
            OnPropertyChanged(() => TableID);
        }
    }

    public string ExplicitName
    {
        get
        {
            if (string.IsNullOrEmpty(_ExplicitName))
            {
                _ExplicitName = string.Empty;
            }
            return _ExplicitName;
        }
        set
        {
            _ExplicitName = value;
            OnPropertyChanged(() => ExplicitName);
        }
    }

    public string ExplicitDataType
    {
        get
        {
            if (string.IsNullOrEmpty(_ExplicitDataType))
            {
                _ExplicitDataType = string.Empty;
            }
            return _ExplicitDataType;
        }
        set
        {
            _ExplicitDataType = value;
            OnPropertyChanged(() => ExplicitDataType);
        }
    }
}
