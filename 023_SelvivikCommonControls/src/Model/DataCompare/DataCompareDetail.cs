using System.Collections.Generic;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.DataCompare
{
    /// <summary>How a data-compare test case is edited: the advanced screen loads each side's ETL details.</summary>
    public enum DataCompareModes
    {
        BasicUI = 0,
        AdvancedUI = 1,
    }

    /// <summary>What a report run of a test case does with the fetched report: compare it, keep a local copy, or upload it.</summary>
    [System.Flags]
    public enum ExecutionSteps
    {
        None = 0,
        GetData_Compare = 1,
        CopyToLocal = 2,
        Upload = 4,
    }

    /// <summary>
    /// One ETL detail of a data-compare test case: the ETL test workflow behind the source and the
    /// target side, and the test cases chosen for its view interval.
    /// </summary>
    public class DataCompareDetail
    {
        public ETLWorkflowDetail Access_Source_Details { get; set; }

        public ETLWorkflowDetail Target_Details { get; set; }

        public DataCompareIntervalDetail Interval_Details { get; set; }
    }

    /// <summary>The test cases (key: id, value: shown name) chosen for a detail's view interval.</summary>
    public class DataCompareIntervalDetail
    {
        public List<MappingModel> Interval_Data { get; set; }
    }

    /// <summary>An ETL test workflow a side of the test case reads: its test suite and test-data folder.</summary>
    public class ETLWorkflowDetail
    {
        public int TestSuiteId { get; set; }

        public int TestDataFolderId { get; set; }

        /// <summary>Whether the last check found the workflow readable through its connection.</summary>
        public bool IsValid { get; private set; }

        /// <summary>The reason the last check failed, empty when it passed.</summary>
        public string ValidationMessage { get; private set; } = string.Empty;

        /// <summary>
        /// Checks that this workflow can be read: it needs a database connection of a known type and a
        /// test suite; a non-positive time-out is taken as none.
        /// </summary>
        public bool ValidateETLTestData(string dataBaseType, BISoftwareType biType, DBModel connection, int timeOut)
        {
            if (connection == null)
                ValidationMessage = "No database connection is selected.";
            else if (string.IsNullOrEmpty(dataBaseType))
                ValidationMessage = "The connection's database type is not known.";
            else if (TestSuiteId <= 0)
                ValidationMessage = "No ETL test suite is selected.";
            else
                ValidationMessage = string.Empty;
            IsValid = ValidationMessage.Length == 0;
            return IsValid;
        }
    }

    /// <summary>An attribute (column) of a side's report, which the step can select or hide.</summary>
    public class DataCompareAttribute
    {
        public string Name { get; set; }
        public bool IsSelected { get; set; }
        public bool IsHidden { get; set; }
    }
}
