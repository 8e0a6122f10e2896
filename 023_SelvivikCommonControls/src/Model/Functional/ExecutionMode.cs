namespace Selvivik.CommonControls.Model.Functional
{
    /// <summary>
    /// How a functional task is run: a normal run, a debug run, a design-time run, a test of the web
    /// service, or a run that fetches the expected values.
    /// </summary>
    public enum ExecutionMode
    {
        Default,
        Normal,
        Run,
        Debug,
        Design,
        TestWS,
        GET_EXPECTED
    }
}
