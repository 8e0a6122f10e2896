/*
 * Carries the settings for loading a Tableau visualization as plain properties over private
 * fields. It derives from Telerik's ViewModelBase, but no setter raises a change notification. The
 * only constructor requires the visualization URI; every other setting keeps its field default
 * until it is assigned.
 */
using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace Selvivik.Entities;

public class TableauInitializationParameters : ViewModelBase
{
    /// <summary>
    /// The constructor overwrites this default with its argument as given, so a null URI is stored
    /// as null.
    /// </summary>
    private string _visualizationUri = string.Empty;

    /// <summary>
    /// Boolean fields without an initializer also start false, so the explicit false here and on
    /// the other flags has no effect.
    /// </summary>
    private bool _allowCapture = false;

    private bool _showCaptureButton;

    private bool _captureFilters = false;

    private bool _OnlyAppliedFilters;

    private bool _captureMarks = false;

    private bool _refreshData;

    /// <summary>
    /// Default size kept as a single comma-separated string; nothing here parses or validates it.
    /// </summary>
    private string _vizSize = "1366,768";

    private List<TableauFilter> _preloadFilters;

    /// <summary>
    /// AllColumns and IncludeAllColumns are separate fields that no code here links, so setting one
    /// leaves the other unchanged.
    /// </summary>
    private bool _allColumns = false;

    /// <summary>
    /// Starts at zero because the constructor never sets it.
    /// </summary>
    private int _maxRows;

    /// <summary>
    /// The string defaults here pass through verbatim; the setters accept any text, including null,
    /// without checking it.
    /// </summary>
    private string _format = "formattedValue";

    private string _worksheetName;

    private string _dataSetType = "summary";

    private bool _includeAllColumns = false;

    private bool _downloadDefaultFilters;

    private bool _downloadDefaultParameters;

    public string VisualizationUri
    {
        get
        {
            return _visualizationUri;
        }
        set
        {
            _visualizationUri = value;
        }
    }

    public bool AllowCapture
    {
        get
        {
            return _allowCapture;
        }
        set
        {
            _allowCapture = value;
        }
    }

    public bool ShowCaptureButton
    {
        get
        {
            return _showCaptureButton;
        }
        set
        {
            _showCaptureButton = value;
        }
    }

    public bool CaptureFilters
    {
        get
        {
            return _captureFilters;
        }
        set
        {
            _captureFilters = value;
        }
    }

    public bool OnlyAppliedFilters
    {
        get
        {
            return _OnlyAppliedFilters;
        }
        set
        {
            _OnlyAppliedFilters = value;
        }
    }

    public bool CaptureMarks
    {
        get
        {
            return _captureMarks;
        }
        set
        {
            _captureMarks = value;
        }
    }

    public string VizSize
    {
        get
        {
            return _vizSize;
        }
        set
        {
            _vizSize = value;
        }
    }

    public bool RefreshData
    {
        get
        {
            return _refreshData;
        }
        set
        {
            _refreshData = value;
        }
    }

    public List<TableauFilter> PreloadFilters
    {
        get
        {
            // Creates an empty list on first read, so callers can add filters without assigning a
            // list. Setting null makes the next read return a new empty list, which drops the
            // earlier reference.
            if (_preloadFilters == null)
            {
                _preloadFilters = new List<TableauFilter>();
            }
            return _preloadFilters;
        }
        set
        {
            _preloadFilters = value;
        }
    }

    public bool AllColumns
    {
        get
        {
            return _allColumns;
        }
        set
        {
            _allColumns = value;
        }
    }

    public int MaxRows
    {
        get
        {
            return _maxRows;
        }
        set
        {
            _maxRows = value;
        }
    }

    public string Format
    {
        get
        {
            return _format;
        }
        set
        {
            _format = value;
        }
    }

    public string WorksheetName
    {
        get
        {
            return _worksheetName;
        }
        set
        {
            _worksheetName = value;
        }
    }

    public string DataSetType
    {
        get
        {
            return _dataSetType;
        }
        set
        {
            _dataSetType = value;
        }
    }

    public bool IncludeAllColumns
    {
        get
        {
            return _includeAllColumns;
        }
        set
        {
            _includeAllColumns = value;
        }
    }

    public bool DownloadDefaultFilters
    {
        get
        {
            return _downloadDefaultFilters;
        }
        set
        {
            _downloadDefaultFilters = value;
        }
    }

    public bool DownloadDefaultParameters
    {
        get
        {
            return _downloadDefaultParameters;
        }
        set
        {
            _downloadDefaultParameters = value;
        }
    }

    /// <summary>
    /// Assigns through the property, which just stores the value.
    /// </summary>
    public TableauInitializationParameters(string visualizationUri)
    {
        VisualizationUri = visualizationUri;
    }
}
