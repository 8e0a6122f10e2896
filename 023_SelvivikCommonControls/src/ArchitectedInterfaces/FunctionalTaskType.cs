namespace Selvivik.ArchitectedInterfaces
{
    /// <summary>
    /// The kind of step a functional test case runs.
    /// </summary>
    public enum FunctionalTaskType
    {
        Unknown,
        Open,
        Navigate,
        Switch,
        Get,
        GetData,
        GetReport,
        Worksheet,
        WorkBookTask,
        LoadVizWorksheets,
        TableTask,
        Interaction,
        Validation,
        TestCase,
        DATACOMPARE,
        BIPublisherTask,
        PowerBI_Get_Visuals,
        PowerBI_Switch_Report
    }
}
