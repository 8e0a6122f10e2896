/*
 * Subject area test kinds and their status values, each member paired with a Description attribute
 * that holds its display text and numbered implicitly from 0. The status list uses underscored
 * names, and every underscored name's label has a space where the underscore is.
 */
using System.ComponentModel;

namespace Selvivik.CommonControls.Model.SubjectArea
{
    /// <summary>
    /// Labels come from the Description text; values run from 0 in this order, so reordering
    /// changes which test kind a stored number means.
    /// </summary>
    public enum SubjectAreaType
    {
        [Description("Dimension Attributes Only")]
        DimensionAttributesOnly,
        [Description("Fact Measures Only")]
        FactMeasuresOnly,
        [Description("Single Dimension to Single Fact Table")]
        SingleDimensiontoSingleFactTable,
        [Description("Single Dimension to Multiple Fact Table")]
        SingleDimensiontoMultipleFactTable,
        [Description("Multiple Dimension to Single Fact Table")]
        MultipleDimensiontoSingleFactTable,
        [Description("Multiple Dimension to Multiple Fact Table")]
        MultipleDimensiontoMultipleFactTable,
        /// <summary>
        /// The three data validation kinds are 6, 7 and 8, Duplicates is 9, and the two benchmark
        /// kinds after it are 10 and 11.
        /// </summary>
        [Description("Data Validation Counts Dim Measure")]
        DataValidationCountsDimMeasure,
        [Description("Data Validation Counts Fact Folder")]
        DataValidationCountsFactFolder,
        [Description("Data Validation Counts Column Level")]
        DataValidationCountsColumnLevel,
        [Description("Duplicates")]
        Duplicates,
        [Description("Bench Mark Count Dim Measure")]
        BenchMarkCountDimMeasure,
        [Description("Bench Mark Count Fact Folder")]
        BenchMarkCountFactFolder
    }

    /// <summary>
    /// With no Differences_Found or No_Differences members, Success is 13 here, while the
    /// PhysicalQuery, PowerBI, Report and Security lists give it 15.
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
        /// <summary>
        /// Not_Found keeps the value 6 that NotFound has elsewhere, but converting by name between
        /// the lists finds no match for the underscored members.
        /// </summary>
        [Description("Not Found")]
        Not_Found,
        [Description("Information")]
        Information,
        [Description("Warning")]
        Warning,
        [Description("Error")]
        Error,
        [Description("Verified")]
        Verified,
        [Description("Not Verified")]
        Not_Verified,
        [Description("Timed Out")]
        Timed_Out,
        [Description("Success")]
        Success,
        [Description("Not Available")]
        Not_Available,
        /// <summary>
        /// PASSED_TC, FAILED_TC and ERROR_TC are 15, 16 and 17. In other lists those numbers mean
        /// Success, then NotStarted or Queued, then Started or Aborted.
        /// </summary>
        [Description("PASSED TC")]
        PASSED_TC,
        [Description("FAILED TC")]
        FAILED_TC,
        [Description("ERROR TC")]
        ERROR_TC,
        [Description("ALREADY RUNNING")]
        ALREADY_RUNNING,
        /// <summary>
        /// NA (19) is a separate member from Not_Available (14), and its label is NA, not Not
        /// Available. NORESULTS follows as 20.
        /// </summary>
        [Description("NA")]
        NA,
        [Description("NORESULTS")]
        NORESULTS
    }
}
