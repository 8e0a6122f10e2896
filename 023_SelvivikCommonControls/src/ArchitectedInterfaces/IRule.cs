namespace Selvivik.ArchitectedInterfaces
{
    /// <summary>
    /// A rule a functional job checks its data against.
    /// </summary>
    public interface IRule
    {
        string Id { get; }
    }
}
