// Stand-in for Telerik's spreadsheet control (Telerik Document Processing viewers): shows the cells of the
// active worksheet of a workbook (values, fills, text colours) with scroll bars and sheet tabs.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Telerik.Windows.Documents.Spreadsheet.Layout;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace Telerik.Windows.Documents.Spreadsheet.Layout
{
    /// <summary>
    /// Fixed is the only value here. Telerik also has scrollable pane types, and its Fixed pane is
    /// the frozen part of the sheet.
    /// </summary>
    public enum ViewportPaneType { Fixed }

    /// <summary>The visible part of a sheet: its cells and its place in pixels.</summary>
    public class ViewportPane
    {
        internal ViewportPane(CellRange visibleRange, Rect rect) { VisibleRange = visibleRange; Rect = rect; }
        public CellRange VisibleRange { get; }
        public Rect Rect { get; }
    }

    public class SheetViewport
    {
        private readonly Func<ViewportPane> _pane;
        internal SheetViewport(Func<ViewportPane> pane) { _pane = pane; }
        /// <summary>
        /// The pane type is ignored: every type gives the single pane of the visible cells. In
        /// Telerik, each type names a separate pane.
        /// </summary>
        public ViewportPane this[ViewportPaneType type] => _pane();
    }
}

namespace Telerik.Windows.Controls.Spreadsheet.Worksheets
{
    public class RadWorksheetEditor
    {
        internal RadWorksheetEditor(SheetViewport viewport) { SheetViewport = viewport; }
        public SheetViewport SheetViewport { get; }
    }
}

namespace Telerik.Windows.Controls
{
    using Telerik.Windows.Controls.Spreadsheet.Worksheets;

    public class RadSpreadsheet : ContentControl
    {
        /// <summary>
        /// Only cells are drawn, without row and column headings or a formula bar, unlike Telerik's
        /// spreadsheet.
        /// </summary>
        private readonly Canvas _cells = new Canvas { ClipToBounds = true, Background = Brushes.White };
        private readonly StackPanel _tabs = new StackPanel { Orientation = Orientation.Horizontal };
        private Workbook _workbook;
        private Worksheet _active;
        private double _top, _left;
        private int _firstRow, _firstColumn, _lastRow, _lastColumn;

        public RadSpreadsheet()
        {
            VerticalScrollBar = new ScrollBar { Orientation = Orientation.Vertical, SmallChange = 20, LargeChange = 400 };
            HorizontalScrollBar = new ScrollBar { Orientation = Orientation.Horizontal, SmallChange = 64, LargeChange = 400 };
            VerticalScrollBar.ValueChanged += (s, e) => { _top = e.NewValue; Render(); };
            HorizontalScrollBar.ValueChanged += (s, e) => { _left = e.NewValue; Render(); };
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.Children.Add(_cells);
            Grid.SetColumn(VerticalScrollBar, 1); grid.Children.Add(VerticalScrollBar);
            Grid.SetRow(HorizontalScrollBar, 1); grid.Children.Add(HorizontalScrollBar);
            Grid.SetRow(_tabs, 2); grid.Children.Add(_tabs);
            Content = grid;
            // The control can take focus but handles no keys and no clicks on cells, so cells
            // cannot be selected or edited. Telerik's spreadsheet lets a user do both.
            Focusable = true;
            _cells.SizeChanged += (s, e) => Render();
            ActiveWorksheetEditor = new RadWorksheetEditor(new SheetViewport(() => new ViewportPane(
                new CellRange(_firstRow, _firstColumn, Math.Max(_firstRow, _lastRow), Math.Max(_firstColumn, _lastColumn)),
                new Rect(_left, _top, _cells.ActualWidth, _cells.ActualHeight))));
        }

        public event EventHandler ActiveSheetChanged;

        public ScrollBar VerticalScrollBar { get; }
        public ScrollBar HorizontalScrollBar { get; }
        public RadWorksheetEditor ActiveWorksheetEditor { get; }

        public Workbook Workbook
        {
            get { return _workbook; }
            set
            {
                _workbook = value;
                _tabs.Children.Clear();
                if (value != null)
                    foreach (var sheet in value.Worksheets)
                    {
                        var tab = new Button { Content = sheet.Name, Padding = new Thickness(8, 2, 8, 2), Tag = sheet };
                        if (sheet.ViewState.TabColor != null) tab.Background = new SolidColorBrush(sheet.ViewState.TabColor.LocalValue);
                        tab.Click += (s, e) => ActiveWorksheet = (Worksheet)((Button)s).Tag;
                        _tabs.Children.Add(tab);
                    }
                ActiveWorksheet = value?.ActiveWorksheet;
            }
        }

        public Worksheet ActiveWorksheet
        {
            get { return _active; }
            set
            {
                if (_active == value) return;
                _active = value;
                if (_workbook != null && value != null) _workbook.ActiveWorksheet = value;
                foreach (Button tab in _tabs.Children) tab.FontWeight = tab.Tag == value ? FontWeights.Bold : FontWeights.Normal;
                _top = _left = 0;
                VerticalScrollBar.Value = HorizontalScrollBar.Value = 0;
                Render();
                ActiveSheetChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Scrolls to the given distance in pixels from the top of the sheet.</summary>
        public void SetVerticalOffset(double offset) { _top = Math.Max(0, offset); VerticalScrollBar.Value = _top; Render(); }

        public void SetHorizontalOffset(double offset) { _left = Math.Max(0, offset); HorizontalScrollBar.Value = _left; Render(); }

        private static double H(Worksheet sheet, int row) => Math.Max(1, sheet.Rows[row].GetHeight().Value.Value);

        private static double W(Worksheet sheet, int column) => Math.Max(1, sheet.Columns[column].GetWidth().Value.Value);

        private void Render()
        {
            _cells.Children.Clear();
            var sheet = _active;
            if (sheet == null) return;
            int rows = sheet.Rows.Count, columns = sheet.Columns.Count;
            double total = 0;
            for (int r = 0; r < rows; r++) total += H(sheet, r);
            VerticalScrollBar.Maximum = Math.Max(total, _top);
            total = 0;
            for (int c = 0; c < columns; c++) total += W(sheet, c);
            HorizontalScrollBar.Maximum = Math.Max(total, _left);
            VerticalScrollBar.ViewportSize = _cells.ActualHeight;
            HorizontalScrollBar.ViewportSize = _cells.ActualWidth;
            double y = 0; int row = 0;
            for (double h; y + (h = H(sheet, row)) <= _top; row++) y += h;
            double x0 = 0; int column0 = 0;
            for (double w; x0 + (w = W(sheet, column0)) <= _left; column0++) x0 += w;
            _firstRow = row; _firstColumn = column0; _lastRow = row; _lastColumn = column0;
            for (y -= _top; y < _cells.ActualHeight; row++)
            {
                double height = H(sheet, row);
                double x = x0 - _left;
                for (int column = column0; x < _cells.ActualWidth; column++)
                {
                    double width = W(sheet, column);
                    // The cell shows its raw stored value, so a formula appears as its text and a
                    // number appears without its format. Telerik's spreadsheet shows the computed,
                    // formatted result.
                    var data = sheet.Cell(row, column, false);
                    var cell = new Border
                    {
                        Width = width, Height = height, BorderBrush = Brushes.Gainsboro, BorderThickness = new Thickness(0, 0, 1, 1),
                        Background = data?.Fill is PatternFill fill && fill.BackgroundColor != null ? new SolidColorBrush(fill.BackgroundColor.LocalValue) : null,
                        Child = new TextBlock
                        {
                            Text = data?.Value?.RawValue, Margin = new Thickness(2, 0, 2, 0), VerticalAlignment = VerticalAlignment.Bottom,
                            Foreground = data?.ForeColor != null ? new SolidColorBrush(data.ForeColor.LocalValue) : Brushes.Black
                        }
                    };
                    Canvas.SetLeft(cell, x); Canvas.SetTop(cell, y);
                    _cells.Children.Add(cell);
                    _lastColumn = column;
                    x += width;
                }
                _lastRow = row;
                y += height;
            }
        }
    }
}
