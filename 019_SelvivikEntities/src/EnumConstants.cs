/*
 * Declares the enums and integer constants that name authentication modes, SDK kinds, prompt and
 * attribute kinds, database types, test plan kinds, statuses and query selectors. Many members
 * carry a System.ComponentModel Description attribute holding display text, which is read by
 * reflection on the enum field; members without one have no such text. Enums without explicit
 * numbers count from 0 in declaration order, so inserting or reordering a member changes the
 * number of every member after it. Enums with explicit numbers keep them whatever the order.
 * Several enums reuse a name under a different number, so a numeric cast from one enum to another
 * can change its meaning.
 */
using System;
using System.ComponentModel;
namespace Selvivik.Entities
{
    #region CUSTOM_INDENT
    #region
    /// <summary>
    /// Implicit values run 0 to 7 in declaration order, and each member's Description holds its
    /// display name; for example, secWinAD is 2 and reads "Windows AD".
    /// </summary>
    public enum SAPAuthType
    {
        [Description("Enterprise")]
        secEnterprise, [Description("LDAP")]
        secLDAP, [Description("Windows AD")]
        secWinAD, [Description("SAP")]
        secSAPR3, [Description("JD Edwards EnterpriseOne")]
        secPSE1, [Description("Oracle EBS")]
        secOraApps, [Description("PeopleSoft Enterprise")]
        secpsenterprise, [Description("Siebel7")]
        secSiebel7
    }
    #endregion

    #region
    /// <summary>
    /// Members run 0 to 18 in order. INTEGER, STRINGBOOL and unKnown (7 to 9) carry no Description,
    /// so a lookup of display text for them finds no attribute.
    /// </summary>
    public enum SAPCrystalAttributeType
    {
        [Description("String")]
        String, [Description("Double")]
        Double, [Description("Boolean")]
        Boolean, [Description("DateTime")]
        DateTime, [Description("Time")]
        Time, [Description("Date")]
        Date, [Description("Null")]
        Null,
        INTEGER,
        STRINGBOOL,
        unKnown,
        [Description("Value")]
        Value,
        [Description("Query")]
        Query,
        [Description("LOV")]
        LOV,
        [Description("Parameter")]
        Parameter,
        [Description("NA")]
        NA,
        [Description("Range Value")]
        RangeValue,
        [Description("Type")]
        Type,
        [Description("Parameter Attribute Value")]
        ParameterAttributeValue,
        [Description("Prompt")]
        Prompt
    }
    #endregion

    #region
    /// <summary>
    /// DISCRETE and MultiRangeValue are the only members with no Description. IsS comes first, so
    /// it is 0 and is the value of an unset field of this type.
    /// </summary>
    public enum SAPPromptType
    {
        [Description("Single Value")]
        IsS, [Description("Multiple Value")]
        IsM, [Description("Range of values")]
        IsR, [Description("ParameterFieldDiscreteValue")]
        ParameterFieldDiscreteValue, [Description("ParameterFieldRangeValue")]
        ParameterFieldRangeValue, [Description("ParameterFieldDiscreteRangeValue")]
        ParameterFieldDiscreteRangeValue,
        DISCRETE,
        MultiRangeValue,
        [Description("SELECTION")]
        SELECTION,
        [Description("Value")]
        Value,
        [Description("Optional Promt")]
        OptionalPromt,
        [Description("Descriptive Text")]
        DescriptiveText,
        [Description("Allow Custom Values")]
        AllowCustomValues,
        [Description("Allow Multiple Values")]
        AllowMultipleValues,
        [Description("Allow Range Values")]
        AllowRangeValues,
        [Description("List Of Values")]
        ListOfValues,
        [Description("STRINGBOX")]
        STRINGBOX,
        [Description("MENU")]
        MENU,
        [Description("DATEBOX")]
        DATEBOX,
        [Description("BOX")]
        BOX,
        [Description("LIST")]
        LIST,
        [Description("BETWEEN")]
        BETWEEN,
        [Description("B Value")]
        BValue,
        [Description("Approx Value")]
        ApproxValue,
        [Description("Line")]
        Line,
        [Description("Multiple Value Restriction")]
        MultipleValueRestriction,
        [Description("Text")]
        Text,
        [Description("Value Picker")]
        Value_Picker,
        [Description("Refresh")]
        Refresh,
        [Description("Optional")]
        Optional,
        [Description("String")]
        String,
        [Description("Number")]
        Number,
        [Description("Date")]
        Date,
        [Description("Crystal Table")]
        CrystalTable,
        [Description("Bool")]
        Bool,
        [Description("Variable")]
        Variable
    }
    #endregion

    #region
    /// <summary>
    /// No member has an explicit number, so REST is 0. Adding a member anywhere but the end
    /// renumbers each one after it.
    /// </summary>
    public enum SAPSdkType
    {
        REST, DOTNET,
        CrystalReports,
        DSWS,
        HTTP_URL_BO_SDK,
        Java,
        REST_TO_SOAP,
        SAP4X,
        SAPBIPlatformSdk,
        SAPBOSdk,
        SAPCrystalReport,
        SAPDSWS,
        SAP_BO_4_2_SP_01,
        SBOP_WebServices,
        SDK_Java,
        WebApi,
        SOAP,
        WSDL,
        Xi31_XiR2,
        JavaAddIn,
        AWS,
        JS_SDK,
        Windows,
        SAPBI2020
    }
    #endregion

    #region
    /// <summary>
    /// None is 3, not 0, so an unset field of this type holds NTLM.
    /// </summary>
    public enum SMTP_Auth_Types { NTLM, Digest, Negotiate, None }
    #endregion

    #region
    /// <summary>
    /// The explicit numbers at FlatFileDataRUles, Recycleews and GetTestAreaAndTestFolders pin the
    /// members after them, so no member holds 65, 85, 91 or 92. Each member after a pin counts up
    /// from it; for example, GET_TEST_SUITES_AND_FOLDERS is 97.
    /// </summary>
    public enum SP_SelectSingleInput
    {
        BI_ConnDet,
        BI_GroupDet,
        GetGroupNames,
        GetAddBIConn,
        SubjectArea,
        TestFolder,
        TestCaseForSelectedTestFolder,
        Component,
        TestCase,
        ParentItemToTestCase,
        ComponentRule,
        RuleType,
        RuleDetails,
        SourceComponents,
        ComponentTableName,
        TestCaseRule,
        ComponentList,
        DirectTestCaseRules,
        RunHistory,
        GetComponentQuery,
        GetEPGroup,
        GetTestcasefromSA,
        TestCaseValidation,
        DbConnStrforBiConn,
        CompListDetails,
        DataBaseList,
        BiConnectionNodes,
        ParallelTcCount,
        SubjectAreaGuids,
        TestFolderGuids,
        TestCaseGuids,
        Containers,
        AccessLevels,
        ContainerGroups,
        Users_List,
        Users_GroupList,
        Specific_UserDetails,
        ExecutionPlan,
        WorkschemasForUserandSelectedContainer,
        TestCaseWorkSchema,
        UserAccessDetails,
        PerformanceRuns,
        GetEpRunsForSchedule,
        CompType,
        GetConfiguration,
        GetPriority,
        EP_Details,
        ValidationNextValue,
        TestCaseExecutionPLanList,
        GetComponentFolder,
        LastUpdatedTestCase,
        LastRunExecutionPlan,
        SAorTFDescription,
        FolderDescription,
        ConnectionDbType,
        Users,
        EpRuns,
        LastUpdatedSavedQuery,
        EtlUrl,
        ProductRegistration,
        totalEpRuns,
        BiConnUsageTrackingDetails,
        ExecutionPlanTestCaseList,
        UpgradeComparision_TestplanRunhistory,
        STRESS_Testing_TestplanRunhistory,       
        /// <summary>
        /// The members above count from 0 at BI_ConnDet to 64, so inserting one before this line
        /// shifts their values but not this one or those after it.
        /// </summary>
        FlatFileDataRUles = 66,
        ComponentConnectionId,
        WorkschemaConnectionId,
        DataModelOperators,
        DataModelOperatorsForDataTypes,
        FileWatchersList,
        TestPlanDetails,
        TestCaseDetails,
        TestCaseDependsOn,
        GetServerLog,
        GetFlatFileTemplatesList,
        GetCompleteTestcasedetails,
        Purgews,
        DataModelOperatorstd,
        DataModelOperatorssql,
        DataModelOperatorsdb2,
        RecentlyViewedTestPlans,
        DataModelOperatorspostgres,
        DataModelOperatorsNetezza,
        /// <summary>
        /// Counting up from 66 reaches 84 at DataModelOperatorsNetezza, so this pin leaves 85
        /// unnamed.
        /// </summary>
        Recycleews = 86,
        RecycleUsers,
        GetQueryBlocks,
        GetSpecificQueryBlocks,
        GetParameters,
        /// <summary>
        /// GetParameters sits at 90, and this pin skips 91 and 92. The five members from here take
        /// 93 to 97.
        /// </summary>
        GetTestAreaAndTestFolders = 93,
        GET_ALL_WORKSCHEMA_CONNECTIONS,
        GET_COMPONENTS_BY_TC_ID,
        GET_COMPONENTS_DETAILS_BY_TC_ID,
        GET_TEST_SUITES_AND_FOLDERS
    }
    #endregion    

    #region
    /// <summary>
    /// Implicit values run 0 to 4, and the descriptions hold upper-case spaced labels, such as "SYS
    /// ADMIN" for sysadmin (3).
    /// </summary>
    public enum SnowFlakeRoleType
    {
        [Description("ACCOUNT ADMIN")]
        accountadmin, [Description("SECURITY ADMIN")]
        securityadmin, [Description("USER ADMIN")]
        useradmin, [Description("SYS ADMIN")]
        sysadmin, [Description("PUBLIC")]
        Public
    }
    #endregion

    #region
    /// <summary>
    /// Numbers are explicit and unique but not in declaration order: ExternalConnection (29) comes
    /// before H2 (26). Sorting by value or calling Enum.GetValues gives numeric order, and 5, 6,
    /// 12, 13, 16 and 17 are unused. No member is 0, so an unset field of this type matches no
    /// name.
    /// </summary>
    public enum SupportedDBType
    {
        SqlServer = 1,
        Oracle = 2,
        Firebird = 3,
        FirebirdLocal = 4,
        PostgreSql = 7,
        OLEDB = 8,
        SnowFlake=9,
        AzureSynapse=10,
        mysql = 11,
        MongoDB = 18,
        SFDC = 19,
        OracleOdbc = 20,
        SQLite = 21,
        OBIEE = 22,
        CSV = 23,
        ExternalConnection = 29,
        H2 = 26,
        JDBC = 27,
        ODBC = 28,
        Redshift = 15,
        SQLITE64 = 30,
        SQLITETEMPL = 31,
        Sybase = 25,
        TERADATA = 24,
        IBMDB2 = 14
    }
    #endregion

    #region
    /// <summary>
    /// These three members reuse the numbers of the same-named members of SupportedDBType, so a
    /// cast from this enum to that one keeps SqlServer, Oracle and PostgreSql intact.
    /// </summary>
    public enum SupportedDBTypeServer
    {
        SqlServer = 1,
        Oracle = 2,
        PostgreSql = 7,
    }
    #endregion

    #region
    /// <summary>
    /// Some names carry different numbers than in SupportedDBType. ODBC is 3 here but 28 there,
    /// where 3 is Firebird, so a numeric cast turns ODBC into Firebird. Some pairs share a number
    /// under different names, such as My_SQL and mysql at 11 or DB2 and IBMDB2 at 14, so parsing
    /// the name into the other enum fails for them.
    /// </summary>
    public enum SupportedDBType_Connection
    {
        SqlServer = 1,
        Oracle = 2,
        ODBC = 3,
        PostgreSql = 7,
        OLEDB = 8,
        SnowFlake=9,
        AzureSynapse=10,
        My_SQL = 11,
        ORACLE_SERVICE = 12,
        ORACLE_SID = 13,
        DB2 = 14,
        REDSHIFT = 15,
        Embedded_DataBase = 16,
        Advanced_Server = 17,
        CSV = 23,
        File = 32,
        GENERIC_JDBC = 27,
        TERADATA = 24,
        Google = 33
    }
    #endregion    

    #region
    /// <summary>
    /// None (0) is the value of an unset field. All is the plain value 4, not the bitwise union of
    /// the others, which would be 3.
    /// </summary>
    public enum SupportedOBIEEWebServiceVersion
    {
        None = 0,
        Version5 = 1,
        Version6 = 2,
        ObieePS4 = 3,
        All = 4
    }
    #endregion

    #region
    /// <summary>
    /// Numbering starts at 1, so 0, the value of an unset field, names neither mode.
    /// </summary>
    public enum SupportedSQLServerAuthType
    {
        WindowsAuthentication = 1,
        SQLServerAuthentication = 2
    }
    #endregion        

    #region
    /// <summary>
    /// This enum shares many names with TPType but not their numbers. Dashboard is 0 here and 2
    /// there, and SubjectArea is 6 here and 8 there, so casting between the two changes the
    /// meaning.
    /// </summary>
    public enum TPHistType
    {
        Dashboard, BIStressTesting, BIUpgrade, BIReport, BICrossEnvironment, BIPhysicalQuery, SubjectArea, Performance, Security, DataCompare, Rules, TestSuite, Functional, PowerBIReport, PowerBIStress,
        JMeter,
        PowerBIComparison,
        PowerBICompatibility,
        PowerBIDependency,
        PowerBIDevOps,
        PowerBIEntToUser,
        PowerBIPerformance,
        PowerBIRegression,
        PowerBIReportConversion,
        PowerBIUsage,
        PowerBIValidation,
        SSASValidation
    }
    #endregion

    #region
    /// <summary>
    /// TestPlan and TestCase lead the list, so Dashboard is 2. MigrationTesting, DG_APPROVAL and
    /// RunMapping exist only here, and SSASValidation exists only in TPHistType.
    /// </summary>
    public enum TPType
    {
        TestPlan, TestCase, Dashboard, Stress, Upgrade, Report, Catalog, PhysicalQuery, SubjectArea, Performance, Security, DataCompare, Rules, TestSuite, Functional, PowerBIReport, PowerBIStress,
        MigrationTesting,
        DG_APPROVAL,
        JMeter,
        PowerBIComparison,
        PowerBICompatibility,
        PowerBIDependency,
        PowerBIDevOps,
        PowerBIEntToUser,
        PowerBIPerformance,
        PowerBIRegression,
        PowerBIReportConversion,
        PowerBIUsage,
        PowerBIValidation,
        RunMapping
    }
    #endregion

    #region
    public enum TableauFilterType
    {
        CATEGORICAL,
        QUANTITATIVE,
        HIERARCHICAL,
        RELATIVEDATE
    }
    #endregion

    #region
    public enum TargetType
    {
        Column,
        Measure,
        Hierarchy
    }
    #endregion

    #region
    /// <summary>
    /// Values run 0 to 4, and each member has a display label in its Description.
    /// </summary>
    public enum TestCasePopUpType
    {
        [Description("Query Compare Test Case")]
        QuerycompareTest,
        [Description("ForeignKey Compare Test Plan")]
        ForeignKeyCompareTest,
        [Description("Component Test Case")]
        ComponentTestCase,
        [Description("Flat File Component")]
        FlatFileComponent,
        [Description("Data Profile Test Case")]
        DataProfileTestCase
    }
    #endregion

    #region
    /// <summary>
    /// None is 0, the value of an unset field. NotModified is a separate member with the value 7.
    /// </summary>
    public enum TestPlanAction
    {
        None,
        Add,
        Update,
        Remove,
        Get,
        Save,
        Run,
        NotModified
    }
    #endregion

    #region
    /// <summary>
    /// TimedOut (12) and Timed_Out (13) are distinct members labelled "Timed Out" and "Timed_Out",
    /// so a check against one does not match the other. None (0) is the value of an unset field.
    /// </summary>
    public enum TestSuiteStatus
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
        TimedOut,
        [Description("Timed_Out")]
        Timed_Out,
        [Description("Success")]
        Success
    }
    #endregion

    #region
    /// <summary>
    /// Top is 0, so an unset field of this type means Top.
    /// </summary>
    public enum TopNFilterOperators
    {
        Top,

        Bottom
    }
    #endregion

    #region
    /// <summary>
    /// These are plain int constants rather than an enum, so they compare with int values without a
    /// cast. As const fields, their values are copied into each caller's compiled code, so changing
    /// one needs its callers recompiled. The numbers are sparse: 4 to 16 and 22 to 25 have no name
    /// here.
    /// </summary>
    public static class ValidationRuleTypes
    {
        public const int Column = 1;
        public const int Table = 2;
        public const int Query = 3;
        public const int Value = 17;
        public const int Function = 18;
        public const int PhysicalQueryCompare = 19;
        public const int ExecutionTimeCompare = 20;
        public const int ExecutionTimeCompareDynamic = 21;
        public const int DataProfile = 26;
        public const int Measure = 27;
        public const int DataTypeValidation = 28;
    }
    #endregion
    #region
    /// <summary>
    /// BIConnection (1) and BIValidator (4) carry no Description. The other three members have
    /// display labels.
    /// </summary>
    public enum eModel
    {
        [Description("DB Connection")]
        DBConnection,
        BIConnection,
        [Description("Test Case")]
        TestCase,
        [Description("Test Plan")]
        TestPlan,
        BIValidator
    }
    #endregion

    #endregion
}
