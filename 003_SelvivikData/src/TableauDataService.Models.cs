namespace Selvivik.Data
{
    public partial class TableauDataService
    {
        /// <summary>
        /// The script manager whose step table a caller fills with the launch steps before it
        /// copies them into its own command table.
        /// </summary>
        public TableauJSApiManager apiManager;
    }
}
