/*
 * Navigation keys as compile-time string constants, which consumers embed when compiled. Several
 * values equal MenuConstants captions, such as "BI Connections", "Test Plans", "Run History" and
 * "Metadata". Others differ in spacing or case, so each key must be matched exactly as written.
 */
namespace Selvivik.Entities
{
    public class NavigationConstants
    {
        public const string Navigation = "Navigation";
        public const string BI_Connections_Main = "BI_Connections_Main";
        public const string BI_NewConnection = "BI_NewConnection";
        public const string BI_New_User_Connection = "BI_New_User_Connection";
        public const string BI_New_Site_Connection = "BI_New_Site_Connection";
        public const string BI_EditConnection = "BI_EditConnection";
        public const string BI_ConnectionSettings = "BI_ConnectionSettings";
        public const string BI_ConnectionObject = "BI_ConnectionObject";
        public const string BI_Connections = "BI Connections";
        public const string Connections = "Connections";
        public const string DB_NewConnection = "DB_NewConnection";
        public const string DB_New_User_Connection = "DB_New_User_Connection";
        public const string DB_EditConnection = "DB_EditConnection";
        public const string DB_ConnectionSettings = "DB_ConnectionSettings";
        public const string DB_ConnectionObject = "DB_ConnectionObject";
        /// <summary>
        /// The value mixes a space and an underscore, "DB Connections_Main", whereas
        /// BI_Connections_Main uses underscores throughout.
        /// </summary>
        public const string DB_Connections_Main = "DB Connections_Main";
        public const string DB_Connections = "DB Connections";
        public const string SecurityModel_Main = "SecurityModel_Main";
        /// <summary>
        /// The value differs from the constant's name: "Security Models".
        /// </summary>
        public const string SecurityModel_Names = "Security Models";
        public const string SecurityModel_Object = "SecurityModel_Object";
        public const string SecurityModel_New = "SecurityModel_New";
        public const string SecurityModel_Edit = "SecurityModel_Edit";
        /// <summary>
        /// TestPlan_Object and WorkArea_Object hold spaced text, unlike the underscored BI and DB
        /// object keys.
        /// </summary>
        public const string TestPlan_Object = "Test Plan Object";
        public const string WorkArea_Object = "Work Area Object";
        public const string HomeMain = "HomeMain";
        public const string TestPlans = "Test Plans";
        public const string WorkArea = "Work Area";
        public const string RunHistory = "Run History";
        public const string Scheduler = "Scheduler";
        /// <summary>
        /// "AdminOptions" has no space, so it does not equal MenuConstants.AdminOptions ("Admin
        /// options").
        /// </summary>
        public const string AdminOptions = "AdminOptions";
        public const string Metadata = "Metadata";
    }
}
