namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>
    /// Fixed values of the data-compare screens.
    /// </summary>
    public static class Constants
    {
        /// <summary>The schema prefix of the ETL Validator repository's metadata tables.</summary>
        public const string MetaXtable_prefix = "selvivik_metax.";

        /// <summary>The caption of the program's message boxes.</summary>
        public const string Consoleapplicationname = "Selvivik BI";

        /// <summary>The file filter of the report-list upload (a text file of report URLs).</summary>
        public const string ListFilter = "Files (*.txt)|*.txt";
    }
}
