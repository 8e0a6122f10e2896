/*
 * Lists the states a load, check or run can report, numbered 0 to 17 in declaration order, each
 * with a readable Description label.
 */
using System.ComponentModel;

namespace Selvivik.Entities
{
    public enum InitLoadDataStatus
    {
        /// <summary>
        /// None is 0 and the default; labels insert spaces where names join words, as NotFound (6)
        /// reads "Not Found" and TimedOut (12) "Timed Out".
        /// </summary>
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
        [Description("Success")]
        Success,
        [Description("Queued")]
        Queued,
        [Description("Aborted")]
        Aborted


    }
}
