namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>
    /// The keys under which TableauHttpWebUtility.ParseUrl returns the parts of a Tableau report URL.
    /// </summary>
    public static class TableauConstants
    {
        public const string URLType = "model_type";
        public const string PROJECTID = "Project_Id";
        public const string WORKBOOKID = "Workbook_id";
        public const string TABUSERID = "Tab_User_id";
        public const string VIEWID = "View_id";
    }
}
