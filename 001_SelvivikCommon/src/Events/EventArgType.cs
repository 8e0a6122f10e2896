namespace Selvivik.Common.Events
{
    /// <summary>What a CommonEventArgs carries, so that a subscriber can tell the events apart.</summary>
    public enum EventArgType
    {
        Notification,
        BIModel,
        TestPlanLoad,
        TestPlan,
        Search,
        Save,
        QUEUEJOB,
        ProcessTaskRequestedEvent,
        PLAN_DATA_DROPPED,
        Object,
        Name,
        Execution,
        Drop,
        DragDrop,
        DoubleClick,
        Control,
        CHANGE_TYPE,
        BusyIndicator_OFF,
        Behaviour,
        ArgWithName
    }
}
