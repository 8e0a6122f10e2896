/*
 * Lists data validation modes numbered 0 to 7 by position; VALUES is 0 and the default while None
 * is 3, and DATARULE (2) alone has no label.
 */
using Selvivik.Common;
using System.ComponentModel;

namespace Selvivik.Entities
{
    public enum DataValidationTypes
    {
        [Description("VALUES")]
        VALUES,
        [Description("CHECKSUM")]
        CHECKSUM,
        DATARULE,
        [Description("None")]
        None,
        [Description("Compare Whole Data")]
        CompareWholeData,
        [Description("multiple Report Compare")]
        multipleReportCompare,
        [Description("Other")]
        Other,
        [Description("Both")]
        Both


    }
}
