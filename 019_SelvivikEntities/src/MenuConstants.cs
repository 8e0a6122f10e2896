/*
 * Menu captions as compile-time constants. Consumers embed the values when they are compiled, so a
 * changed string takes effect only after they are rebuilt.
 */
namespace Selvivik.Entities
{
    public class MenuConstants
    {
        public const string Home = "Home";
        public const string Connections = "Connections";
        public const string DB_Connections = "DB Connections";
        public const string BI_Connections = "BI Connections";
        public const string TestPlans = "Test Plans";
        public const string WorkArea = "Work Area";
        public const string RunHistory = "Run History";
        public const string Scheduler = "Scheduler";
        /// <summary>
        /// Spelled with a space and a lowercase "options", unlike the "AdminOptions" value in
        /// NavigationConstants.
        /// </summary>
        public const string AdminOptions = "Admin options";
        public const string Security = "Security";
        public const string DataModel = "DataModel";
        public const string DataRules = "DataRules";
        public const string RuleViews = "RuleViews";
        public const string Metadata = "Metadata";
    }
}
