using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.CommonControls.Model.PowerBI
{
    /// <summary>
    /// The outputs of a report's run steps, each with its status, the path of the page it wrote
    /// and the seconds it took: the Power BI page read, the HTML comparison, the notebook and the
    /// opened URL. The report pages view shows the one a run produced.
    /// </summary>
    public partial class PBIReport
    {
        public string PowerBIHtml_Path { get; set; }
        public double ReportRetrivalTime { get; set; }
        public RunStatus HTMLComparison_Status { get; set; }
        public string HtmlComparer_Path { get; set; }
        public double HTMLComparisonTime { get; set; }
        public RunStatus PythonNB_Status { get; set; }
        public string PythonHtml_Path { get; set; }
        public double PythonTime { get; set; }
        public RunStatus OpenURLConnection_Status { get; set; }
        public string OpenURL_Path { get; set; }
        public double OpenURLTime { get; set; }
    }
}
