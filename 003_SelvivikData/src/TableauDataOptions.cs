namespace Selvivik.Data
{
    /// <summary>
    /// Helper class for passing query options.
    /// </summary>
    public class TableauDataOptions
    {
        /// <summary>
        /// Plain backing fields with no validation, so any value set is returned as is.
        /// </summary>
        private int _maxRows;
        private bool _ignoreAliases;
        private bool _ignoreSelection;
        private bool _includeAllColumns;

        /// <summary>
        /// Applies a limit to the maximum number of data rows returned.
        /// </summary>
        public int maxRows
        {
            // The lowercase property names match the option names the page script expects, so
            // renaming them changes what it receives.
            get { return _maxRows; } set { _maxRows = value; }
        }

        /// <summary>
        /// Whether aliases are ignored in the query result.
        /// </summary>
        public bool ignoreAliases
        {
            get { return _ignoreAliases; } set { _ignoreAliases = value; }
        }

        /// <summary>
        /// If true, query result will ignore the worksheet's current selection.
        /// If false then the result will be filtered by whatever has been selected on
        /// the data visualization.
        /// </summary>
        public bool ignoreSelection
        {
            // Defaults to false, so the selection on the visualization filters the result unless
            // this is set.
            get { return _ignoreSelection; } set { _ignoreSelection = value; }
        }

        /// <summary>
        /// If true then every field in the data model will be included in the
        /// query result. Otherwise only the columns/rows used in the data visualization
        /// will be returned.
        /// </summary>
        public bool includeAllColumns
        {
            // Mirrors ApiParameters.IncludeAllColumns, which reaches the page as the "allColumns"
            // URL parameter.
            get { return _includeAllColumns; } set { _includeAllColumns = value; }
        }
    }
}
