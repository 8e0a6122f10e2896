namespace Selvivik.CommonControls.Model
{
    /// <summary>
    /// Two strings recorded together as one test case metadata value (a result and its message);
    /// stored as JSON with the metadata.
    /// </summary>
    public class Dual
    {
        public string Value { get; set; }
        public string Message { get; set; }

        public Dual(string value, string message)
        {
            Value = value;
            Message = message;
        }
    }
}
