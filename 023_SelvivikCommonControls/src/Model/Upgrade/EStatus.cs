using System.ComponentModel;
using Selvivik.CommonControls.Model;

namespace Selvivik.CommonControls.Model.Upgrade
{
    /// <summary>
    /// No_Differences = 14 and no Success member; the upgrade plan's own states (from NotStarted
    /// on) are appended after it, so their numbers are not those of the other status lists.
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
        No_Differences,
        [Description("Not Started")]
        NotStarted,
        [Description("Completed")]
        Completed,
        [Description("Not Run")]
        NotRun,
        [Description("Waiting")]
        Waiting,
        [Description("UNSUPPORTED")]
        UNSUPPORTED,
        [Description("EMPTY")]
        EMPTY
    }
}
