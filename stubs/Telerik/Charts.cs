// Stand-in for Telerik UI for WPF: charts (a cartesian chart drawing its line series, with a trackball), pie chart and legend.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Telerik.Charting;

namespace Telerik.Charting
{
    public class DataPoint
    {
        public object DataItem { get; internal set; }
        public double Value { get; internal set; }
    }
}

namespace Telerik.Windows.Controls.ChartView
{
    public class DataPointInfo
    {
        public DataPoint DataPoint { get; internal set; }
    }

    public class ChartDataContext
    {
        public DataPointInfo ClosestDataPoint { get; internal set; }
    }

    public class TrackBallInfoEventArgs : RadRoutedEventArgs
    {
        public TrackBallInfoEventArgs(ChartDataContext context)
        {
            Context = context;
        }

        public ChartDataContext Context { get; }
    }

    public abstract class ChartBehavior : DependencyObject
    {
    }

    public class ChartTrackBallBehavior : ChartBehavior
    {
        public event EventHandler<TrackBallInfoEventArgs> TrackInfoUpdated;

        internal void Raise(RadCartesianChart chart, DataPoint point) =>
            TrackInfoUpdated?.Invoke(chart, new TrackBallInfoEventArgs(new ChartDataContext
            {
                ClosestDataPoint = point == null ? null : new DataPointInfo { DataPoint = point },
            }));
    }

    public abstract class Axis : FrameworkElement
    {
    }

    public class CategoricalAxis : Axis
    {
    }

    public class LinearAxis : Axis
    {
    }

    /// <summary>A line through the values that ValueBinding names, one point per item in order (CategoryBinding names the category).</summary>
    public class LineSeries : FrameworkElement
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(LineSeries), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string CategoryBinding { get; set; }
        public string ValueBinding { get; set; }

        internal List<DataPoint> Points()
        {
            var points = new List<DataPoint>();
            if (ItemsSource == null)
                return points;
            foreach (var item in ItemsSource)
            {
                object Read(string name) => name == null ? null : item?.GetType().GetProperty(name)?.GetValue(item);
                double value;
                try
                {
                    value = Convert.ToDouble(Read(ValueBinding));
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                {
                    continue;
                }
                points.Add(new DataPoint { DataItem = item, Value = value });
            }
            return points;
        }
    }

    [ContentProperty("Series")]
    public class RadCartesianChart : Control
    {
        public RadCartesianChart()
        {
            Series.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                    foreach (FrameworkElement series in e.NewItems)
                        AddLogicalChild(series);
                InvalidateVisual();
            };
            Background = Brushes.Transparent;
        }

        public Axis HorizontalAxis { get; set; }
        public Axis VerticalAxis { get; set; }
        public ObservableCollection<LineSeries> Series { get; } = new ObservableCollection<LineSeries>();
        public ObservableCollection<ChartBehavior> Behaviors { get; } = new ObservableCollection<ChartBehavior>();

        protected override IEnumerator LogicalChildren => Series.GetEnumerator();

        protected override void OnRender(DrawingContext drawing)
        {
            base.OnRender(drawing);
            drawing.DrawRectangle(Background, null, new Rect(RenderSize));
            foreach (var series in Series)
            {
                var points = Layout(series.Points());
                var pen = new Pen(Brushes.SteelBlue, 2);
                for (int i = 1; i < points.Count; i++)
                    drawing.DrawLine(pen, points[i - 1].Item2, points[i].Item2);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var at = e.GetPosition(this);
            var nearest = Series.SelectMany(s => Layout(s.Points()))
                .OrderBy(p => Math.Abs(p.Item2.X - at.X)).FirstOrDefault();
            foreach (var behavior in Behaviors.OfType<ChartTrackBallBehavior>())
                behavior.Raise(this, nearest?.Item1);
        }

        private List<Tuple<DataPoint, Point>> Layout(List<DataPoint> points)
        {
            var result = new List<Tuple<DataPoint, Point>>();
            if (points.Count == 0 || ActualWidth <= 0 || ActualHeight <= 0)
                return result;
            double min = Math.Min(0, points.Min(p => p.Value)), max = points.Max(p => p.Value);
            double range = max - min == 0 ? 1 : max - min;
            double step = points.Count > 1 ? ActualWidth / (points.Count - 1) : 0;
            for (int i = 0; i < points.Count; i++)
                result.Add(Tuple.Create(points[i], new Point(i * step, ActualHeight - (points[i].Value - min) / range * ActualHeight)));
            return result;
        }
    }

    /// <summary>An empty pie chart area (the program gives it no series).</summary>
    public class RadPieChart : Control
    {
    }
}

namespace Telerik.Windows.Controls.Charting
{
    public class ChartLegend : ItemsControl
    {
    }

    public class SeriesMappingCollection : ObservableCollection<object>
    {
    }
}
