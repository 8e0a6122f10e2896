/*
 * Six-member enum. Folder is 0, so it is the default.
 */
namespace Selvivik.Data
{
    public enum SAPDocumentType
    {
        Folder,
        FavoritesFolder,
        Category,
        Webi,
        XL_XcelsiusEnterprise,
        Crystalreport
    };
}
