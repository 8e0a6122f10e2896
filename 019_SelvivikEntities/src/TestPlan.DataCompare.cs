namespace Selvivik.Entities
{
    public partial class TestPlan
    {
        /// <summary>The data-compare test case ids in the order they were added, comma separated.</summary>
        public string Run_Order { get; set; }

        /// <summary>The number of data-compare test cases saved for the plan.</summary>
        public int Total_Count { get; set; }

        /// <summary>Whether the ETL test suites of a data-compare side do not match its work schemas.</summary>
        public bool Is_DataComparePort_Info_Mismatch { get; set; }
    }
}
