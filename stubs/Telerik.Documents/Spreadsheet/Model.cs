// Stand-in for Telerik Document Processing (spreadsheet model): a workbook that holds its sheets, cells,
// formats, fills, colours and pictures in memory. Only the members the program uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using Telerik.Windows.Documents.Spreadsheet.Formatting;
using Telerik.Windows.Documents.Spreadsheet.Model.Shapes;

namespace Telerik.Windows.Documents.Spreadsheet.Model
{
    public class Workbook
    {
        private Worksheet _active;

        public Workbook() { Worksheets = new WorksheetCollection(this); }

        public WorksheetCollection Worksheets { get; }

        public Worksheet ActiveWorksheet
        {
            get { return _active ?? Worksheets.FirstOrDefault(); }
            set { _active = value; }
        }
    }

    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        private readonly Workbook _workbook;
        private readonly List<Worksheet> _sheets = new List<Worksheet>();

        internal WorksheetCollection(Workbook workbook) { _workbook = workbook; }

        public int Count => _sheets.Count;

        public Worksheet this[int index] => _sheets[index];

        public Worksheet Add()
        {
            int n = _sheets.Count + 1;
            while (_sheets.Any(s => s.Name == "Sheet" + n)) n++;
            return Add("Sheet" + n);
        }

        internal Worksheet Add(string name)
        {
            var sheet = new Worksheet(_workbook, name);
            _sheets.Add(sheet);
            return sheet;
        }

        public IEnumerator<Worksheet> GetEnumerator() => _sheets.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Worksheet
    {
        internal readonly Dictionary<CellIndex, CellData> Data = new Dictionary<CellIndex, CellData>();
        internal readonly Dictionary<int, RowHeight> RowHeights = new Dictionary<int, RowHeight>();
        internal readonly Dictionary<int, ColumnWidth> ColumnWidths = new Dictionary<int, ColumnWidth>();

        internal Worksheet(Workbook workbook, string name)
        {
            Workbook = workbook;
            Name = name;
            Cells = new Cells(this);
            Rows = new RowCollection(this);
            Columns = new ColumnCollection(this);
            Shapes = new ShapeCollection(this);
            ViewState = new WorksheetViewState();
        }

        internal Workbook Workbook { get; }
        public string Name { get; set; }
        public Cells Cells { get; }
        public RowCollection Rows { get; }
        public ColumnCollection Columns { get; }
        public ShapeCollection Shapes { get; }
        public WorksheetViewState ViewState { get; }

        /// <summary>The range from A1 to the last row and column that hold a value, a format or a fill.</summary>
        public CellRange UsedCellRange
        {
            get
            {
                lock (Data)
                {
                    int row = 0, col = 0;
                    foreach (var index in Data.Keys)
                    {
                        row = Math.Max(row, index.RowIndex);
                        col = Math.Max(col, index.ColumnIndex);
                    }
                    return new CellRange(0, 0, row, col);
                }
            }
        }

        internal CellData Cell(int row, int column, bool create)
        {
            lock (Data)
            {
                var index = new CellIndex(row, column);
                if (!Data.TryGetValue(index, out var data) && create)
                    Data[index] = data = new CellData();
                return data;
            }
        }
    }

    internal class CellData
    {
        public ICellValue Value;
        public CellValueFormat Format;
        public ThemableColor ForeColor;
        public IFill Fill;
    }

    public class WorksheetViewState
    {
        public ThemableColor TabColor { get; set; }
    }

    public class Cells
    {
        private readonly Worksheet _sheet;
        internal Cells(Worksheet sheet) { _sheet = sheet; }

        public CellSelection this[int rowIndex, int columnIndex] => new CellSelection(_sheet, rowIndex, columnIndex);
    }

    /// <summary>One cell of a worksheet.</summary>
    public class CellSelection
    {
        private readonly Worksheet _sheet;
        private readonly int _row, _column;

        internal CellSelection(Worksheet sheet, int row, int column)
        {
            _sheet = sheet; _row = row; _column = column;
        }

        public RangePropertyValue<ICellValue> GetValue()
        {
            var data = _sheet.Cell(_row, _column, false);
            return new RangePropertyValue<ICellValue>(data?.Value ?? EmptyCellValue.Instance);
        }

        /// <summary>
        /// The string is always stored as text, so "5" or "=A1" stays text here, whereas Telerik's
        /// SetValue(string) parses it into a number, a formula or another value type.
        /// </summary>
        public void SetValue(string value) => _sheet.Cell(_row, _column, true).Value = new TextCellValue(value);

        internal void SetValue(double value) => _sheet.Cell(_row, _column, true).Value = new NumberCellValue(value);

        public RangePropertyValue<CellValueFormat> GetFormat()
        {
            var data = _sheet.Cell(_row, _column, false);
            return new RangePropertyValue<CellValueFormat>(data?.Format ?? CellValueFormat.GeneralFormat);
        }

        public void SetFormat(CellValueFormat format) => _sheet.Cell(_row, _column, true).Format = format;

        public void SetForeColor(ThemableColor color) => _sheet.Cell(_row, _column, true).ForeColor = color;

        public void SetFill(IFill fill) => _sheet.Cell(_row, _column, true).Fill = fill;
    }

    public class RangePropertyValue<T>
    {
        internal RangePropertyValue(T value) { Value = value; }
        public T Value { get; }
    }

    public interface ICellValue
    {
        /// <summary>The value as entered: the text, or the number in invariant form.</summary>
        string RawValue { get; }
    }

    internal sealed class EmptyCellValue : ICellValue
    {
        public static readonly EmptyCellValue Instance = new EmptyCellValue();
        public string RawValue => string.Empty;
    }

    internal sealed class TextCellValue : ICellValue
    {
        public TextCellValue(string value) { RawValue = value ?? string.Empty; }
        public string RawValue { get; }
    }

    internal sealed class NumberCellValue : ICellValue
    {
        public NumberCellValue(double value) { Value = value; }
        public double Value { get; }
        public string RawValue => Value.ToString("R", CultureInfo.InvariantCulture);
    }

    public struct CellIndex : IEquatable<CellIndex>
    {
        public CellIndex(int rowIndex, int columnIndex) { RowIndex = rowIndex; ColumnIndex = columnIndex; }
        public int RowIndex { get; }
        public int ColumnIndex { get; }
        public bool Equals(CellIndex other) => RowIndex == other.RowIndex && ColumnIndex == other.ColumnIndex;
        public override bool Equals(object obj) => obj is CellIndex other && Equals(other);
        public override int GetHashCode() => RowIndex * 16411 + ColumnIndex;
    }

    public class CellRange
    {
        public CellRange(int fromRowIndex, int fromColumnIndex, int toRowIndex, int toColumnIndex)
        {
            FromIndex = new CellIndex(fromRowIndex, fromColumnIndex);
            ToIndex = new CellIndex(toRowIndex, toColumnIndex);
        }
        public CellIndex FromIndex { get; }
        public CellIndex ToIndex { get; }
    }

    public class ThemableColor
    {
        public ThemableColor(Color color) { LocalValue = color; }
        internal Color LocalValue { get; }
    }

    public interface IFill { }

    public enum PatternType { Solid, Gray25Percent, LightUp }

    public class PatternFill : IFill
    {
        public PatternFill(PatternType patternType, ThemableColor patternColor, ThemableColor backgroundColor)
        {
            PatternType = patternType; PatternColor = patternColor; BackgroundColor = backgroundColor;
        }
        internal PatternType PatternType { get; }
        internal ThemableColor PatternColor { get; }
        internal ThemableColor BackgroundColor { get; }
    }

    /// <summary>A row height in device-independent pixels.</summary>
    public class RowHeight
    {
        internal static readonly RowHeight Default = new RowHeight(20, false);
        public RowHeight(double value, bool isCustom) { Value = value; IsCustom = isCustom; }
        public double Value { get; }
        internal bool IsCustom { get; }
    }

    /// <summary>A column width in device-independent pixels.</summary>
    public class ColumnWidth
    {
        internal static readonly ColumnWidth Default = new ColumnWidth(64, false);
        public ColumnWidth(double value, bool isCustom) { Value = value; IsCustom = isCustom; }
        public double Value { get; }
        internal bool IsCustom { get; }
    }

    public class RowCollection
    {
        private readonly Worksheet _sheet;
        internal RowCollection(Worksheet sheet) { _sheet = sheet; }
        public RowSelection this[int index] => new RowSelection(_sheet, index);
        /// <summary>The rows up to the last one in use.</summary>
        internal int Count => _sheet.Data.Count == 0 ? 0 : _sheet.UsedCellRange.ToIndex.RowIndex + 1;
    }

    public class RowSelection
    {
        private readonly Worksheet _sheet; private readonly int _index;
        internal RowSelection(Worksheet sheet, int index) { _sheet = sheet; _index = index; }
        public void SetHeight(RowHeight height) { lock (_sheet.Data) _sheet.RowHeights[_index] = height; }

        public RangePropertyValue<RowHeight> GetHeight()
        {
            lock (_sheet.Data)
                return new RangePropertyValue<RowHeight>(_sheet.RowHeights.TryGetValue(_index, out var h) ? h : RowHeight.Default);
        }
    }

    public class ColumnCollection
    {
        private readonly Worksheet _sheet;
        internal ColumnCollection(Worksheet sheet) { _sheet = sheet; }
        public ColumnSelection this[int index] => new ColumnSelection(_sheet, index);
        /// <summary>The columns up to the last one in use.</summary>
        public int Count => _sheet.Data.Count == 0 ? 0 : _sheet.UsedCellRange.ToIndex.ColumnIndex + 1;
    }

    public class ColumnSelection
    {
        private readonly Worksheet _sheet; private readonly int _index;
        internal ColumnSelection(Worksheet sheet, int index) { _sheet = sheet; _index = index; }
        public void SetWidth(ColumnWidth width) { lock (_sheet.Data) _sheet.ColumnWidths[_index] = width; }

        public RangePropertyValue<ColumnWidth> GetWidth()
        {
            lock (_sheet.Data)
                return new RangePropertyValue<ColumnWidth>(_sheet.ColumnWidths.TryGetValue(_index, out var w) ? w : ColumnWidth.Default);
        }
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.Model.Shapes
{
    public abstract class FloatingShapeBase
    {
        protected FloatingShapeBase(Worksheet worksheet, CellIndex cellIndex, double offsetX, double offsetY)
        {
            Worksheet = worksheet; CellIndex = cellIndex; OffsetX = offsetX; OffsetY = offsetY;
        }
        internal Worksheet Worksheet { get; }
        public CellIndex CellIndex { get; set; }
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
        internal double Width { get; set; }
        internal double Height { get; set; }
    }

    public class FloatingImage : FloatingShapeBase
    {
        public FloatingImage(Worksheet worksheet, CellIndex cellIndex, double offsetX, double offsetY)
            : base(worksheet, cellIndex, offsetX, offsetY) { }

        public Telerik.Windows.Documents.Media.ImageSource ImageSource { get; set; }
    }

    public class ShapeCollection : IEnumerable<FloatingShapeBase>
    {
        private readonly List<FloatingShapeBase> _shapes = new List<FloatingShapeBase>();
        internal ShapeCollection(Worksheet worksheet) { }
        public void Add(FloatingShapeBase shape) { lock (_shapes) _shapes.Add(shape); }
        public IEnumerator<FloatingShapeBase> GetEnumerator() => _shapes.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.Formatting
{
    /// <summary>A number format, as its format code.</summary>
    public class CellValueFormat
    {
        internal static readonly CellValueFormat GeneralFormat = new CellValueFormat("General");
        internal CellValueFormat(string formatString) { FormatString = formatString; }
        internal string FormatString { get; }
    }
}

namespace Telerik.Windows.Documents.Media
{
    /// <summary>An encoded picture: its bytes and its file extension.</summary>
    public class ImageSource
    {
        public ImageSource(byte[] data, string extension)
        {
            Data = data; Extension = extension;
        }
        public byte[] Data { get; }
        public string Extension { get; }
    }
}
