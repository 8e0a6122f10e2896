namespace Selvivik.Entities
{
    public partial class ProgressBarItem
    {
        /// <summary>Whether the data-compare step's ETL test suites do not match its work schemas.</summary>
        public bool Is_DataComparePort_Info_Mismatch { get; set; }
    }
}
