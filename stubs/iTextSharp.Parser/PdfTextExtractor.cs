// Stand-in for iTextSharp's text extraction (iTextSharp.text.pdf.parser): PdfPig reads the page,
// hands each word with its bounds to the strategy and gives the page's text in content order.
using System.Linq;
using System.Runtime.CompilerServices;
using UglyToad.PdfPig;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace iTextSharp.text.pdf.parser
{
    public static class PdfTextExtractor
    {
        // One parsed document per reader, so that reading page after page parses the file once.
        private static readonly ConditionalWeakTable<PdfReader, UglyToad.PdfPig.PdfDocument> Documents =
            new ConditionalWeakTable<PdfReader, UglyToad.PdfPig.PdfDocument>();

        /// <summary>The text of the page (numbered from 1); the strategy is told of every word on it.</summary>
        public static string GetTextFromPage(PdfReader reader, int pageNumber, ITextExtractionStrategy strategy)
        {
            var page = Documents.GetValue(reader, r => UglyToad.PdfPig.PdfDocument.Open(BytesOf(r), new ParsingOptions())).GetPage(pageNumber);
            foreach (var word in page.GetWords().Where(w => !string.IsNullOrWhiteSpace(w.Text)))
                strategy.RenderText(new TextRenderInfo(word.Text, new Vector(word.BoundingBox.Left, word.BoundingBox.Bottom),
                    new Vector(word.BoundingBox.Right, word.BoundingBox.Top)));
            return ContentOrderTextExtractor.GetText(page);
        }

        // The reader's file as it was read, through a copy so that the reader's own position stays.
        private static byte[] BytesOf(PdfReader reader)
        {
            var file = new RandomAccessFileOrArray(reader.SafeFile);
            try
            {
                file.ReOpen();
                var bytes = new byte[file.Length];
                file.Seek(0);
                file.ReadFully(bytes);
                return bytes;
            }
            finally
            {
                file.Close();
            }
        }
    }
}
