/*
 * Tags the kind of each item, from database objects and connections to test suites, folders and
 * cases, numbered 0 to 18 by position; IETLTestCaseModel exposes it as ModelType.
 */
using System.ComponentModel;

namespace Selvivik.Entities
{
    #region -- ETL Model Specific Classes --
    public enum EtlModelType
    {
        Root,
        DBTable,
        DBView,
        DBObject,
        [Description("DB Connection")]
        DBConnection,
        DBSchema,
        DBSynonym,
        DBFolder,
        BIConnection,
        /// <summary>
        /// Labels need not echo names: TestArea (9) is labeled "Test Suite".
        /// </summary>
        [Description("Test Suite")]
        TestArea,
        [Description("Test Folder")]
        TestFolder,
        [Description("Test Case")]
        TestCase,
        [Description("Test Plan")]
        TestPlan,
        TestPlanHome,
        QueryBlock,
        Labels,
        FileSync,
        Picklist,
        [Description("Test Plan")]
        TestCaseComponent
    }
    #endregion
}
