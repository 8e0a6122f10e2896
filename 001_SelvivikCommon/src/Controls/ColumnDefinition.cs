/*
 * Holds the settings of one grid column as a bindable object: header text and style, the binding
 * to row data, cell style and template selectors, size limits, text wrapping, and flags for
 * resizing, sorting, editing, grouping and filtering. Each notifying property raises change
 * notification through the inherited OnPropertyChanged, so a bound view can update a column while
 * it is shown. Value-typed and string properties compare by value, while style, binding and
 * selector properties compare by reference, so assigning an equal but separate object still
 * notifies. UniqueName and Tag are plain auto-properties and never notify.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls;

namespace Selvivik.Common.Controls
{
    public class ColumnDefinition : ViewModelBase
    {
        /// <summary>
        /// -1 is the starting display index; the setter accepts any int with no range check, so
        /// whoever consumes the column decides what a negative index means.
        /// </summary>
        private int _displayIndex = -1;
        /// <summary>
        /// Columns start visible, resizable and read-only, while sorting, grouping and filtering
        /// start off through the bool default of false.
        /// </summary>
        private bool _isVisible = true;
        private string _header;
        private string _columnGroupName;
        private Style _headerCellStyle;
        private Binding _dataMemberBinding;
        private bool _isResizable = true;
        private bool _isSorteable;
        private bool _isReadOnly = true;
        private bool _isGroupable;
        private bool _isFilterable;
        /// <summary>
        /// With no initializer the header alignment starts as TextAlignment.Left, the enum's zero
        /// value.
        /// </summary>
        private TextAlignment _headerTextAlignment;
        private StyleSelector _cellStyleSelector;
        private DataTemplateSelector _cellTemplateSelector;
        /// <summary>
        /// A null size limit means no limit has been set; the setters compare nullable doubles, so
        /// null to null does not notify but null to a number does.
        /// </summary>
        private double? _maxWidth = null;
        private double? _maxHeight = null;
        private double? _minWidth = null;
        private TextWrapping _textWrapping = TextWrapping.Wrap;
        private DataTemplate _cellDataTemplate;

        /// <summary>
        /// Plain auto-property with no change notification, so a view already bound to the column
        /// is not told when it changes.
        /// </summary>
        public string UniqueName { get; set; }
        public int DisplayIndex
        {
            get { return _displayIndex; }
            set
            {
                // Equal assignments skip notification so bound views are not told about unchanged
                // values; most setters below follow this pattern.
                if (_displayIndex != value)
                {
                    _displayIndex = value;
                    OnPropertyChanged(nameof(DisplayIndex));
                }
            }
        }
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }
        public string Header
        {
            get
            {
                // A null header is replaced by string.Empty on read, so readers never get null;
                // this swap stores the field but raises no notification.
                if (string.IsNullOrEmpty(_header))
                {
                    _header = string.Empty;
                }
                return _header;
            }
            set
            {
                // Setting null while the stored value is empty still notifies, because null and
                // empty compare as different strings.
                if (_header != value)
                {
                    _header = value;
                    OnPropertyChanged(nameof(Header));
                }
            }
        }
        public string ColumnGroupName
        {
            get
            {
                // Same null-to-empty read as Header, so an unset group name reads as empty text.
                if (string.IsNullOrEmpty(_columnGroupName))
                {
                    _columnGroupName = string.Empty;
                }
                return _columnGroupName;
            }
            set
            {
                if (_columnGroupName != value)
                {
                    _columnGroupName = value;
                    OnPropertyChanged(nameof(ColumnGroupName));
                }
            }
        }
        public Style HeaderCellStyle
        {
            get
            {
                return _headerCellStyle;
            }
            set
            {
                // A new Style instance always notifies even if its setters match, and reassigning
                // the same instance never does.
                if (!ReferenceEquals(_headerCellStyle, value))
                {
                    _headerCellStyle = value;
                    OnPropertyChanged(nameof(HeaderCellStyle));
                }
            }
        }
        public Binding DataMemberBinding
        {
            get 
            {
                // The getter returns the stored Binding object itself, so changing its path after
                // assignment raises no notification here.
                return _dataMemberBinding; 
            }
            set
            {
                if (!ReferenceEquals(_dataMemberBinding, value))
                {
                    _dataMemberBinding = value;
                    OnPropertyChanged(nameof(DataMemberBinding));
                }
            }
        }
        public bool IsResizable
        {
            get { return _isResizable; }
            set
            {
                if (_isResizable != value)
                {
                    _isResizable = value;
                    OnPropertyChanged(nameof(IsResizable));
                }
            }
        }
        public bool IsSorteable
        {
            get { return _isSorteable; }
            set
            {
                if (_isSorteable != value)
                {
                    _isSorteable = value;
                    OnPropertyChanged(nameof(IsSorteable));
                }
            }
        }
        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set
            {
                if (_isReadOnly != value)
                {
                    _isReadOnly = value;
                    OnPropertyChanged(nameof(IsReadOnly));
                }
            }
        }
        public bool IsGroupable
        {
            get { return _isGroupable; }
            set
            {
                if (_isGroupable != value)
                {
                    _isGroupable = value;
                    OnPropertyChanged(nameof(IsGroupable));
                }
            }
        }
        public bool IsFilterable
        {
            get { return _isFilterable; }
            set
            {
                if (_isFilterable != value)
                {
                    _isFilterable = value;
                    OnPropertyChanged(nameof(IsFilterable));
                }
            }
        }
        public TextAlignment HeaderTextAlignment
        {
            get { return _headerTextAlignment; }
            set
            {
                if (_headerTextAlignment != value)
                {
                    _headerTextAlignment = value;
                    OnPropertyChanged(nameof(HeaderTextAlignment));
                }
            }
        }
        public StyleSelector CellStyleSelector
        {
            get
            {
                return _cellStyleSelector;
            }
            set
            {
                if (!ReferenceEquals(_cellStyleSelector, value))
                {
                    _cellStyleSelector = value;
                    OnPropertyChanged(nameof(CellStyleSelector));
                }
            }
        }

        public DataTemplateSelector CellTemplateSelector
        {
            get
            {
                return _cellTemplateSelector;
            }
            set
            {
                if (!ReferenceEquals(_cellTemplateSelector, value))
                {
                    _cellTemplateSelector = value;
                    OnPropertyChanged(nameof(CellTemplateSelector));
                }
            }
        }
        public double? MaxWidth
        {
            get { return _maxWidth; }
            set
            {
                if (_maxWidth != value)
                {
                    _maxWidth = value;
                    OnPropertyChanged(nameof(MaxWidth));
                }
            }
        }
        public double? MaxHeight
        {
            get { return _maxHeight; }
            set
            {
                if (_maxHeight != value)
                {
                    _maxHeight = value;
                    OnPropertyChanged(nameof(MaxHeight));
                }
            }
        }
        public double? MinWidth
        {
            get { return _minWidth; }
            set
            {
                if (_minWidth != value)
                {
                    _minWidth = value;
                    OnPropertyChanged(nameof(MinWidth));
                }
            }
        }
        public TextWrapping TextWrapping
        {
            get { return _textWrapping; }
            set
            {
                if (_textWrapping != value)
                {
                    _textWrapping = value;
                    OnPropertyChanged(nameof(TextWrapping));
                }
            }
        }
        public DataTemplate CellDataTemplate 
        { 
            get => _cellDataTemplate; 
            set
            {
                // Unlike the other setters there is no equality check, so every assignment,
                // including the same template, notifies; it uses the lambda-based
                // OnPropertyChanged overload instead of a name string.
                _cellDataTemplate= value;
                this.OnPropertyChanged(() => this.CellDataTemplate);
            }
        }

        /// <summary>
        /// Untyped slot for caller data; the class never reads it and raises no notification when
        /// it changes.
        /// </summary>
        public object Tag { get; set; }
    }
}
