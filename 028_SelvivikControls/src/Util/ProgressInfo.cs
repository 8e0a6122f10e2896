namespace Selvivik.Controls.Util
{
    /// <summary>
    /// A progress report of a long server call: the text the busy indicator shows.
    /// </summary>
    public class ProgressInfo
    {
        public string Text { get; set; }
    }
}
