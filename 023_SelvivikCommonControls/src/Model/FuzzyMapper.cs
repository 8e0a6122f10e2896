using System.Collections.Generic;
using System.Linq;
using FuzzySharp;

namespace Selvivik.CommonControls.Model
{
    /// <summary>
    /// Proposes, for a column name of one side, the most similar column name of the other side
    /// (FuzzySharp's weighted ratio, case ignored). Each proposal is kept in Mappings.
    /// </summary>
    public class FuzzyMapper
    {
        private readonly List<string> _sourceColumns;
        private readonly List<string> _targetColumns;

        public FuzzyMapper(List<string> sourceColumns, List<string> targetColumns)
        {
            _sourceColumns = sourceColumns ?? new List<string>();
            _targetColumns = targetColumns ?? new List<string>();
        }

        public List<FuzzyMappingModel> Mappings { get; } = new List<FuzzyMappingModel>();

        /// <summary>
        /// The target column closest to the name, or an empty string when no target column scores
        /// at least the given score (0 to 100).
        /// </summary>
        public string GetMatchedString(string columnName, int score = 0)
        {
            if (string.IsNullOrEmpty(columnName) || _targetColumns.Count == 0)
            {
                return string.Empty;
            }
            var best = Process.ExtractOne(columnName, _targetColumns, s => s.ToLowerInvariant(), cutoff: score);
            if (best == null)
            {
                return string.Empty;
            }
            Mappings.Add(new FuzzyMappingModel { Source_ColumnName = columnName, Target_ColumnName = best.Value, Score = best.Score, IsMapped = true });
            return best.Value;
        }
    }
}
