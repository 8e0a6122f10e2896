using Selvivik.Entities;

namespace Selvivik.TestPlans.BIDataCompare
{
    #region Public Classes
    /// <summary>
    /// Factory Class used for creating compare query generators.
    /// </summary>
    public abstract class CompareQueryFactory
    {
        #region Public Methods
        /// <summary>
        /// Creates a System specific compare query generator
        /// </summary>
        public abstract ICompareQueryGenerator GetCompareQueryGenerator(SupportedDBType dbType);

        /// <summary>
        /// Overload for the connection-level enum. It shares the same generator classes but accepts
        /// a narrower set of types in the implementation shown.
        /// </summary>
        public abstract ICompareQueryGenerator GetCompareQueryGenerator(SupportedDBType_Connection dbType);
        #endregion Public Methods
    }
    #endregion Public Classes
}
