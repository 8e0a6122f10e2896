using Selvivik.ArchitectedInterfaces;

namespace Selvivik.CommonControls.Model.Functional
{
    /// <summary>
    /// Settings of a functional get task: the size of the browser it runs in and the view it is on.
    /// </summary>
    public class GetTaskProperties
    {
        public int BrowserWidth { get; set; }
        public int BrowserHeight { get; set; }
        public string CurrentView { get; set; }
        public ResultDataType DataRequestType { get; set; }
    }
}
