namespace Selvivik.CommonControls.Model.Functional
{
    /// <summary>
    /// The run of one functional test case.
    /// </summary>
    public interface ITestCaseRunModel
    {
    }
}
