// Stand-in for iTextSharp's text extraction (iTextSharp.text.pdf.parser): a piece of text with its
// bounds in page coordinates (points, origin at the lower left).
namespace iTextSharp.text.pdf.parser
{
    public class TextRenderInfo
    {
        private readonly string text;
        private readonly Vector bottomLeft;
        private readonly Vector topRight;

        public TextRenderInfo(string text, Vector bottomLeft, Vector topRight)
        {
            this.text = text;
            this.bottomLeft = bottomLeft;
            this.topRight = topRight;
        }

        public string GetText() { return text; }

        /// <summary>The line under the text, left to right.</summary>
        public LineSegment GetDescentLine()
        {
            return new LineSegment(bottomLeft, new Vector(topRight[Vector.I1], bottomLeft[Vector.I2]));
        }

        /// <summary>The line over the text, left to right.</summary>
        public LineSegment GetAscentLine()
        {
            return new LineSegment(new Vector(bottomLeft[Vector.I1], topRight[Vector.I2]), topRight);
        }
    }

    public class LineSegment
    {
        private readonly Vector start;
        private readonly Vector end;

        public LineSegment(Vector start, Vector end)
        {
            this.start = start;
            this.end = end;
        }

        public Vector GetStartPoint() { return start; }

        public Vector GetEndPoint() { return end; }
    }

    /// <summary>A point; [I1] is x, [I2] is y.</summary>
    public class Vector
    {
        public const int I1 = 0;
        public const int I2 = 1;
        private readonly float[] values;

        public Vector(double x, double y)
        {
            values = new[] { (float)x, (float)y };
        }

        public float this[int index] { get { return values[index]; } }
    }
}
