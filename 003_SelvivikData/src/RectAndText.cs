/*
 * Pairs an iTextSharp rectangle with the text string associated with it.
 */
using iTextSharp.text;

namespace Selvivik.Data
{
    public class RectAndText
    {
        public Rectangle rect;
        public string stringdata;

        public RectAndText(Rectangle _rect, string _data)
        {
            rect = _rect;
            stringdata = _data;
        }
    }
}
