/*
 * Lists ten account and catalog object kinds numbered 0 to 9, with Users as the default.
 */
namespace Selvivik.Entities
{
    public enum OBIEEAccountType
    {
        Users,
        CatalogGroups,
        Roles,
        Privileges,
        Projects,
        DataSources,
        Workbook,
        Account,
        DefaultGroup,
        Reports,
    }
}
