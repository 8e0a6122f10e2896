using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.PowerBI
{
    /// <summary>
    /// A visualisation of a Power BI report as a report load is given it: a selectable entry with
    /// its name, index, type and url.
    /// </summary>
    public class PBIReportViz : VizObject
    {
    }
}
