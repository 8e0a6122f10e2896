/*
 * Collects string keys as public constants whose values are spelled exactly like the constant
 * names, so code that stores or looks up values by name can use a checked identifier instead of a
 * literal. Because these are const, each string is compiled into every caller, and a changed value
 * reaches only code that is rebuilt afterwards.
 */
namespace Selvivik.Entities
{
    /// <summary>
    /// The names the steps of a test plan's wizard pass their values under (a step's parameters
    /// are kept by name), and the names of the steps and commands themselves; each is its own
    /// name.
    /// </summary>
    public static class ConstantNames
    {
        /// <summary>
        /// The members are in ordinal order of their names, with capitals before lower case, which
        /// is why performanceModel_Collection comes last; add new keys in that order so they stay
        /// easy to find.
        /// </summary>
        public const string Accounts_Collection = "Accounts_Collection";
        public const string ApplySettingstoAll = "ApplySettingstoAll";
        public const string BENCHMARK_TYPE = "BENCHMARK_TYPE";
        public const string Back = "Back";
        public const string Benchmark_Opt = "Benchmark_Opt";
        public const string CMD_SAVE = "CMD_SAVE";
        public const string DC_ETLTestFolderSettings = "DC_ETLTestFolderSettings";
        public const string DataCompareModel = "DataCompareModel";
        public const string DataCompareModel_Collection = "DataCompareModel_Collection";
        public const string DataCompareModel_Collection_TempRun = "DataCompareModel_Collection_TempRun";
        public const string ETLTestCaseCollection = "ETLTestCaseCollection";
        public const string ETLWorkschemaCollection = "ETLWorkschemaCollection";
        public const string FT_TestCases = "FT_TestCases";
        public const string GroupsCollection = "GroupsCollection";
        /// <summary>
        /// IsBack is a different key from Back. Is_BreadCrumClick, Is_Mapping and Is_PageControl
        /// have an underscore after Is, while IsBack and IsBenchmarkSchedule do not, and the
        /// underscore is part of each key.
        /// </summary>
        public const string IsBack = "IsBack";
        public const string IsBenchmarkSchedule = "IsBenchmarkSchedule";
        public const string Is_BreadCrumClick = "Is_BreadCrumClick";
        public const string Is_Mapping = "Is_Mapping";
        public const string Is_PageControl = "Is_PageControl";
        public const string Job = "Job";
        public const string Next = "Next";
        public const string PBITestCaseBaseModel_Collection = "PBITestCaseBaseModel_Collection";
        public const string RESULTS_TYPE = "RESULTS_TYPE";
        public const string RuleItem = "RuleItem";
        public const string RuleXMLDocument = "RuleXMLDocument";
        public const string Run = "Run";
        public const string SavedBenchmarkData = "SavedBenchmarkData";
        public const string SelectedALMConnection = "SelectedALMConnection";
        public const string SelectedBIConnection = "SelectedBIConnection";
        /// <summary>
        /// SelectedBIConnection_One and SelectedBIConnection_Two are keys of their own, so a value
        /// stored under one is not found under SelectedBIConnection or under the other.
        /// </summary>
        public const string SelectedBIConnection_One = "SelectedBIConnection_One";
        public const string SelectedBIConnection_Two = "SelectedBIConnection_Two";
        public const string SelectedBIUser = "SelectedBIUser";
        public const string SelectedCloudSettingsUser = "SelectedCloudSettingsUser";
        public const string SelectedDBConnection = "SelectedDBConnection";
        public const string SelectedSchema = "SelectedSchema";
        public const string Settings = "Settings";
        public const string Source = "Source";
        public const string Start = "Start";
        public const string SubjectArea_Collection = "SubjectArea_Collection";
        public const string SubjectArea_type_Collection = "SubjectArea_type_Collection";
        public const string TargetOtherToken_CloudSettings = "TargetOtherToken_CloudSettings";
        public const string Target_Data_Collected = "Target_Data_Collected";
        public const string TestCase = "TestCase";
        public const string TestPlan = "TestPlan";
        public const string TestPlanFileName = "TestPlanFileName";
        /// <summary>
        /// The key is the exact string "UniqeKey", so code that builds this key by hand must use
        /// the same spelling and case.
        /// </summary>
        public const string UniqeKey = "UniqeKey";
        /// <summary>
        /// This is the only key that starts in lower case, and the case is part of the string, so
        /// under a case-sensitive comparison it differs from "PerformanceModel_Collection".
        /// </summary>
        public const string performanceModel_Collection = "performanceModel_Collection";
    }
}
