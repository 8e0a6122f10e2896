/*
 * Gives each run or check status a fixed number and a display text, held in the
 * DescriptionAttribute from System.ComponentModel imported here. The numbers are written out and
 * run without gaps from 0 to 50. A stored number keeps its meaning only while no member is
 * renumbered or inserted between others.
 */
using System.ComponentModel;

namespace Selvivik.Entities
{
    /// <summary>
    /// The status of a run or a check, stored by its number (RUNSTATUS, STATUS and the other
    /// status columns); the numbers are those of the status enums of the upgrade, physical query,
    /// security and report models (Aborted and Skip those of the report status; the members after
    /// them are the plans' own), and the descriptions give the display text.
    /// </summary>
    public enum EStatus
    {
        /// <summary>
        /// None is 0, the default of the enum, so a status field never set, or a stored 0, reads as
        /// None.
        /// </summary>
        [Description("None")]
        None = 0,
        [Description("Running")]
        Running = 1,
        [Description("Stopped")]
        Stopped = 2,
        [Description("Pass")]
        Pass = 3,
        /// <summary>
        /// Pass and Fail (3 and 4) are members apart from Success (15) and Error (9). Which one a
        /// status column holds depends on the number written, not on the display text.
        /// </summary>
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
        NotRequired = 16,
        [Description("Aborted")]
        Aborted = 17,
        [Description("Skip")]
        Skip = 18,
        [Description("Waiting")]
        Waiting = 19,
        [Description("NA")]
        NA = 20,
        [Description("Cancelled")]
        Cancelled = 21,
        [Description("Completed")]
        Completed = 22,
        [Description("Empty")]
        Empty = 23,
        [Description("Queued")]
        Queued = 24,
        [Description("Success With Differences")]
        SuccessWithDifferences = 25,
        [Description("Warning With Differences")]
        WarningWithDifferences = 26,
        [Description("Modified")]
        Modified = 27,
        [Description("Started")]
        Started = 28,
        [Description("Other")]
        Other = 29,
        [Description("Loading")]
        Loading = 30,
        [Description("Not Run")]
        NotRun = 31,
        [Description("Key Not Unique")]
        KeyNotUnique = 32,
        [Description("Definition Changes")]
        DefinitionChanges = 33,
        [Description("Not Started")]
        NotStarted = 34,
        [Description("Unknown")]
        Unknown = 35,
        [Description("Saved")]
        Saved = 36,
        [Description("Scheduled")]
        Scheduled = 37,
        /// <summary>
        /// FAILWARNING, UNSELECTED and INTERRUPTED have descriptions equal to their names in
        /// capitals, so their display text shows in upper case.
        /// </summary>
        [Description("FAILWARNING")]
        FAILWARNING = 38,
        [Description("Ready")]
        Ready = 39,
        [Description("UNSELECTED")]
        UNSELECTED = 40,
        [Description("INTERRUPTED")]
        INTERRUPTED = 41,
        [Description("Validation Warning")]
        ValidationWarning = 42,
        [Description("Validation Failure")]
        ValidationFailure = 43,
        [Description("Validation Success")]
        ValidationSuccess = 44,
        [Description("Error Query Data Sql Exception")]
        Error_QueryData_Sql_Exception = 45,
        [Description("Missing")]
        Missing = 46,
        [Description("Additional")]
        Additional = 47,
        [Description("Creating")]
        Creating = 48,
        /// <summary>
        /// The display text differs from the member name here: it is CREATE ERROR with a space, not
        /// CREATE_ERROR.
        /// </summary>
        [Description("CREATE ERROR")]
        CREATE_ERROR = 49,
        /// <summary>
        /// NoAccess holds the highest number, 50. Casting a stored number outside 0 to 50 gives an
        /// unnamed value that carries no description.
        /// </summary>
        [Description("No Access")]
        NoAccess = 50
    }
}
