// Stand-in for Telerik Document Processing (fixed documents): pages with their size, text and drawn
// content; text selection by position. Only the members the program uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telerik.Windows.Documents.Fixed.Model.ColorSpaces;
using Telerik.Windows.Documents.Fixed.Text;

namespace Telerik.Windows.Documents.Fixed.Model
{
    public class RadFixedDocument : IDisposable
    {
        public RadFixedDocument()
        {
            Pages = new PageCollection(this);
            Selection = new TextSelection(this);
        }

        public PageCollection Pages { get; }

        public TextSelection Selection { get; }

        /// <summary>Lets go of the pages and the PDF they were read from.</summary>
        public void Dispose() => Pages.Clear();

        /// <summary>Appends the pages of another document.</summary>
        public void Merge(RadFixedDocument source)
        {
            foreach (var page in source.Pages.ToList()) Pages.Add(page.Clone());
        }
    }

    public class PageCollection : IEnumerable<RadFixedPage>
    {
        private readonly RadFixedDocument _document;
        private readonly List<RadFixedPage> _pages = new List<RadFixedPage>();
        internal PageCollection(RadFixedDocument document) { _document = document; }
        public int Count => _pages.Count;
        public RadFixedPage this[int index] => _pages[index];
        internal RadFixedPage AddPage() { var page = new RadFixedPage(); Add(page); return page; }
        internal void Add(RadFixedPage page) { page.Document = _document; _pages.Add(page); }
        internal void Clear() => _pages.Clear();
        public IEnumerator<RadFixedPage> GetEnumerator() => _pages.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A page: its size in device-independent pixels, its text and the content drawn on it.</summary>
    public class RadFixedPage
    {
        internal readonly List<PageContent> Content = new List<PageContent>();

        public RadFixedPage() { Size = new Size(816, 1056); }

        internal RadFixedDocument Document { get; set; }
        internal Size Size { get; set; }

        /// <summary>The page's text in reading order, the base of text positions.</summary>
        internal string Text = string.Empty;
        /// <summary>The PDF a page was read from and its index there, so that it can be written again.</summary>
        internal byte[] SourcePdf;
        internal int SourceIndex;

        internal RadFixedPage Clone()
        {
            var page = new RadFixedPage { Size = Size, Text = Text, SourcePdf = SourcePdf, SourceIndex = SourceIndex };
            page.Content.AddRange(Content);
            return page;
        }
    }

    internal abstract class PageContent { public Rect Bounds; }

    internal sealed class TextContent : PageContent
    {
        public string Text; public double FontSize; public RgbColor Color;
    }

    internal sealed class RectangleContent : PageContent
    {
        public bool IsFilled; public RgbColor Fill; public RgbColor Stroke;
    }

    internal sealed class ImageContent : PageContent
    {
        public byte[] Data;
    }
}

namespace Telerik.Windows.Documents.Fixed.Model.ColorSpaces
{
    public abstract class ColorBase { }

    public class RgbColor : ColorBase
    {
        public RgbColor(byte r, byte g, byte b) { R = r; G = g; B = b; }
        internal byte R { get; }
        internal byte G { get; }
        internal byte B { get; }
    }
}

namespace Telerik.Windows.Documents.Fixed.Model.Editing
{
    using Telerik.Windows.Documents.Fixed.Model;

    public class GraphicProperties
    {
        public bool IsFilled { get; set; } = true;
        internal ColorBase FillColor { get; set; }
        public ColorBase StrokeColor { get; set; }
    }

    /// <summary>Draws on a page.</summary>
    public class FixedContentEditor
    {
        private readonly RadFixedPage _page;
        public FixedContentEditor(RadFixedPage page) { _page = page; }
        public GraphicProperties GraphicProperties { get; } = new GraphicProperties();

        public void DrawRectangle(Rect rectangle)
        {
            _page.Content.Add(new RectangleContent
            {
                Bounds = rectangle,
                IsFilled = GraphicProperties.IsFilled,
                Fill = GraphicProperties.FillColor as RgbColor,
                Stroke = (GraphicProperties.StrokeColor as RgbColor) ?? new RgbColor(0, 0, 0)
            });
        }
    }
}

namespace Telerik.Windows.Documents.Fixed.Text
{
    using Telerik.Windows.Documents.Fixed.Model;

    /// <summary>A place in a page's text: the page and the character index.</summary>
    public class TextPosition
    {
        public TextPosition(RadFixedPage page, int index) { Page = page; Index = index; }
        internal RadFixedPage Page { get; }
        public int Index { get; }
    }

    public class TextSelection
    {
        private readonly RadFixedDocument _document;
        private TextPosition _start, _end;

        internal TextSelection(RadFixedDocument document) { _document = document; }

        public event EventHandler SelectionChanged;

        public TextPosition StartPosition => _start;
        public TextPosition EndPosition => _end;

        public void SetSelection(TextPosition start, TextPosition end)
        {
            _start = start; _end = end;
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Clear() => SetSelection(null, null);

        /// <summary>The text from the start position up to the end position, across pages.</summary>
        public string GetSelectedText()
        {
            if (_start == null || _end == null) return string.Empty;
            var pages = _document.Pages.ToList();
            int first = pages.IndexOf(_start.Page), last = pages.IndexOf(_end.Page);
            if (first < 0 || last < 0) return string.Empty;
            var s = _start; var e = _end;
            if (first > last || (first == last && s.Index > e.Index)) { var t = s; s = e; e = t; var i = first; first = last; last = i; }
            var parts = new List<string>();
            for (int p = first; p <= last; p++)
            {
                string text = pages[p].Text ?? string.Empty;
                int from = p == first ? Clamp(s.Index, text.Length) : 0;
                int to = p == last ? Clamp(e.Index, text.Length) : text.Length;
                parts.Add(text.Substring(from, Math.Max(0, to - from)));
            }
            return string.Join(Environment.NewLine, parts);
        }

        private static int Clamp(int value, int length) => Math.Max(0, Math.Min(value, length));
    }
}

namespace Telerik.Windows.Documents.Fixed.Utilities.Rendering
{
    using Telerik.Windows.Documents.Fixed.Model;

    public static class PageLayoutHelper
    {
        /// <summary>
        /// The width and height are the stored page size as is. Telerik's helper takes the page's
        /// rotation into account, which has no counterpart here.
        /// </summary>
        public static double GetActualWidth(RadFixedPage page) => page.Size.Width;
        public static double GetActualHeight(RadFixedPage page) => page.Size.Height;
    }
}
