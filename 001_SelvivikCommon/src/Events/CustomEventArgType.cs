namespace Selvivik.Common.Events
{
    /// <summary>What a CustomDelegateArgs carries, so that the receiving callback can tell the messages apart.</summary>
    public enum CustomEventArgType
    {
        NONE,
        Status,
        Events,
        FRAMEWORK_RESOURCE_CALLBACK,
        Data,
        release,
        Request,
        REPORTOBJECT,
        OwnerContext,
        Control,
        BrowserPool,
        BrowserControl,
        Browser,
        TESTCASERESULT,
        Start,
        REPORTPAGE,
        REPORT,
        REFRESH,
        Other,
        Object,
        Notification,
        LOADEDCONTROL,
        LIVEPREVIEW,
        Invoke,
        FrameworkElement,
        BrowserClosedArg,
        ArbitraryData,
        AddNewItem
    }
}
