using System.ComponentModel;

namespace Selvivik.Entities
{
    /// <summary>
    /// The status of a run or a check, stored by its number (RUNSTATUS, STATUS and the other
    /// status columns); the numbers are those of the status enums of the upgrade, physical query,
    /// security and report models, and the descriptions give the display text.
    /// </summary>
    public enum EStatus
    {
        [Description("None")]
        None = 0,
        [Description("Running")]
        Running = 1,
        [Description("Stopped")]
        Stopped = 2,
        [Description("Pass")]
        Pass = 3,
        [Description("Fail")]
        Fail = 4,
        [Description("Found")]
        Found = 5,
        [Description("Not Found")]
        NotFound = 6,
        [Description("Information")]
        Information = 7,
        [Description("Warning")]
        Warning = 8,
        [Description("Error")]
        Error = 9,
        [Description("Verified")]
        Verified = 10,
        [Description("Not Verified")]
        NotVerified = 11,
        [Description("Timed Out")]
        TimedOut = 12,
        [Description("Differences Found")]
        Differences_Found = 13,
        [Description("No Differences")]
        No_Differences = 14,
        [Description("Success")]
        Success = 15,
        [Description("Not Required")]
        NotRequired = 16
    }
}
