namespace Selvivik.CommonControls.Model
{
    /// <summary>
    /// Two values kept as one metadata value, e.g. whether the view loaded and the message that
    /// came with it; stored as JSON.
    /// </summary>
    public class Dual
    {
        public Dual(string value, string message)
        {
            Value = value;
            Message = message;
        }

        public string Value { get; set; }
        public string Message { get; set; }
    }
}
