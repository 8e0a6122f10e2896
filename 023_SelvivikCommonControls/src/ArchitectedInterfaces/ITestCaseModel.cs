using Selvivik.Entities;

namespace Selvivik.ArchitectedInterfaces
{
    /// <summary>
    /// A test case as its jobs see it: its id, name and the BI object it runs on.
    /// </summary>
    public interface ITestCaseModel
    {
        int Id { get; }
        string Name { get; }
        IBIObject BiObject { get; }
    }
}
