namespace Selvivik.Data
{
    public partial class TableauServiceContext
    {
    }
}
