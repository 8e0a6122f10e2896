// Stand-in for Telerik UI for WPF: charts (a cartesian chart drawing its line series, with a trackball), pie chart drawing its
// pie series, and legend.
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

    /// <summary>The items of a series and the property (ValueBinding) that gives each its value.</summary>
    public abstract class ChartSeries : FrameworkElement
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(ChartSeries), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsParentArrange,
                (d, e) => (((FrameworkElement)d).Parent as UIElement)?.InvalidateVisual()));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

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

    /// <summary>A line through the values that ValueBinding names, one point per item in order (CategoryBinding names the category).</summary>
    public class LineSeries : ChartSeries
    {
        /// <summary>
        /// CategoryBinding is never read in this stub. Points are spaced only by their order, and
        /// no category labels are drawn.
        /// </summary>
        public string CategoryBinding { get; set; }
    }

    /// <summary>One slice per item, sized by the value that ValueBinding names.</summary>
    public class PieSeries : ChartSeries
    {
    }

    /// <summary>A chart drawing its series (its logical children), drawn again as they change.</summary>
    public abstract class SeriesChart<TSeries> : Control where TSeries : ChartSeries
    {
        protected SeriesChart()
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

        public ObservableCollection<TSeries> Series { get; } = new ObservableCollection<TSeries>();

        protected override IEnumerator LogicalChildren => Series.GetEnumerator();
    }

    [ContentProperty("Series")]
    public class RadCartesianChart : SeriesChart<LineSeries>
    {
        public Axis HorizontalAxis { get; set; }
        public Axis VerticalAxis { get; set; }
        public ObservableCollection<ChartBehavior> Behaviors { get; } = new ObservableCollection<ChartBehavior>();

        /// <summary>
        /// Only the lines are drawn, all in one fixed colour. The axes set in HorizontalAxis and
        /// VerticalAxis are never drawn, unlike Telerik's chart, which draws its axes with their
        /// labels.
        /// </summary>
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

    /// <summary>A pie of its series' slices, each slice's angle its share of the values, coloured in turn.</summary>
    [ContentProperty("Series")]
    public class RadPieChart : SeriesChart<PieSeries>
    {
        private static readonly Brush[] Palette = { Brushes.SteelBlue, Brushes.DarkOrange, Brushes.SeaGreen, Brushes.IndianRed, Brushes.Goldenrod, Brushes.SlateGray };

        protected override void OnRender(DrawingContext drawing)
        {
            base.OnRender(drawing);
            drawing.DrawRectangle(Background, null, new Rect(RenderSize));
            // Values that are zero or negative are dropped before the slices are sized. Slices are
            // coloured from a fixed palette of six brushes and carry no labels.
            var values = Series.SelectMany(s => s.Points()).Select(p => p.Value).Where(v => v > 0).ToList();
            double total = values.Sum(), radius = Math.Min(ActualWidth, ActualHeight) / 2, angle = 0;
            if (total <= 0 || radius <= 0)
                return;
            var center = new Point(ActualWidth / 2, ActualHeight / 2);
            Point At(double a) => new Point(center.X + radius * Math.Sin(a), center.Y - radius * Math.Cos(a));
            for (int i = 0; i < values.Count; i++)
            {
                double sweep = values[i] / total * 2 * Math.PI;
                if (values.Count == 1)
                {
                    drawing.DrawEllipse(Palette[0], null, center, radius, radius);
                    break;
                }
                var slice = new StreamGeometry();
                using (var context = slice.Open())
                {
                    context.BeginFigure(center, true, true);
                    context.LineTo(At(angle), false, false);
                    context.ArcTo(At(angle + sweep), new Size(radius, radius), 0, sweep > Math.PI, SweepDirection.Clockwise, false, false);
                }
                drawing.DrawGeometry(Palette[i % Palette.Length], null, slice);
                angle += sweep;
            }
        }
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
