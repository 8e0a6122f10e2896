namespace Selvivik.Common.Data.Schema
{
    /// <summary>
    /// A column of a repository's table, as the data-compare mapping lists the source columns.
    /// </summary>
    public class Column
    {
        public string RepositoryId { get; set; }
        public string TableName { get; set; }
        public string ColumnName { get; set; }
        public string DataType { get; set; }
    }
}
