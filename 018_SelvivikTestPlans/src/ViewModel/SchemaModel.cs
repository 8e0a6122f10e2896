namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// The database schema a subject-area plan is bound to, with the data source it belongs to.
    /// </summary>
    public class SchemaModel
    {
        public int Id { get; set; }

        public int DataSourceId { get; set; }
    }
}
