// Stand-in for Prism 4's module manager contract (Microsoft.Practices.Prism.Modularity), which no
// registry serves. The program imports it but calls none of its members.
namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModuleManager
    {
    }
}
