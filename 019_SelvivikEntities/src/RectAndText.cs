/*
 * Pairs an iTextSharp Rectangle with a string. The constructor assigns both through the properties
 * without validation, and either value can be replaced afterwards.
 */
namespace Selvivik.Entities
{
    public class RectAndText
    {
        private string _Data;
        private iTextSharp.text.Rectangle _rect;

        public RectAndText(iTextSharp.text.Rectangle rectang, string datastring)
        {
            Data = datastring;
            rect = rectang;
        }

        public string Data
        {
            get {
                
                return _Data; }
            set { _Data = value; }
        }

        public iTextSharp.text.Rectangle rect
        {
            get { 
                return _rect;
            }
            set { _rect = value; }
        }
    }
}
