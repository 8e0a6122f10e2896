/*
 * Names the kinds of data compare model, each fixed to an explicit integer value.
 */
namespace Selvivik.TestPlans.BIDataCompare
{
    public enum DataCompareModelType
    {
        SourceReport = 0,
        TargetReport = 1,
        TargetQuery = 2,
        BI = 3,
        ETL = 4,
        DB = 5
    }
}
