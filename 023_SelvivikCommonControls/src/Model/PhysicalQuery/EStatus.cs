/*
 * Status values of the physical query plan. Each member has a Description attribute from
 * System.ComponentModel that holds its display text. Members get implicit integer values from 0 to
 * 26 in the order listed.
 */
using System.ComponentModel;
using Selvivik.CommonControls.Model;

namespace Selvivik.CommonControls.Model.PhysicalQuery
{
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
        [Description("Success")]
        Success,
        /// <summary>
        /// NotStarted is 16, the slot Queued holds in the PowerBI status list, so only 0 to 15
        /// (None through Success) mean the same outcome in both.
        /// </summary>
        [Description("Not Started")]
        NotStarted,
        [Description("Started")]
        Started,
        [Description("Current")]
        Current,
        /// <summary>
        /// The label is In Progress while the member name is Progress, so matching by name and
        /// matching by label see different strings.
        /// </summary>
        [Description("In Progress")]
        Progress,
        [Description("Comparing")]
        Comparing,
        [Description("Ready")]
        Ready,
        /// <summary>
        /// The member name Cenceled differs from its label Canceled, so parsing the label as a
        /// member name finds no match.
        /// </summary>
        [Description("Canceled")]
        Cenceled,
        [Description("Aborted")]
        Aborted,
        [Description("Exception")]
        Exception,
        /// <summary>
        /// BENCHMARKERROR is 25. Aborted just above is 23 here but 17 in the PowerBI list.
        /// </summary>
        [Description("Benchmark Error")]
        BENCHMARKERROR,
        [Description("Success With Update")]
        SuccessWithUpdate
    }
}
