namespace Selvivik.CommonControls.Model
{
    /// <summary>
    /// Settings of a functional open task: the size of the browser it runs in and the view it is on.
    /// </summary>
    public class OpenTaskProperties
    {
        public int BrowserWidth { get; set; }
        public int BrowserHeight { get; set; }
        public string CurrentView { get; set; }
    }
}
