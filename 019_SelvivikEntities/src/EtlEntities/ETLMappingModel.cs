using System.Collections.ObjectModel;
using Selvivik.Common.Data.Schema;

namespace Selvivik.Entities
{
    /// <summary>
    /// The column mapping of an ETL test case: the source columns it maps from.
    /// </summary>
    public class ETLMappingModel
    {
        public ETLColumnsMapping ColumnsMapping { get; } = new ETLColumnsMapping();
    }

    public class ETLColumnsMapping
    {
        public ObservableCollection<Column> SourceColumnModelCollection { get; } = new ObservableCollection<Column>();
    }
}
