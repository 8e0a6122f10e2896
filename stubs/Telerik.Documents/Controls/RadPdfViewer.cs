// Stand-in for Telerik's PDF viewer control (Telerik Document Processing viewers): a scrolling list of the
// document's pages, each a white sheet with the page's words at their places, the content drawn on it
// and the UI layers a registered builder adds. It shows no glyphs or graphics of the PDF itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Documents.Commands.Descriptors;
using Telerik.Windows.Documents.Fixed;
using Telerik.Windows.Documents.Fixed.FormatProviders;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Import;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.Windows.Documents.Fixed.UI;
using Telerik.Windows.Documents.Fixed.UI.Extensibility;
using Telerik.Windows.Documents.Fixed.UI.Layers;

namespace Telerik.Windows.Documents.Commands.Descriptors
{
    /// <summary>The commands of a viewer.</summary>
    public class CommandDescriptors
    {
        /// <summary>
        /// This stub holds only the viewer that owns it. Telerik's class offers descriptors for the
        /// viewer's commands, such as opening, saving, zooming and paging, and none of these exist
        /// here.
        /// </summary>
        internal CommandDescriptors(Control owner) { Owner = owner; }
        internal Control Owner { get; }
    }
}

namespace Telerik.Windows.Controls
{
    public class RadPdfViewer : ScrollViewer, IFixedDocumentPresenter
    {
        private const double PageMargin = 10;
        private readonly StackPanel _pages = new StackPanel();
        private readonly Dictionary<RadFixedPage, Canvas> _content = new Dictionary<RadFixedPage, Canvas>();
        private RadFixedDocument _document;
        private PdfDocumentSource _source;
        private double _scale = 1;
        private int _current;

        public RadPdfViewer()
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            Background = Brushes.Gray;
            Content = _pages;
            CommandDescriptors = new CommandDescriptors(this);
            ScrollChanged += (s, e) => UpdateCurrentPage();
        }

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;
        public event EventHandler<CurrentPageChangedEventArgs> CurrentPageChanged;

        public CommandDescriptors CommandDescriptors { get; }
        /// <summary>
        /// The mode is only stored: nothing here reads it, so mouse input does not change with it.
        /// In Telerik's viewer, the mode decides whether dragging pans the pages or selects text.
        /// </summary>
        public FixedDocumentViewerMode Mode { get; set; }
        /// <summary>
        /// Both import settings are only stored and never read here. Telerik's viewer applies them
        /// when it imports a document.
        /// </summary>
        public FormatProviderSettings DefaultFormatProviderSettings { get; set; }
        public PdfImportSettings DefaultImportSettings { get; set; }
        Control IFixedDocumentPresenter.Owner => this;

        public PdfDocumentSource DocumentSource
        {
            get { return _source; }
            set { _source = value; Document = value?.Document; }
        }

        public RadFixedDocument Document
        {
            get { return _document; }
            set
            {
                var old = _document;
                _document = value;
                Build();
                DocumentChanged?.Invoke(this, new DocumentChangedEventArgs(old, value));
            }
        }

        public double ScaleFactor
        {
            get { return _scale; }
            set { _scale = value; _pages.LayoutTransform = new ScaleTransform(value, value); }
        }

        /// <summary>The 1-based number of the page at the top of the view.</summary>
        public int CurrentPageNumber
        {
            get { return _document == null || _document.Pages.Count == 0 ? 0 : _current + 1; }
            set { GoToPage(value); }
        }

        public void GoToPage(int pageNumber)
        {
            if (_document == null || _document.Pages.Count == 0) return;
            int index = Math.Max(0, Math.Min(pageNumber - 1, _document.Pages.Count - 1));
            ScrollToVerticalOffset(PageTop(index));
            SetCurrent(index);
        }

        /// <summary>The distance of a page's top from the top of the list, at the current scale.</summary>
        private double PageTop(int index) =>
            _document.Pages.Take(index).Sum(p => p.Size.Height + 2 * PageMargin) * _scale;

        public void PageUp() => GoToPage(CurrentPageNumber - 1);

        public void PageDown() => GoToPage(CurrentPageNumber + 1);

        /// <summary>Draws the page's content again, with what was drawn on it since.</summary>
        public void InvalidatePageUI(RadFixedPage page)
        {
            if (_content.TryGetValue(page, out var canvas)) Draw(page, canvas);
        }

        private void Build()
        {
            _pages.Children.Clear();
            _content.Clear();
            _current = 0;
            if (_document == null) return;
            foreach (var page in _document.Pages)
            {
                var sheet = new Grid { Width = page.Size.Width, Height = page.Size.Height, Background = Brushes.White, Margin = new Thickness(PageMargin), ClipToBounds = true };
                var canvas = new Canvas();
                Draw(page, canvas);
                sheet.Children.Add(canvas);
                var builder = ExtensibilityManager.LayersBuilder;
                if (builder != null)
                {
                    var container = new LayerContainer();
                    builder.Build(container);
                    foreach (var layer in container.UILayers.Layers)
                    {
                        layer.Initialize(new UILayerInitializeContext(page, this));
                        (layer.UIElement.Parent as Panel)?.Children.Remove(layer.UIElement);
                        sheet.Children.Add(layer.UIElement);
                        layer.Update(new UILayerUpdateContext(page));
                    }
                }
                _pages.Children.Add(sheet);
                _content[page] = canvas;
            }
        }

        private static void Draw(RadFixedPage page, Canvas canvas)
        {
            canvas.Children.Clear();
            foreach (var item in page.Content)
            {
                FrameworkElement element;
                if (item is TextContent text)
                    element = new TextBlock { Text = text.Text, FontSize = text.FontSize, Foreground = Brush(text.Color) ?? Brushes.Black };
                else if (item is RectangleContent rect)
                    element = new Rectangle { Width = item.Bounds.Width, Height = item.Bounds.Height, Stroke = Brush(rect.Stroke), Fill = rect.IsFilled ? Brush(rect.Fill) : null };
                else
                    element = new Border { Width = item.Bounds.Width, Height = item.Bounds.Height, BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(1) };
                Canvas.SetLeft(element, item.Bounds.X);
                Canvas.SetTop(element, item.Bounds.Y);
                canvas.Children.Add(element);
            }
        }

        private static Brush Brush(Telerik.Windows.Documents.Fixed.Model.ColorSpaces.RgbColor c) =>
            c == null ? null : new SolidColorBrush(Color.FromRgb(c.R, c.G, c.B));

        private void UpdateCurrentPage()
        {
            if (_document == null || _document.Pages.Count == 0) return;
            int index = 0;
            while (index + 1 < _document.Pages.Count && PageTop(index + 1) <= VerticalOffset + ViewportHeight / 2) index++;
            SetCurrent(index);
        }

        private void SetCurrent(int index)
        {
            if (index == _current) return;
            _current = index;
            CurrentPageChanged?.Invoke(this, new CurrentPageChangedEventArgs(index + 1));
        }

        private sealed class LayerContainer : IUILayerContainer
        {
            public UILayerStack UILayers { get; } = new UILayerStack();
        }
    }
}
