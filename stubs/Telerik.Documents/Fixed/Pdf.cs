// Stand-in for Telerik Document Processing (PDF): reads PDFs through PdfPig and writes them through
// PDFsharp. Only the members the program uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf.IO;
using Telerik.Windows.Documents.Fixed.FormatProviders;
using Telerik.Windows.Documents.Fixed.Model;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace Telerik.Windows.Documents.Fixed.FormatProviders
{
    public enum ReadingMode { AllAtOnce, OnDemand }

    public class FormatProviderSettings
    {
        public static readonly FormatProviderSettings ReadAllAtOnce = new FormatProviderSettings(ReadingMode.AllAtOnce);
        public static readonly FormatProviderSettings ReadOnDemand = new FormatProviderSettings(ReadingMode.OnDemand);

        public FormatProviderSettings(ReadingMode readingMode) { ReadingMode = readingMode; }
        internal ReadingMode ReadingMode { get; }
    }
}

namespace Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Import
{
    public class PdfImportSettings
    {
        public static readonly PdfImportSettings ReadAllAtOnce = new PdfImportSettings { ReadingMode = ReadingMode.AllAtOnce };
        public static readonly PdfImportSettings ReadOnDemand = new PdfImportSettings { ReadingMode = ReadingMode.OnDemand };
        internal ReadingMode ReadingMode { get; set; }
    }
}

namespace Telerik.Windows.Documents.Fixed.FormatProviders.Pdf
{
    public class PdfFormatProvider : IDisposable
    {
        private const double PointsPerPixel = 0.75;
        private Stream _input;

        public PdfFormatProvider() { }

        /// <summary>
        /// The settings argument is ignored, so Import reads the whole stream at once even with
        /// ReadOnDemand, unlike Telerik, where OnDemand parses pages only when they are needed.
        /// </summary>
        public PdfFormatProvider(Stream input, FormatProviderSettings settings) { _input = input; }

        /// <summary>Reads the stream given to the constructor.</summary>
        public RadFixedDocument Import() => Import(_input);

        /// <summary>Closes the stream given to the constructor.</summary>
        public void Dispose()
        {
            _input?.Dispose();
            _input = null;
        }

        public RadFixedDocument Import(Stream input)
        {
            byte[] data;
            using (var m = new MemoryStream()) { input.CopyTo(m); data = m.ToArray(); }
            var document = new RadFixedDocument();
            using (var pdf = UglyToad.PdfPig.PdfDocument.Open(data))
            {
                int index = 0;
                foreach (var source in pdf.GetPages())
                {
                    var page = document.Pages.AddPage();
                    page.Size = new Size(source.Width / PointsPerPixel, source.Height / PointsPerPixel);
                    string text;
                    try { text = ContentOrderTextExtractor.GetText(source); }
                    catch (Exception) { text = source.Text; }
                    page.Text = text ?? string.Empty;
                    // Only words are imported, each as a TextContent sized from its bounding box;
                    // images and vector paths of the page are dropped, unlike Telerik, which
                    // brings them into the page's content.
                    foreach (var word in source.GetWords())
                    {
                        var b = word.BoundingBox;
                        page.Content.Add(new TextContent
                        {
                            Text = word.Text,
                            FontSize = Math.Max(1, b.Height / PointsPerPixel),
                            Bounds = new Rect(b.Left / PointsPerPixel, (source.Height - b.Top) / PointsPerPixel, Math.Max(0, b.Width / PointsPerPixel), Math.Max(0, b.Height / PointsPerPixel))
                        });
                    }
                    page.SourcePdf = data;
                    page.SourceIndex = index++;
                }
            }
            return document;
        }

        public void Export(RadFixedDocument document, Stream output)
        {
            if (GlobalFontSettings.FontResolver == null && !GlobalFontSettings.UseWindowsFontsUnderWindows)
                GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            var sources = new Dictionary<byte[], PdfSharp.Pdf.PdfDocument>();
            using (var pdf = new PdfSharp.Pdf.PdfDocument())
            {
                foreach (var page in document.Pages)
                {
                    PdfSharp.Pdf.PdfPage target;
                    // An imported page is copied whole from its source PDF, and its model content
                    // is only drawn on top of it, with TextContent skipped so words are not drawn
                    // twice; Telerik instead writes each page from its model content.
                    bool original = page.SourcePdf != null;
                    if (original)
                    {
                        if (!sources.TryGetValue(page.SourcePdf, out var source))
                            sources[page.SourcePdf] = source = PdfReader.Open(new MemoryStream(page.SourcePdf), PdfDocumentOpenMode.Import);
                        target = pdf.AddPage(source.Pages[page.SourceIndex]);
                    }
                    else
                    {
                        target = pdf.AddPage();
                        target.Width = XUnit.FromPoint(page.Size.Width * PointsPerPixel);
                        target.Height = XUnit.FromPoint(page.Size.Height * PointsPerPixel);
                    }
                    using (var g = XGraphics.FromPdfPage(target, XGraphicsPdfPageOptions.Append, XGraphicsUnit.Point))
                    {
                        foreach (var item in page.Content)
                        {
                            var r = new XRect(item.Bounds.X * PointsPerPixel, item.Bounds.Y * PointsPerPixel, item.Bounds.Width * PointsPerPixel, item.Bounds.Height * PointsPerPixel);
                            if (item is RectangleContent rect)
                            {
                                if (rect.IsFilled && rect.Fill != null) g.DrawRectangle(new XSolidBrush(XColor.FromArgb(rect.Fill.R, rect.Fill.G, rect.Fill.B)), r);
                                if (rect.Stroke != null) g.DrawRectangle(new XPen(XColor.FromArgb(rect.Stroke.R, rect.Stroke.G, rect.Stroke.B), 1), r);
                            }
                            else if (item is ImageContent image)
                            {
                                using (var s = new MemoryStream(image.Data))
                                using (var x = XImage.FromStream(s)) g.DrawImage(x, r);
                            }
                            else if (item is TextContent text && !original)
                            {
                                var c = text.Color ?? new Model.ColorSpaces.RgbColor(0, 0, 0);
                                var font = new XFont("Arial", text.FontSize * PointsPerPixel);
                                g.DrawString(text.Text, font, new XSolidBrush(XColor.FromArgb(c.R, c.G, c.B)), r, XStringFormats.TopLeft);
                            }
                        }
                    }
                }
                pdf.Save(output, false);
            }
            foreach (var source in sources.Values) source.Dispose();
        }
    }
}

namespace Telerik.Windows.Documents.Fixed
{
    /// <summary>A PDF to show: read from a stream or a file.</summary>
    public class PdfDocumentSource : IDisposable
    {
        public PdfDocumentSource(Stream stream, FormatProviderSettings settings)
        {
            FormatProvider = new FormatProviders.Pdf.PdfFormatProvider(stream, settings);
            Document = FormatProvider.Import();
        }

        public PdfDocumentSource(Uri uri)
        {
            FormatProvider = new FormatProviders.Pdf.PdfFormatProvider();
            using (var stream = File.OpenRead(uri.IsAbsoluteUri ? uri.LocalPath : uri.OriginalString))
                Document = FormatProvider.Import(stream);
        }

        /// <summary>The provider that read the document.</summary>
        public FormatProviders.Pdf.PdfFormatProvider FormatProvider { get; }

        public RadFixedDocument Document { get; private set; }

        /// <summary>Whether the pages of the read document can be counted (a document was read).</summary>
        public bool SupportsPageCount => Document != null;

        public void Dispose() { Document = null; }
    }

    public class DocumentChangedEventArgs : EventArgs
    {
        public DocumentChangedEventArgs(RadFixedDocument oldDocument, RadFixedDocument newDocument)
        {
            OldDocument = oldDocument; NewDocument = newDocument;
        }
        public RadFixedDocument OldDocument { get; }
        public RadFixedDocument NewDocument { get; }
    }

    public class CurrentPageChangedEventArgs : EventArgs
    {
        public CurrentPageChangedEventArgs(int newPageNumber) { NewPageNumber = newPageNumber; }
        internal int NewPageNumber { get; }
    }
}
