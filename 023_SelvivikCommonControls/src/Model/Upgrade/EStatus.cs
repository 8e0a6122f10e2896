using System.ComponentModel;
using Selvivik.CommonControls.Model;

namespace Selvivik.CommonControls.Model.Upgrade
{
    /// <summary>
    /// Ends at No_Differences = 14 with no Success member, so any value above 14 has no named
    /// member here.
    /// </summary>
    public enum EStatus
    {
        [Description("None")]
        None,
        [Description("Running")]
        Running,
        [Description("Stopped")]
        Stopped,
        [Description("Pass")]
        Pass,
        [Description("Fail")]
        Fail,
        [Description("Found")]
        Found,
        [Description("Not Found")]
        NotFound,
        [Description("Information")]
        Information,
        [Description("Warning")]
        Warning,
        [Description("Error")]
        Error,
        [Description("Verified")]
        Verified,
        [Description("Not Verified")]
        NotVerified,
        [Description("Timed Out")]
        TimedOut,
        [Description("Differences Found")]
        Differences_Found,
        [Description("No Differences")]
        No_Differences
    }
}
