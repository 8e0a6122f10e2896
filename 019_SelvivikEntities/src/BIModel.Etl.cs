namespace Selvivik.Entities
{
    public partial class BIModel
    {
        /// <summary>The connection is an ETL connection rather than a BI server.</summary>
        public bool IsETL => ModelType == BIModelType.ETL;
    }
}
