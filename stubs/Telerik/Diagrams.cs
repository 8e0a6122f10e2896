// Stand-in for Telerik UI for WPF: a diagram of positioned shapes joined by connections, saved as XML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;

namespace Telerik.Windows.Diagrams.Core
{
    public enum CapType
    {
        None,
    }
}

namespace Telerik.Windows.Controls.Diagrams
{
    public enum FlowChartShapeType
    {
        Display,
    }

    /// <summary>
    /// The type argument is ignored, so every flow-chart type gets this one outline here, whereas
    /// Telerik's factory returns each type's own geometry.
    /// </summary>
    public static class ShapeFactory
    {
        /// <summary>The outline of a flow-chart shape, in a unit box (the shape stretches it to its size).</summary>
        public static Geometry GetShapeGeometry(FlowChartShapeType type) =>
            Geometry.Parse("M 0.15,0 L 0.85,0 A 0.15,0.5 0 0 1 0.85,1 L 0.15,1 L 0,0.5 Z");
    }
}

namespace Telerik.Windows.Controls
{
    public class RadDiagramShape : ContentControl
    {
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            "Position", typeof(Point), typeof(RadDiagramShape), new PropertyMetadata(new Point(), (d, e) =>
            {
                var p = (Point)e.NewValue;
                Canvas.SetLeft((UIElement)d, p.X);
                Canvas.SetTop((UIElement)d, p.Y);
            }));

        public static readonly DependencyProperty GeometryProperty = DependencyProperty.Register(
            "Geometry", typeof(Geometry), typeof(RadDiagramShape), new PropertyMetadata(null));

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(RadDiagramShape), new PropertyMetadata(false));

        public RadDiagramShape()
        {
            var root = new FrameworkElementFactory(typeof(Grid));
            var outline = new FrameworkElementFactory(typeof(Path));
            outline.SetValue(Shape.StretchProperty, Stretch.Fill);
            outline.SetValue(Path.DataProperty, new TemplateBindingExtension(GeometryProperty));
            outline.SetValue(Shape.FillProperty, new TemplateBindingExtension(BackgroundProperty));
            outline.SetValue(Shape.StrokeProperty, new TemplateBindingExtension(BorderBrushProperty));
            root.AppendChild(outline);
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            content.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            root.AppendChild(content);
            Template = new ControlTemplate(typeof(RadDiagramShape)) { VisualTree = root };
            BorderBrush = Brushes.Gray;
        }

        public string Id { get; set; } = Guid.NewGuid().ToString();

        public Point Position
        {
            get => (Point)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public double X => Position.X;
        public double Y => Position.Y;

        public Geometry Geometry
        {
            get => (Geometry)GetValue(GeometryProperty);
            set => SetValue(GeometryProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
    }

    /// <summary>A straight line from its source shape's connector to its target shape's connector.</summary>
    public class RadDiagramConnection : FrameworkElement
    {
        public RadDiagramShape Source { get; set; }
        public RadDiagramShape Target { get; set; }
        public string SourceConnectorPosition { get; set; } = "Auto";
        public string TargetConnectorPosition { get; set; } = "Auto";
        public CapType SourceCapType { get; set; }
        public CapType TargetCapType { get; set; }
        public bool IsEditable { get; set; } = true;

        internal static Point Connector(RadDiagramShape shape, string position)
        {
            double w = double.IsNaN(shape.Width) ? shape.ActualWidth : shape.Width;
            double h = double.IsNaN(shape.Height) ? shape.ActualHeight : shape.Height;
            switch (position)
            {
                case "Left": return new Point(shape.X, shape.Y + h / 2);
                case "Right": return new Point(shape.X + w, shape.Y + h / 2);
                case "Top": return new Point(shape.X + w / 2, shape.Y);
                case "Bottom": return new Point(shape.X + w / 2, shape.Y + h);
                // Any other name, Auto included, attaches the line to the shape's centre here;
                // Telerik's Auto picks the nearest connector of each shape instead.
                default: return new Point(shape.X + w / 2, shape.Y + h / 2);
            }
        }

        protected override void OnRender(DrawingContext drawing)
        {
            if (Source != null && Target != null)
                drawing.DrawLine(new Pen(Brushes.Gray, 1), Connector(Source, SourceConnectorPosition), Connector(Target, TargetConnectorPosition));
        }
    }

    public class RadDiagram : ItemsControl
    {
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register(
            "Zoom", typeof(double), typeof(RadDiagram), new PropertyMetadata(1.0, (d, e) =>
                ((RadDiagram)d).LayoutTransform = new ScaleTransform((double)e.NewValue, (double)e.NewValue)));

        public RadDiagram()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Canvas)));
        }

        /// <summary>
        /// IsEditable and IsBackgroundSurfaceVisible are only stored, and Save writes only
        /// IsEditable: no background grid is drawn and nothing lets the user move or edit items,
        /// while Telerik's diagram does both by default.
        /// </summary>
        public bool IsEditable { get; set; } = true;
        /// <summary>
        /// Position is only written out by Save and does not pan the view here, unlike Telerik's
        /// diagram, where it sets the viewport position.
        /// </summary>
        public Point Position { get; set; }
        public bool IsBackgroundSurfaceVisible { get; set; } = true;

        public double Zoom
        {
            get => (double)GetValue(ZoomProperty);
            set => SetValue(ZoomProperty, value);
        }

        public IEnumerable<RadDiagramShape> Shapes => Items.OfType<RadDiagramShape>();
        private IEnumerable<RadDiagramConnection> Connections => Items.OfType<RadDiagramConnection>();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is UIElement;

        /// <summary>Zooms so that every shape fits the diagram's area.</summary>
        public void AutoFit()
        {
            var shapes = Shapes.ToList();
            if (shapes.Count == 0 || ActualWidth <= 0 || ActualHeight <= 0)
                return;
            double right = shapes.Max(s => s.X + (double.IsNaN(s.Width) ? s.ActualWidth : s.Width));
            double bottom = shapes.Max(s => s.Y + (double.IsNaN(s.Height) ? s.ActualHeight : s.Height));
            Zoom = Math.Min(1.0, Math.Min(ActualWidth / Math.Max(right, 1), ActualHeight / Math.Max(bottom, 1)));
        }

        /// <summary>
        /// The diagram as XML: under the root the diagram's properties, its groups, its shapes (one element
        /// each, with its Id) and its connections, in that order.
        /// </summary>
        public string Save()
        {
            string N(double v) => v.ToString(CultureInfo.InvariantCulture);
            var root = new XElement("RadDiagram",
                new XElement("Properties", new XAttribute("Zoom", N(Zoom)), new XAttribute("Position", N(Position.X) + ";" + N(Position.Y)),
                    new XAttribute("IsEditable", IsEditable)),
                new XElement("Groups"),
                new XElement("Shapes", Shapes.Select(s => new XElement("RadDiagramShape",
                    new XAttribute("Id", s.Id), new XAttribute("Position", N(s.X) + ";" + N(s.Y)),
                    new XAttribute("Width", N(s.Width)), new XAttribute("Height", N(s.Height)),
                    new XAttribute("IsSelected", s.IsSelected)))),
                new XElement("Connections", Connections.Select(c => new XElement("RadDiagramConnection",
                    new XAttribute("Source", c.Source?.Id ?? string.Empty), new XAttribute("Target", c.Target?.Id ?? string.Empty),
                    new XAttribute("SourceConnectorPosition", c.SourceConnectorPosition),
                    new XAttribute("TargetConnectorPosition", c.TargetConnectorPosition)))));
            return root.ToString(SaveOptions.DisableFormatting);
        }
    }
}
