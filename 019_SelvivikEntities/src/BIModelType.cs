using Selvivik.Common;
using System;


namespace Selvivik.Entities
{
    /// <summary>
    /// Members with implicit values, new ones appended at the end. Root is 0 and the default, while UnKnown is 9, so an
    /// unset value reads as Root.
    /// </summary>
    public enum BIModelType
    {
        Root,
        Connection,
        User,
        MyFolder,
        SharedFolder,
        Folder,
        Report,
        Dashboard,
        DashboardPage,
        UnKnown,
        Object,
        PublishedReport,
        Login,
        CrystalReport,
        Document,
        DataModel,
        TableauProject,
        TableauSite,
        TableauWorkbook,
        TableauView,
        TableauStoryPoint,
        TableauUser,
        Database,
        Table,
        SubProject,
        Column,
        Rules,
        TestPlan,
        Group,
        DataSets,
        DataSet,
        Dataflow,
        Dashboards,
        Reports,
        ReportPage,
        Visual,
        GroupHeader,
        PaginatedReport,
        Bookmarks,
        Bookmark,
        InteractiveReport,
        InteractiveDashboard,
        ScreenCapture,
        Local,
        BI_TASK,
        WebAPI,
        AmazonQuickSightReport,
        BICOMPARISION,
        BITestCaseRun,
        PBIReportRun,
        PBIPageRun,
        PBIVisualRun,
        Pdf,
        Csv,
        Conversion,
        ALL
    }
}
