namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>
    /// Names of the data-compare plan's change events.
    /// </summary>
    public static class BIDataCompareConstants
    {
        /// <summary>A change event that carries an error message (CommonEventArgs.Message).</summary>
        public const string ERRORMESSAGE = "ERRORMESSAGE";
    }
}
