// Stand-in for iTextSharp's text extraction (iTextSharp.text.pdf.parser): the strategy is told of
// each piece of text on a page, with where it stands.
namespace iTextSharp.text.pdf.parser
{
    public interface ITextExtractionStrategy
    {
        void RenderText(TextRenderInfo renderInfo);
    }

    /// <summary>Told of every word; subclasses record what they need.</summary>
    public class LocationTextExtractionStrategy : ITextExtractionStrategy
    {
        public virtual void RenderText(TextRenderInfo renderInfo)
        {
        }
    }
}
